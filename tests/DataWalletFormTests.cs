/*
 * Drives DataWalletForm through its menus, its public methods and the modal dialogs it opens,
 * against a sample wallet written to a temporary folder. Menu items are found by their text with
 * the ampersands removed. Dialogs are answered by a timer that Answer starts before the click that
 * opens them. FormsAppShell's static Arguments pass the wallet's path to the form's constructor,
 * so OpenSample sets them only around that call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaveTec.DataWallet;
using Xunit;
using ZenraTra.Forms;

namespace DataWallet.Tests
{
    public class DataWalletFormTests
    {
        static void Click(Form frm, string text)
        {
            MenuItem mi = Find(frm.Menu.MenuItems, text);
            Assert.NotNull(mi);
            mi.PerformClick();
        }

        static MenuItem Find(Menu.MenuItemCollection items, string text)
        {
            foreach (MenuItem mi in items)
            {
                // The search is depth-first, so the first match in menu order wins, whichever
                // submenu holds it.
                if (mi.Text.Replace("&", "") == text)
                    return mi;
                MenuItem found = Find(mi.MenuItems, text);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Answers the modal dialogs that a menu command shows next, one action each, in turn.
        /// </summary>
        static void Answer(params Action<Form>[] answers)
        {
            Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
            Form last = null;
            // A Windows Forms timer still ticks while ShowDialog's modal loop runs, so Answer must
            // be called before the click that blocks. It polls every 50 ms.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                // last keeps a dialog that is still open from taking a second action on a later
                // tick.
                if (dlg == null || dlg == last)
                    return;
                last = dlg;
                // The timer is disposed before the last action runs, so it never ticks with an
                // empty queue, where Dequeue would throw.
                if (queue.Count == 1)
                    timer.Dispose();
                queue.Dequeue()(dlg);
            };
            timer.Start();
        }

        static void Press(Form dlg, string text)
        {
            dlg.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
        }

        static void Type(Form dlg, string text)
        {
            dlg.Controls.OfType<TextBox>().First().Text = text;
            Press(dlg, "OK");
        }

        static string Cell(SafeSet ss, int row, int fld)
        {
            return ((SafeRow)ss.Rows[row]).FieldStrings[fld];
        }

        static DataWalletForm OpenSample(TempFolder tmp)
        {
            string path = tmp.File("sample.xdw");
            new SafeFileTests().CreateTestFile(path, null).Save(path);
            FormsAppShell<DataWalletForm>.Arguments = new[] { path };
            try
            {
                DataWalletForm frm = new DataWalletForm();
                frm.Show();
                return frm;
            }
            finally
            {
                // Reset in finally so that forms made later, in this test or in others, start with
                // no wallet.
                FormsAppShell<DataWalletForm>.Arguments = null;
            }
        }

        [Fact]
        public void StartsEmptyAndOpensTheWalletNamedOnTheCommandLine()
        {
            using (DataWalletForm frm = new DataWalletForm())
            {
                frm.Show();
                Assert.Empty(frm.Wallet.Sets);
                Assert.Null(frm.CurrentSet);
            }
            using (TempFolder tmp = new TempFolder())
            using (DataWalletForm frm = OpenSample(tmp))
            {
                Assert.Equal(2, frm.Wallet.Sets.Count);
                Assert.Equal("Web Site Accounts", frm.CurrentSet.Name);
                Assert.Contains("sample.xdw", frm.Text);
            }
        }

        [Fact]
        public void SavesAndOpensAnEncryptedWallet()
        {
            using (TempFolder tmp = new TempFolder())
            using (DataWalletForm frm = OpenSample(tmp))
            {
                string path = tmp.File("safe.xedw");
                frm.Wallet.PassPhrase = "correct horse";
                // Picks the BlackBox type by its menu item; after that, the saved file must not
                // contain the plain text jsample.
                Click(frm, "BlackBox");
                Assert.True(frm.SaveWallet(path));
                Assert.DoesNotContain("jsample", File.ReadAllText(path));

                Click(frm, "New");
                Assert.Empty(frm.Wallet.Sets);
                Assert.True(frm.OpenWallet(path, "correct horse"));
                Assert.Equal("jsample", Cell(frm.CurrentSet, 0, 1));

                // The test expects a .xdw path to be written as readable text even after BlackBox
                // was chosen.
                Assert.True(frm.SaveWallet(tmp.File("plain.xdw")));
                Assert.Contains("jsample", File.ReadAllText(tmp.File("plain.xdw")));
            }
        }

        [Fact]
        public void EditedRowsUndo()
        {
            using (TempFolder tmp = new TempFolder())
            using (DataWalletForm frm = OpenSample(tmp))
            {
                frm.SelectRow(0, 1);
                frm.SetRow(1, new[] { "ebay.com", "bidder", "pw" });
                Assert.Equal("bidder", Cell(frm.CurrentSet, 1, 1));
                Assert.True(frm.Wallet.Dirty);

                Click(frm, "Add Row");
                Assert.Equal(3, frm.CurrentSet.Rows.Count);
                // Add Row appends a row of placeholder texts and selects it, so CurrentRow becomes
                // 2.
                Assert.Equal("<new Password>", Cell(frm.CurrentSet, 2, 2));
                Assert.Equal(2, frm.CurrentRow);
                Click(frm, "Move Up");
                Assert.Equal("<new Password>", Cell(frm.CurrentSet, 1, 2));
                Click(frm, "Generate Password");
                Assert.NotEqual("<new URL Account>", Cell(frm.CurrentSet, 1, 0));

                // Each edit takes one undo step. The first three undo Generate Password, Move Up
                // and Add Row, which leaves 2 rows. The fourth reverts SetRow, after which nothing
                // is left to undo.
                Click(frm, "Undo");
                Click(frm, "Undo");
                Click(frm, "Undo");
                Assert.Equal(2, frm.CurrentSet.Rows.Count);
                Click(frm, "Undo");
                Assert.Equal("shopper01", Cell(frm.CurrentSet, 1, 1));
                Assert.False(frm.CurrentSet.Undoable());
            }
        }

        [Fact]
        public void FindsAndReplacesOneThenAll()
        {
            using (TempFolder tmp = new TempFolder())
            using (DataWalletForm frm = OpenSample(tmp))
            {
                DataWalletForm.WalletEnumerator we = new DataWalletForm.WalletEnumerator(frm);
                // Without Replace, Run returns null on a match and selects its set and row. The
                // first "1234" is in row 0 of Charge Cards and the next in row 1; searching
                // backward returns to row 0.
                we.TextSearch = "1234";
                Assert.Null(we.Run());
                Assert.Equal("Charge Cards", frm.CurrentSet.Name);
                Assert.Equal(0, frm.CurrentRow);
                Assert.Null(we.Run());
                Assert.Equal(1, frm.CurrentRow);
                we.Forward = false;
                Assert.Null(we.Run());
                Assert.Equal(0, frm.CurrentRow);

                we.Forward = true;
                we.TextSearch = "PASS";
                we.IgnoreCase = true;
                we.Replace = true;
                we.TextReplace = "secret";
                frm.SelectRow(0, -1);
                // Each Run makes one replacement: the first row's third field changes, while the
                // second row's still holds "password".
                Assert.Null(we.Run());
                Assert.Equal("mysecretword", Cell(frm.CurrentSet, 0, 2));
                Assert.Equal("Amazonpassword", Cell(frm.CurrentSet, 1, 2));
                we.TextSearch = "m";
                we.IgnoreCase = false;
                we.TextReplace = "M";
                frm.SelectRow(0, -1);
                // The case-sensitive "m" is found in the first row's first field and then in its
                // second, so a search moves along a row's fields before going on to the next row.
                Assert.Null(we.Run());
                Assert.Equal("userMail.com", Cell(frm.CurrentSet, 0, 0));
                Assert.Null(we.Run());
                Assert.Equal("jsaMple", Cell(frm.CurrentSet, 0, 1));

                we.TextSearch = @"(\d)\d+";
                we.RegExp = true;
                we.IgnoreCase = false;
                // "$1*" keeps each number's first digit and replaces the rest with one star. With
                // Multiple, every match is replaced in one Run, which returns a message starting
                // with the count, and the set and row selected beforehand stay selected.
                we.TextReplace = "$1*";
                we.Multiple = true;
                frm.SelectRow(1, 1);
                Assert.StartsWith("7 occurrence(s)", we.Run());
                SafeSet cards = frm.Wallet.FindSet("Charge Cards");
                Assert.Equal("2*", Cell(cards, 0, 2));
                Assert.Equal("8*", Cell(cards, 1, 4));
                Assert.Same(cards, frm.CurrentSet);
                Assert.Equal(1, frm.CurrentRow);

                we.Multiple = false;
                we.TextSearch = "nowhere";
                Assert.Equal("'nowhere' was not found.", we.Run());
            }
        }

        [Fact]
        public void NewWalletFromALaterTabAndSetsWithNoFields()
        {
            using (TempFolder tmp = new TempFolder())
            using (DataWalletForm frm = OpenSample(tmp))
            {
                frm.SelectRow(1, 0);
                Click(frm, "New");
                // With no sets, no tab is selected, even though a later tab was selected before
                // New.
                Assert.Equal(-1, ((TabControl)frm.Controls[0]).SelectedIndex);
                Assert.True(frm.OpenWallet(tmp.File("sample.xdw"), null));

                // New Set... opens two dialogs in turn, first for the set's name and then for its
                // field names; "a, ,b" gives a and b, with the blank entry dropped.
                Answer(dlg => Type(dlg, "Empty"), dlg => Type(dlg, "a, ,b"));
                Click(frm, "New Set...");
                Assert.Equal(new[] { "a", "b" }, frm.CurrentSet.FieldNames.Cast<string>());
                Click(frm, "Delete Field");
                Click(frm, "Delete Field");
                Click(frm, "Add Row");
                Assert.Equal(0, frm.CurrentRow);
                // With both fields deleted, these commands and the Excel export must still succeed
                // on a set whose row has no fields.
                foreach (string command in new[] { "Edit Cell...", "Generate Password", "Run" })
                    Click(frm, command);
                string msg;
                Assert.True(ExcelExport.ConvertSets(frm.Wallet, tmp.File("w.xlsx"), out msg), msg);
            }
        }

        [Fact]
        public void ContactsImportWithoutTheFolderTellsTheUser()
        {
            using (DataWalletForm frm = new DataWalletForm())
            {
                frm.Show();
                string caption = null;
                // Pressing Import in the first dialog leads to a second dialog, whose caption is
                // kept. With OUTLOOK_CONTACTS not naming a file, the contacts folder cannot be
                // reached and no set is added.
                Answer(dlg => Press(dlg, "Import"), dlg => { caption = dlg.Text; dlg.Close(); });
                Click(frm, "Import Outlook Contacts...");
                Assert.Equal("Import Contacts", caption);
                Assert.Empty(frm.Wallet.Sets);
            }
        }
    }
}
