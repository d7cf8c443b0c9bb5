using System;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;

namespace ZenraTra.Forms
{
	/// <summary>
	/// Address functionality of the Windows Registry
	/// Properly handle registry Access security failures
	/// </summary>
	public static class RegHandler
	{
		//
		// given an application name, extension (like "iexplore.exe")
		// return the Default open command
		//
		public static string GetShellOpenCommandApplication(string sAppName)
		{
			string sSubKey = string.Format("Applications\\{0}", sAppName);

			return GetShellOpenCommand(sSubKey);
		}

		public static string GetShellOpenCommand(string sSubKey)
		{
			//
			// returns full command to start a file with the default
			// application, with "%1" in place of the filename
			//
			string sCommand = null;

			string sException = null;
			try
			{
				string sKeyHold = string.Format("{0}\\shell\\open\\command", sSubKey);

				// OpenSubKey returns null for a missing key. The call below then throws, and the
				// catch leaves the result null.
				RegistryKey rkApp = Registry.ClassesRoot.OpenSubKey(sKeyHold);

				//
				// this sometimes fails, just leave it null if the
				// query fails
				//
				sCommand = (string)rkApp.GetValue(null, null);
				rkApp.Close();
			}
			catch (Exception e)
			{
				// e.g. operation not permitted
				sException = e.Message;
			}

			return sCommand;
		}

		//
		// check one "Open With" location for an extension:
		// the Explorer FileExts override of the current user, or HKEY_CLASSES_ROOT,
		// each with either the OpenWithProgids or the OpenWithList key
		//
		private static bool OpenWithAvailableHelper(string sExt, bool bExplorer, bool bProgIds)
		{
			RegistryKey rk = null;
			string sKey = null;
			bool bFound = false;
			bool bCountValues = true;

			if (bExplorer)
			{
				sKey = DocType.ExplorerFileExtKeyDocOpenWith(sExt, bProgIds);
				rk = Registry.CurrentUser.OpenSubKey(sKey);
			}
			else
			{
				sKey = DocType.KeyNameOpenWith(sExt, bProgIds);
				rk = Registry.ClassesRoot.OpenSubKey(sKey);

				//
				// in HKEY_CLASSES_ROOT the OpenWithList entries are subkeys
				//
				bCountValues = bProgIds;
			}

			// The Explorer keys and OpenWithProgids list their entries as values. The
			// HKEY_CLASSES_ROOT OpenWithList lists them as subkeys.
			bFound = rk != null && (bCountValues ? rk.ValueCount : rk.SubKeyCount) > 0;

			if (rk != null)
				rk.Close();

			return bFound;
		}

		//
		// 1. ~/Hkey_Current_User/Software/Microsoft/Windows/CurrentVersion/Explorer/FileExts
		//		This is done for whom the file is already registered (extension is already known), by overriding
		//		the open command to use an application that better handles it.
		//
		// 2. ~/HKEY_Classes_Root/<ext>
		//		This is where the system itself keeps the Open With entries for the extension.
		//
		public static bool OpenWithAvailable(string sExtension)
		{
			bool bFound = false;

			string sException = null;
			try
			{
				//
				// check override list based on extension (e.g. ".bmp")
				//
				bFound = OpenWithAvailableHelper(sExtension, true, true);

				if (!bFound)
					bFound = OpenWithAvailableHelper(sExtension, true, false);

				//
				// if not found, try OpenWithAvailable from ClassesRoot
				// if the extension already has an application that
				// knows how to handle it, it's done in HKEY_CLASSES_ROOT
				//
				if (!bFound)
					bFound = OpenWithAvailableHelper(sExtension, false, true);

				//
				// if not found yet, try the OpenWithList of the
				// extension in ClassesRoot
				//
				if (!bFound)
					bFound = OpenWithAvailableHelper(sExtension, false, false);
			}
			catch (Exception e)
			{
				sException = e.Message;
			}

			return bFound;
		}

		//
		// open a registry key, returning null if access fails;
		// if Writable is set to true here, must use it for all write operations...
		//
		public static RegistryKey RegKeyOpenSafely(RegistryKey rkBase, string sSubKey, bool bWritable)
		{
			RegistryKey rk = null;

			try
			{
				rk = rkBase.OpenSubKey(sSubKey, bWritable);
			}
			catch
			{
				if (rk != null)
					rk.Close();
				rk = null;
			}

			return rk;
		}

