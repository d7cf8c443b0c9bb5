/*
 * Shows the exception held by the ExceptionWrapperBase base class in a Windows Forms message box.
 * The constructors only pass their arguments, with or without a Barrier array, to that base.
 */
using System;
using System.Windows.Forms;

namespace ZenraTra.Forms
{
    using ZenraTra.General;

    public class ExceptionWrapper : ExceptionWrapperBase
    {
        public ExceptionWrapper(bool bAutomaticError = true, string sCaption = null)
            : base(bAutomaticError, sCaption) { }
        public ExceptionWrapper(Barrier[] abar, bool bAutomaticError = true, string sCaption = null)
            : base(abar, bAutomaticError, sCaption) { }

        public override void MessageBox(string sCaption)
        {
            // If no exception was captured, nothing is shown, so this can be called whether or not
            // anything failed.
            if (Exception == null)
                return;
            System.Windows.Forms.MessageBox.Show(ExceptionMessage, sCaption);
        }
    }

}
