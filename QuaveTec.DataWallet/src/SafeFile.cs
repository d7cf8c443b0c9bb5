/*
 * Holds a titled list of SafeSet entries and saves it as XmlSerializer output, optionally
 * encrypted as one block with a pass phrase through Encryptor. Load reads the file text and
 * decrypts it when a pass phrase is given. LoadXml then deserializes the text and passes the file
 * to each set's Repair. Save repairs, sets the verify string, serializes, encrypts and writes. A
 * dirty flag shared with the sets drives the modification stamp, and clearing it clears every
 * set's flag. ISafeUndoable declares push, pop, test and clear operations for undo.
 */
#region using

using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Collections;

using ZenraTra.Encryption;

#endregion

namespace QuaveTec.DataWallet
{
	/// <summary>
	/// Creates an encrypted data wallet safe file
	/// </summary>
	public class SafeFile : ICloneable
	{
		private string sPassPhrase;
		private string sFilePath;
		private bool bLoaded = false;

		/// <summary>
		/// Save writes this only for encrypted files and null otherwise. DecryptionSuccessful
		/// accepts either known constant, so older encrypted files still verify.
		/// </summary>
		private string sVerifyString;
		protected static readonly string SafeFileVerifyStringOld = "SafeFile Version 0.0 Copyright Pat Example";
		public static readonly string SafeFileVerifyString = "SafeFile Version 1.0 Copyright Bratarex and Pat Example";

		[XmlIgnore]
		public string VerifyString
		{
			get {return sVerifyString;}
		}

		[XmlIgnore]
		public bool IsEncrypted
		{
			// An empty pass phrase counts as unencrypted, so Encrypt, Decrypt and Save pass the
			// text through unchanged.
			get {return PassPhrase != null && PassPhrase.Length > 0;}
		}

		[XmlIgnore]
		public bool DecryptionSuccessful
		{
			get {return sVerifyString == SafeFileVerifyString || sVerifyString == SafeFileVerifyStringOld;}
		}

		private string sTitle;
		public static readonly DateTime DateVoid = new DateTime(1980, 1, 1);

		public static bool IsEncryptedExtension(string sFilePath)
		{
			// The extension is lowercased first, so ".XEDW" also matches; a path without an
			// extension yields "" and false.
			return Path.GetExtension(sFilePath).ToLower() == EncryptedExtension;
		}

		public DateTime DateModified
		{
			get {return dtModified;}
			set {dtModified = value;}
		}


		public string Title
		{
			get {return sTitle;}
			set {sTitle = value; Dirty = true;}
		}

		public static string EncryptedExtension
		{
			get {return ".xedw";}
		}

		public static string UnencryptedExtension
		{
			get {return ".xdw";}
		}

		[XmlIgnore]
		public string FileName
		{
			get {return Path.GetFileName(sFilePath);}
		}

		[XmlIgnore]
		public string FilePath
		{
			get { return sFilePath;}
			set {sFilePath = value;}
		}
		/// <summary>
		/// This static counter is shared by all instances and grows on every construction,
		/// including the construction XmlSerializer does on load and the one in CloneFile.
		/// </summary>
		private static int iNewCount = 0;

		public SafeFile()
		{
			sVerifyString = SafeFileVerifyString;
			// The pre-increment runs before both strings are built, so the first wallet gets "New
			// Data Wallet (1)" and "NewWallet1.xdw".
			sTitle = "New Data Wallet (" + ++iNewCount + ")";
			sFilePath = "NewWallet" + iNewCount + UnencryptedExtension;
		}

		[XmlIgnore]
		public string PassPhrase
		{
			get {return sPassPhrase;}
			set {sPassPhrase = value; Dirty = true;}
		}


		ArrayList alstSets = new ArrayList();
		/// <summary>
		/// Starts true so a new wallet counts as unsaved.
		/// </summary>
		bool bDirty = true;

		Encryptor.EType eEncType = Encryptor.EType.Twofish;
		/// <summary>
		/// DateVoid stays here until SetStamp runs on a loaded file.
		/// </summary>
		DateTime dtModified = DateVoid;

		[XmlIgnore]
		public Encryptor.EType EncryptionType
		{
			get {return eEncType;}
			set {eEncType = value;}
		}

