using System;
using System.Windows.Forms;
using System.Threading;
using ZenraTra.General;

namespace ZenraTra.Forms
{
    /// <summary>
    /// Static class for running a Windows Forms UI application.
    /// </summary>
    public static class FormsAppShell<TForm>
        where TForm : Form, new()
    {
        #region Private data members

        /// <summary>
        /// Main form - the main window of the application.
        /// </summary>
        private static TForm _mainForm = null;

        /// <summary>
        /// Name of the application - used when displaying an fatal error.
        /// </summary>
        private static string sAppName = "Forms Application";

        /// <summary>
        /// Return code from the application - used to return status information
        /// </summary>
        private static int iReturnCode = 0;

        /// <summary>
        /// Run never reads or sets this.
        /// </summary>
        private static string[] asArgs = null;

        #endregion

        #region Public properties

        /// <summary>
        /// Main form - the main window of the application.
        /// </summary>
        public static TForm MainForm
        {
            get { return _mainForm; }
        }

        /// <summary>
        /// Name of the application - used when displaying an fatal error.
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                return sAppName;
            }
            set
            {
                sAppName = value;
            }
        }

        /// <summary>
        /// Return code from the application - used to return status information
        /// </summary>
        public static int ReturnCode
        {
            get
            {
                return iReturnCode;
            }
            set
            {
                iReturnCode = value;
            }
        }

        public static string[] Arguments
        { get { return asArgs; } set { asArgs = value; } }

        #endregion

        #region Public methods

        /// <summary>
        /// Runs the main form of the application and returns the return code.
        /// </summary>
        public static int Run()
        {
            // Both calls must come before any window is created, so they precede constructing
            // TForm.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // add exception handling to the application
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            // Routes UI-thread exceptions to Application_ThreadException. This must also be set
            // before the form is created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            try
            {
                // Exceptions from the constructor land in the catch and are shown as fatal. Run
                // still returns ReturnCode afterwards.
                _mainForm = new TForm();
                Application.Run(_mainForm);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
            finally
            {
                // The form is disposed even after a failure; it is still null if its constructor
                // threw. MainForm reads null once Run returns.
                if (_mainForm != null)
                    _mainForm.Dispose();
                _mainForm = null;
            }
            return ReturnCode;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// This handles all unhandled UI exceptions for the application while it is running.
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ShowException(e.Exception);
            // After one unhandled UI exception the application closes instead of carrying on.
            Application.Exit();
        }

        /// <summary>
        /// This shows the exception information in a message box.
        /// </summary>
        private static void ShowException(Exception ex)
        {
            // Gives the exception type, the messages from FormatableException.ExtractMessages, the
            // source, and then the stack trace on a new line.
            string sMessage = String.Format("Exception '{0}' occurred: {1} (source '{2}')\r\n{3}",
                ex.GetType().Name, FormatableException.ExtractMessages(ex), ex.Source, ex.StackTrace);
            string sCaption = String.Format("{0} Fatal Error", ApplicationName);
            System.Windows.Forms.MessageBox.Show(sMessage, sCaption);
        }

        #endregion
    }
}
