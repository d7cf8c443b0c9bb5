/*
 * Watches a directory (with subdirectories by default) through a FileSystemWatcher and forwards
 * each Changed, Created, Deleted and Renamed event to the ChangeNotify subscribers. The
 * constructor and both mask setters go through RecreateNotifier, which disposes the previous
 * watcher and builds a new one from the stored path, mask, subdirectory flag and filters, so those
 * fields are the state every rebuild reads. A new FileSystemWatcher starts with event raising off,
 * so callers set Enabled to true after construction and again after each mask change. When a
 * control is given, handlers are posted to that control's thread with BeginInvoke.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace ZenraTra.Forms
{
	public class FSWatcher : IDisposable
	{
		/// <summary>
		/// Same signature as FileSystemEventHandler; Renamed events arrive through it as
		/// RenamedEventArgs.
		/// </summary>
		public delegate void ChangeNotifyEvent(Object sender, FileSystemEventArgs e);

		public event ChangeNotifyEvent ChangeNotify = null;

		//
		// selective event option: bitmask ntfyFiltsDefault
		//
		//	FileName
		//  DirectoryName
		//  Size
		//  LastWrite
		//	CreationTime
		//
		protected const NotifyFilters ntfyFiltsDefault =
			NotifyFilters.FileName | NotifyFilters.DirectoryName |
			NotifyFilters.Size | NotifyFilters.LastWrite |
			NotifyFilters.CreationTime;

		//
		// notify only for filenames of this type
		//
		protected const string sFileNameMaskDefault = "*.*";

		public FSWatcher(string sPath)
			: this(null, sPath) { }

		public FSWatcher(Control ctrlInvoke, string sPath)
			: this(ctrlInvoke, sPath, "*.*", true, ntfyFiltsDefault) { }

		/// <summary>
		/// RecreateNotifier reads these fields on each rebuild, so they must be set before it runs,
		/// as the constructor does.
		/// </summary>
		protected bool bIncludeSubdirectories = true;
		protected Control ctrlInvoke = null;
		protected FileSystemWatcher fsw = null;
		protected string sFileNameMask = sFileNameMaskDefault;


		protected string sPath = null;
		protected NotifyFilters ntfyFilts = ntfyFiltsDefault;


		public FSWatcher(Control ctrlInvoke, string sPath, string sFilterNames, bool bIncludeSubdirectories, NotifyFilters ntfyflt)
		{
			this.ctrlInvoke = ctrlInvoke;
			this.bIncludeSubdirectories = bIncludeSubdirectories;
			this.ntfyFilts = ntfyflt;

			if (sFilterNames != null)
				this.sFileNameMask = sFilterNames;

			this.sPath = sPath;

			RecreateNotifier();
		}

		/// <summary>
		/// The setter pushes the value into the current watcher and then rebuilds it, which leaves
		/// event raising off until Enabled is set again.
		/// </summary>
		public NotifyFilters	FilterMask
		{
			set
			{
				this.ntfyFilts = value;

				fsw.NotifyFilter = ntfyFilts;

				RecreateNotifier();
			}
			get { return ntfyFilts; }
		}

		public string FileMask
		{
			set
			{
				sFileNameMask = value;
				// Rebuilding discards the old watcher, so Enabled reads false afterwards.
				RecreateNotifier();
			}
			get { return sFileNameMask; }
		}



		private void RecreateNotifier()
		{
			Reset();

			fsw = new FileSystemWatcher(sPath, sFileNameMask);

			//
			// filter for filename-masked files only (default is *.*)
			//
			fsw.Filter = sFileNameMask;

			//
			// we determine directory or file ourselves
			//
			fsw.IncludeSubdirectories = bIncludeSubdirectories;

			//
			// filter for bits in ntfyFilts
			//
			fsw.NotifyFilter = ntfyFilts;

			WireEvents();
		}

		private void RaiseChangeNotify(FileSystemEventArgs efsw)
		{
			if (ChangeNotify == null)
				return;

			Delegate[] ad = ChangeNotify.GetInvocationList();

			// Each handler is dispatched on its own: with a control, BeginInvoke queues it on that
			// control's thread and returns at once, so handlers run after this method returns;
			// without one, they run synchronously on the watcher's event thread.
			foreach (ChangeNotifyEvent cne in ad)
				if (ctrlInvoke != null)
					ctrlInvoke.BeginInvoke(cne, this, efsw);
				else
					cne(this, efsw);
		}

		public bool Enabled
		{
			set
			{
				if (Enabled != value)
				{
					//
					// if turning *off*, don't raise any filesystem messages
					// we're not equipped to handle right now anyway
					//
					fsw.NotifyFilter = value ? ntfyFilts : 0;

					fsw.EnableRaisingEvents = value;
				}
			}
			get
			{
				// False both when no watcher exists and when raising is off.
				return fsw != null && fsw.EnableRaisingEvents;
			}
		}

		public static string Explain(FileSystemEventArgs fsea)
		{
			StringBuilder s = new StringBuilder();

			s.AppendFormat("File system event '{0}': \"{1}\"",
				fsea.ChangeType.ToString(),
				fsea.FullPath);

			return s.ToString();
		}



		private void WireEvents()
		{
			// Unwiring first keeps each handler attached only once; removing a fresh delegate
			// instance works because delegates compare equal by target and method.
			UnwireEvents();

			fsw.Changed += new FileSystemEventHandler(OnChanged);
			fsw.Created += new FileSystemEventHandler(OnCreated);
			fsw.Deleted += new FileSystemEventHandler(OnDeleted);
			fsw.Renamed += new RenamedEventHandler(OnRenamed);
		}
		private void UnwireEvents()
		{
			fsw.Changed -= new FileSystemEventHandler(OnChanged);
			fsw.Created -= new FileSystemEventHandler(OnCreated);
			fsw.Deleted -= new FileSystemEventHandler(OnDeleted);
			fsw.Renamed -= new RenamedEventHandler(OnRenamed);
		}


		// Define the event handlers.
		private void OnChanged(object source, FileSystemEventArgs e)
		{
			RaiseChangeNotify(e);
		}

		private void OnRenamed(object source, RenamedEventArgs e)
		{
			RaiseChangeNotify(e);
		}

		private void OnDeleted(object source, FileSystemEventArgs e)
		{
			RaiseChangeNotify(e);
		}

		private void OnCreated(object source, FileSystemEventArgs e)
		{
			RaiseChangeNotify(e);
		}

		protected void Reset()
		{
			// Returns early when no watcher exists, so calling Dispose a second time does nothing.
			if (fsw == null)
				return;

			UnwireEvents();

			fsw.Dispose();
			fsw = null;
		}

		public void Dispose()
		{
			Reset();
		}
	}
}
