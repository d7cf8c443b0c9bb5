/*
 * These tests drive the wallet's forms on the two-set sample from SafeFileTests.CreateTestFile:
 * the main form, the row and cell editors, printing, workbook import and the launching of URLs and
 * programs. Open loads a file's sets into a shown main form and sorts them through the menu, and
 * List reaches the list view of the selected tab. Call invokes non-public FormImport methods by
 * reflection. WaitForFile polls for output written by a launched process.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QuaveTec.DataWallet;
using Xunit;

namespace DataWallet.Tests
{
    public class WalletJobTests
    {
        static ListView List(DataWalletForm frm)
        {
            // This relies on control order: the form's first control must be the TabControl, and
            // the selected tab's first control must be the ListView.
            return (ListView)((TabControl)frm.Controls[0]).SelectedTab.Controls[0];
        }

        static DataWalletForm Open(SafeFile sf)
        {
            DataWalletForm frm = new DataWalletForm();
            frm.Show();
            // The form's own sets are cleared first, so the wallet holds exactly the file's sets.
            // The loop walks a copy of sf.Sets, so it does not depend on what AddSet does to that
            // list.
            frm.Wallet.Sets.Clear();
            foreach (SafeSet ss in sf.Sets.ToArray())
                frm.Wallet.AddSet(ss);
            // The menu is found by position (third top menu) and the item by its text, including
            // the '&' mnemonic. Both must match the form's menu.
            frm.Menu.MenuItems[2].MenuItems.Cast<MenuItem>().First(m => m.Text == "&Sort Sets").PerformClick();
            return frm;
        }

        [Fact]
        public void ColumnWidthsGoIntoTheSetAndTheFile()
        {
            using (TempFolder tmp = new TempFolder())
            using (DataWalletForm frm = Open(new SafeFileTests().CreateTestFile("w", null)))
            {
                Assert.Equal(120, List(frm).Columns[0].Width);
                Assert.Equal(120, frm.CurrentSet.ColumnSizes[0]);
                // Resizing a list column writes the new width into the current set's ColumnSizes,
                // with no separate save step.
                List(frm).Columns[1].Width = 77;
                Assert.Equal(77, frm.CurrentSet.ColumnSizes[1]);
                Assert.True(frm.SaveWallet(tmp.File("w.xdw")));
                // Reopening the saved file shows 77 again, so the width travels through the file.
                // A freshly opened wallet is clean, and any later width change marks it Dirty.
                Assert.True(frm.OpenWallet(tmp.File("w.xdw"), null));
                Assert.Equal(77, List(frm).Columns[1].Width);
                Assert.False(frm.Wallet.Dirty);
                List(frm).Columns[0].Width = 90;
                Assert.True(frm.Wallet.Dirty);
            }
        }

        [Fact]
        public void RowEditorShowsFieldNamesAndGivesTheEdits()
        {
            SafeSet ss = new SafeFileTests().CreateTestFile("w", null).FindSet("Charge Cards");
            using (FormEditRow fe = new FormEditRow((SafeRow)ss.Rows[0]))
            {
                fe.Show();
                // The field name is the only Label inside the first child of pnlEdit; for row 0 it
                // shows field 0's name.
                Label name = fe.Controls.Find("pnlEdit", true)[0].Controls[0].Controls.OfType<Label>().Single();
                Assert.Equal("Issuing Bank", name.Text);
                Assert.True(Drawing.DrawsText(name));
                Assert.False(fe.Dirty);
                // SetFieldText marks the editor Dirty, and Result returns the row's values with
                // the edit at index 1.
                fe.SetFieldText(1, "Amex");
                Assert.True(fe.Dirty);
                Assert.Equal("Amex", fe.Result()[1]);
            }
        }

        [Fact]
        public void CellEditorTakesPlainAndRichText()
        {
            SafeSet ss = new SafeFileTests().CreateTestFile("w", null).FindSet("Charge Cards");
            using (FormEditor fe = new FormEditor((SafeRow)ss.Rows[0], 1))
            {
                // EditText set before Show is what fills rtbxEdit.
                fe.EditText = "Visa";
                fe.Show();
                RichTextBox rtb = (RichTextBox)fe.Controls.Find("rtbxEdit", true)[0];
                Assert.Equal("Visa", rtb.Text);
                rtb.Text = "Amex";
                ((CheckBox)fe.Controls.Find("ckbxRtf", true)[0]).Checked = true;
                Assert.StartsWith(@"{\rtf", fe.EditText);
                fe.Close();
                Assert.True(fe.RtfText);
                Assert.Contains("Amex", fe.EditText);
            }
        }

        [Fact]
        public void PrintsOnePageASetForTheWallet()
        {
            SafeFile sf = new SafeFileTests().CreateTestFile("w", null);
            using (ListView lv = new ListView())
            {
                PrintSafe ps = new PrintSafe(sf, new PrintSafe.PrintParams(lv));
                // PreviewPrintController keeps pages in memory, so no printer is needed. The whole
                // file prints one page per set (2), a single set prints 1, and a fresh controller
                // keeps the second count separate.
                PreviewPrintController ppc = new PreviewPrintController();
                ps.PrintController = ppc;
                ps.Print();
                Assert.Equal(2, ppc.GetPreviewPageInfo().Length);
                ps = new PrintSafe((SafeSet)sf.Sets[0], new PrintSafe.PrintParams(lv));
                ps.PrintController = ppc = new PreviewPrintController();
                ps.Print();
                Assert.Single(ppc.GetPreviewPageInfo());
            }
        }

        [Fact]
        public void ImportsAWorkbookSheetAsASet()
        {
            using (TempFolder tmp = new TempFolder())
            {
                string book = tmp.File("book.xlsx");
                string msg;
                // The sample's sets are exported to book.xlsx first; msg is passed in so a failed
                // export shows its reason.
                Assert.True(ExcelExport.ConvertSets(new SafeFileTests().CreateTestFile("w", null), book, out msg), msg);
                using (FormImport fi = new FormImport())
                {
                    fi.Show();
                    Call(fi, "OpenNewWorkBook", book);
                    ListBox sheets = (ListBox)fi.Controls.Find("lbxSheets", true)[0];
                    // One sheet per exported set. Converting sheet 1 yields a set named after the
                    // sheet with the workbook's file name in parentheses.
                    Assert.Equal(2, sheets.Items.Count);
                    sheets.SelectedIndex = 1;
                    Call(fi, "ConvertSeletedSheet");
                    SafeSet ss = (SafeSet)fi.Export.Sets[0];
                    Assert.Equal("Charge Cards (book.xlsx)", ss.Name);
                    Assert.Equal("PIN", ss.FieldNames[4]);
                    Assert.Equal("Capitol One", ((SafeRow)ss.Rows[1]).FieldStrings[0]);
                    Assert.NotNull(fi.Icon);
                }
            }
        }

        static void Call(object o, string method, params object[] args)
        {
            // GetMethod with Instance and NonPublic finds only private or internal instance
            // methods. An unknown name makes Invoke throw on null, and the method's own exceptions
            // arrive wrapped in TargetInvocationException.
            o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        static string WaitForFile(string path)
        {
            // Waits up to 100 × 100 ms = 10 s for the file to appear, then 200 ms more so the
            // writer can finish. A file that never appears makes ReadAllText throw.
            for (int i = 0; i < 100 && !File.Exists(path); i++)
                Thread.Sleep(100);
            Thread.Sleep(200);
            return File.ReadAllText(path).Trim();
        }

        [Fact]
        public void OpensACellsUrlAndRunsACellsProgram()
        {
            using (TempFolder tmp = new TempFolder())
            {
                string program = tmp.File("program.sh");
                // The script writes "ran" into ran.txt, and chmod with ACCESSPERMS (0777) makes it
                // executable.
                File.WriteAllText(program, "#!/bin/sh\necho ran > " + tmp.File("ran.txt") + "\n");
                Mono.Unix.Native.Syscall.chmod(program, Mono.Unix.Native.FilePermissions.ACCESSPERMS);
                SafeFile sf = new SafeFileTests().CreateTestFile("w", null);
                ((SafeRow)sf.FindSet("Web Site Accounts").Rows[0]).SetField(0, "https://example.org/login");
                ((SafeRow)sf.FindSet("Web Site Accounts").Rows[1]).SetField(0, program);
                using (DataWalletForm frm = Open(sf))
                {
                    // The fourth top menu holds the row commands. CurrentField = 0 picks the field
                    // whose text is opened or run.
                    MenuItem row = frm.Menu.MenuItems[3];
                    frm.SelectRow(1, 0);
                    frm.CurrentField = 0;
                    row.MenuItems.Cast<MenuItem>().First(m => m.Text == "Open &URL").MenuItems
                        .Cast<MenuItem>().First(m => m.Text == "Firefox").PerformClick();
                    // The Firefox entry reaches the FirefoxHTML open command that Isolation.Init
                    // registered, whose script echoes the URL into BrowserLog.
                    Assert.Equal("https://example.org/login", WaitForFile(Isolation.BrowserLog));
                    // The second argument matches the row the test wrote to: row 0 holds the URL,
                    // row 1 the program path.
                    frm.SelectRow(1, 1);
                    row.MenuItems.Cast<MenuItem>().First(m => m.Text == "&Run").PerformClick();
                    Assert.Equal("ran", WaitForFile(tmp.File("ran.txt")));
                }
                // An .exe in a named folder is found there and its path given back.
                File.WriteAllText(tmp.File("tool.exe"), "");
                string sExe;
                bool bDocument;
                // The file is empty because only its name and folder matter. The method returns
                // true and gives the full path joined from the folder and name.
                Assert.True(ExecuteHelper.FindAssociatedExecutable("tool.exe", tmp.Path, out sExe, out bDocument));
                Assert.Equal(tmp.File("tool.exe"), sExe);
            }
        }
    }
}