		public static RegistryKey RegKeyCreateSafely(RegistryKey rkBase, string sSubKey)
		{
			RegistryKey rk = null;

			try
			{
				// An existing key is opened writable first, so it is reused rather than recreated.
				rk = RegHandler.RegKeyOpenSafely(rkBase, sSubKey, true);

				if (rk == null)
					rk = rkBase.CreateSubKey(sSubKey);
			}
			catch
			{
				if (rk != null)
					rk.Close();
				rk = null;
			}

			return rk;
		}

		/// <summary>
		/// Every failure is swallowed, including when the key is missing.
		/// </summary>
		public static void RegKeyDeleteSubTree(RegistryKey rkBase, string sSubKey)
		{
			try
			{
				rkBase.DeleteSubKeyTree(sSubKey);
			}
			catch
			{
			}
		}

		//
		// a small structure to manage a single file type
		public struct DocType
		{
			//
			// not visible... only used to identify
			//		file type for registration as "from us as default"
			//		file type for registration on "Open With" for context menu
			//
			const string sOpenWithProgids = "OpenWithProgids";
			const string sOpenWithList = "OpenWithList";

			public string sDocExt;
			public string sDocName;
			public string sDocComment;
			// index into the icon file (i.e. "MyApp.exe,1") to give icon path index
			public int iDocIconIndex;

			//
			// icon file relative to the exe folder, like "myapp.exe",
			// or "MyAppDocIcon.ico"
			public string sIconFile;

			public DocType(string sExt, string sName, string sComment, int iIndex, string sIconFile)
			{
				sDocExt = sExt;
				sDocName = sName;
				sDocComment = sComment;
				iDocIconIndex = iIndex;
				this.sIconFile = sIconFile;
			}

			public string IconPath(string sPathBase)
			{
				return Path.Combine(sPathBase, sIconFile);
			}

			public string IconPathIndex(string sPathBase)
			{
				string sPathUnindexed = IconPath(sPathBase);

				return string.Format("{0},{1}", sPathUnindexed, iDocIconIndex);
			}

			public bool AlreadyRegistered()
			{
				// don't register if already registered
				RegistryKey rkDocNameKey = RegHandler.RegKeyOpenSafely(Registry.ClassesRoot, sDocName, false);

				bool bAlreadyRegistered = rkDocNameKey != null;

				if (bAlreadyRegistered)
					rkDocNameKey.Close();

				return bAlreadyRegistered;
			}

			//
			// return sub-tree key based on whether 
			// sub-key should be "OpenWithProgids" or "OpenWithList"
			//
			public static string KeyNameOpenWith(string sExt, bool bProgIds)
			{
				return string.Format(@"{0}\{1}", sExt, bProgIds ? sOpenWithProgids : sOpenWithList);
			}

			public static string ExplorerFileExtKey
			{
				get
				{
					return @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts";
				}
			}

			public string ExplorerFileExtKeyDocOpenWith(bool bProgIds)
			{
				return ExplorerFileExtKeyDocOpenWith(sDocExt, bProgIds);
			}

			public static string ExplorerFileExtKeyDocOpenWith(string sExt, bool bProgIds)
			{
				return string.Format(@"{0}\{1}", ExplorerFileExtKey,
					KeyNameOpenWith(sExt, bProgIds));
			}



