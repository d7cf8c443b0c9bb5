/*
 * These tests exercise the wallet model without forms: saving and loading in each encryption type,
 * cloning and sorting sets, editing fields and rows, undo, and password generation. Each builds
 * the sample from SafeFileTests.CreateTestFile, whose "Web Site Accounts" and "Charge Cards" sets
 * supply the expected values. SafeStack and GenPassword are tested on their own.
 */
using System;
using System.IO;
using QuaveTec.DataWallet;
using Xunit;
using ZenraTra.Encryption;

namespace DataWallet.Tests
{
    public class WalletModelTests
    {
        /// <summary>
        /// A null pass builds the sample without a passphrase, and a string builds it with one.
        /// </summary>
        static SafeFile TwoSets(string pass)
        {
            return new SafeFileTests().CreateTestFile("w", pass);
        }

        [Theory]
        [InlineData(Encryptor.EType.Twofish)]
        [InlineData(Encryptor.EType.RijndaelSafe)]
        [InlineData(Encryptor.EType.BlackBox)]
        [InlineData(Encryptor.EType.Basic)]
        [InlineData(Encryptor.EType.NoneUseStraightXml)]
        public void EncryptedWalletRoundTripsInEveryType(Encryptor.EType type)
        {
            using (TempFolder tmp = new TempFolder())
            {
                string path = tmp.File("w.xedw");
                SafeFile sf = TwoSets("secret words");
                sf.EncryptionType = type;
                sf.Save(path);
                string text = File.ReadAllText(path);
                // Only NoneUseStraightXml leaves the sample value "Amazonpassword" readable in the
                // file; every other type must hide it.
                Assert.Equal(type == Encryptor.EType.NoneUseStraightXml, text.Contains("Amazonpassword"));

                // Twofish is passed as the type for every saved type and loading still succeeds,
                // so the type argument need not match the one used to save.
                SafeFile back = SafeFile.Load(path, "secret words", Encryptor.EType.Twofish);
                Assert.Equal(2, back.Sets.Count);
                SafeSet cards = back.FindSet("Charge Cards");
                Assert.Equal("8888", ((SafeRow)cards.Rows[1]).FieldStrings[4]);
                Assert.True(back.DecryptionSuccessful);
                Assert.False(back.Dirty);
                // CloneFile carries EncryptionType over to the copy.
                Assert.Equal(type, sf.CloneFile().EncryptionType);
                // A wrong passphrase makes Load return null rather than throw. Plain XML is
                // skipped because it has nothing to decrypt.
                if (type != Encryptor.EType.NoneUseStraightXml)
                    Assert.Null(SafeFile.Load(path, "wrong words", type));
            }
        }

        [Fact]
        public void PlainWalletRoundTrips()
        {
            using (TempFolder tmp = new TempFolder())
            {
                string path = tmp.File("w.xdw");
                SafeFile sf = TwoSets(null);
                sf.Title = "Mine";
                sf.Save(path);
                // Without a passphrase the file is bare XML, starting with its declaration.
                Assert.StartsWith("<?xml", File.ReadAllText(path));
                SafeFile back = SafeFile.Load(path, null, Encryptor.EType.Twofish);
                Assert.Equal("Mine", back.Title);
                // FileName keeps only the file's name, not its folder.
                Assert.Equal("w.xdw", back.FileName);
                Assert.Equal("jsample", ((SafeRow)back.FindSet("Web Site Accounts").Rows[0]).FieldStrings[1]);
            }
        }

        [Fact]
        public void TestSerializationRunsThrough()
        {
            using (TempFolder tmp = new TempFolder())
            {
                string cwd = Environment.CurrentDirectory;
                // TestSerialization writes into the current directory, so that directory points at
                // the temporary folder. The finally block restores it even when the test fails,
                // and the run must leave 5 files.
                Environment.CurrentDirectory = tmp.Path;
                try
                {
                    new SafeFileTests().TestSerialization();
                    Assert.Equal(5, Directory.GetFiles(tmp.Path).Length);
                }
                finally
                {
                    Environment.CurrentDirectory = cwd;
                }
            }
        }

        [Fact]
        public void SetsAddRemoveCloneAndSort()
        {
            SafeFile sf = TwoSets(null);
            SafeSet web = sf.FindSet("Web Site Accounts");
            // CloneSet returns a detached copy with no Parent until AddSet.
            SafeSet copy = sf.CloneSet(web);
            Assert.Null(copy.Parent);
            copy.Name = "Alpha";
            sf.AddSet(copy);
            ((SafeRow)copy.Rows[0]).SetField(0, "changed");
            Assert.Equal("usermail.com", ((SafeRow)web.Rows[0]).FieldStrings[0]);
            sf.Sort();
            Assert.Equal("Alpha", ((SafeSet)sf.Sets[0]).Name);
            sf.RemoveSet(web);
            Assert.Null(sf.FindSet("Web Site Accounts"));
            // Once a set is removed from the file, CloneSet rejects it with SafeException.
            Assert.Throws<SafeException>(() => sf.CloneSet(web));
        }

