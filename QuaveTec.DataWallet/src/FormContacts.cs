/*
 * Lets the user choose which Outlook contact properties to import. On Load it creates an
 * OutlookImport and lists its contact property names, all unchecked. Import copies the checked
 * names into an array that ActiveProperties returns, and Cancel sets that array to null. The
 * buttons, Closing and Dispose all release the OutlookImport through OutlookDispose.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuaveTec.DataWallet {
	public class FormContacts : System.Windows.Forms.Form {
		private System.Windows.Forms.Button butnOK;
		private System.Windows.Forms.Button butnCancel;
		private System.Windows.Forms.CheckedListBox chklbxProps;
		private System.Windows.Forms.Label label1;
	
		protected OutlookImport otlkImp;
	
		protected string[] asProps;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public FormContacts() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
				OutlookDispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The field is nulled after disposal, so whichever of the buttons, Closing or Dispose runs
		/// later finds nothing left and does nothing.
		/// </summary>
		protected void OutlookDispose() {
			if (otlkImp != null) {
				otlkImp.Dispose();
				otlkImp = null;
			}
		}

		protected void PopulateCheckboxes() {
			string[] asItems = otlkImp.ContactItemProperties();
	
			chklbxProps.Items.Clear();
			foreach (string sItem in asItems) {
				chklbxProps.Items.Add(sItem, CheckState.Unchecked);
			}
		}

		/// <summary>
		/// Names are stored in checked-list order. If nothing is checked the result is an empty
		/// array, not null, so a caller can tell it apart from Cancel.
		/// </summary>
		protected void PrepareProperties() {
			asProps = new string[chklbxProps.CheckedItems.Count];
			for (int i = 0; i < chklbxProps.CheckedItems.Count; i++) {
				string sName = chklbxProps.CheckedItems[i].ToString();
				asProps[i] = sName;
			}
		}

		/// <summary>
		/// This is null before either button is clicked and after Cancel. After Import it is an
		/// array, which may be empty.
		/// </summary>
		public string[] ActiveProperties {
			get {
				return asProps;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.butnOK = new System.Windows.Forms.Button();
			this.butnCancel = new System.Windows.Forms.Button();
			this.chklbxProps = new System.Windows.Forms.CheckedListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// butnOK
			// 
			this.butnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.butnOK.Location = new System.Drawing.Point(208, 8);
			this.butnOK.Name = "butnOK";
			this.butnOK.TabIndex = 0;
			this.butnOK.Text = "Import";
			this.butnOK.Click += new System.EventHandler(this.butnOK_Click);
			// 
			// butnCancel
			// 
			this.butnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butnCancel.Location = new System.Drawing.Point(208, 40);
			this.butnCancel.Name = "butnCancel";
			this.butnCancel.TabIndex = 1;
			this.butnCancel.Text = "Cancel";
			this.butnCancel.Click += new System.EventHandler(this.butnCancel_Click);
			// 
			// chklbxProps
			// 
			this.chklbxProps.BackColor = System.Drawing.Color.Bisque;
			this.chklbxProps.CheckOnClick = true;
			this.chklbxProps.Location = new System.Drawing.Point(0, 16);
			this.chklbxProps.Name = "chklbxProps";
			this.chklbxProps.Size = new System.Drawing.Size(200, 289);
			this.chklbxProps.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label1.Location = new System.Drawing.Point(0, 312);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(280, 72);
			this.label1.TabIndex = 3;
			this.label1.Text = "Contacts in Outlook have many properties.  Place a check mark by each property yo" +
				"u wish to import into DataWallet.  If you do not understand the purpose of a pr" +
				"operty, don\'t check it.  You can rerun this again.";
			// 
			// FormContacts
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(288, 389);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label1,
																		  this.chklbxProps,
																		  this.butnCancel,
																		  this.butnOK});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormContacts";
			this.Text = "Import Outlook Contacts";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormContacts_Closing);
			this.Load += new System.EventHandler(this.FormContacts_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FormContacts_Load(object sender, System.EventArgs e) {
			otlkImp = new OutlookImport();
			PopulateCheckboxes();
		}

		private void FormContacts_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			OutlookDispose();
		}

		/// <summary>
		/// Because butnOK has DialogResult.OK, a modal form closes after this handler runs and
		/// Closing calls OutlookDispose again, which then finds a null field.
		/// </summary>
		private void butnOK_Click(object sender, System.EventArgs e) {
			PrepareProperties();
			OutlookDispose();
		}

		private void butnCancel_Click(object sender, System.EventArgs e) {
			asProps = null;
			OutlookDispose();
		}
	
	}
}
