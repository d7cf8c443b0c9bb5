/*
 * Creates one temp directory named from a prefix, the process id and the thread id, and deletes it
 * again on Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ZenraTra.General
{
	public class UniqueTempDir : IDisposable
	{
		public static string TempDirSignature
		{
			get
			{
				int iThreadId = Thread.CurrentThread.ManagedThreadId;
				int iProcessId = Process.GetCurrentProcess().Id;

				// Each id is padded to at least six digits: process 1234 and thread 7 give
				// 001234-000007.
				string s = String.Format("{0}-{1}", iProcessId.ToString("D6"), iThreadId.ToString("D6"));
				return s;
			}
		}

		private string _sPrefix;
		public string Prefix { get => _sPrefix; private set => _sPrefix = value; }

		private bool _bIsCreated;
		public bool IsCreated { get => _bIsCreated; private set => _bIsCreated = value; }

		private string _sCurrentTempDirPath;
		public string CurrentTempDirPath { get => _sCurrentTempDirPath; private set => _sCurrentTempDirPath = value; }

		public UniqueTempDir(string sPrefix)
		{
			if (String.IsNullOrEmpty(sPrefix)) throw new ArgumentNullException("sPrefix");
			Prefix = sPrefix.Trim();
		}

		public bool CurrentTempDirPathExists()
		{
			string sPath = CurrentTempDirPath;
			bool b = Directory.Exists(sPath);

			return b;
		}

		public void Create()
		{
			// One directory per instance: a second Create throws, and so does Create when another
			// instance on the same thread with the same prefix already made the directory.
			if (IsCreated) throw new ApplicationException("UniqueTempDir: temp dir already created");

			string sPath = MakeCurrentTempDirPath();
			if (Directory.Exists(sPath)) throw new ApplicationException("UniqueTempDir: temp dir already exists");

			Directory.CreateDirectory(sPath);

			CurrentTempDirPath = sPath;
			IsCreated = true;
		}

		public void Dispose() { ((IDisposable)this).Dispose(); }

		private string MakeCurrentTempDirPath()
		{
			string sTempRoot = Path.GetTempPath();

			// Prefix job gives job.001234-000007.tmp under the temp folder.
			string sDirname = String.Format("{0}.{1}.tmp", Prefix, TempDirSignature);

			string sPath = Path.Combine(sTempRoot, sDirname);
			return sPath;
		}

		void IDisposable.Dispose()
		{
			// Nothing is deleted unless Create succeeded and the directory is still there.
			if (!IsCreated) return;
			if (!Directory.Exists(CurrentTempDirPath)) return;

			FileUtilities.DeleteDirectory(CurrentTempDirPath, null);
			CurrentTempDirPath = null;
		}
	}
}
