/*
 * Runs an external program on a BackgroundWorker thread and reports its exit code, error message
 * and state once it ends. RunBatch builds a BatchRunner, attaches the caller's completion handler
 * and line callback, and starts the worker. DoWork calls Run, and Run calls Execute. Execute
 * starts the process, can drain its stdout and stderr on two thread-pool readers, waits for exit
 * or polls for cancellation, and collects the exit code. Run then maps that result onto State,
 * which other threads read through locked properties. GetFullPath resolves a bare name through
 * ExecutableFinder with its cache turned off.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;

namespace ZenraTra.General
{
    public static class BatchExecutor
    {
		//Needed to set window titles when calling into command line apps
		[DllImport("User32.dll", EntryPoint = "SetWindowText")]
		public static extern bool SetWindowText(IntPtr hwnd, String title);

        /// <summary>
        /// True when GetFullPath resolves the name, either as an existing file or through the PATH
        /// search.
        /// </summary>
        public static bool ExistsOnPath(String fileName)
        {
            return GetFullPath(fileName) != null;
        }

        public static string GetFullPath(string fileName)
        {
            // A name that exists relative to the current directory, or as an absolute path, is
            // returned in full without any search.
            if (File.Exists(fileName))
                return Path.GetFullPath(fileName);

            // With the cache off, every call searches afresh: first the current directory, then
            // each PATH entry, adding each PATHEXT extension when the name has none; null means
            // not found.
            var exeFinder = new ExecutableFinder() { UseCache = false };
            return exeFinder.Find(fileName);
        }

        /// <summary>
        /// Each instance runs one process. UseNoWindow, WindowTitle, Outputter and the worker flags
        /// must be set before the worker starts, because Execute reads them only at that point.
        /// </summary>
        public class BatchRunner : BackgroundWorker
        {
            public string FileName
            {
                get { return _sFilename; }
                private set { _sFilename = value; }
            }
            private string _sFilename;

            public string Arguments
            {
                get { return _sArguments; }
                private set { _sArguments = value; }
            }
            private string _sArguments;

            public string WorkingDirectory
            {
                get { return _sCurrentDirectory; }
                private set { _sCurrentDirectory = value; }
            }
            private String _sCurrentDirectory;

            public bool UseNoWindow
            {
                get { return _bUseNoWindow; }
                set { _bUseNoWindow = value; }
            }
            private Boolean _bUseNoWindow;

            public String WindowTitle
            {
                get { return _sWindowTitle; }
                set { _sWindowTitle = value; }
            }
            private String _sWindowTitle;

            /// <summary>
            /// Locked because Run writes it on the worker thread while callers may read it from
            /// another thread; it is -1 when the exit code could not be read.
            /// </summary>
            public int ExitCode
            {
                get { lock (this) { return _iExitCode; } }
                private set { lock (this) { _iExitCode = value; } }
            }
            private int _iExitCode = 0;

            public String ErrorMessage
            {
                get { lock (this) { return _sErrorMessage; } }
                private set { lock (this) { _sErrorMessage = value; } }
            }
            private String _sErrorMessage = null;

            /// <summary>
            /// Moves from Initial to Running when Run starts. It then becomes Completed for exit
            /// code 0, CompletedWithError for any other code (including -1 after an exception), or
            /// Canceled when Execute stopped the process on request.
            /// </summary>
            public EState State
            {
                get { lock (this) { return _eState; } }
                set { lock (this) { _eState = value; } }
            }
            private EState _eState = EState.Initial;
            public enum EState
            {
                Initial, Running, Completed, CompletedWithError, Canceled
            }
            /// <summary>
            /// bError is true for lines read from standard error. The callback runs on the
            /// thread-pool reader threads, so both streams may call it at the same time, and a
            /// handler that touches UI must marshal the call itself.
            /// </summary>
            public delegate void OutputLine(String sLine, bool bError);
            public OutputLine Outputter
            {
                get { return _dlgOutput; }
                set { _dlgOutput = value; }
            }
            private OutputLine _dlgOutput;

            /// <summary>
            /// Poll interval in milliseconds between cancellation checks, so a cancel takes effect
            /// up to about half a second after CancelAsync.
            /// </summary>
            private const int iMsWaitCancellation = 500;

            public BatchRunner(string sfn, string sargs, string sCurrDir = null)
                : base()
            {
                Outputter = null;
                State = EState.Initial;
                FileName = sfn;
                Arguments = sargs;
                WorkingDirectory = sCurrDir;
                ExitCode = 0;
                WindowTitle = null;
                ErrorMessage = null;
            }
            /// <summary>
            /// Setting e.Cancel makes RunWorkerCompletedEventArgs.Cancelled true for a canceled
            /// run, which RunWorkerCompleted handlers can test.
            /// </summary>
            internal void Run(object sender, DoWorkEventArgs e)
            {
                Run();
                e.Cancel = State == EState.Canceled;
            }
            /// <summary>
            /// Returns true when Execute caught no exception, whatever the exit code. The message
            /// and exit code are stored before the final State, so a reader that sees a final state
            /// finds both already filled in.
            /// </summary>
            internal bool Run()
            {
                State = EState.Running;
                String smsg;
                int iexit;
                bool bret = Execute(out iexit, out smsg);
                this.ErrorMessage = smsg;
                this.ExitCode = iexit;
                // A Canceled state set inside Execute is kept rather than being overwritten by the
                // exit-code outcome.
                if (State != EState.Canceled)
                    State = ((iexit == 0) ? EState.Completed : EState.CompletedWithError);
                return bret;
            }

            public delegate void AsyncOutputCaller(Process proc);

            /// <summary>
            /// Reads until end of stream, so the child never blocks on a full pipe. An exception thrown
            /// by the Outputter is swallowed for that line; one from reading ends the stream.
            /// </summary>
            private void ReadStdOutput(Process proc)
            {
                try
                {
                    while (true)
                    {
                        String sLine = proc.StandardOutput.ReadLine();
                        if (sLine == null)
                            break;

                        if (Outputter != null)
                        {
                            try
                            {
                                Outputter(sLine, false);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            private void ReadStdError(Process proc)
            {
                try
                {
                    while (true)
                    {
                        String sLine = proc.StandardError.ReadLine();
                        if (sLine == null)
                            break;

                        if (Outputter != null)
                        {
                            try
                            {
                                Outputter(sLine, true);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }        
            }

            /// <summary>
            /// Returns true with sMsg null when no exception occurs. Otherwise sMsg carries the
            /// exception message, and iExitCode stays -1 if the failure came before the exit code
            /// was read, for example when Process.Start throws because the file is not found.
            /// </summary>
            private bool Execute(out int iExitCode, out string sMsg)
            {
                sMsg = null;
                iExitCode = -1;
                Process proc = null;
                ProcessStartInfo procStartInfo = new ProcessStartInfo();
                try
                {
                    procStartInfo.Arguments = Arguments;
                    procStartInfo.FileName = FileName;
                    if (!string.IsNullOrEmpty(WorkingDirectory))
                        procStartInfo.WorkingDirectory = WorkingDirectory;

                    procStartInfo.CreateNoWindow = UseNoWindow;
                    // Shell execution must be off for redirection to work. Output is redirected
                    // only in no-window mode, so when a window is shown the Outputter receives
                    // nothing.
                    procStartInfo.UseShellExecute = false;
                    procStartInfo.RedirectStandardOutput = UseNoWindow;
                    procStartInfo.RedirectStandardError = UseNoWindow;

                    proc = Process.Start(procStartInfo);
                    // Throws if the process has already exited, which is no failure of the run.
                    try
                    {
                        proc.PriorityClass = ProcessPriorityClass.BelowNormal;
                    }
                    catch
                    {
                    }

                    IAsyncResult asyncStdOut = null;
                    IAsyncResult asyncStdErr = null;
                    // Both readers start before the wait on the process, so neither pipe fills up
                    // and stalls the child while this thread blocks.
                    if (UseNoWindow)
                    {
                        AsyncOutputCaller caller = new AsyncOutputCaller(ReadStdOutput);
                        AsyncOutputCaller callerErr = new AsyncOutputCaller(ReadStdError);
                        asyncStdOut = caller.BeginInvoke(proc, null, null);
                        asyncStdErr = callerErr.BeginInvoke(proc, null, null);
                    }
                    Thread.Sleep(0); // give process a chance to start up before we mess with it

					// if you call this prior to a process being fully running, it will blow the CPU holding up the app.
					//   it's a trade off that could introduce a long delay before the main window title is set,
					//   the pro is no CPU issue on the other end.
					//   the conscious choice was to not care too much
					if (!string.IsNullOrEmpty(WindowTitle))
					{
						BatchExecutor.SetWindowText(proc.MainWindowHandle, WindowTitle);
					}

                    // Only a cancellable worker polls; otherwise this thread blocks in WaitForExit
                    // until the child ends.
                    if (WorkerSupportsCancellation)
                    {
                        while (TestProcessAlive(proc))
                        {
                            Thread.Sleep(iMsWaitCancellation);
                            if (CancellationPending)
                            {
                                State = EState.Canceled;
                                // The child is ended, then its handle released. The ExitCode read
                                // after that throws, which leaves the exit code at -1 and sets a
                                // message.
                                try
                                {
                                    proc.Kill();
                                }
                                catch
                                {
                                }
                                proc.Close();
                                break;
                            }
                        }
                        // After a cancel the closed handle makes this test report not alive, so
                        // WaitForExit is skipped.
                        if (TestProcessAlive(proc))
                        {
                            proc.WaitForExit();
                        }
                    }
                    else
                    {
                        proc.WaitForExit();
                    }
                    iExitCode = proc.ExitCode;

                    Thread.Sleep(0); // some more time to exit, to force flush?

                    // Waits until both readers reach end of stream, so every output line has been
                    // passed to Outputter before Run returns and RunWorkerCompleted fires.
                    if (asyncStdErr != null)
                        asyncStdErr.AsyncWaitHandle.WaitOne();
                    if (asyncStdOut != null)
                        asyncStdOut.AsyncWaitHandle.WaitOne();
                }

                catch (Exception ex)
                {
                    sMsg = ex.Message;
                }

                // Reached after an exception as well, so the process object is closed in that case
                // too.
                if (proc != null)
                {
                    proc.Close();
                }
                return (sMsg == null);
            }
            private bool TestProcessAlive(Process proc)
            {
                bool bAlive = false;
                try
                {
                    // The process itself is asked, since its ID can outlive it; a closed handle
                    // throws and counts as not alive.
                    bAlive = !proc.HasExited;
                }
                catch
                {
                    bAlive = false;
                }
                return bAlive;
            }
        }
        /// <summary>
        /// Starts the run and returns at once. With bNoWindow (the default) output is captured line
        /// by line, and CancelAsync on the returned runner throws unless bSupportsCancellation is
        /// true. Example: RunBatch("cmd", "/c dir", null, onLine, onDone) passes each listing line
        /// to onLine and then calls onDone with Cancelled false.
        /// </summary>
        public static BatchRunner RunBatch(string sFileName, string sArguments, string sCurrentDirectory, BatchRunner.OutputLine dlgOutLine, RunWorkerCompletedEventHandler dlgDone, bool bSupportsCancellation = false, bool bNoWindow = true)
        {
            var run = new BatchRunner(sFileName, sArguments, sCurrentDirectory);
            if (dlgDone != null)
                run.RunWorkerCompleted += dlgDone;
            if (dlgOutLine != null)
                run.Outputter = new BatchRunner.OutputLine(dlgOutLine);

            run.UseNoWindow = bNoWindow;
            run.WorkerSupportsCancellation = bSupportsCancellation;

            RunBatch(run);

            return run;
        }
        /// <summary>
        /// RunWorkerAsync throws if this worker is already busy.
        /// </summary>
        public static void RunBatch(BatchRunner brun)
        {
            brun.WorkerReportsProgress = false;
            brun.DoWork += new DoWorkEventHandler(brun.Run);
            brun.RunWorkerAsync();
        }
    }
}
