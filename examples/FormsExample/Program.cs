/*
 * Runs a form whose Fill check box refills a list, and uses a BarrierManager guard to tell
 * selections made by code from selections made by the user. Fill sets SelectedIndex inside
 * GuardSet, so the SelectedIndexChanged event that this raises finds SelfEvent forbidden and
 * prints nothing, while a user's pick finds it allowed. Main stores the name and arguments in
 * FormsAppShell before Run, and the constructor reads them back from there.
 */
using System;
using System.Windows.Forms;
using ZenraTra.Forms;

namespace Examples
{
    /// <summary>
    /// ZenraTra.Forms example: a form run through FormsAppShell, whose check box fills a list
    /// while a BarrierManager guard keeps the list's own event from reacting. A number argument
    /// closes the window after that many seconds.
    /// </summary>
    public class FormsExample : Form
    {
        private readonly BarrierManager barriers = new BarrierManager();
        private readonly CheckBox check = new CheckBox();
        private readonly ListBox list = new ListBox();

        public FormsExample()
        {
            Text = FormsAppShell<FormsExample>.ApplicationName;
            check.Text = "Fill";
            check.Dock = DockStyle.Top;
            list.Dock = DockStyle.Fill;
            // The check box is added last, so it is docked first and takes the top strip before
            // the list fills the rest.
            Controls.Add(list);
            Controls.Add(check);
            check.CheckedChanged += (s, e) => Fill();
            list.SelectedIndexChanged += (s, e) =>
            {
                if (barriers.Allowed(BarrierManager.EGuard.SelfEvent))
                    Console.WriteLine("user picked {0}", list.SelectedItem);
            };
            string[] args = FormsAppShell<FormsExample>.Arguments;
            int seconds;
            if (args != null && args.Length > 0 && int.TryParse(args[0], out seconds))
            {
                Timer timer = new Timer();
                timer.Interval = seconds * 1000;
                // Checking the box runs Fill only if it was unchecked; after that the form closes.
                timer.Tick += (s, e) => { check.Checked = true; Close(); };
                timer.Start();
            }
        }

        private void Fill()
        {
            using (barriers.GuardSet(BarrierManager.EGuard.SelfEvent))
            {
                list.Items.Clear();
                for (int i = 1; i <= 3; i++)
                    list.Items.Add("item " + i);
                list.SelectedIndex = 0;
            }
            Console.WriteLine("filled {0} items without a selection event", list.Items.Count);
        }

        [STAThread]
        public static int Main(string[] args)
        {
            FormsAppShell<FormsExample>.ApplicationName = "Forms Example";
            FormsAppShell<FormsExample>.Arguments = args;
            return FormsAppShell<FormsExample>.Run();
        }
    }
}
