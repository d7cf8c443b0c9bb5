/*
 * Hosts a WinForms application built around one main form type. Run stores the name and arguments,
 * turns on visual styles and routes UI-thread exceptions to a handler before creating the form. It
 * then calls ParseCommandLine and runs the message loop. Exceptions from Run's try block or from
 * the handler path are shown in a message box captioned with the application name, and the handler
 * also exits the application. After the loop ends the form is disposed and cleared, and Run
 * returns ReturnCode.
 */
using System;
using System.Windows.Forms;
using ZenraTra.General;

namespace ZenraTra.Forms
{
    public class FormsAppInstance<TForm>
        where TForm : Form, new() 
    {
        private TForm _mainForm = default(TForm);
        private string sAppName = "Forms Application";
        private Int32 iReturnCode = 0;
        private string[] asArgs = null;

        public TForm MainForm { get { return _mainForm; } }
        public string ApplicationName { get { return sAppName; } }
        public int ReturnCode { get { return iReturnCode; } set { iReturnCode = value; } }
        public string[] Arguments { get { return asArgs; } }

        protected virtual void EnableApplicationStyles()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }

        protected virtual void SetExceptionHandling()
        {
            Application.ThreadException += 
                new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            // CatchException sends UI-thread exceptions to the ThreadException handler instead of
            // letting them escape Application.Run. It must be set before any window is created,
            // which is why this runs before the form is constructed.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
        }
        protected virtual void ParseCommandLine()
        {
        }

        public virtual int Run(string sApplicationName, string[] args) 
        {
            asArgs = args;
            sAppName = sApplicationName;
            EnableApplicationStyles();
            // Put the try/catch around WinForms exception handling framework.
            SetExceptionHandling();
            try 
            {
                // Execute the whole application
                _mainForm = new TForm();
                // This runs after the form exists, so an override can apply Arguments to MainForm
                // before the message loop starts.
                ParseCommandLine();
                // This runs the Windows Message loop
                Application.Run(_mainForm);
            } catch (Exception ex) {
                ShowException(ex);
            } finally {
                // clean up the system, just in case
                if (_mainForm != null)
                    _mainForm.Dispose();
                _mainForm = null;
            }
            return ReturnCode;
        }

        protected virtual void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            ShowException(e.Exception);
            // Exiting ends the message loop, so Run continues into its finally block and returns
            // ReturnCode.
            Application.Exit();
        }
        protected virtual void ShowException(Exception ex)
        {
            string sMsg = string.Format("Exception '{0}' occurred: {1} (source '{2}')\r\n{3}",
                                                   ex.GetType().Name, FormatableException.ExtractMessages(ex), ex.Source, ex.StackTrace);
            string sCaption = string.Format("{0} Fatal Error", ApplicationName);
            System.Windows.Forms.MessageBox.Show(sMsg, sCaption);
        }
    }
}
