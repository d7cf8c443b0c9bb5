namespace ZenraTra.Forms
{
    partial class FormMonitor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.butnCancel = new System.Windows.Forms.Button();
            this.butnOK = new System.Windows.Forms.Button();
            this.trackBarUtilization = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            this.lblUtilMin = new System.Windows.Forms.Label();
            this.lblUtilMax = new System.Windows.Forms.Label();
            this.lblUtilCurrent = new System.Windows.Forms.Label();
            this.lblMinDelayCurrent = new System.Windows.Forms.Label();
            this.lblMinDelayMax = new System.Windows.Forms.Label();
            this.lblMinDelayMin = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.trackBarMinDelay = new System.Windows.Forms.TrackBar();
            this.lblMaxDelayCurrent = new System.Windows.Forms.Label();
            this.lblMaxDelayMax = new System.Windows.Forms.Label();
            this.lblMaxDelayMin = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.trackBarMaxDelay = new System.Windows.Forms.TrackBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.lblPollCurrent = new System.Windows.Forms.Label();
            this.lblPollMax = new System.Windows.Forms.Label();
            this.lblPollMin = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.trackBarPoll = new System.Windows.Forms.TrackBar();
            this.lblTolCurrent = new System.Windows.Forms.Label();
            this.lblTolMax = new System.Windows.Forms.Label();
            this.lblTolMin = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.trackBarTolerance = new System.Windows.Forms.TrackBar();
            this.lblAdjCurrent = new System.Windows.Forms.Label();
            this.lblAdjMax = new System.Windows.Forms.Label();
            this.lblAdjMin = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.trackBarAdj = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarUtilization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarMinDelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarMaxDelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPoll)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarTolerance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAdj)).BeginInit();
            this.SuspendLayout();
            // 
            // butnCancel
            // 
            this.butnCancel.Location = new System.Drawing.Point(165, 522);
            this.butnCancel.Name = "butnCancel";
            this.butnCancel.Size = new System.Drawing.Size(69, 23);
            this.butnCancel.TabIndex = 0;
            this.butnCancel.Text = "Cancel";
            this.butnCancel.UseVisualStyleBackColor = true;
            this.butnCancel.Click += new System.EventHandler(this.butnCancel_Click);
            // 
            // butnOK
            // 
            this.butnOK.Location = new System.Drawing.Point(71, 522);
            this.butnOK.Name = "butnOK";
            this.butnOK.Size = new System.Drawing.Size(69, 23);
            this.butnOK.TabIndex = 1;
            this.butnOK.Text = "OK";
            this.butnOK.UseVisualStyleBackColor = true;
            this.butnOK.Click += new System.EventHandler(this.butnOK_Click);
            // 
            // trackBarUtilization
            // 
            this.trackBarUtilization.Location = new System.Drawing.Point(11, 44);
            this.trackBarUtilization.Maximum = 90;
            this.trackBarUtilization.Minimum = 10;
            this.trackBarUtilization.Name = "trackBarUtilization";
            this.trackBarUtilization.Size = new System.Drawing.Size(276, 45);
            this.trackBarUtilization.TabIndex = 2;
            this.trackBarUtilization.Value = 10;
            this.trackBarUtilization.ValueChanged += new System.EventHandler(this.trackBarUtilization_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(165, 15);
            this.label1.TabIndex = 3;
            this.label1.Text = "Desired processor utilization:";
            // 
            // lblUtilMin
            // 
            this.lblUtilMin.AutoSize = true;
            this.lblUtilMin.Location = new System.Drawing.Point(11, 25);
            this.lblUtilMin.Name = "lblUtilMin";
            this.lblUtilMin.Size = new System.Drawing.Size(19, 15);
            this.lblUtilMin.TabIndex = 4;
            this.lblUtilMin.Text = "xx";
            // 
            // lblUtilMax
            // 
            this.lblUtilMax.AutoSize = true;
            this.lblUtilMax.Location = new System.Drawing.Point(246, 26);
            this.lblUtilMax.Name = "lblUtilMax";
            this.lblUtilMax.Size = new System.Drawing.Size(19, 15);
            this.lblUtilMax.TabIndex = 5;
            this.lblUtilMax.Text = "xx";
            // 
            // lblUtilCurrent
            // 
            this.lblUtilCurrent.AutoSize = true;
            this.lblUtilCurrent.Location = new System.Drawing.Point(138, 25);
            this.lblUtilCurrent.Name = "lblUtilCurrent";
            this.lblUtilCurrent.Size = new System.Drawing.Size(19, 15);
            this.lblUtilCurrent.TabIndex = 6;
            this.lblUtilCurrent.Text = "xx";
            // 
            // lblMinDelayCurrent
            // 
            this.lblMinDelayCurrent.AutoSize = true;
            this.lblMinDelayCurrent.Location = new System.Drawing.Point(138, 114);
            this.lblMinDelayCurrent.Name = "lblMinDelayCurrent";
            this.lblMinDelayCurrent.Size = new System.Drawing.Size(19, 15);
            this.lblMinDelayCurrent.TabIndex = 11;
            this.lblMinDelayCurrent.Text = "xx";
            // 
            // lblMinDelayMax
            // 
            this.lblMinDelayMax.AutoSize = true;
            this.lblMinDelayMax.Location = new System.Drawing.Point(246, 115);
            this.lblMinDelayMax.Name = "lblMinDelayMax";
            this.lblMinDelayMax.Size = new System.Drawing.Size(19, 15);
            this.lblMinDelayMax.TabIndex = 10;
            this.lblMinDelayMax.Text = "xx";
            // 
            // lblMinDelayMin
            // 
            this.lblMinDelayMin.AutoSize = true;
            this.lblMinDelayMin.Location = new System.Drawing.Point(11, 114);
            this.lblMinDelayMin.Name = "lblMinDelayMin";
            this.lblMinDelayMin.Size = new System.Drawing.Size(19, 15);
            this.lblMinDelayMin.TabIndex = 9;
            this.lblMinDelayMin.Text = "xx";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 93);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(218, 15);
            this.label5.TabIndex = 8;
            this.label5.Text = "Minimum thread delay in milliseconds:";
            // 
            // trackBarMinDelay
            // 
            this.trackBarMinDelay.Location = new System.Drawing.Point(11, 133);
            this.trackBarMinDelay.Maximum = 90;
            this.trackBarMinDelay.Minimum = 10;
            this.trackBarMinDelay.Name = "trackBarMinDelay";
            this.trackBarMinDelay.Size = new System.Drawing.Size(276, 45);
            this.trackBarMinDelay.TabIndex = 7;
            this.trackBarMinDelay.Value = 10;
            this.trackBarMinDelay.ValueChanged += new System.EventHandler(this.trackBarMinDelay_ValueChanged);
            // 
            // lblMaxDelayCurrent
            // 
            this.lblMaxDelayCurrent.AutoSize = true;
            this.lblMaxDelayCurrent.Location = new System.Drawing.Point(138, 198);
            this.lblMaxDelayCurrent.Name = "lblMaxDelayCurrent";
            this.lblMaxDelayCurrent.Size = new System.Drawing.Size(19, 15);
            this.lblMaxDelayCurrent.TabIndex = 16;
            this.lblMaxDelayCurrent.Text = "xx";
            // 
            // lblMaxDelayMax
            // 
            this.lblMaxDelayMax.AutoSize = true;
            this.lblMaxDelayMax.Location = new System.Drawing.Point(246, 199);
            this.lblMaxDelayMax.Name = "lblMaxDelayMax";
            this.lblMaxDelayMax.Size = new System.Drawing.Size(19, 15);
            this.lblMaxDelayMax.TabIndex = 15;
            this.lblMaxDelayMax.Text = "xx";
            // 
            // lblMaxDelayMin
            // 
            this.lblMaxDelayMin.AutoSize = true;
            this.lblMaxDelayMin.Location = new System.Drawing.Point(11, 198);
            this.lblMaxDelayMin.Name = "lblMaxDelayMin";
            this.lblMaxDelayMin.Size = new System.Drawing.Size(19, 15);
            this.lblMaxDelayMin.TabIndex = 14;
            this.lblMaxDelayMin.Text = "xx";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 177);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(221, 15);
            this.label6.TabIndex = 13;
            this.label6.Text = "Maximum thread delay in milliseconds:";
            // 
            // trackBarMaxDelay
            // 
            this.trackBarMaxDelay.Location = new System.Drawing.Point(11, 217);
            this.trackBarMaxDelay.Maximum = 90;
            this.trackBarMaxDelay.Minimum = 10;
            this.trackBarMaxDelay.Name = "trackBarMaxDelay";
            this.trackBarMaxDelay.Size = new System.Drawing.Size(276, 45);
            this.trackBarMaxDelay.TabIndex = 12;
            this.trackBarMaxDelay.Value = 10;
            this.trackBarMaxDelay.ValueChanged += new System.EventHandler(this.trackBarMaxDelay_ValueChanged);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // lblPollCurrent
            // 
            this.lblPollCurrent.AutoSize = true;
            this.lblPollCurrent.Location = new System.Drawing.Point(138, 282);
            this.lblPollCurrent.Name = "lblPollCurrent";
            this.lblPollCurrent.Size = new System.Drawing.Size(19, 15);
            this.lblPollCurrent.TabIndex = 21;
            this.lblPollCurrent.Text = "xx";
            // 
            // lblPollMax
            // 
            this.lblPollMax.AutoSize = true;
            this.lblPollMax.Location = new System.Drawing.Point(246, 283);
            this.lblPollMax.Name = "lblPollMax";
            this.lblPollMax.Size = new System.Drawing.Size(19, 15);
            this.lblPollMax.TabIndex = 20;
            this.lblPollMax.Text = "xx";
            // 
            // lblPollMin
            // 
            this.lblPollMin.AutoSize = true;
            this.lblPollMin.Location = new System.Drawing.Point(11, 282);
            this.lblPollMin.Name = "lblPollMin";
            this.lblPollMin.Size = new System.Drawing.Size(19, 15);
            this.lblPollMin.TabIndex = 19;
            this.lblPollMin.Text = "xx";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(8, 261);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(140, 15);
            this.label7.TabIndex = 18;
            this.label7.Text = "Polling cycle in seconds:";
            // 
            // trackBarPoll
            // 
            this.trackBarPoll.Location = new System.Drawing.Point(11, 301);
            this.trackBarPoll.Maximum = 90;
            this.trackBarPoll.Minimum = 10;
            this.trackBarPoll.Name = "trackBarPoll";
            this.trackBarPoll.Size = new System.Drawing.Size(276, 45);
            this.trackBarPoll.TabIndex = 17;
            this.trackBarPoll.Value = 10;
            this.trackBarPoll.ValueChanged += new System.EventHandler(this.trackBarPoll_ValueChanged);
            // 
            // lblTolCurrent
            // 
            this.lblTolCurrent.AutoSize = true;
            this.lblTolCurrent.Location = new System.Drawing.Point(138, 362);
            this.lblTolCurrent.Name = "lblTolCurrent";
            this.lblTolCurrent.Size = new System.Drawing.Size(19, 15);
            this.lblTolCurrent.TabIndex = 26;
            this.lblTolCurrent.Text = "xx";
            // 
            // lblTolMax
            // 
            this.lblTolMax.AutoSize = true;
            this.lblTolMax.Location = new System.Drawing.Point(246, 363);
            this.lblTolMax.Name = "lblTolMax";
            this.lblTolMax.Size = new System.Drawing.Size(19, 15);
            this.lblTolMax.TabIndex = 25;
            this.lblTolMax.Text = "xx";
            // 
            // lblTolMin
            // 
            this.lblTolMin.AutoSize = true;
            this.lblTolMin.Location = new System.Drawing.Point(11, 362);
            this.lblTolMin.Name = "lblTolMin";
            this.lblTolMin.Size = new System.Drawing.Size(19, 15);
            this.lblTolMin.TabIndex = 24;
            this.lblTolMin.Text = "xx";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 341);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(217, 15);
            this.label8.TabIndex = 23;
            this.label8.Text = "Utilization tolerance (normal variation):";
            // 
            // trackBarTolerance
            // 
            this.trackBarTolerance.Location = new System.Drawing.Point(11, 381);
            this.trackBarTolerance.Maximum = 25;
            this.trackBarTolerance.Minimum = 1;
            this.trackBarTolerance.Name = "trackBarTolerance";
            this.trackBarTolerance.Size = new System.Drawing.Size(276, 45);
            this.trackBarTolerance.TabIndex = 22;
            this.trackBarTolerance.Value = 10;
            this.trackBarTolerance.ValueChanged += new System.EventHandler(this.trackBarTolerance_ValueChanged);
            // 
            // lblAdjCurrent
            // 
            this.lblAdjCurrent.AutoSize = true;
            this.lblAdjCurrent.Location = new System.Drawing.Point(138, 450);
            this.lblAdjCurrent.Name = "lblAdjCurrent";
            this.lblAdjCurrent.Size = new System.Drawing.Size(19, 15);
            this.lblAdjCurrent.TabIndex = 31;
            this.lblAdjCurrent.Text = "xx";
            // 
            // lblAdjMax
            // 
            this.lblAdjMax.AutoSize = true;
            this.lblAdjMax.Location = new System.Drawing.Point(246, 451);
            this.lblAdjMax.Name = "lblAdjMax";
            this.lblAdjMax.Size = new System.Drawing.Size(19, 15);
            this.lblAdjMax.TabIndex = 30;
            this.lblAdjMax.Text = "xx";
            // 
            // lblAdjMin
            // 
            this.lblAdjMin.AutoSize = true;
            this.lblAdjMin.Location = new System.Drawing.Point(11, 450);
            this.lblAdjMin.Name = "lblAdjMin";
            this.lblAdjMin.Size = new System.Drawing.Size(19, 15);
            this.lblAdjMin.TabIndex = 29;
            this.lblAdjMin.Text = "xx";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 429);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(115, 15);
            this.label9.TabIndex = 28;
            this.label9.Text = "Adjustment change:";
            // 
            // trackBarAdj
            // 
            this.trackBarAdj.Location = new System.Drawing.Point(11, 469);
            this.trackBarAdj.Maximum = 25;
            this.trackBarAdj.Minimum = 1;
            this.trackBarAdj.Name = "trackBarAdj";
            this.trackBarAdj.Size = new System.Drawing.Size(276, 45);
            this.trackBarAdj.TabIndex = 27;
            this.trackBarAdj.Value = 10;
            this.trackBarAdj.ValueChanged += new System.EventHandler(this.trackBarAdj_ValueChanged);
            // 
            // FormMonitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(331, 557);
            this.ControlBox = false;
            this.Controls.Add(this.lblAdjCurrent);
            this.Controls.Add(this.lblAdjMax);
            this.Controls.Add(this.lblAdjMin);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.trackBarAdj);
            this.Controls.Add(this.lblTolCurrent);
            this.Controls.Add(this.lblTolMax);
            this.Controls.Add(this.lblTolMin);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.trackBarTolerance);
            this.Controls.Add(this.lblPollCurrent);
            this.Controls.Add(this.lblPollMax);
            this.Controls.Add(this.lblPollMin);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.trackBarPoll);
            this.Controls.Add(this.lblMaxDelayCurrent);
            this.Controls.Add(this.lblMaxDelayMax);
            this.Controls.Add(this.lblMaxDelayMin);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.trackBarMaxDelay);
            this.Controls.Add(this.lblMinDelayCurrent);
            this.Controls.Add(this.lblMinDelayMax);
            this.Controls.Add(this.lblMinDelayMin);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.trackBarMinDelay);
            this.Controls.Add(this.lblUtilCurrent);
            this.Controls.Add(this.lblUtilMax);
            this.Controls.Add(this.lblUtilMin);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.trackBarUtilization);
            this.Controls.Add(this.butnOK);
            this.Controls.Add(this.butnCancel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FormMonitor";
            this.Text = "Processor Monitor Settings";
            this.Load += new System.EventHandler(this.FormMonitor_Load);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarUtilization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarMinDelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarMaxDelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarPoll)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarTolerance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAdj)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button butnCancel;
        private System.Windows.Forms.Button butnOK;
        private System.Windows.Forms.TrackBar trackBarUtilization;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblUtilMin;
        private System.Windows.Forms.Label lblUtilMax;
        private System.Windows.Forms.Label lblUtilCurrent;
        private System.Windows.Forms.Label lblMinDelayCurrent;
        private System.Windows.Forms.Label lblMinDelayMax;
        private System.Windows.Forms.Label lblMinDelayMin;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TrackBar trackBarMinDelay;
        private System.Windows.Forms.Label lblMaxDelayCurrent;
        private System.Windows.Forms.Label lblMaxDelayMax;
        private System.Windows.Forms.Label lblMaxDelayMin;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TrackBar trackBarMaxDelay;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label lblPollCurrent;
        private System.Windows.Forms.Label lblPollMax;
        private System.Windows.Forms.Label lblPollMin;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TrackBar trackBarPoll;
        private System.Windows.Forms.Label lblTolCurrent;
        private System.Windows.Forms.Label lblTolMax;
        private System.Windows.Forms.Label lblTolMin;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TrackBar trackBarTolerance;
        private System.Windows.Forms.Label lblAdjCurrent;
        private System.Windows.Forms.Label lblAdjMax;
        private System.Windows.Forms.Label lblAdjMin;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TrackBar trackBarAdj;
    }
}
