using System;
using System.Collections;
using System.Security.Cryptography;
using System.Windows.Forms;

using ZenraTra.Encryption;

namespace QuaveTec.DataWallet
{
	/// <summary>
	/// This class contains some basic tests of the safe file objects.
	/// It can create a file and serialize/deserialize it as a kind of
	/// integration test.
	/// </summary>
	public class SafeFileTests
	{
		/// <summary>
		/// void
		/// </summary>
		public SafeFileTests()
		{
		}

		/// <summary>
		/// Creates a safe file test object with a couple of data sets and
		/// some data.
		/// </summary>
		/// <param name="sfn">string (the file name)</param>
		/// <param name="spass">string (the pass phrase)</param>
		/// <returns>SafeFile (SafeFile object)</returns>
		public SafeFile CreateTestFile(string sfn, string spass)
		{
			// The path and pass phrase are only stored here, and nothing is written until Save is
			// called.
			SafeFile sfile = new SafeFile();

			sfile.FilePath = sfn;
			sfile.PassPhrase = spass;
			sfile.Title = "Test file for system verification";
			string[] asFields;
			SafeSet fieldSets;

			// Each set's field count comes from this array, so each row below fills exactly
			// indices 0 to 2 here and 0 to 4 for the card set.
			string[] sa = new string[3];
			sa[0] = "URL Account";
			sa[1] = "Userid";
			sa[2] = "Password";
			asFields = sa;
			fieldSets = sfile.AddSet("Web Site Accounts", asFields);

			sa = new string[5];
			sa[0] = "Issuing Bank";
			sa[1] = "Card Type";
			sa[2] = "Account Number";
			sa[3] = "Verify ID";
			sa[4] = "PIN";
			asFields = sa;
			SafeSet chargeSet = sfile.AddSet("Charge Cards", asFields);

			// AddRow sets the row's Parent to the set, so each new row belongs to the set it was
			// added to.
			SafeRow sr = fieldSets.AddRow();
			sr.Fields[0] = "usermail.com";
			sr.Fields[1] = "jsample";
			sr.Fields[2] = "mypassword";

			sr = fieldSets.AddRow();
			sr.Fields[0] = "amazon.com";
			sr.Fields[1] = "shopper01";
			sr.Fields[2] = "Amazonpassword";

			sr = chargeSet.AddRow();
			sr.Fields[0] = "U.S. Bank";
			sr.Fields[1] = "Visa";
			sr.Fields[2] = "232039842039203984";
			sr.Fields[3] = "1234";
			sr.Fields[4] = "6969";

			sr = chargeSet.AddRow();
			sr.Fields[0] = "Capitol One";
			sr.Fields[1] = "Mastercard";
			sr.Fields[2] = "23498349287492384";
			sr.Fields[3] = "1234";
			sr.Fields[4] = "8888";
			// Repair runs after all sets and rows exist so that every set and row carries its
			// parent reference before the file is returned.
			sfile.Repair();

			return sfile;
		}

		/// <summary>
		/// A basic test for serialization (to a file).
		/// </summary>
		/// <returns>void</returns>
		public void TestSerialization()
		{
			// This type is passed to each Load below, while each Save uses whatever EncryptionType
			// the file object holds at the time.
			Encryptor.EType edef = Encryptor.EType.RijndaelSafe;

			// These paths assume a c:\temp folder already exists and that the process can write
			// there.
			string sfn = @"c:\temp\sfTest0.xedw";
			string sfn2 = @"c:\temp\sfTest1.xedw";
			string sfn3 = @"c:\temp\sfTest0Clone.xedw";
			string sfn4 = @"c:\temp\sfTest0Encrypt.xedw";
			string sfn5 = @"c:\temp\sfTest0Decrypt.xdw";

			string spass = "ThisIsJustATest";

			SafeFile sfile = this.CreateTestFile(sfn, spass);

			// save and load file
			sfile.EncryptionType = Encryptor.EType.BlackBox;
			// sfTest0 is written with BlackBox and read back with the RijndaelSafe type, then
			// saved again to sfTest1 as a round trip.
			sfile.Save(sfn);
			SafeFile sfile2 = SafeFile.Load(sfn, spass, edef);
			sfile2.Save(sfn2);

			// test clone
			SafeFile sfile3 = (SafeFile)sfile.Clone();
			sfile.EncryptionType = Encryptor.EType.BlackBox;
			sfile3.Save(sfn3);

			// test clone file with encryption changes
			SafeFile sfile4 = sfile.CloneFile();
			sfile.EncryptionType = Encryptor.EType.BlackBox;
			sfile4.Save(sfn4);

			// test stripping encryption
			SafeFile sfile5 = SafeFile.Load(sfn4, sfile.PassPhrase, edef);
			// The pass phrase is set again on the loaded object before cloning, so the clone
			// carries the same pass phrase into its save.
			sfile5.PassPhrase = sfile.PassPhrase;
			SafeFile sfile6 = sfile5.CloneFile();
			// Basic is set on the clone only, so sfile5 keeps the type it was loaded with.
			sfile6.EncryptionType = Encryptor.EType.Basic;
			sfile6.Save(sfn5);

			return;
		}
	}

	/// <summary>
	/// This contains a very unsophisticated stack system used for tracking
	/// undo and redo operations.  It is probably too simple as it runs off an
	/// ArrayList but it is very inexpensive in space and hasn't produced
	/// performance problems in our testing.
	/// </summary>
	public class SafeStack
	{
		/// <summary>
		/// Index 0 holds the oldest entry and the last index holds the newest, which Pop returns
		/// first.
		/// </summary>
		System.Collections.ArrayList al = new ArrayList();
		int iMax = 10;

		/// <summary>
		/// void
		/// </summary>
		public SafeStack()
		{
		}

		/// <summary>
		/// Constructs with a particular max stack size.
		/// </summary>
		/// <param name="iMax"></param>
		public SafeStack(int iMax)
		{
			this.iMax = iMax;
		}

		/// <summary>
		/// Pushes a new object onto the undo stack for a particular SafeSet.
		/// </summary>
		/// <param name="obj"></param>
		public void Push(object obj)
		{
			// When the stack is full, the oldest entry is dropped so the newest iMax states are
			// kept.
			if (this.Count >= this.iMax)
			{
				al.RemoveAt(0);
			}
			al.Add(obj);
		}

		/// <summary>
		/// Pops an object off the undo stack.
		/// </summary>
		/// <returns></returns>
		public object Pop()
		{
			// An empty stack gives null, which PopUndo uses to detect that no undo is left.
			if (this.Count == 0)
				return null;

			object o = al[Count - 1];
			al.RemoveAt(Count - 1);
			return o;
		}

		/// <summary>
		/// Accessor to number of items on the undo stack.
		/// </summary>
		public int Count
		{
			get
			{
				return al.Count;
			}
		}

		/// <summary>
		/// Clears the stack.
		/// </summary>
		public void Clear()
		{
			al.Clear();
		}
	}
}
