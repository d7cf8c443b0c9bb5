/*
 * Formats debug messages that name a control and carry that control's running count, and emits
 * them only when the active mode allows. The first message decides, once, where output goes: to a
 * fresh numbered file in the temp folder when that control is sited in design mode, otherwise to
 * Trace. Disposing through IDisposable writes a closing banner and releases the file.
 */
using	System;
using	System.Text;
using	System.IO;
using	System.Diagnostics;
using	System.Collections;
using System.Windows.Forms;

namespace ZenraTra.Forms
{
	public class FormsDebugger : System.IDisposable
	{
		public enum EActive { Never, IfDebug, IfTrace, IfEither, IfBoth, Always };

		//
		// default settings
		//
		protected bool bDebug = true;
		protected bool bTrace = true;
		protected FileStream fsDebug = null;
		protected StreamWriter swDebug = null;
		protected bool bDebugDesignModeKnown = false;
		protected string sfnPrefix = null;
		protected string sfnDebug = null;
		/// <summary>
		/// With bDebug and bTrace at their default true, any mode but Never makes IsActive true.
		/// </summary>
		protected EActive eActive = EActive.IfTrace;
		protected int iMsg = 0;
		protected Hashtable hshCtl = new Hashtable();

		public FormsDebugger(string sfnPrefix)
		{
			if (sfnPrefix == null)
				sfnPrefix = "DbgOut";
			this.sfnPrefix = sfnPrefix;
		}

		public static string GetTempPath()
		{
			string s = System.IO.Path.GetTempPath();

			// Falls back to the tmp, then the temp, environment variable if the framework returns
			// an empty path.
			if (s == null || s.Length == 0)
				s = System.Environment.GetEnvironmentVariable("tmp");

			if (s == null || s.Length == 0)
				s = System.Environment.GetEnvironmentVariable("temp");

			return s;
		}

		private string GetDebugFileName(string sPath, string sExt)
		{
			if (sPath == null)
				sPath = GetTempPath();

			if (sExt == null)
				sExt = "txt";

			int iOut;

			// With the default prefix, tries DbgOut_dbgout_000.txt through DbgOut_dbgout_099.txt
			// and returns the first path that does not exist, or null when all 100 are taken.
			for (iOut = 0; iOut < 100; iOut++)
			{
				string s = string.Format("{0}_dbgout_{1:000}.{2}", sfnPrefix, iOut, sExt);
				s = System.IO.Path.Combine(sPath, s);

				if (!File.Exists(s))
					return s;
			}

			return null;
		}

		private string GetDebugFileName()
		{
			return GetDebugFileName(null, null);
		}

		public string DebugFileName
		{
			get { return sfnDebug; }
		}

		public void SetActive(EActive eAct)
		{
			eActive = eAct;
		}

		public bool IsActive
		{
			get
			{
				bool bActive = false;

				switch (eActive)
				{
					case EActive.Never:
						break;

					case EActive.Always:
						bActive = true;
						break;

					case EActive.IfBoth:
						bActive = bDebug && bTrace;
						break;

					case EActive.IfDebug:
						bActive = bDebug;
						break;

					case EActive.IfEither:
						bActive = bDebug || bTrace;
						break;

					case EActive.IfTrace:
						bActive = bTrace;
						break;
				}

				return bActive;
			}
		}

		public int MessageCount { get { return iMsg; } }

		public void ResetCounts()
		{
			// Only the per-control counts restart; MessageCount keeps its total.
			hshCtl = new Hashtable();
		}

		private int ControlMessageCount(Control ctl, bool bIncrement)
		{
			if (!hshCtl.ContainsKey(ctl))
				hshCtl[ctl] = 0;

			// Returns the count from before the increment, so a control's first message shows [0]
			// and its next shows [1].
			int iMsg = (int)hshCtl[ctl];

			if (bIncrement)
				hshCtl[ctl] = iMsg + 1;

			return iMsg;
		}

		public void DebugDisplay(Control ctl, string sFmt, params object[] oparms)
		{
			if (!IsActive)
				return;

			// Counts every message shown, across all controls.
			this.iMsg++;
			StringBuilder sb = new StringBuilder();

			// Requires a non-null control. Example header: "DbgOut debug: Button, btnOk [0]: ".
			sb.AppendFormat("{0} debug: {1}, {2} [{3}]: ", sfnPrefix,
				ctl.GetType().Name, ctl.Name, ControlMessageCount(ctl, true));

			sb.AppendFormat(sFmt, oparms);

			if (!bDebugDesignModeKnown)
			{
				try
				{
					// Set before the attempt, so a failure is not retried and output stays on
					// Trace. One such failure is a null name from GetDebugFileName, which makes
					// the FileStream constructor throw.
					bDebugDesignModeKnown = true;

					if (ctl.Site != null && ctl.Site.DesignMode)
					{
						sfnDebug = GetDebugFileName();
						fsDebug = new FileStream(sfnDebug, FileMode.Append, FileAccess.Write);
						swDebug = new StreamWriter(fsDebug);
						swDebug.WriteLine(string.Format("[{0}] ******************   DEBUG OUTPUT BEGUN  ******************",
							DateTime.Now));
					}
				}
				catch { }
			}

			if (swDebug != null)
			{
				string sPfx = string.Format("[{0}]", DateTime.Now);

				swDebug.Write(sPfx);
				swDebug.WriteLine(sb.ToString());
				// Flushing after each line keeps the file current even if the process ends without
				// disposing.
				swDebug.Flush();
				fsDebug.Flush();
			}
			else
				Trace.WriteLine(sb.ToString());
		}

		/// <summary>
		/// Explicit implementation, so it is reachable only through an IDisposable reference, such
		/// as a using statement.
		/// </summary>
		void System.IDisposable.Dispose()
		{
			if (swDebug != null)
			{
				swDebug.WriteLine(string.Format("[{0}] ******************  DEBUG OUTPUT ENDED ******************", DateTime.Now));
				swDebug.Flush();
				fsDebug.Flush();

				swDebug.Close();
				swDebug.Dispose();
				fsDebug.Dispose();

				swDebug = null;
				fsDebug = null;
			}
		}
	}
}
