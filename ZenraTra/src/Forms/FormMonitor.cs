/*
 * Shows a modal settings dialog for a ProcessorMonitor: Load clamps the monitor's current values
 * onto six sliders and fills their range labels, each slider's ValueChanged handler keeps its
 * "current" label in step, and a timer keeps the maximum delay above the minimum while the dialog
 * is open. OK builds a new ProcessorMonitor from the sliders and stores it in Monitor for the
 * caller to read; Cancel leaves the passed-in monitor in place.
 */
using System;
using System.Windows.Forms;

using ZenraTra.General;

namespace ZenraTra.Forms
{
    public partial class FormMonitor : Form
    {
        /// <summary>
        /// Read throughout Load, so the constructor's argument must be non-null before the form is
        /// shown.
        /// </summary>
        ProcessorMonitor procMonitor = null;

        /// <summary>
        /// The Tick handler acts only when more than this span has passed since its last action,
        /// however often the timer fires.
        /// </summary>
        private TimeSpan tsAdjust = new TimeSpan(0, 0, 2);       // check the delay values every two seconds as needed.
        private DateTime dtLastTimer = DateTime.Now;

        public ProcessorMonitor Monitor { get { return procMonitor; } set { procMonitor = value;  } }
        
        public FormMonitor(ProcessorMonitor procmon)
        {
            Monitor = procmon;
            InitializeComponent();
        }
       
        /// <summary>
        /// Called once after Load has set every slider, because ValueChanged does not fire for a
        /// slider whose value did not change, which would leave its label showing the designer's
        /// "xx".
        /// </summary>
        private void UpdateAllCurrentValues()
        {
            
            lblUtilCurrent.Text = getpct(trackBarUtilization.Value);
            lblMinDelayCurrent.Text = getms(trackBarMinDelay.Value);
            lblMaxDelayCurrent.Text = getms(trackBarMaxDelay.Value);
            lblPollCurrent.Text = getsec(trackBarPoll.Value);
 
            lblTolCurrent.Text = getpct(trackBarTolerance.Value);
            lblAdjCurrent.Text = getpct(trackBarAdj.Value);
            
        }

        private string getpct(int i)
        {
            return String.Format("{0}%", i);
        }
        private string getms(int i)
        {
            return String.Format("{0}ms", i);
        }
        private string getsec(int i)
        {
            return String.Format("{0}s", i);
        }

        /// <summary>
        /// TrackBar.Value throws when set outside Minimum..Maximum, so the stored value is clamped
        /// first, e.g. a tolerance of 30 on the 1 to 25 slider becomes 25.
        /// </summary>
        private void setTrackBarValueSafely(TrackBar tb, int iCurrent)
        {
            if (iCurrent > tb.Maximum)
                iCurrent = tb.Maximum;
            else
                if (iCurrent < tb.Minimum)
                iCurrent = tb.Minimum;

            tb.Value = iCurrent;
        }
        private void FormMonitor_Load(object sender, EventArgs e)
        {
            // Kept off during setup so no tick rearranges the delay sliders while they are being
            // filled.
            timer1.Enabled = false;
            trackBarUtilization.Minimum = (int)ProcessorMonitor.fThreshholdMinimum;
            trackBarUtilization.Maximum = (int)ProcessorMonitor.fThreshholdMaximum;
            setTrackBarValueSafely(trackBarUtilization, (int)Monitor.Threshhold);
            lblUtilMin.Text = getpct(trackBarUtilization.Minimum);
            lblUtilMax.Text = getpct(trackBarUtilization.Maximum);

            trackBarMinDelay.Minimum = ProcessorMonitor.cMsMinimumLimit;
            trackBarMinDelay.Maximum = ProcessorMonitor.cMsMinimumMaximum;
            setTrackBarValueSafely(trackBarMinDelay, Monitor.MinimumDelayMs);
            lblMinDelayMin.Text = getms(trackBarMinDelay.Minimum);
            lblMinDelayMax.Text = getms(trackBarMinDelay.Maximum);
            
            trackBarMaxDelay.Minimum = ProcessorMonitor.cMsMinimumLimit;
            trackBarMaxDelay.Maximum = ProcessorMonitor.cMsMaximumLimit;
            setTrackBarValueSafely(trackBarMaxDelay, Monitor.MaximumDelayMs);
            lblMaxDelayMin.Text = getms(trackBarMaxDelay.Minimum);
            lblMaxDelayMax.Text = getms(trackBarMaxDelay.Maximum);
            
            trackBarPoll.Minimum = ProcessorMonitor.tsPollCycleMin.Seconds;
            trackBarPoll.Maximum = ProcessorMonitor.tsPollCycleMax.Seconds;
            setTrackBarValueSafely(trackBarPoll, Monitor.PollCycleSeconds);            
            lblPollMin.Text = getsec(trackBarPoll.Minimum);
            lblPollMax.Text = getsec(trackBarPoll.Maximum);

            // Uses the designer's 1 to 25 bounds, which are not changed here.
            setTrackBarValueSafely(trackBarTolerance, (int)Monitor.ThreshholdTolerance);            
            lblTolMin.Text = getpct(trackBarTolerance.Minimum);
            lblTolMax.Text = getpct(trackBarTolerance.Maximum);

            // The adjustment is stored as a fraction but shown in percent, so 10 to 200 covers the
            // 0.1 to 2.0 that ProcessorMonitor keeps; these bounds replace the designer's 1 to 25
            // and must be set before the value is clamped.
            trackBarAdj.Maximum = 200; trackBarAdj.Minimum = 10;
            setTrackBarValueSafely(trackBarAdj, (int)Math.Round(Monitor.ThreshholdAdjustment*100.0f));
            lblAdjMin.Text = getpct(trackBarAdj.Minimum);
            lblAdjMax.Text = getpct(trackBarAdj.Maximum);

            UpdateAllCurrentValues();

            // Reset just before enabling, so the first correction waits more than two seconds
            // after the dialog opens.
            dtLastTimer = DateTime.Now;            
            timer1.Enabled = true;           // start the ticking
}