		public void SetStamp()
		{
			// Stamping only after loading keeps the setters that run during deserialization from
			// overwriting the stored DateModified.
			if (bLoaded)
				DateModified = DateTime.Now;
		}

		public SafeSet AddSet(string sSetName, string[] sFields)
		{
			SafeSet sset = new SafeSet(sSetName, sFields);
			sset.Parent = this;
			alstSets.Add(sset);
			Dirty = true;
			return sset;
		}
		public SafeSet AddSet(SafeSet sset)
		{
			sset.Parent = this;
			alstSets.Add(sset);
			Dirty = true;
			return sset;
		}

		public void RemoveSet(SafeSet sset)
		{
			// ArrayList.Remove ignores a set that is not in the list, but Parent is still cleared.
			alstSets.Remove(sset);
			sset.Parent = null;
			Dirty = true;
		}
		public SafeSet FindSet(string sSetName)
		{
			// The Sets setter can store null, hence this check.
			if (alstSets == null)
				return null;
			foreach (SafeSet sset in alstSets)
			{
				if (sset.Name == sSetName)
					return sset;
			}
			return null;
		}

		public void ClearUndo()
		{
			foreach  (SafeSet sset  in alstSets)
			{
				sset.ClearUndo();
			}
		}

		public SafeSet CloneSet(SafeSet sset)
		{
			if (sset.Parent != this)
				throw new SafeException("cannot clone set from different safe file");

			// The clone is detached; the caller must pass it to AddSet to attach it to a file.
			SafeSet ssetClone = (SafeSet) sset.Clone();
			ssetClone.Parent = null;
			return ssetClone;
		}


		public string Encrypt(string sClear)
		{
			if (!IsEncrypted)
				return sClear;
			// A new Encryptor is built per call, so a changed EncryptionType or pass phrase
			// applies to the next call.
			Encryptor enc = new Encryptor(eEncType, sPassPhrase);
			return enc.Encrypt(sClear);
		}

		public string Decrypt(string sDark)
		{
			if (!IsEncrypted)
				return sDark;
			Encryptor enc = new Encryptor(eEncType, sPassPhrase);
			return enc.Decrypt(sDark);
		}
		[XmlElement(typeof(SafeSet))]
		public ArrayList Sets
		{
			get {return alstSets;}
			set {alstSets = value; Dirty = true;}
		}

		protected class FileSorter : IComparer
		{
			private SafeFile sf = null;

			public FileSorter(SafeFile sf)
			{
				this.sf = sf;
			}
	
			int IComparer.Compare(Object x, Object y)
			{
				SafeSet sx = (SafeSet) x;
				SafeSet sy = (SafeSet) y;
				// Orders sets by Name, ignoring case.
				return String.Compare(sx.Name, sy.Name, true);
			}	
		}

		public void Sort()
		{

			FileSorter fs = new FileSorter(this);
			alstSets.Sort(fs);
			Dirty = true;
		}

		public void Repair()
		{
			foreach(SafeSet sset in alstSets)
			{
				sset.Repair(this);
			}
		}

		public static SafeFile Load(string sFileExisting, string sPassPhrase, Encryptor.EType eEncType)
		{
			TextReader tr = new StreamReader(sFileExisting);
			string sLoadIn = tr.ReadToEnd();
			tr.Close();

			// Any non-null pass phrase, even "", takes the decrypt path here. A null result from
			// Decrypt makes Load return null instead of a file.
			bool bEncrypted = (sPassPhrase != null);

			if (bEncrypted)
			{
				Encryptor enc = new Encryptor(eEncType, sPassPhrase);

				sLoadIn = enc.Decrypt(sLoadIn, "<?xml version=\"1.0\"");
				if (sLoadIn == null)
					return null;
			}

			SafeFile sfl = LoadXml(sLoadIn);
			// With bLoaded false, the PassPhrase setter below marks the file dirty without
			// stamping DateModified.
			sfl.bLoaded = false;
			sfl.PassPhrase = sPassPhrase;
			sfl.FilePath = sFileExisting;
			if (!bEncrypted)
			{
				// Unencrypted files are saved with a null verify string, so it is filled in here
				// for DecryptionSuccessful to report true.
				sfl.sVerifyString = SafeFileVerifyString;
			}
			sfl.EncryptionType = eEncType;
			// Going from dirty to clean clears every set's Dirty flag, then stamping is enabled
			// again.
			sfl.Dirty = false;
			sfl.bLoaded = true;
			return sfl;
		}
		public static SafeFile LoadXml(string sXml)
		{
			StringReader sr = new StringReader(sXml);

			XmlTextReader xmltr = new XmlTextReader(sr);
			XmlSerializer xs = new XmlSerializer(typeof(SafeFile));
			Object o = xs.Deserialize(xmltr);
			xmltr.Close();
			sr.Close();
			SafeFile sfl = (SafeFile) o;
			sfl.Repair();
			sfl.Dirty = false;
			sfl.bLoaded = true;
			return sfl;
		}

