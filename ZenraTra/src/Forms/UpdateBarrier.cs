/*
 * Builds barriers whose begin and end actions are a list or tree control's BeginUpdate and
 * EndUpdate, which suspend and resume the control's repainting. The protected constructor leaves
 * creation to the four GetBarrier overloads, which store the control's methods in the inherited
 * dbu and deu delegates.
 */
using System.Windows.Forms;
using ZenraTra.General;

namespace ZenraTra.Forms
{
    public class UpdateBarrier : BracketBarrier
    {
        protected UpdateBarrier()
        {
        }
        public static UpdateBarrier GetBarrier(TreeView t)
        {
            UpdateBarrier tub = new UpdateBarrier();
            // Both delegates are bound to this control instance, so the barrier keeps a reference
            // to the control.
            tub.dbu = new DlgBegin(t.BeginUpdate);
            tub.deu = new DlgEnd(t.EndUpdate);
            return tub;
        }
        public static UpdateBarrier GetBarrier(ListView t)
        {
            UpdateBarrier tub = new UpdateBarrier();
            tub.dbu = new DlgBegin(t.BeginUpdate);
            tub.deu = new DlgEnd(t.EndUpdate);
            return tub;
        }

        public static UpdateBarrier GetBarrier(ComboBox t)
        {
            UpdateBarrier tub = new UpdateBarrier();
            tub.dbu = new DlgBegin(t.BeginUpdate);
            tub.deu = new DlgEnd(t.EndUpdate);
            return tub;
        }

        public static UpdateBarrier GetBarrier(ListBox t)
        {
            UpdateBarrier tub = new UpdateBarrier();
            tub.dbu = new DlgBegin(t.BeginUpdate);
            tub.deu = new DlgEnd(t.EndUpdate);
            return tub;
        }
    }
}
