/*
 * A find-and-replace dialog that keeps its search settings in one WalletEnumerator and passes it
 * to subscribers when OK is pressed. Each control's change handler copies its value into that
 * enumerator and then calls HandleActivation. HandleActivation checks any regular expression,
 * rewrites the description label and enables or disables OK. The cFiddle counter mutes those
 * handlers while Load copies the enumerator into the controls. Close and Cancel only hide the
 * form, so the same instance can be shown again with its last settings.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;


namespace QuaveTec.DataWallet
{
    public class FrmFind : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbxText;
        private System.Windows.Forms.Button butnOK;
        private System.Windows.Forms.Button butnCancel;
        private System.Windows.Forms.CheckBox ckbxRegExp;
        private System.Windows.Forms.CheckBox ckbxFwd;
        private System.Windows.Forms.Label lblDescribe;
        private System.Windows.Forms.CheckBox ckbxIgnoreCase;
        private System.Windows.Forms.CheckBox ckbxReplace;
        private System.Windows.Forms.TextBox tbxReplace;
        private System.Windows.Forms.CheckBox ckbxMultiple;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Subscribers receive this form as sender and the walEnumLast field as the parameter.
        /// </summary>
        public delegate void FindRequestNotify(object sender, DataWalletForm.WalletEnumerator fparm);

        /// <summary>
        /// Created once in the constructor and never reassigned, so every handler and every raised
        /// event works on the same settings.
        /// </summary>
        private DataWalletForm.WalletEnumerator walEnumLast;

        public event FindRequestNotify FindRequestNotifyEvent;
        private void RaiseFindRequestEvent(DataWalletForm.WalletEnumerator fparm)
        {
            // With no subscribers, pressing OK only hides the dialog.
            if(FindRequestNotifyEvent==null)return;
            Delegate[] ldelSubscribers;
            FindRequestNotify subscriber;
            // Subscribers are called one at a time in list order; an exception from one stops the
            // remaining calls.
            ldelSubscribers=FindRequestNotifyEvent.GetInvocationList();
            foreach(Delegate ldel in ldelSubscribers)
            {
                subscriber=(FindRequestNotify)ldel;
                subscriber(this,fparm);
            }
        }

        public FrmFind(DataWalletForm frmDw)
        {
            walEnumLast=new DataWalletForm.WalletEnumerator(frmDw);

            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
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
            this.label1 = new System.Windows.Forms.Label();
            this.tbxText = new System.Windows.Forms.TextBox();
            this.butnOK = new System.Windows.Forms.Button();
            this.butnCancel = new System.Windows.Forms.Button();
            this.ckbxRegExp = new System.Windows.Forms.CheckBox();
            this.ckbxFwd = new System.Windows.Forms.CheckBox();
            this.lblDescribe = new System.Windows.Forms.Label();
            this.ckbxIgnoreCase = new System.Windows.Forms.CheckBox();
            this.ckbxReplace = new System.Windows.Forms.CheckBox();
            this.tbxReplace = new System.Windows.Forms.TextBox();
            this.ckbxMultiple = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Text to find:";
            // 
            // tbxText
            // 
            this.tbxText.Location = new System.Drawing.Point(8, 24);
            this.tbxText.Name = "tbxText";
            this.tbxText.Size = new System.Drawing.Size(376, 21);
            this.tbxText.TabIndex = 0;
            this.tbxText.TextChanged += new System.EventHandler(this.tbxText_TextChanged);
            // 
            // butnOK
            // 
            this.butnOK.Location = new System.Drawing.Point(104, 184);
            this.butnOK.Name = "butnOK";
            this.butnOK.Size = new System.Drawing.Size(75, 23);
            this.butnOK.TabIndex = 7;
            this.butnOK.Text = "OK";
            this.butnOK.Click += new System.EventHandler(this.butnOK_Click);
            // 
            // butnCancel
            // 
            this.butnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butnCancel.Location = new System.Drawing.Point(216, 184);
            this.butnCancel.Name = "butnCancel";
            this.butnCancel.Size = new System.Drawing.Size(75, 23);
            this.butnCancel.TabIndex = 8;
            this.butnCancel.Text = "&Cancel";
            this.butnCancel.Click += new System.EventHandler(this.butnCancel_Click);
            // 
            // ckbxRegExp
            // 
            this.ckbxRegExp.Location = new System.Drawing.Point(8, 92);
            this.ckbxRegExp.Name = "ckbxRegExp";
            this.ckbxRegExp.Size = new System.Drawing.Size(168, 24);
            this.ckbxRegExp.TabIndex = 4;
            this.ckbxRegExp.Text = "Treat as Regular E&xpression";
            this.ckbxRegExp.CheckedChanged += new System.EventHandler(this.ckbxRegExp_CheckedChanged);
            // 
            // ckbxFwd
            // 
            this.ckbxFwd.Location = new System.Drawing.Point(192, 92);
            this.ckbxFwd.Name = "ckbxFwd";
            this.ckbxFwd.Size = new System.Drawing.Size(168, 24);
            this.ckbxFwd.TabIndex = 5;
            this.ckbxFwd.Text = "Search &Forward";
            this.ckbxFwd.CheckedChanged += new System.EventHandler(this.ckbxFwd_CheckedChanged);
            // 
            // lblDescribe
            // 
            this.lblDescribe.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblDescribe.Location = new System.Drawing.Point(8, 136);
            this.lblDescribe.Name = "lblDescribe";
            this.lblDescribe.Size = new System.Drawing.Size(376, 40);
            this.lblDescribe.TabIndex = 8;
            // 
            // ckbxIgnoreCase
            // 
            this.ckbxIgnoreCase.Location = new System.Drawing.Point(8, 112);
            this.ckbxIgnoreCase.Name = "ckbxIgnoreCase";
            this.ckbxIgnoreCase.Size = new System.Drawing.Size(168, 24);
            this.ckbxIgnoreCase.TabIndex = 6;
            this.ckbxIgnoreCase.Text = "&Ignore Case";
            this.ckbxIgnoreCase.CheckedChanged += new System.EventHandler(this.ckbxIgnoreCase_CheckedChanged);
            // 
            // ckbxReplace
            // 
            this.ckbxReplace.AutoSize = true;
            this.ckbxReplace.Location = new System.Drawing.Point(8, 46);
            this.ckbxReplace.Name = "ckbxReplace";
            this.ckbxReplace.Size = new System.Drawing.Size(135, 17);
            this.ckbxReplace.TabIndex = 1;
            this.ckbxReplace.Text = "Find and &Replace with:";
            this.ckbxReplace.UseVisualStyleBackColor = true;
            this.ckbxReplace.CheckedChanged += new System.EventHandler(this.ckbxReplace_CheckedChanged);
            // 
            // tbxReplace
            // 
            this.tbxReplace.Location = new System.Drawing.Point(8, 65);
            this.tbxReplace.Name = "tbxReplace";
            this.tbxReplace.Size = new System.Drawing.Size(376, 21);
            this.tbxReplace.TabIndex = 3;
            this.tbxReplace.TextChanged += new System.EventHandler(this.tbxReplace_TextChanged);
            // 
            // ckbxMultiple
            // 
            this.ckbxMultiple.AutoSize = true;
            this.ckbxMultiple.Location = new System.Drawing.Point(244, 46);
            this.ckbxMultiple.Name = "ckbxMultiple";
            this.ckbxMultiple.Size = new System.Drawing.Size(138, 17);
            this.ckbxMultiple.TabIndex = 2;
            this.ckbxMultiple.Text = "Replace &all occurrences";
            this.ckbxMultiple.UseVisualStyleBackColor = true;
            this.ckbxMultiple.CheckedChanged += new System.EventHandler(this.ckbxMultiple_CheckedChanged);
            // 
            // FrmFind
            // 
            this.AcceptButton = this.butnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.CancelButton = this.butnCancel;
            this.ClientSize = new System.Drawing.Size(394, 214);
            this.Controls.Add(this.ckbxMultiple);
            this.Controls.Add(this.tbxReplace);
            this.Controls.Add(this.ckbxReplace);
            this.Controls.Add(this.ckbxIgnoreCase);
            this.Controls.Add(this.lblDescribe);
            this.Controls.Add(this.ckbxFwd);
            this.Controls.Add(this.ckbxRegExp);
            this.Controls.Add(this.butnCancel);
            this.Controls.Add(this.butnOK);
            this.Controls.Add(this.tbxText);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmFind";
            this.Text = "Find Text";
            this.Activated += new System.EventHandler(this.FrmFind_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmFind_Closing);
            this.Load += new System.EventHandler(this.FrmFind_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Copies four options from the controls again before raising the event. Replace, Multiple
        /// and TextReplace are not read here and rely on their change handlers having stored them.
        /// </summary>
        private void butnOK_Click(object sender, System.EventArgs e)
        {
            walEnumLast.Forward=ckbxFwd.Checked;
            walEnumLast.RegExp=ckbxRegExp.Checked;
            walEnumLast.TextSearch=tbxText.Text;
            walEnumLast.IgnoreCase=ckbxIgnoreCase.Checked;

            // The form is hidden before subscribers run, so they act with the dialog out of view.
            Visible=false;

            RaiseFindRequestEvent(walEnumLast);
        }

        /// <summary>
        /// Builds the label and OK state only from walEnumLast, so callers must store a control's
        /// value there first.
        /// </summary>
        private void HandleActivation()
        {
            string	lsErr;
            bool	rval;

            if(walEnumLast.RegExp)
            {
                lsErr=null;
                rval=false;
                try
                {
                    // The Regex is built only to test the pattern; a bad pattern such as "a("
                    // throws, and the catch turns the exception into the label text.
                    new Regex(walEnumLast.TextSearch);
                    rval=true;
                }
                catch(Exception e)
                {
                    lsErr="Invalid regular expression: "+e.Message;
                }
                if(!rval)
                {
                    lblDescribe.Text=lsErr;
                    butnOK.Enabled=false;
                    // Returns with OK disabled, so an invalid pattern cannot be submitted.
                    return;
                }
            }
            // For example, text "abc" with Forward false and IgnoreCase true gives "Find 'abc',
            // searching backwards from the current position. Search is case-insensitive."
            StringBuilder sbr=new StringBuilder();
            sbr.Append("Find '");
            sbr.Append(walEnumLast.TextSearch);
            sbr.Append("', searching ");
            sbr.Append(walEnumLast.Forward?"forwards":"backwards");
            sbr.Append(" from the current position.");
            if(walEnumLast.RegExp)
            {
                sbr.Append(" Treat as regular expression.");
            }
            if(walEnumLast.IgnoreCase)
            {
                sbr.Append(" Search is case-insensitive.");
            }
            if(walEnumLast.Replace)
            {
                sbr.AppendFormat("  Replace with '{0}'.",walEnumLast.TextReplace);
            }
            lblDescribe.Text=sbr.ToString();
            // A null or empty search string leaves OK disabled.
            butnOK.Enabled=
                walEnumLast.TextSearch!=null && walEnumLast.TextSearch.Length>0;
            ckbxReplace.Checked=walEnumLast.Replace;
            tbxReplace.Text=walEnumLast.TextReplace;
            tbxReplace.Enabled=walEnumLast.Replace;
        }

        private void butnCancel_Click(object sender, System.EventArgs e)
        {
            Visible=false;
        }

        private void tbxText_TextChanged(object sender, System.EventArgs e)
        {
            // While Load is filling the controls, cFiddle is above zero and the event is ignored,
            // so half-loaded values are not written back.
            if(cFiddle>0)return;

            walEnumLast.TextSearch=tbxText.Text;
            HandleActivation();
        }

        private void tbxReplace_TextChanged(object sender, System.EventArgs e)
        {
            if(cFiddle>0)return;

            walEnumLast.TextReplace=tbxReplace.Text;
            HandleActivation();
        }

        private void ckbxReplace_CheckedChanged(object sender, System.EventArgs e)
        {
            if(cFiddle>0)return;

            walEnumLast.Replace=ckbxReplace.Checked;
            HandleActivation();
        }

        private void ckbxRegExp_CheckedChanged(object sender, System.EventArgs e)
        {
            if(cFiddle>0)return;

            walEnumLast.RegExp=ckbxRegExp.Checked;
            HandleActivation();
        }

        private void ckbxFwd_CheckedChanged(object sender, System.EventArgs e)
        {
            if(cFiddle>0)return;

            walEnumLast.Forward=ckbxFwd.Checked;
            HandleActivation();
        }

        private void ckbxIgnoreCase_CheckedChanged(object sender, System.EventArgs e)
        {
            if(cFiddle>0)return;

            walEnumLast.IgnoreCase=ckbxIgnoreCase.Checked;
            HandleActivation();
        }

        private void FrmFind_Load(object sender, System.EventArgs e)
        {
            // Raising cFiddle mutes every change handler for these seven assignments;
            // HandleActivation then runs once against the fully loaded state.
            cFiddle++;
            ckbxFwd.Checked=walEnumLast.Forward;
            ckbxRegExp.Checked=walEnumLast.RegExp;
            ckbxReplace.Checked=walEnumLast.Replace;
            ckbxIgnoreCase.Checked=walEnumLast.IgnoreCase;
            ckbxMultiple.Checked=walEnumLast.Multiple;
            tbxText.Text=walEnumLast.TextSearch;
            tbxReplace.Text=walEnumLast.TextReplace;
            cFiddle--;
            HandleActivation();
        }

        private void FrmFind_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Visible=false;
            // Cancelling the close keeps the form from being disposed, so it can be shown again
            // later with walEnumLast intact.
            e.Cancel=true;
        }

        private void FrmFind_Activated(object sender, System.EventArgs e)
        {
            // Focuses and selects the search text on each activation, so typing replaces the
            // previous term.
            tbxText.Focus();
            tbxText.SelectAll();
            HandleActivation();
        }

        /// <summary>
        /// A counter rather than a flag, so muting could be nested, with each increment matched by
        /// a decrement.
        /// </summary>
        private int cFiddle;

        private void ckbxMultiple_CheckedChanged(object sender, System.EventArgs e)
        {
            if(cFiddle>0)return;

            // Stored for subscribers even though HandleActivation does not mention it in the
            // description.
            walEnumLast.Multiple=ckbxMultiple.Checked;
            HandleActivation();
        }
    }
}