		public void Save(string sFileNew)
		{

			sFilePath = sFileNew;
			Repair();
			// must write this after repair, since repair will load it fron crypting
			sVerifyString = IsEncrypted ? SafeFileVerifyString : null;
			StringWriter sw = new StringWriter();
			XmlSerializer xs = new XmlSerializer(typeof(SafeFile));

			XmlTextWriter xmltw = new XmlTextWriter(sw);
			// Only plain XML is indented; other types serialize compactly before encryption.
			if (EncryptionType == Encryptor.EType.NoneUseStraightXml)
			{
				xmltw.Formatting = Formatting.Indented;
				xmltw.Indentation = 2;
			}
			xs.Serialize(xmltw, this);

			string sToSave = sw.ToString(); 

			sw.Close();
			xmltw.Close();

			if (IsEncrypted)
				sToSave = Encrypt(sToSave);

			// StreamWriter replaces any existing file at the path.
			TextWriter tw = new StreamWriter(sFilePath);
			tw.Write(sToSave);
			tw.Flush();
			tw.Close();
			Dirty = false;
		}

		[XmlIgnore]
		public bool Dirty
		{
			set
			{
				bool bWasDirty = bDirty;
				bDirty = value;
				// Only a change from true to false reaches the sets; setting false again does
				// nothing.
				if (bDirty)
				{
					SetStamp();
				}
				else if (bWasDirty && !bDirty)
				{
					// this clears undo buffers after a save
					foreach (SafeSet sset in alstSets)
					{
						sset.Dirty = false;
					}
				}

			}
			get 
			{
				if (bDirty)
					return bDirty;

				// When the file's own flag is clear, the first dirty set latches it to true and
				// stamps the time, so later reads return at once.
				foreach (SafeSet sset in alstSets)
				{
					if (sset.Dirty)
					{
						if (!bDirty)
						{
							bDirty = true;
							SetStamp();
						}
						return true;
					}
				}
				return false;
			}
		}

		public bool IsAutomationReady
		{
			get
			{
				// Both a non-empty pass phrase and a non-empty path are required.
				if (PassPhrase == null)
					return false;
				if (PassPhrase.Length == 0)
					return false;
				if (FilePath == null)
					return false;
				if (FilePath.Length == 0)
					return false;
				return true;
			}
		}

		/// <summary>
		/// deep clone, not to be confused with clone set
		/// </summary>
		/// <returns></returns>
		public SafeFile CloneFile()
		{
			// The new instance takes a fresh counter number and default names, which are then
			// overwritten. The PassPhrase and Title setters leave the clone dirty. DateModified is
			// not copied, so the clone keeps DateVoid, and AddSet makes the clone the parent of
			// each copied set.
			SafeFile sfClone = new SafeFile();
			sfClone.PassPhrase = PassPhrase;
			sfClone.sFilePath = FilePath;
			sfClone.Title = Title;
			sfClone.EncryptionType = EncryptionType;
			sfClone.sVerifyString = VerifyString;
			foreach (SafeSet sset in alstSets)
			{
				sfClone.AddSet((SafeSet) sset.Clone());
			}
			sfClone.Repair();
			return sfClone;
		}
		public object Clone()
		{
			return CloneFile();
		}
	}

	public interface ISafeUndoable
	{
		void PushUndo();
		object PopUndo();
		bool Undoable();
		void ClearUndo();
	}
}
