/*
 * Shows the wait cursor while the barrier's count is nonzero, and puts the earlier cursor back
 * when the count returns to zero or is reset. The static constructor creates the single instance,
 * and Instance hands it out.
 */
using System.Windows.Forms;

namespace ZenraTra.Forms
{
    public class WaitCursorBarrier : ZenraTra.General.Barrier
    {
        static WaitCursorBarrier _instance = null;
        static WaitCursorBarrier()
        {
            _instance = new WaitCursorBarrier();
        }
        public static WaitCursorBarrier Instance
        {
            get
            {
                return _instance;
            }
        }

        Cursor cursLast = Cursors.Default;

        protected WaitCursorBarrier()
        {
        }

        public override void Allow(bool b)
        {
            int cBefore = Count();
            base.Allow(b);
            int cAfter = Count();

            // Only the 0→1 and 1→0 transitions touch the cursor, so repeated Allow calls keep the
            // wait cursor until the count drops back to zero.
            if (cBefore == 0 && cAfter == 1) // becomes forbidden
            {
                cursLast = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
            }
            else if (cBefore == 1 && cAfter == 0) 
            {
                Cursor.Current = cursLast;
            }
        }

        public override int Reset()
        {
            int cBefore = base.Reset();
            // The earlier cursor is restored only when base.Reset reports a nonzero value.
            if (cBefore > 0)
                Cursor.Current = cursLast;
            return cBefore;
        }



    }
}