			/// <summary>
			/// The icon file is checked before any registry write, so a missing icon leaves the
			/// registry untouched. Other failures are rethrown to the caller. They are not returned
			/// as false.
			/// </summary>
			public bool RegisterDocumentClass(string sExePathFile)
			{
				// objective: 
				// register the document extension, its class, default icon and open command

				// Set Default Icon at:
				//   HKCR\<docName>\DefaultIcon				<iconfile>,<index>
				//   HKCR\<docName>\shell\open\command		"<exefile>" "%1"
				//

				RegistryKey rkDocType = null;
				RegistryKey rkDocClass = null;
				RegistryKey rkDocDefIcon = null;
				RegistryKey rkPopCmd = null;
				RegistryKey rkExplorer = null;
				bool bRetVal = false;

				try
				{
					// make sure the icon file exists
					string sExeDirectory = Path.GetDirectoryName(sExePathFile);

					string sIconPath = IconPath(sExeDirectory);

					if (!File.Exists(sIconPath))
						throw new ApplicationException("invalid document type icon path or missing file");

					string sIconPathIndex = IconPathIndex(sExeDirectory);

					//
					// these HKLM\SOFTWARE\Classes\..
					//
					rkDocType = RegHandler.RegKeyCreateSafely(Registry.ClassesRoot, sDocExt);

					if (rkDocType == null)
						throw new Exception("Registry access denied during create key");

					// The extension's default value names the class. Explorer follows it to
					// DefaultIcon and shell\open\command.
					rkDocType.SetValue(null, sDocName);

					rkDocClass = RegHandler.RegKeyCreateSafely(Registry.ClassesRoot, sDocName);
					rkDocClass.SetValue(null, sDocComment);

					//
					// sub keys for the class,
					// have the icon show up on the document with the filter index (usually 1)
					//
					rkDocDefIcon = RegHandler.RegKeyCreateSafely(rkDocClass, "DefaultIcon");
					rkPopCmd = RegHandler.RegKeyCreateSafely(rkDocClass, @"shell\open\command");

					//
					// set icon and class / open
					//
					rkDocDefIcon.SetValue(null, sIconPathIndex);

					// For "C:\App\a.exe" this gives "\"C:\App\a.exe\" \"%1\"". The quotes keep
					// paths with blanks intact.
					string sOpenCommand = string.Format("\"{0}\" \"%1\"", sExePathFile);
					rkPopCmd.SetValue(null, sOpenCommand);

					//
					// SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\FileExts\
					// <ext>\OpenWithProgids
					//
					// now remember this docType locally/selectively for the
					// Open With... on the right-click context menu
					//
					string sDocTypeMenu = ExplorerFileExtKeyDocOpenWith(true);

					rkExplorer = RegHandler.RegKeyCreateSafely(Registry.CurrentUser, sDocTypeMenu);
					// The value name is the class name, and its data of 0 is not read here. Its
					// presence is what lists the class under Open With.
					rkExplorer.SetValue(sDocName, 0, RegistryValueKind.DWord);

					bRetVal = true;
				}
				catch (Exception)
				{
					throw;
				}
				finally
				{
					if (rkDocType != null)
						rkDocType.Close();

					if (rkDocClass != null)
						rkDocClass.Close();

					if (rkDocDefIcon != null)
						rkDocDefIcon.Close();

					if (rkPopCmd != null)
						rkPopCmd.Close();

					if (rkExplorer != null)
						rkExplorer.Close();
				}

				return bRetVal;
			}



			public bool UnregisterDocumentClass()
			{
				bool bRetVal = false;

				try
				{
					//
					// ignore return values...
					//
					RegHandler.RegKeyDeleteSubTree(Registry.ClassesRoot, sDocExt);
					RegHandler.RegKeyDeleteSubTree(Registry.ClassesRoot, sDocName);

					RegistryKey rkExplorer = RegHandler.RegKeyOpenSafely(Registry.CurrentUser, ExplorerFileExtKey, true);

					//
					// wipe out all subkeys for this document type, where Explorer has any
					//
					if (rkExplorer != null)
					{
						RegHandler.RegKeyDeleteSubTree(rkExplorer, sDocExt);
						rkExplorer.Close();
					}

					bRetVal = true;
				}
				catch
				{
					bRetVal = false;
				}

				return bRetVal;
			}
		}

		//
		// registers an application's open command under
		// HKEY_CLASSES_ROOT\Applications together with its document types,
		// and removes that registration again
		//
		// it tries not to unregister documents already associated with the
		// given command, by checking only the first DocType item
		public class DocumentApplication
		{
			// Application command, no wrapping path
			protected string sExePathFile = null;

			// list of associated document types
			protected DocType[] aDocTypes = null;

			// optional args, default to "%1" for backwards compatibility
			protected string sArgs = null;

			// custom version requires a specific name and settings for each document type
			public DocumentApplication(string sExePathFile, DocType[] aDocTypes, string sArgs)
			{
				this.sArgs = sArgs;

				this.aDocTypes = aDocTypes;
				this.sExePathFile = sExePathFile;
			}

			// installed version uses the running executable and the given args
			public DocumentApplication(DocType[] aDocTypes, string sArgs)
				: this(Application.ExecutablePath, aDocTypes, sArgs) { }

