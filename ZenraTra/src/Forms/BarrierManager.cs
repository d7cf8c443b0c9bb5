using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenraTra.General;

namespace ZenraTra.Forms
{
    /// <summary>
    /// Holds one Barrier per EGuard bit. Guards can be combined as flags to check or hold several
    /// at once.
    /// </summary>
    public class BarrierManager
    {

        public delegate Barrier BarrierFactory();

        [Flags]
        public enum EGuard
        {
            /// <summary>
            /// Every other value must be a single distinct bit, because lookups and masks combine
            /// keys with &amp; and |.
            /// </summary>
            None = 0, // must be zero

            /// <summary>
            /// mouse action in View
            /// </summary>
            WaitCursor = 1,

            /// <summary>
            /// keyboard action causing React 
            /// </summary>
            SelfEvent = 2,  

            /// <summary>
            /// keyboard action in Form 
            /// </summary>
            FormEvent = 4, 

            /// <summary>
            /// preventing timer overlaps
            /// </summary>
            Timer = 8,  

            /// <summary>
            /// track model changes during message box display
            /// </summary>
            Modals = 16, 

            /// <summary>
            /// for test purposes OR user defined
            /// </summary>
            UserDefined1 = 32, FirstUserDefined = 32,

            /// <summary>
            /// for test purposes OR user defined
            /// </summary>
            UserDefined2 = 64,

            /// <summary>
            /// for test purposes OR user defined
            /// </summary>
            UserDefined3 = 128,

            /// <summary>
            /// for test purposes OR user defined
            /// </summary>
            UserDefined4 = 256,

            /// <summary>
            /// for test purposes OR user defined
            /// </summary>
            UserDefined5 = 512,

            /// <summary>
            /// for test purposes OR user defined
            /// </summary>
            UserDefined6 = 1024, LastUserDefined = 1024,
        }


       
        /// <summary>
        /// Never called directly, reserved for static initialization
        /// </summary>
        static protected Barrier MakeNormalBarrier()
        {
            return new Barrier();
        }

        /// <summary>
        /// Create an instance of an Waitcursor Barrier
        /// </summary>
        static protected Barrier MakeWaitCursorBarrier()
        {
            // Every manager shares the same WaitCursorBarrier, so its count is global across
            // managers.
            return WaitCursorBarrier.Instance;
        }

        /// <summary>
        /// Returns an enumerator of active guards. Default is all except user defined
        /// </summary>
        static protected IEnumerable<EGuard> ActiveGuardEnumerator(bool bUser = false)
        {
            foreach (EGuard egd in Enum.GetValues(typeof(EGuard)))
            {
                if (egd == EGuard.None)
                    continue;

                // User-defined guards are skipped unless they are requested, so default managers
                // hold only the built-in guards.
                if (bUser == false &&
                    ((int)egd >= (int)EGuard.FirstUserDefined &&
                     (int)egd <= (int)EGuard.LastUserDefined)) continue;

                yield return egd;
            }
        }

        static protected Dictionary<EGuard, BarrierFactory> Factories = null;

        /// <summary>
        /// Populates dictionary to be used by constructor
        /// </summary>
        static BarrierManager()
        {
            FactoryPair[] barFactories = new FactoryPair[]
            {
                new FactoryPair(EGuard.WaitCursor, MakeWaitCursorBarrier),
               // enumerate all specials here such as Modeless and WaitCursor
            };
            Dictionary<EGuard, BarrierFactory> dict = new Dictionary<EGuard, BarrierFactory>();
            foreach (FactoryPair egpr in barFactories)
            {
                // Dictionary.Add throws on a duplicate guard key.
                dict.Add(egpr.Item1, egpr.Item2);
            }
            // init static guards
            BarrierManager.Factories = new Dictionary<EGuard, BarrierFactory>();
            foreach (EGuard egd in ActiveGuardEnumerator())
            {
                // Any guard without a special factory gets a plain Barrier.
                BarrierFactory barf =
                    (dict.ContainsKey(egd)) ? dict[egd] : MakeNormalBarrier;
                BarrierManager.Factories.Add(egd, barf);
            }
        }