        private void trackBarUtilization_ValueChanged(object sender, EventArgs e)
        {
            lblUtilCurrent.Text = getpct(trackBarUtilization.Value);
        }

        private void trackBarMinDelay_ValueChanged(object sender, EventArgs e)
        {
            lblMinDelayCurrent.Text = getms(trackBarMinDelay.Value);
        }

        private void trackBarMaxDelay_ValueChanged(object sender, EventArgs e)
        {
            lblMaxDelayCurrent.Text = getms(trackBarMaxDelay.Value);
        }

        private void trackBarPoll_ValueChanged(object sender, EventArgs e)
        {
            lblPollCurrent.Text = getsec(trackBarPoll.Value);
        }

        private void trackBarTolerance_ValueChanged(object sender, EventArgs e)
        {
            lblTolCurrent.Text = getpct(trackBarTolerance.Value);
        }

        private void trackBarAdj_ValueChanged(object sender, EventArgs e)
        {
            lblAdjCurrent.Text = getpct(trackBarAdj.Value);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            DateTime dtNow = DateTime.Now;

            if (dtNow - dtLastTimer > tsAdjust)
            {
                dtLastTimer = dtNow;

                // When the maximum delay is not above the minimum, the maximum is raised to
                // minimum plus 10, or, if that passes the slider's top, the minimum is lowered by
                // 10 instead. With a top of 100, min 50 and max 40 gives max 60; min 95 and max 95
                // gives min 85.
                if ( trackBarMaxDelay.Value <= trackBarMinDelay.Value)
                {
                    int i = trackBarMinDelay.Value + 10;

                    if ( i > trackBarMaxDelay.Maximum)
                    {
                        trackBarMinDelay.Value -= 10;
                    }
                    else
                    {
                        trackBarMaxDelay.Value = i; 
                    }
                }
            }
        }

        private void butnOK_Click(object sender, EventArgs e)
        {
            float f = trackBarUtilization.Value;
            TimeSpan ts = new TimeSpan(0, 0, trackBarPoll.Value);
            int iMinDelay = trackBarMinDelay.Value;
            int iMaxDelay = trackBarMaxDelay.Value;

            
            // A new monitor replaces the one passed in; the caller sees it through Monitor once
            // the dialog returns OK.
            Monitor = new ProcessorMonitor(f, ts, iMinDelay, iMaxDelay);
            Monitor.ThreshholdTolerance = trackBarTolerance.Value;
            // Turns the percent back into a fraction, e.g. 150 becomes 1.5.
            Monitor.ThreshholdAdjustment = trackBarAdj.Value / 100.0f;
            // Setting DialogResult closes a dialog shown with ShowDialog.
            this.DialogResult = DialogResult.OK;
        }

        private void butnCancel_Click(object sender, EventArgs e)
        {
            // The form has no control box, so this button and OK are the ways to close it.
            this.DialogResult = DialogResult.Cancel;
            
         }

       
    }
}
