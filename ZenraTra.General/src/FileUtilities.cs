// ============================================================================
// FileUtilities.cs
//
// FileUtilities class and variations thereof.

using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace ZenraTra.General
{
	/// <summary>
	/// Provides general file and directory services.
	/// </summary>
	public static class FileUtilities
	{
		/// <summary>
		/// Static class services.
		/// </summary>
		public static DateTime DateVoid { get { return GeneralDefaults.DateVoid; } }

		/// <summary>
		/// Verfies that the specified path actually exists. Directory and file paths
		/// are distinguished by bDirectory.
		/// </summary>
		/// <param name="sPathTest">Path to be tested. May include environment variables</param>
		/// <param name="bDirectory">True for directory test, false for file test</param>
		/// <param name="sFullPath">Resolved environment variables and full path out</param>
		public static bool VerifyFilePath(string sPathTest, bool bDirectory, out string sFullPath)
		{
			// Cleared first so callers never see a stale path on the blank-input return; a null or
			// whitespace path always returns false with a null full path.
			sFullPath = null;
			if (string.IsNullOrWhiteSpace(sPathTest))
				return false;

			// Expand (possible) environment variables in sPathTest
			string sExpandedPath = Environment.ExpandEnvironmentVariables(sPathTest);
			// A relative path is resolved against the process's current directory, so the same
			// input can verify differently after a directory change.
			sFullPath = Path.GetFullPath(sExpandedPath);
			return (bDirectory ?
				Directory.Exists(sFullPath)
				: File.Exists(sFullPath));
		}

		/// <summary>
		/// Operates like the Directory.RecursiveDeletemethod, but sets all read-only
		/// attributes prior to the deletion.
		/// </summary>
		/// <param name="sDir">Directory to be deleted</param>
		/// <returns>True for success, false for error, with error</returns>
		public static bool TryDeleteDirectory(string sDir, out string sMsg)
		{
			bool bSuccess = false;
			sMsg = null;
			try
			{
				// Any exception from the recursive delete, including a partial failure midway, is
				// reported as false with its message; content already removed stays removed.
				DeleteDirectory(sDir);
				bSuccess = true;
			}
			catch (Exception e)
			{
				bSuccess = false;
				sMsg = e.Message;
			}
			return bSuccess;
		}

		/// <summary>
		/// Operates like File.Delete, but removes readonly attributes first
		/// </summary>
		public static bool TryDeleteFile(string sFile, out string sMsg)
		{
			bool bSuccess = false;
			sMsg = null;
			try
			{
				// Read-only files are handled inside DeleteFile; a missing directory or locked
				// file ends up here as false with a message.
				DeleteFile(sFile);
				bSuccess = true;
			}
			catch (Exception e)
			{
				bSuccess = false;
				sMsg = e.Message;
			}
			return bSuccess;
		}

		/// <summary>
		/// Returns a new FileInfo for the specified file name. False returned if
		/// error with msg.
		/// </summary>
		public static bool TryGetFileInfo(string sFile, out FileInfo fi, out string sMsg)
		{
			fi = null;
			bool bSuccess = false;
			sMsg = null;
			try
			{
				// Constructing a FileInfo does not touch the disk, so success here means only that
				// the path string was accepted, not that the file exists.
				fi = new FileInfo(sFile);
				bSuccess = true;
			}
			catch (Exception e)
			{
				bSuccess = false;
				sMsg = e.Message;
			}
			return bSuccess;
		}

		/// <summary>
		/// Creates sPath directory only if it does not already exist. Returns
		/// true of the directory exists upon return, false if a failure to create occurred,
		/// with error.
		/// </summary>
		public static bool TryCreateDirectoryIf(string sPath, out string sMsg)
		{
			sMsg = null;
			// The existence check is repeated by nothing else, so a directory that appears between
			// this check and creation is still accepted by CreateDirectory.
			if (Directory.Exists(sPath))
				return true;

			return TryCreateDirectory(sPath, out sMsg);
		}

		/// <summary>
		/// Returns true if kite directory exists, false if unable by error
		/// </summary>
		public static bool TryCreateDirectory(string sPath, out string sMsg)
		{
			bool bSuccess = false;
			sMsg = null;
			try
			{
				Directory.CreateDirectory(sPath);
				bSuccess = true;
			}
			catch (Exception e)
			{
				sMsg = e.Message;
				bSuccess = false;
			}
			return bSuccess;
		}

		/// <summary>
		/// Returns most recent creation/access/write information on the specified file. 
		/// An exception is thrown if the file does not exist.
		/// </summary>
		public static DateTime MostRecentModification(string sFileName)
		{
			FileInfo fi = new FileInfo(sFileName);
			DateTime dtVoid = DateVoid;
			// A creation time equal to the void date is treated as unset, falling back to last
			// access; likewise a void write time falls back to creation.
			if (fi.CreationTime == dtVoid)
				return fi.LastAccessTime;
			else if (fi.LastWriteTime == dtVoid)
				return fi.CreationTime;
			else
				return (fi.CreationTime > fi.LastWriteTime) ?
							fi.CreationTime : fi.LastWriteTime;
		}

		/// <summary>
		/// Returns true if sFileNew is newer than sFileCurrent
		/// </summary>
		public static bool IsFileNewer(string sFileNew, string sFileCurrent)
		{
			bool bNewer = true;
			try
			{
				// Either file missing or unreadable makes the result true, so a failure to compare
				// always favours treating the new file as newer.
				bNewer = (MostRecentModification(sFileNew) > MostRecentModification(sFileCurrent));
			}
			catch
			{
				bNewer = true;
			}
			return bNewer;
		}

		/// <summary>
		/// Returns true if the specified paths are the same. Takes into account
		/// case-insensitivity, but assumes that paths have been completely resolved.
		/// </summary>
		public static bool IsSamePath(string spa, string spb)
		{
			// The third argument makes the comparison case-insensitive; no normalisation is done,
			// so "C:\a" and "C:\a\" compare unequal.
			return (0 == string.Compare(spa, spb, true));
		}

		/// <summary>
		/// Returns true if the first specified path is a base path to the second
		/// </summary>
		public static bool IsSubFolder(string sBaseFolder, string sPath)
		{
			if (!Path.IsPathRooted(sPath) || !Path.IsPathRooted(sBaseFolder))
				return false;
			else if (0 != string.Compare(sBaseFolder, 0, sPath, 0, sBaseFolder.Length, true))
				return false;
			else
			{
				char chSep = Path.DirectorySeparatorChar;
				// Requiring a separator after the prefix stops "C:\data" matching "C:\database";
				// equal lengths count the folder as its own subfolder, and a base ending in a
				// separator already has one.
				bool bSep = (sPath.Length == sBaseFolder.Length || sPath[sBaseFolder.Length] == chSep
					|| sBaseFolder[sBaseFolder.Length - 1] == chSep);
				return bSep;
			}
		}
	
		/// <summary>
		/// Returns a path based on the source path but where the source base path has
		/// been replaced by the output base
		/// </summary>
		public static string ConvertPath(string sSourcePath, string sSourceBase, string sOutputBase)
		{
			Stack<string> stkPath = new Stack<string>();
			string sPather = sSourcePath;
			string sSrcScan = sOutputBase;
			// Walks up from the source path one name at a time, stacking each name, until the base
			// is reached; e.g. source C:\a\b\c with base C:\a stacks c then b.
			// A base ending in a separator matches the folder without it.
			while (!FileUtilities.IsSamePath(sPather, sSourceBase) &&
				!FileUtilities.IsSamePath(sPather + Path.DirectorySeparatorChar, sSourceBase))
			{
				stkPath.Push(Path.GetFileName(sPather));
				sPather = Path.GetDirectoryName(sPather);
				// Stops at the root or when no parent remains, so a source outside the base is
				// rebuilt in full beneath the output base.
				if (string.IsNullOrEmpty(sPather))
				{
					break;
				}
			}
			// sPath has all relative base
			while (stkPath.Count > 0)
			{
				// Names are popped in root-to-leaf order, so the example above yields output\b\c.
				sSrcScan = Path.Combine(sSrcScan, stkPath.Pop());
			}
			return sSrcScan;
		}

		/// <summary>
		/// Returns true if the directory does not exist or is empty, false otherwise
		/// </summary>
		public static bool DirectoryEmpty(string sPath)
		{
			// A missing directory counts as empty.
			if (!Directory.Exists(sPath))
				return true;
			string[] rgFiles = Directory.GetFiles(sPath);
			string[] rgFolders = Directory.GetDirectories(sPath);
			return rgFiles.Length == 0
					&& rgFolders.Length == 0;
		}

		/// <summary>
		/// Returns a list of all the elements (files or directories) within the specified path.
		/// </summary>
		public static List<string> GetDirectoryElements(string sPath, bool bDirs, bool bSort = true)
		{
			List<string> vs = new List<string>();
			try
			{
				// A missing directory gives an empty list rather than an exception.
				if (Directory.Exists(sPath))
				{
					string[] rgElements = bDirs ?
						Directory.GetDirectories(sPath)
						: Directory.GetFiles(sPath);
					vs = rgElements.ToList<string>();
					if (bSort)
						vs.Sort(StringComparer.InvariantCultureIgnoreCase);
				}
			}
			catch  // unauthorized directory access
			{
				vs.Clear();
			}
			return vs;
		}

		/// <summary>
		/// Returns a filtered list of all the elements (files or directories) within the specified path.
		/// </summary>
		public static List<string> GetDirectoryElements(string sPath, bool bDirs,
			string sSearchPattern, SearchOption srchOptions = SearchOption.TopDirectoryOnly,
			bool bSort = true)
		{
			List<string> vs = new List<string>();
			try
			{
				if (Directory.Exists(sPath))
				{
					string[] rgElements = bDirs ?
						Directory.GetDirectories(sPath, sSearchPattern, srchOptions)
						: Directory.GetFiles(sPath, sSearchPattern, srchOptions);
					vs = rgElements.ToList<string>();
					if (bSort)
						vs.Sort(StringComparer.InvariantCultureIgnoreCase);
				}
			}
			catch  // unauthorized directory access
			{
				vs.Clear();
			}
			return vs;
		}

		public static bool IsDirectoryAccessible(string sPath)
		{
			bool bAccessError = false;
			try
			{
				// Returns true only when the directory exists and its subdirectories can be
				// listed; a missing directory gives false.
				if (Directory.Exists(sPath))
				{
					string[] rgDirs = Directory.GetDirectories(sPath);
					bAccessError = true;
				}
			}
			catch // unauthorized directory access
			{
				bAccessError = false;
			}
			return bAccessError;
		}

		/// <summary>
		/// Recursively sets all folder and file attributes to normal prior to their
		/// respective deletions. Must be done prior to deletion operations on folders
		/// and files containing read-only attributes.
		/// </summary>
		public static void SetAttributesNormal(string sPath)
		{
			// Subfolders are handled depth-first before this folder's files; folder attributes
			// themselves are not changed here.
			List<string> rgFolders = GetDirectoryElements(sPath, true, true);
			List<string> rgFiles = GetDirectoryElements(sPath, false, true);
			rgFolders.ForEach((string sDir) => SetAttributesNormal(sDir));
			rgFiles.ForEach((string sDFile) => SetFileAttributesNormal(sDFile));
		}

		/// <summary>
		/// Sets the specified file's attributes to normal.
		/// </summary>
		public static void SetFileAttributesNormal(string sFile)
		{
			FileInfo fi = new FileInfo(sFile);
			fi.Attributes = FileAttributes.Normal;
		}

		/// <summary>
		/// Sets the specified directory's attributes to normal.
		/// </summary>
		public static void SetDirectoryAttributesNormal(string sPath)
		{
			DirectoryInfo di = new DirectoryInfo(sPath);
			di.Attributes = FileAttributes.Normal;
		}

		/// <summary>
		/// Deletes the specified file. Its attributes are first set to normal,
		/// preventing errors due to read-only settings.
		/// </summary>
		public static void DeleteFile(string sFile)
		{
			// The read-only attribute must be cleared first or File.Delete fails on a read-only
			// file.
			SetFileAttributesNormal(sFile);
			System.IO.File.Delete(sFile);
		}

		/// <summary>
		/// Recursively deletes the specified directory. All directory and file
		/// attributes are first set to normal, preventing errors dues to read-only settings.
		/// The directory is destroyed and do not exist upon return.
		/// </summary>
		public static void DeleteDirectory(string sDir)
		{
			// The top folder's attributes are cleared before its contents are walked.
			SetDirectoryAttributesNormal(sDir);
			DeleteDirectory(sDir, null);
		}

		/// <summary>
		/// Callback delegate for DeleteDirectory operations
		/// </summary>
		public delegate void DeleteDirectoryCallback(bool bBeforeDeletion, string sPath);

		/// <summary>
		/// Recursively deletes the specified directory, calling back with directory
		/// deletion information from there. All directory and file
		/// attributes are first set to normal, preventing errors dues to read-only settings.
		/// The directory is destroyed and do not exist upon return.
		/// </summary>
		public static void DeleteDirectory(string sPath, DeleteDirectoryCallback ddc)
		{
			// Contents go first so every nested file and folder is made writable before the
			// recursive Directory.Delete removes the tree.
			ClearDirectory(sPath, ddc);
			if (ddc != null)
				ddc(true, sPath);
			SetDirectoryAttributesNormal(sPath);
			Directory.Delete(sPath, true);
			if (ddc != null)
				ddc(false, sPath);
		}

		/// <summary>
		/// Clears the specified directory of all its files and subdirectories.
		/// The directory itself is left intact, allowing purging of any directory
		/// contents of files and subdirectories.
		/// </summary>
		public static void ClearDirectory(string sPath, DeleteDirectoryCallback ddc=null)
		{
			List<string> rgFolders = GetDirectoryElements(sPath, true, true);
			List<string> rgFiles = GetDirectoryElements(sPath, false, true);
			// Files are deleted before subfolders; each subfolder recursion clears its own
			// contents before removing itself.
			foreach (string sFile in rgFiles)
			{
				if (ddc != null)
					ddc(true, sFile);
				DeleteFile(sFile);
				if (ddc != null)
					ddc(false, sFile);
			}
			foreach (string sDir in rgFolders)
			{
				// Needs to have recursion
				DeleteDirectory(sDir, ddc);
			}
		}

		/// <summary>
		/// Builds base + prefix + index + extension in the same folder; e.g. "C:\x\log.txt" with
		/// index 3 gives "C:\x\log.3.txt". A negative index gives null.
		/// </summary>
		public static string GetIndexedFileName(string sfnFile, int idx,
				string sPrefix = ".")
		{
			if (idx < 0)
				return null;

			string sDir = Path.GetDirectoryName(sfnFile);
			string sBaseName = Path.GetFileNameWithoutExtension(sfnFile);
			string sExt = Path.GetExtension(sfnFile);
			string sjFile = string.Format("{0}{1}{2}{3}",
				sBaseName, sPrefix, idx++, sExt);
			string sFNew = Path.Combine(sDir, sjFile);
			return sFNew;
		}

		/// <summary>
		/// Iterates over successive index-appended file names until a non-existing file
		/// name is found.
		/// </summary>
		public static string FindFreeIndexedFileName(string sfnPathFile,
				string sPrefix = ".")
		{
			// The original name is returned unchanged when it is still free.
			if (!File.Exists(sfnPathFile))
				return sfnPathFile;

			int idxFile = 0;
			do
			{
				string sfnNew = GetIndexedFileName(sfnPathFile, idxFile++, sPrefix);
				if (!File.Exists(sfnNew))
					return sfnNew;
			}
			while (idxFile < 100); // Don't search until the end of enumeration

			return null;
		}
	} // End of class FileUtilities
} // End of namespace ZenraTra.General