        static protected Barrier MakeBarrier(EGuard egd)
        {
            // Throws KeyNotFoundException for guards without a factory, which includes all
            // user-defined guards.
            return Factories[egd]();
        }

        protected Dictionary<EGuard, Barrier> dictBarrier = new Dictionary<EGuard, Barrier>();
        public BarrierManager()
        {
            Initialize();
        }

        /// <summary>
        /// this gives an easy way to control the barriers
        /// (e.g. by name during testing)
        /// </summary>
        /// <param name="epairs"></param>
        public BarrierManager(IEnumerable<EntryPair> epairs)
        {
            // Supplied barriers take precedence, and Initialize fills in only the guards still
            // missing. A duplicate key throws.
            foreach (EntryPair epr in epairs)
            {
                dictBarrier.Add(epr.Item1, epr.Item2);
            }
            Initialize();

        }

        /// <summary>
        /// just cover all the instances not yet instantiated by the constructor
        /// </summary>
        protected void Initialize()
        { 
            foreach (EGuard egd in ActiveGuardEnumerator())
            {
                if (Barriers.ContainsKey(egd) == false)
                    Barriers.Add(egd, MakeBarrier(egd));
            }
        }

        public Dictionary<EGuard, Barrier> Barriers { get { return dictBarrier; } }

        public int ResetBarriers(EGuard egdAvoid = EGuard.None)
        {
            int cReset = 0;
            foreach (KeyValuePair<EGuard, Barrier>kvp in Barriers)
            {
                // Skips every guard whose bit appears in the egdAvoid mask. The default None skips
                // nothing.
                if (((int)egdAvoid & (int)kvp.Key) > 0)
                    continue;
                cReset += kvp.Value.Reset();// being reset, count must reach zero
            }

            return cReset;
        }

        public Barrier Get(EGuard egd)
        {
            return (Barriers.ContainsKey(egd)) ? Barriers[egd] : null;
        }

        /// <summary>
        /// return a list of barriers for the requested bitwise combination of constants
        /// </summary>
        public List<Barrier> GuardList(EGuard egd)
        {
            EGuard egdTotal = EGuard.None;
            List<Barrier> lstBar = new List<Barrier>();
            foreach (KeyValuePair<EGuard, Barrier> kvp in Barriers)
            {
                if ((kvp.Key & egd) == 0)
                    continue;
                lstBar.Add(kvp.Value);
                egdTotal |= kvp.Key;
            }
            if (egdTotal != egd)
                throw new ApplicationException("BarrierManager: unknown barrier requested");

            return lstBar;
        }

        public class EntryPair : System.Tuple<EGuard, Barrier>
        {
            public EntryPair(EGuard egd, Barrier bar)
                : base(egd, bar)
            { }
        }

        protected class FactoryPair : System.Tuple<EGuard, BarrierFactory>
        {
            public FactoryPair(EGuard egd, BarrierFactory barf)
                : base(egd, barf)
            { }
        }

        public BarrierGuardList GuardSet(EGuard egd)
        {
            return new BarrierGuardList(GuardList(egd));
        }

        /// <summary>
        /// Takes a single guard key only. Combined flags are not a key here, so they return null;
        /// use GuardSet for those.
        /// </summary>
        public BarrierGuard Guard(EGuard egd)
        {
            return (Barriers.ContainsKey(egd)) ? 
                new BarrierGuard(Barriers[egd]) :
                null;
        }

        /// <summary>
        /// see if any of the requested barriers is forbidden, 
        /// otherwise it's allowed.
        /// </summary>
        public bool Allowed(EGuard egd)
        {
            // Includes user-defined guards, but only if they are present in Barriers. Otherwise
            // the indexer throws KeyNotFoundException.
            foreach (EGuard egdCur in ActiveGuardEnumerator(true))
            {
                if ((egd & egdCur) == 0)
                    continue;
                if (Barriers[egdCur].Forbidden)
                    return false;
            }
            return true; 
        }

        public bool Forbidden(EGuard egd)
        {
            return !Allowed(egd);
        }
    }
}