			// installed version uses the running executable, and use command: "%1"
			public DocumentApplication(DocType[] aDocTypes)
				: this(Application.ExecutablePath, aDocTypes, "\"%1\"") { }

			protected string ApplicationKeyName()
			{
				// Only the file name is used, so "C:\App\a.exe" maps to "Applications\a.exe".
				string sApp = Path.GetFileName(sExePathFile);

				// ret: second subkey in HKEY_Classes_Root\Application...
				return string.Format("Applications\\{0}", sApp);
			}

			protected string ApplicationCommandKeyName()
			{
				string sKeyApp = ApplicationKeyName();

				// ret: final key for setting the open command: .../shell/open/command
				return string.Format("{0}\\shell\\open\\command", sKeyApp);
			}

			public bool Register()
			{
				// Only the command key is checked. An existing command returns true without
				// touching document types.
				if (this.ApplicationRegistered())
					return true;

				bool bSuccess = false;

				try
				{
					bool bRegisteredDocument = RegisterDocuments();

					if (bRegisteredDocument)
					{
						//
						// register the application's open command
						//
						string sKeyCommand = ApplicationCommandKeyName();
						// With the default args this is "\"C:\App\a.exe\" \"%1\"". A null sArgs
						// leaves nothing after the path.
						string sCommand = string.Format("\"{0}\" {1}", sExePathFile, sArgs);

						RegistryKey rkCommand = RegHandler.RegKeyCreateSafely(Registry.ClassesRoot, sKeyCommand);

						rkCommand.SetValue(null, sCommand, RegistryValueKind.String);
						rkCommand.Close();

						bSuccess = true;
					}
				}
				catch (Exception ex)
				{
					string s = ex.Message;
					//
					// clean up just the documents we tried to register for this invokation
					//
					UnregisterDocuments();
				}

				return bSuccess;
			}

			public bool Unregister()
			{
				bool bRetVal = false;

				try
				{
					if (DocumentsRegistered())
						UnregisterDocuments();

					//
					// now remove the rest of this application from the registry
					//
					string sKeyApp = ApplicationKeyName();

					//
					// still something to remove?
					//
					RegistryKey rkApp = RegHandler.RegKeyOpenSafely(Registry.ClassesRoot, sKeyApp, false);

					if (rkApp != null)
					{
						rkApp.Close();
						Registry.ClassesRoot.DeleteSubKeyTree(sKeyApp);
					}

					bRetVal = true;
				}
				catch (Exception)
				{
					bRetVal = false;
				}

				return bRetVal;
			}

			//
			// registers every document type that is not registered yet
			// NOTE: if a document type set to register fails, we do not mark this as a successful
			// application registration
			//
			protected bool RegisterDocuments()
			{
				//
				// tell caller whether it succeeded
				//
				bool bSuccess = true;

				try
				{
					//
					// GET EXE DIRECTORY
					//
					string sExeDirectory = Path.GetDirectoryName(sExePathFile);

					bool bFolderExists = Directory.Exists(sExeDirectory);

					if (!bFolderExists)
						throw new Exception("Register Documents: EXE path does not exist");

					// register new doc types, only if not registered yet
					foreach (DocType dt in aDocTypes)
						if (!dt.AlreadyRegistered())
							if (!dt.RegisterDocumentClass(sExePathFile))
								bSuccess = false;
				}
				catch (Exception ex)
				{
					string s = ex.Message;
					bSuccess = false;
				}

				return bSuccess;
			}

			public bool ApplicationRegistered()
			{
				string sKeyCommand = ApplicationCommandKeyName();

				RegistryKey rkApp = RegHandler.RegKeyOpenSafely(Registry.ClassesRoot, sKeyCommand, false);

				bool bRegistered = rkApp != null;

				if (rkApp != null)
					rkApp.Close();

				return bRegistered;
			}

			public bool DocumentsRegistered()
			{
				//
				// version EXE only
				//
				if (aDocTypes.Length == 0)
					return true;

				return aDocTypes[0].AlreadyRegistered();
			}

			protected void UnregisterDocuments()
			{
				//
				// removes every document type that is currently registered
				//
				foreach (DocType dt in aDocTypes)
					if (dt.AlreadyRegistered())
					{
						dt.UnregisterDocumentClass();
					}
			}
		}
	}
}
