/*
 * Shows one SafeRow as a dialog of stacked panels, each holding a bold field-name label above a
 * multiline text box with that field's value. The constructor builds the controls, and BuildEditor
 * fills alTbx in field order, so a list index is both the field index and the text box's Tag.
 * Callers read or change values through GetFieldText, SetFieldText and Result, and check Dirty to
 * learn whether any text changed after the build. The OK and Cancel buttons set the dialog result.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

namespace QuaveTec.DataWallet {
	public class FormEditRow : System.Windows.Forms.Form {
		#region private variables

		/// <summary>
		/// The row being edited; its Parent supplies the field names and the field count.
		/// </summary>
		private SafeRow srow;
		private ArrayList		alTbx = new ArrayList();
		private bool bDirty;
		/// <summary>
		/// Counter raised for the length of BuildEditor so that the TextChanged events caused by
		/// filling the boxes don't set bDirty; changes made through SetFieldText or Clear All
		/// happen at zero and do mark the form dirty.
		/// </summary>
		private int cFiddle;
		
		#endregion
		#region ctor/dtor

		public FormEditRow( SafeRow srow ) {
			this.srow =	srow;

			InitializeComponent();
			BuildEditor();
		}
		#endregion
		#region properties

		public bool Dirty { get { return bDirty; } }

		#endregion
		#region public methods

		/// <summary>
		/// Returns null for an index outside the built boxes, while SetFieldText throws in the same
		/// case.
		/// </summary>
		public string GetFieldText( int ifld ) {
			if( ifld < 0 || ifld >= alTbx.Count  ) return null;

			TextBox tbx = (TextBox)alTbx[ifld];
			string sText = tbx.Text;

			return sText;
		}

		public void SetFieldText( int ifld, string sText ) 
		{
			if( ifld < 0 || ifld >= alTbx.Count  ) 
				throw new ApplicationException( "invalid text box access in FormRowEdit" );

			TextBox tbx = (TextBox)alTbx[ifld];
			tbx.Text = sText;
		}

		/// <summary>
		/// Copies every box's text in field order, so the array lines up index for index with the
		/// row's fields.
		/// </summary>
		public string[] Result() 
		{
			string[] rgs	= new string[alTbx.Count];
			int ifld = 0;
			foreach( Control ctl in alTbx ) {
				rgs[ifld++] = ctl.Text;
			}

			return rgs;
		}
		#endregion
		#region private methods

		private void ClearAllEdits() 
		{
			foreach( Control ctl in alTbx ) {
				ctl.Text	= null;
			}
		}

		#endregion private methods
		#region protected methods

		/// <summary>
		/// Rebuilds every panel from scratch; clearing the list and the panel first keeps repeated
		/// calls from stacking duplicate boxes.
		/// </summary>
		protected void BuildEditor() {
			cFiddle++;
			bDirty = false;
			alTbx.Clear();
			pnlEdit.SuspendLayout();
			pnlEdit.Controls.Clear();

			SafeSet ss	= srow.Parent;
			Font fntBold = new Font( Font.FontFamily, Font.SizeInPoints, FontStyle.Bold );

			// cxLabel holds the height of a bold "Ag" line and serves as the label height.
			int cxLabel = TextRenderer.MeasureText( "Ag", fntBold ).Height;
			int cxText	= 60;

			// panel positioning
			int cxPadLeft	= 8;
			int cySpaceAbove= 8;
			int cySpaceBelow= 8;
			int cxScrollWidth = 30;
			int cxPanel	= pnlEdit.Width;

			// templates that we use to position panels
			int xLeft	= cxPadLeft;
			// With a 539-pixel panel this leaves 539 - 16 - 30 = 493 for the label and box width,
			// keeping them clear of the vertical scroll bar.
			int cxPanelInside = cxPanel - 2 * cxPadLeft - cxScrollWidth;
			int xLabelLeft = xLeft;
			int xTextLeft  = xLeft;
			int yLabelTop = cySpaceAbove;
			// Label top 8 + the bold line height (14 here) + gap 8 = 30.
			int yTextTop  = yLabelTop + cxLabel + cySpaceBelow;
			// 30 + text height 60 + gap 8 = 98, used both as panel height and as the step to the
			// next panel.
			int yPanelBottom = yTextTop + cxText + cySpaceBelow;

			int yPanelTop;
			int ifld;
			// Each panel goes at yPanelTop, which steps by the panel height, giving tops of 0, 98
			// and 196 for three fields.
			for( yPanelTop = 0, ifld = 0; ifld < ss.FieldCount; ifld++ ) {
				string sFieldName = (string)ss.FieldNames[ifld];
				// Relies on the row holding at least ss.FieldCount entries and on both names and
				// values being strings.
				string sFieldValue = (string)srow.Fields[ifld];

				// create a panel 
				Panel pnl = new Panel();
				Label lbl = new Label();
				TextBox tbx = new TextBox();
				tbx.Multiline = true;
				tbx.TextChanged += new EventHandler(TextBoxTextChanged);
				tbx.Tag = ifld;
				alTbx.Add( tbx );

				pnl.BackColor = System.Drawing.Color.Thistle;
				pnlEdit.Controls.Add( pnl );
				pnl.BorderStyle	= BorderStyle.FixedSingle;
				pnl.Top		= yPanelTop;
				pnl.Width	= cxPanel;
				pnl.Left	= 0;
				pnl.Height	= yPanelBottom;
				pnl.SuspendLayout();
				pnl.Controls.Add( lbl );
				pnl.Controls.Add( tbx );

				lbl.Location	= new Point( xLabelLeft, yLabelTop );
				lbl.Size		= new Size( cxPanelInside, cxLabel );
				lbl.Text		= sFieldName;
				lbl.Font		= fntBold;

				tbx.Multiline	= true;
				tbx.ScrollBars	= ScrollBars.Vertical;
				tbx.Location	= new Point( xTextLeft, yTextTop );
				tbx.Size		= new Size( cxPanelInside, cxText );
				tbx.Text		= sFieldValue;
				tbx.BackColor	= System.Drawing.Color.PowderBlue;

				pnl.ResumeLayout();
				yPanelTop		+= yPanelBottom; // next panel is below me
			}

			// assign tab indices
			int itab = 0;
			// Text boxes take tab stops 0 to n-1 in field order, and OK and Cancel follow them.
			foreach( TextBox tbx in alTbx ) {
				tbx.TabIndex	= itab++;
			}
			butnOK.TabIndex = itab++;
			butnCancel.TabIndex = itab++;

			pnlEdit.ResumeLayout();
			cFiddle--;
		}
		
		#endregion protected methods
		#region event handlers

		private void TextBoxTextChanged(object sender, EventArgs e) {
			// TextChanged fires only when the text really changes, so clearing a box that is
			// already empty leaves Dirty false.
			if( cFiddle == 0 ) bDirty = true;
		}

		/// <summary>
		/// Does nothing when the set has no fields.
		/// </summary>
		private void SetZeroFocus() {
			if( alTbx.Count > 0 ) {
				TextBox tbx = (TextBox)alTbx[0];
				tbx.Focus();
			}
		}

		#endregion event handlers
		#region Windows Form Designer generated code
		private void FormEditRow_Load(object sender, System.EventArgs e)
		{
			SetZeroFocus();
		}

		/// <summary>
		/// Clearing runs with cFiddle at zero, so it marks the form dirty if any box held text.
		/// </summary>
		private void butnClear_Click(object sender, System.EventArgs e)
		{
			ClearAllEdits();
			SetZeroFocus();
		}

		#endregion

		protected override void Dispose( bool disposing ) {
			if( disposing )	{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.butnOK = new System.Windows.Forms.Button();
			this.butnCancel = new System.Windows.Forms.Button();
			this.pnlEdit = new System.Windows.Forms.Panel();
			this.butnClear = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// butnOK
			// 
			this.butnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.butnOK.Location = new System.Drawing.Point(545, 4);
			this.butnOK.Name = "butnOK";
			this.butnOK.Size = new System.Drawing.Size(75, 23);
			this.butnOK.TabIndex = 0;
			this.butnOK.Text = "OK";
			this.butnOK.UseVisualStyleBackColor = true;
			// 
			// butnCancel
			// 
			this.butnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butnCancel.Location = new System.Drawing.Point(545, 33);
			this.butnCancel.Name = "butnCancel";
			this.butnCancel.Size = new System.Drawing.Size(75, 23);
			this.butnCancel.TabIndex = 1;
			this.butnCancel.Text = "Cancel";
			this.butnCancel.UseVisualStyleBackColor = true;
			// 
			// pnlEdit
			// 
			this.pnlEdit.AutoScroll = true;
			this.pnlEdit.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlEdit.Location = new System.Drawing.Point(0, 0);
			this.pnlEdit.Name = "pnlEdit";
			this.pnlEdit.Size = new System.Drawing.Size(539, 448);
			this.pnlEdit.TabIndex = 2;
			// 
			// butnClear
			// 
			this.butnClear.Location = new System.Drawing.Point(545, 62);
			this.butnClear.Name = "butnClear";
			this.butnClear.Size = new System.Drawing.Size(75, 23);
			this.butnClear.TabIndex = 3;
			this.butnClear.Text = "Clear All";
			this.butnClear.UseVisualStyleBackColor = true;
			this.butnClear.Click += new System.EventHandler(this.butnClear_Click);
			// 
			// FormEditRow
			// 
			this.AcceptButton = this.butnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.butnCancel;
			this.ClientSize = new System.Drawing.Size(631, 448);
			this.ControlBox = false;
			this.Controls.Add(this.butnClear);
			this.Controls.Add(this.pnlEdit);
			this.Controls.Add(this.butnCancel);
			this.Controls.Add(this.butnOK);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MaximumSize = new System.Drawing.Size(1000, 5000);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(632, 432);
			this.Name = "FormEditRow";
			this.Text = "Edit Row";
			this.Load += new System.EventHandler(this.FormEditRow_Load);
			this.ResumeLayout(false);
		}
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button butnOK;
		private System.Windows.Forms.Button butnCancel;
		private System.Windows.Forms.Panel pnlEdit;
		private System.Windows.Forms.Button butnClear;
	}
}
