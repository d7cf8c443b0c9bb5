/*
 * Exercises helper classes with one small case each: walkers over tree nodes and list cells,
 * control geometry, the debugger and file watcher, the monitor dialog, resources, barriers, error
 * reporting, the application shell and registry handling. Where a test changes shared state,
 * namely Scrutinizer's static popup delegate and the current user's registry, it restores that
 * state in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using QuaveTec.DataWallet;
using Xunit;
using ZenraTra.Forms;
using ZenraTra.General;
using Barrier = ZenraTra.General.Barrier;

namespace DataWallet.Tests
{
    public class TreeViewWalkerTests
    {
        static TreeNode N(string s, params TreeNode[] kids) { return new TreeNode(s, kids); }

        [Fact]
        public void NodeStackWalksOnAndEnds()
        {
            TreeView tv = new TreeView();
            TreeNode a = N("A", N("A1", N("A1a")), N("A2"));
            tv.Nodes.Add(a);
            tv.Nodes.Add(N("B"));
            NodeStack ns = new NodeStack(a);
            List<string> seen = new List<string>();
            // NodeStack starts below a and walks depth-first through a's subtree, then goes on to
            // the sibling B and returns null at the end. The cap of 10 only stops the loop should
            // it not end.
            for (TreeNode t; seen.Count < 10 && (t = ns.Next(CheckState.Indeterminate, true)) != null;)
                seen.Add(t.Text);
            Assert.Equal(new[] { "A1", "A1a", "A2", "B" }, seen);

            a.Nodes[1].Checked = true;
            // Asked for Checked nodes, the walker skips A1 and A1a and returns A2, the only
            // checked node.
            Assert.Equal("A2", new TreeViewWalker().Next(a, CheckState.Checked, true).Text);
        }
    }

    public class ListViewTests
    {
        [Fact]
        public void LVRowColStepsThroughCellsAndWritesThem()
        {
            ListView lv = new ListView();
            lv.View = View.Details;
            lv.Columns.Add("a"); lv.Columns.Add("b");
            lv.Items.Add(new ListViewItem(new[] { "1", "2" }));
            lv.Items.Add(new ListViewItem(new[] { "3", "4" }));
            LVRowCol rc = new LVRowCol(lv, 0, 0);
            List<string> values = new List<string>();
            // Iterate walks row by row: 1 and 2, then 3 and 4.
            foreach (BoundRowCol<ListViewLimiter> cell in rc.Iterate())
                values.Add(((LVRowCol)cell).Value);
            Assert.Equal(new[] { "1", "2", "3", "4" }, values);
            LVRowCol last = new LVRowCol(lv, new RowCol(1, 1));
            last.Value = "x";
            Assert.Equal("x", lv.Items[1].SubItems[1].Text);
            // Bump fails at the last cell, (1, 1).
            Assert.False(last.Bump());
            // Reading a row past the end throws rather than returning empty text.
            Assert.Throws<ApplicationException>(() => new LVRowCol(lv, 2, 0).Value);
            // A row added with its text only reads empty in the other column, and takes a value there.
            lv.Items.Add("5");
            LVRowCol bare = new LVRowCol(lv, 2, 1);
            Assert.Equal("", bare.Value);
            bare.Value = "6";
            Assert.Equal("6", lv.Items[2].SubItems[1].Text);
            Assert.Equal(0, lv.SideScrollOffset());
        }
    }

    public class ControlHelperTests
    {
        [Fact]
        public void VisibilityUsesTheClientArea()
        {
            using (Form f = new Form())
            {
                f.ClientSize = new Size(200, 100);
                Button b = new Button();
                b.Bounds = new Rectangle(10, 10, 50, 20);
                f.Controls.Add(b);
                Assert.True(TrigUtilities.IsEntirelyVisible(b));
                b.Left = f.ClientSize.Width - 45;
                // Left becomes 155, so the right edge at 205 passes the 200-pixel client width.
                Assert.False(TrigUtilities.IsEntirelyVisible(b));
                Line ln = new Line(0, 0, 3, 4);
                // A 3-4-5 triangle: the length is 5, compared to 9 decimal places.
                Assert.Equal(5.0, ln.Length, 9);
                // Reverse swaps the ends, so the new start is the old end, (3, 4).
                Assert.Equal(new Point(3, 4), ln.Reverse().Start);

                string p = Path.Combine("aaaa", "bbbb", "cccc", "file.txt");
                using (Graphics g = f.CreateGraphics())
                    Assert.EndsWith("file.txt", DisplayHelpers.TruncatePathText(g, f.Font, 80, p));
            }
        }

        class Counter : FormsDebugger
        {
            public Counter() : base("dwtest") { }
        }

        [Fact]
        public void DebuggerCountsMessages()
        {
            using (Counter d = new Counter())
            using (Button b = new Button())
            {
                // Messages are counted only while the debugger is active: two are counted with
                // Always, and none are added after Never.
                d.SetActive(FormsDebugger.EActive.Always);
                d.DebugDisplay(b, "one {0}", 1);
                d.DebugDisplay(b, "two");
                Assert.Equal(2, d.MessageCount);
                d.SetActive(FormsDebugger.EActive.Never);
                d.DebugDisplay(b, "three");
                Assert.Equal(2, d.MessageCount);
            }
        }

        class Watcher : FSWatcher
        {
            public Watcher(string path, bool sub) : base(null, path, "*.*", sub, System.IO.NotifyFilters.FileName) { }
            /// <summary>
            /// fsw is the FileSystemWatcher held by the base class; its IncludeSubdirectories shows
            /// whether the constructor's flag reached it.
            /// </summary>
            public bool Sub { get { return fsw.IncludeSubdirectories; } }
        }

        [Fact]
        public void WatcherReportsNewFilesAndHonoursSubdirectories()
        {
            using (TempFolder tmp = new TempFolder())
            {
                using (Watcher w = new Watcher(tmp.Path, true))
                    Assert.True(w.Sub);
                using (Watcher w = new Watcher(tmp.Path, false))
                {
                    Assert.False(w.Sub);
                    System.Threading.ManualResetEvent seen = new System.Threading.ManualResetEvent(false);
                    string name = null;
                    // Events arrive on another thread, so the test waits on an event for up to 10
                    // seconds. The name reported is relative to the watched folder.
                    w.ChangeNotify += (s, e) => { name = e.Name; seen.Set(); };
                    w.Enabled = true;
                    File.WriteAllText(tmp.File("new.txt"), "x");
                    Assert.True(seen.WaitOne(10000));
                    Assert.Equal("new.txt", name);
                }
            }
        }

        [Fact]
        public void MonitorDialogKeepsTheAdjustment()
        {
            ProcessorMonitor pm = new ProcessorMonitor();
            pm.ThreshholdAdjustment = 0.53f;
            using (FormMonitor fm = new FormMonitor(pm))
            {
                fm.Show();
                ((Button)fm.Controls.Find("butnOK", true)[0]).PerformClick();
                // OK with no change keeps 0.53.
                Assert.Equal(0.53f, fm.Monitor.ThreshholdAdjustment);
            }
            using (FormMonitor fm = new FormMonitor(pm))
            {
                fm.Show();
                TrackBar adj = (TrackBar)fm.Controls.Find("trackBarAdj", true)[0];
                adj.Value = adj.Minimum;
                ((Button)fm.Controls.Find("butnOK", true)[0]).PerformClick();
                // The track bar holds hundredths, so its Minimum reads back as Minimum / 100,
                // compared to 5 places.
                Assert.Equal(adj.Minimum / 100f, fm.Monitor.ThreshholdAdjustment, 5);
            }
        }

        [Fact]
        public void ResourcesAreFoundByName()
        {
            ResHelper rh = new ResHelper(typeof(FormImport).Assembly, "QuaveTec.DataWallet");
            using (Stream s = rh.GetResourceStream("FormImport.resources"))
                Assert.NotNull(s);
            // A missing resource gives null rather than an exception.
            Assert.Null(rh.GetResourceStream("Missing.resources"));
            // With no form open there is no default namespace, and the helper is still made.
            Assert.Null(new ResHelper(typeof(FormImport).Assembly, ResHelper.DefaultNamespace()).GetResourceStream("Missing.resources"));
            // 12 is the index of the space after "iexplore.exe", whose 12 characters fill indexes
            // 0 to 11.
            Assert.Equal(12, BrowserHelper.ScanForStringBreak("iexplore.exe -x"));
        }
    }

    public class BarrierManagerTests
    {
        [Fact]
        public void GuardsBlockAndRelease()
        {
            BarrierManager bm = new BarrierManager();
            using (bm.GuardSet(BarrierManager.EGuard.SelfEvent | BarrierManager.EGuard.Timer))
            {
                // Only the flags given to GuardSet are forbidden while the guard lives; FormEvent
                // stays allowed, and disposing the guard allows both flags again.
                Assert.True(bm.Forbidden(BarrierManager.EGuard.Timer));
                Assert.True(bm.Allowed(BarrierManager.EGuard.FormEvent));
            }
            Assert.True(bm.Allowed(BarrierManager.EGuard.SelfEvent | BarrierManager.EGuard.Timer));
            bm.Get(BarrierManager.EGuard.Modals).Allow(false);
            // Returns 1, for the one barrier, Modals, that was forbidden and had to be reset.
            Assert.Equal(1, bm.ResetBarriers());
            // Bit 20 is not a defined guard, so GuardList throws.
            Assert.Throws<ApplicationException>(() => bm.GuardList((BarrierManager.EGuard)(1 << 20)));

            UpdateBarrier ub = UpdateBarrier.GetBarrier(new ListView());
            using (new BarrierGuard(ub))
                Assert.True(ub.Forbidden);
            Assert.True(ub.Allowed);
            // Instance is one shared object.
            Assert.Same(WaitCursorBarrier.Instance, WaitCursorBarrier.Instance);
        }

        [Fact]
        public void ScrutinizerAndWrapperReportFailures()
        {
            string shown = null;
            Scrutinizer.MessageBoxDelegate old = Scrutinizer.PopupDelegate;
            // The static delegate is replaced so the message is captured without showing a box,
            // and it is restored in finally.
            Scrutinizer.PopupDelegate = (m, c) => { shown = m; return DialogResult.Cancel; };
            try
            {
                Assert.Equal(DialogResult.OK, Scrutinizer.ProcessException(null, "x"));
                Assert.Equal(DialogResult.Cancel, Scrutinizer.ProcessException(new Exception("a", new Exception("b")), "x"));
                // The inner exception's message follows in parentheses.
                Assert.Equal("a (b)", shown);
            }
            finally
            {
                Scrutinizer.PopupDelegate = old;
            }
            ExceptionWrapper w = new ExceptionWrapper(false);
            w.RunAction(() => { throw new Exception("c"); });
            // The wrapper catches the action's exception and keeps its message.
            Assert.Equal("c", w.ExceptionMessage);
        }
    }

    public class AppShellTests
    {
        public class ClosingForm : Form
        {
            /// <summary>
            /// Closing on Shown lets Run's message loop end at once.
            /// </summary>
            public ClosingForm() { Shown += (s, e) => Close(); }
        }

        class Instance : FormsAppInstance<ClosingForm>
        {
            protected override void EnableApplicationStyles() { }
        }

        [Fact]
        public void RunsAFormToItsEnd()
        {
            FormsAppShell<ClosingForm>.ReturnCode = 3;
            // Run returns the ReturnCode set before it, and MainForm is null afterward.
            Assert.Equal(3, FormsAppShell<ClosingForm>.Run());
            Assert.Null(FormsAppShell<ClosingForm>.MainForm);
            Instance fi = new Instance();
            // Run on an instance returns 0 and keeps the arguments it was given.
            Assert.Equal(0, fi.Run("Test", new[] { "a" }));
            Assert.Equal(new[] { "a" }, fi.Arguments);
        }
    }

    public class RegHandlerTests
    {
        [Fact]
        public void RegistersAndUnregistersADocumentApplication()
        {
            string exe = typeof(SafeFile).Assembly.Location;
            string exts = RegHandler.DocType.ExplorerFileExtKey;
            // Records whether the extension key existed before, so the cleanup removes it only if
            // the test created it.
            bool hadExts = Registry.CurrentUser.OpenSubKey(exts) != null;
            RegHandler.DocType none = new RegHandler.DocType(".dwnone", "DWTest.None", "none", 0, "DataWallet.exe");
            // Unregistering a class that was never registered still reports success.
            Assert.True(none.UnregisterDocumentClass());

            RegHandler.DocType dt = new RegHandler.DocType(".dwtest", "DWTest.Document", "test", 0, Path.GetFileName(exe));
            // "%1" stands for the document path in the shell open command, quoted so that paths
            // with spaces stay whole.
            RegHandler.DocumentApplication app = new RegHandler.DocumentApplication(exe, new[] { dt }, "\"%1\"");
            Assert.True(app.Register());
            try
            {
                Assert.True(app.ApplicationRegistered());
                Assert.True(app.DocumentsRegistered());
                Assert.Contains(exe, RegHandler.GetShellOpenCommand("DWTest.Document"));
                Assert.True(RegHandler.OpenWithAvailable(".dwtest"));
            }
            finally
            {
                // Unregistering in finally keeps the test entries out of the user's registry even
                // when an assertion fails.
                Assert.True(app.Unregister());
                if (!hadExts)
                    Registry.CurrentUser.DeleteSubKeyTree(exts, false);
            }
            Assert.False(app.DocumentsRegistered());
            Assert.False(app.ApplicationRegistered());
        }
    }
}
