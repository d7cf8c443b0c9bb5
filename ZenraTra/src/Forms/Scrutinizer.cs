/*
 * Sends exception messages to a replaceable popup. The static constructor sets the delegate to a
 * plain MessageBox.Show call, and PopupDelegate replaces it for every caller. ProcessException
 * formats the exception with the inherited ExtractMessages and passes the text to whichever
 * delegate is current.
 */
using System;
using System.Windows.Forms;
using ZenraTra.General;

namespace ZenraTra.Forms
{
    public class Scrutinizer : Delegator
    {
        public delegate DialogResult MessageBoxDelegate(string sMessage, string sCaption);
        protected static MessageBoxDelegate dlgMsgBox = null;

        protected static DialogResult DefaultMessageBox(string sMessage, string sCaption)
        {
            return MessageBox.Show(sMessage, sCaption);
        }

        static Scrutinizer()
        {
            dlgMsgBox = new MessageBoxDelegate(DefaultMessageBox);
        }

        public static MessageBoxDelegate PopupDelegate
        {
            get { return dlgMsgBox; }
            set { dlgMsgBox = value; }
        }

        public static DialogResult ProcessException(Exception ex, string sErrorCaption)
        {
            DialogResult result = DialogResult.OK;

            // A null exception shows nothing and returns DialogResult.OK.
            if (ex != null)
            {
                string sMessage = ExtractMessages(ex);
                result = dlgMsgBox(sMessage, sErrorCaption);
            }
            return result;
        }
    }
}
