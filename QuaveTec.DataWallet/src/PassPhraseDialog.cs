/*
 * Modal dialog that collects a wallet passphrase. Before showing it, a caller may set PassPhrase
 * as the starting text, FileName to append to the title, and ShowKeyboard; Load applies all three.
 * OK is enabled only when the text is at least eight characters long and GenPassword.ValidPassword
 * accepts it. Clicking OK copies the text back into PassPhrase. The soft keyboard edits the text
 * box itself, so its input goes through the same TextChanged check. The window switches between a
 * full size and a reduced size worked out in the constructor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

namespace QuaveTec.DataWallet {
	public class PassPhraseDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button ButnOK;
		private System.Windows.Forms.Button ButnCancel;
		private System.Windows.Forms.Label lblInfo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		private System.Windows.Forms.CheckBox ckbxHide;
		private string sPassPhrase;
		private string sTitle;
		private string sFileName = "";
		private SoftKeyboard.SoftKeyboard skbd1;
		private System.Windows.Forms.CheckBox ckbxKybd;
		private bool bShowKeyboard;

		public PassPhraseDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Keeps the designer title, so each SetTitle call builds "title: file" from the base
			// title instead of adding another file name to the end.
			sTitle = this.Text;
			szFull = this.Size;
			// The reduced size ends at lblInfo's bottom-right corner plus szPad: 8+424+20 = 452
			// wide and 78+96+40 = 214 high. At that size lblKbd, which starts at x 453, is outside
			// the window.
			szReduced = new Size(
				lblInfo.Left + lblInfo.Width + szPad.Width,
				lblInfo.Top + lblInfo.Height + szPad.Height
				);
		}

		public bool ShowKeyboard {
			get {
				return(bShowKeyboard);
			}
			set {
				bShowKeyboard = value;
			}
		}

		public string PassPhrase {
			get {
				return(sPassPhrase);
			}
			set {
				sPassPhrase = value;
			}
		}

		private System.Windows.Forms.TextBox tbxPhrase;
		/// <summary>
		/// The setter refreshes the caption at once, so a FileName set after Load still shows in
		/// the title.
		/// </summary>
		public string FileName {
			get {
				return(sFileName);
			}
			set {
				sFileName = value;
				SetTitle();
			}
		}

		protected void SetTitle() {
			this.Text = string.Format("{0}: {1}", sTitle, sFileName);
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ButnOK = new System.Windows.Forms.Button();
			this.ButnCancel = new System.Windows.Forms.Button();
			this.tbxPhrase = new System.Windows.Forms.TextBox();
			this.lblInfo = new System.Windows.Forms.Label();
			this.ckbxHide = new System.Windows.Forms.CheckBox();
			this.skbd1 = new SoftKeyboard.SoftKeyboard();
			this.ckbxKybd = new System.Windows.Forms.CheckBox();
			this.lblKbd = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// ButnOK
			// 
			this.ButnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ButnOK.Location = new System.Drawing.Point(360, 8);
			this.ButnOK.Name = "ButnOK";
			this.ButnOK.Size = new System.Drawing.Size(75, 23);
			this.ButnOK.TabIndex = 0;
			this.ButnOK.Text = "OK";
			this.ButnOK.Click += new System.EventHandler(this.ButnOK_Click);
			// 
			// ButnCancel
			// 
			this.ButnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButnCancel.Location = new System.Drawing.Point(360, 40);
			this.ButnCancel.Name = "ButnCancel";
			this.ButnCancel.Size = new System.Drawing.Size(75, 23);
			this.ButnCancel.TabIndex = 1;
			this.ButnCancel.Text = "Cancel";
			this.ButnCancel.Click += new System.EventHandler(this.ButnCancel_Click);
			// 
			// tbxPhrase
			// 
			this.tbxPhrase.Location = new System.Drawing.Point(8, 8);
			this.tbxPhrase.Name = "tbxPhrase";
			this.tbxPhrase.Size = new System.Drawing.Size(344, 22);
			this.tbxPhrase.TabIndex = 0;
			this.tbxPhrase.TextChanged += new System.EventHandler(this.tbxPhrase_TextChanged);
			// 
			// lblInfo
			// 
			this.lblInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblInfo.Location = new System.Drawing.Point(8, 78);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(424, 96);
			this.lblInfo.TabIndex = 3;
			// 
			// ckbxHide
			// 
			this.ckbxHide.Checked = true;
			this.ckbxHide.CheckState = System.Windows.Forms.CheckState.Checked;
			this.ckbxHide.Location = new System.Drawing.Point(8, 32);
			this.ckbxHide.Name = "ckbxHide";
			this.ckbxHide.Size = new System.Drawing.Size(336, 24);
			this.ckbxHide.TabIndex = 4;
			this.ckbxHide.Text = "Hide passphrase characters while typing";
			this.ckbxHide.CheckedChanged += new System.EventHandler(this.ckbxHide_CheckedChanged);
			// 
			// skbd1
			// 
			this.skbd1.KeyColor = System.Drawing.Color.Moccasin;
			this.skbd1.Location = new System.Drawing.Point(8, 177);
			this.skbd1.Name = "skbd1";
			this.skbd1.Size = new System.Drawing.Size(703, 176);
			this.skbd1.TabIndex = 5;
			this.skbd1.Keystroke += new SoftKeyboard.SoftKeyboard.KeystrokeEvent(this.skbd1_Keystroke);
			// 
			// ckbxKybd
			// 
			this.ckbxKybd.AutoSize = true;
			this.ckbxKybd.Location = new System.Drawing.Point(9, 53);
			this.ckbxKybd.Name = "ckbxKybd";
			this.ckbxKybd.Size = new System.Drawing.Size(112, 18);
			this.ckbxKybd.TabIndex = 7;
			this.ckbxKybd.Text = "Show Keyboard";
			this.ckbxKybd.UseVisualStyleBackColor = true;
			this.ckbxKybd.CheckedChanged += new System.EventHandler(this.ckbxKybd_CheckedChanged);
			// 
			// lblKbd
			// 
			this.lblKbd.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblKbd.Location = new System.Drawing.Point(453, 11);
			this.lblKbd.Name = "lblKbd";
			this.lblKbd.Size = new System.Drawing.Size(239, 163);
			this.lblKbd.TabIndex = 8;
			// 
			// PassPhraseDialog
			// 
			this.AcceptButton = this.ButnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.ButnCancel;
			this.ClientSize = new System.Drawing.Size(731, 363);
			this.Controls.Add(this.lblKbd);
			this.Controls.Add(this.ckbxKybd);
			this.Controls.Add(this.skbd1);
			this.Controls.Add(this.ckbxHide);
			this.Controls.Add(this.tbxPhrase);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.ButnCancel);
			this.Controls.Add(this.ButnOK);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PassPhraseDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Enter Pass Phrase";
			this.Load += new System.EventHandler(this.PassPhraseDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// ckbxHide is enabled only while the box is empty, so masking can be changed only before
		/// typing starts. For example, "abc1234" (seven characters) keeps OK disabled whatever
		/// ValidPassword returns.
		/// </summary>
		private void HandleActivation() {
			string sTrimmed = tbxPhrase.Text;
			ButnOK.Enabled = (sTrimmed.Length >= 8 &&
				GenPassword.ValidPassword(sTrimmed));
			ckbxHide.Enabled = (sTrimmed.Length == 0);
		}

		private void SetPhraseHiding() {
			// A PasswordChar of '\0' turns masking off and shows the typed characters.
			tbxPhrase.PasswordChar = (ckbxHide.Checked)? '#' : '\0';
		}

		/// <summary>
		/// PassPhrase is written only here, so closing with Cancel leaves the caller's value as it
		/// was.
		/// </summary>
		private void ButnOK_Click(object sender, System.EventArgs e) {
			this.DialogResult = DialogResult.OK;
			sPassPhrase = tbxPhrase.Text;
		}

		private void ButnCancel_Click(object sender, System.EventArgs e) {
			Close();
		}

		private Size szFull;
		private Size szReduced;
		private System.Windows.Forms.Label lblKbd;

		private Size szPad = new Size(20, 40);

		private void tbxPhrase_TextChanged(object sender, System.EventArgs e) {
			HandleActivation();
		}

		/// <summary>
		/// Builds the list shown in lblInfo. For invalid chars a and b the result is "[a],[b]",
		/// with a comma only between entries.
		/// </summary>
		private string IllegalChars() {
			char[] arc = GenPassword.InvalidChars();
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < arc.Length; i++) {
				sb.Append('[');
				sb.Append(arc[i]);
				sb.Append(']');
				if (i+1 < arc.Length)
					sb.Append(',');
			}
			return(sb.ToString());
		}
	
		/// <summary>
		/// HandleActivation runs last so that OK's enabled state is set even when assigning the
		/// text did not raise TextChanged.
		/// </summary>
		private void PassPhraseDialog_Load(object sender, System.EventArgs e) {
			tbxPhrase.Text = sPassPhrase;
			lblInfo.Text = "Enter the passphrase for this data wallet; it must be at least eight characters long. You may not use the following characters: "
				+ IllegalChars()
				+ ". Do not forget the string you enter; it is not recorded anywhere and you will not be able to recover any information from this wallet without it. Capitalization matters, so remember where you use upper case letters.";
			lblKbd.Text = "The soft keyboard allows you to enter your passphrase without using the keyboard. This can be important if you suspect this machine may have a keylogger or some other form of spyware installed, since spyware cannot readily convert simple mouse clicks to keystrokes.";

			SetPhraseHiding();
			SetTitle();

			ResizeForKeyboard();

			HandleActivation();
		}

		/// <summary>
		/// Showing the keyboard restores szFull. Hiding it shrinks the window to szReduced.
		/// </summary>
		private void ResizeForKeyboard() {
			Size szNew = szFull;
			skbd1.Visible = bShowKeyboard;
			if (!bShowKeyboard) {
				szNew = szReduced;
			}
			this.Size = szNew;
		}

		private void ckbxHide_CheckedChanged(object sender, System.EventArgs e) {
			SetPhraseHiding();
			HandleActivation();
			tbxPhrase.Focus();
		}

		/// <summary>
		/// The checkbox sets bShowKeyboard, so the ShowKeyboard property reflects the user's latest
		/// choice.
		/// </summary>
		private void ckbxKybd_CheckedChanged(object sender, System.EventArgs e) {
			bShowKeyboard = ckbxKybd.Checked;
			ResizeForKeyboard();
		}

		/// <summary>
		/// Back removes the last character, Delete clears everything, and Keys.None appends
		/// e.sTyped; any other key leaves the text unchanged. Assigning Text raises TextChanged,
		/// which runs the OK check again.
		/// </summary>
		private void skbd1_Keystroke(object sender, SoftKeyboard.SoftKeyboard.KeystrokeEventArgs e) {
			string sPhrase = tbxPhrase.Text;
			if (sPhrase == null)
				sPhrase = "";

			switch (e.ky) {
				case Keys.Back:
					if (sPhrase.Length >= 1)
						sPhrase = sPhrase.Substring(0, sPhrase.Length - 1);
					break;
				case Keys.Delete:
					sPhrase = "";
					break;
				case Keys.None:
					sPhrase = sPhrase + e.sTyped;
					break;
			}
			tbxPhrase.Text = sPhrase;
		}
	}
}