        [Fact]
        public void FieldsAddRenameDeleteAndReorder()
        {
            SafeSet ss = TwoSets(null).FindSet("Web Site Accounts");
            // AddField(0, ...) inserts after index 0: "Note" lands at index 1 with width 120, and
            // every row gets "" there.
            ss.AddField(0, "Note", 120);
            Assert.Equal(new object[] { "URL Account", "Note", "Userid", "Password" }, ss.FieldNames.ToArray());
            Assert.Equal(120, ss.ColumnSizes[1]);
            Assert.Equal("", ((SafeRow)ss.Rows[0]).FieldStrings[1]);
            ss.RenameField(1, "Notes");
            // Each entry names the old index to place at that position, so { 1, 0, 2, 3 } swaps
            // the first two fields together with their row values.
            ss.ReorderFields(new[] { 1, 0, 2, 3 });
            Assert.Equal("Notes", ss.FieldNames[0]);
            Assert.Equal("usermail.com", ((SafeRow)ss.Rows[0]).FieldStrings[1]);
            ss.DeleteField(0);
            Assert.Equal(3, ss.FieldCount);
            Assert.Equal(3, ss.ColumnSizes.Count);
            // Indices run 0 to FieldCount - 1, so with three fields, index 3 throws. A permutation
            // of the wrong length is also rejected.
            Assert.Throws<SafeException>(() => ss.DeleteField(3));
            Assert.Throws<SafeException>(() => ss.ReorderFields(new[] { 0, 1 }));

            // A rotation: the first column goes to the end.
            ss.ReorderFields(new[] { 1, 2, 0 });
            // Tracing the rotation: new[0] = old[1] = Userid, new[1] = old[2] = Password, new[2] =
            // old[0] = URL Account. Rows are reordered the same way.
            Assert.Equal(new object[] { "Userid", "Password", "URL Account" }, ss.FieldNames.ToArray());
            Assert.Equal(new[] { "jsample", "mypassword", "usermail.com" }, ((SafeRow)ss.Rows[0]).FieldStrings);

            // A row shorter than its set's fields keeps its values and takes the new field.
            ss.FieldNames.Add("PIN");
            // FieldNames.Add changes only the name list. SetField(3) then gives the shorter row
            // its fourth value.
            SafeRow row = (SafeRow)ss.Rows[0];
            row.SetField(3, "1234");
            Assert.Equal(new[] { "jsample", "mypassword", "usermail.com", "1234" }, row.FieldStrings);
            ss.FieldNames.RemoveAt(3);
            // After the name is removed, FieldStrings again reports three values, following the
            // set's field count.
            Assert.Equal(new[] { "jsample", "mypassword", "usermail.com" }, row.FieldStrings);
        }

        [Fact]
        public void RowsAddInsertSwapSortPurgeAndUndo()
        {
            SafeSet ss = TwoSets(null).FindSet("Web Site Accounts");
            // This saves the sample's two-row state as the oldest undo entry.
            ss.PushUndo();
            SafeRow r = ss.AddRow(0);
            for (int i = 0; i < ss.FieldCount; i++)
                r.SetField(i, ss.DummyFieldData(i));
            Assert.Equal("<new Userid>", ((SafeRow)ss.Rows[1]).FieldStrings[1]);
            r.SetField(0, "zzz.com");
            // Rows are usermail, zzz, amazon before the swap, and amazon, zzz, usermail after it.
            // Sort(0) then orders them ascending by field 0.
            ss.SwapRow(0, 2);
            Assert.Equal("amazon.com", ((SafeRow)ss.Rows[0]).FieldStrings[0]);
            ss.Sort(0);
            Assert.Equal(new[] { "amazon.com", "usermail.com", "zzz.com" },
                Array.ConvertAll(ss.Rows.ToArray(), o => ((SafeRow)o).FieldStrings[0]));
            // PurgeDummyData blanks placeholder values, so the zzz row's "<new Userid>" becomes
            // "".
            ss.PurgeDummyData();
            Assert.Equal("", ((SafeRow)ss.Rows[2]).FieldStrings[1]);
            ss.DeleteRow(2);
            // Swapping a row with itself and adding past the end both throw SafeException.
            Assert.Throws<SafeException>(() => ss.SwapRow(0, 0));
            Assert.Throws<SafeException>(() => ss.AddRow(5));

            // PopUndo returns the set after restoring a state. The first pop brings back three
            // rows, so an operation after PushUndo saved its own state. The second pop returns the
            // sample's two rows, and the stack is then empty.
            Assert.Same(ss, ss.PopUndo());
            Assert.Equal(3, ss.Rows.Count);
            Assert.Same(ss, ss.PopUndo());
            Assert.Equal(2, ss.Rows.Count);
            Assert.False(ss.Undoable());
            Assert.Null(ss.PopUndo());
        }

        [Fact]
        public void UndoKeepsTheNewestTenStates()
        {
            SafeStack stk = new SafeStack();
            // Twelve pushes leave Count at 10, while Pop still yields 11, the last value pushed.
            for (int i = 0; i < 12; i++)
                stk.Push(i);
            Assert.Equal(10, stk.Count);
            Assert.Equal(11, stk.Pop());
        }

        [Fact]
        public void GeneratedPasswordsFitTheRules()
        {
            string all = "";
            for (int i = 0; i < 200; i++)
            {
                // The limits 6 and 10 are both inclusive. Every password must also pass
                // ValidPassword and use only CharSet characters.
                string pw = GenPassword.Password(6, 10);
                Assert.InRange(pw.Length, 6, 10);
                Assert.True(GenPassword.ValidPassword(pw));
                Assert.All(pw, ch => Assert.Contains(ch, GenPassword.CharSet));
                all += pw + " ";
            }
            // Over 200 passwords, the longest length and the set's last character each show up.
            Assert.Contains(all.Split(' '), pw => pw.Length == 10);
            // Seeing CharSet's last character proves random picks reach the final index.
            Assert.Contains(GenPassword.CharSet[GenPassword.CharSet.Length - 1], all);
            // A set with a repeated character is rejected, and so is "abc".
            Assert.False(GenPassword.ValidCharSet("abcdefghijklmnopqrsa"));
            Assert.False(GenPassword.ValidCharSet("abc"));
            // Assert.Throws needs exactly Exception, not a derived type, when a set containing a
            // space is assigned.
            Assert.Throws<Exception>(() => GenPassword.CharSet = "a b");
        }
    }
}
