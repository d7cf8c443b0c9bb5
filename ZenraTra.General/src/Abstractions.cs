using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZenraTra.General
{
    /// <summary>
    /// A type of row-column coordinate which limits itself, subject to the constaints set by a limiter object
    /// </summary>
    /// <typeparam name="B">ideally the type of the current derivation, for strong type-checking</typeparam>
    public class BoundRowCol<B> : RowCol where B : IRowColLimiter
    {
        /// <summary>
        /// The smallest element of RowCol space represented by the limiter
        /// </summary>
        public int RowLow { get; private set; } // inclusive lower bound
        public int RowHigh { get; private set; } // exclusive upper bound
        public int ColLow { get; private set; } // inclusive lower bound
        public int ColHigh { get; private set; } // exclusive upper bound

        /// <summary>
        /// The width (rows) and height (columns) of RowCol space represented by the limiter
        /// </summary>
        public int Rows { get { return RowHigh - RowLow; } } // WARNING: could be zero
        public int Cols { get { return ColHigh - ColLow; } } // WARNING: could be zero

        /// <summary>
        /// Interface to whatever is limiting access to particular rows and columns
        /// </summary>
        protected IRowColLimiter Limiter = null;

        /// <summary>
        /// -1 means the limits have not been read yet; the constructor replaces it at once.
        /// </summary>
        protected int iLimiterVersion = -1;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="bnd">the limiter, a pre-existing object definining how handling of each row-col pair is to be handled</param>
        public BoundRowCol(B bnd)
        {
            // Limits are read during construction, so the limiter must already have its bounds set
            // up.
            Limiter = bnd;
            GetLimits();
        }

        /// <summary>
        /// Initialize to specific row and column
        /// </summary>
        /// <param name="bnd">limiter providing limiting definitions</param>
        /// <param name="row">starting row</param>
        /// <param name="col">starting column</param>
        public BoundRowCol(B bnd, int row, int col)
            : this(bnd)
        {
            // Row and Col are assigned without clamping; a value outside the limits is allowed and
            // is brought into range by the first Bump.
            Row = row; Col = col;
            return;
        }

        /// <summary>
        /// Initialize to specific row and column
        /// </summary>
        /// <param name="bnd">limiter providing limiting definitions</param>
        /// <param name="rc">starting point for limitations</param>
        public BoundRowCol(B bnd, RowCol rc)
            : this(bnd)
        {
            Row = rc.Row; Col = rc.Col;
            return;
        }

        /// <summary>
        /// Update internal copies of range info
        /// </summary>
        protected void GetLimits()
        {
            // The version is recorded before the limits are read, so if the limiter changes while
            // they are being read, the stored version will not match and IsVersionOK reports the
            // copy as stale.
            iLimiterVersion = Limiter.Version;
            int rLow, rHigh, cLow, cHigh;
            Limiter.ColumnLimits(out cLow, out cHigh);
            Limiter.RowLimits(out rLow, out rHigh);
            RowLow = rLow; RowHigh = rHigh; ColLow = cLow; ColHigh = cHigh;
            return;
        }

        /// <summary>
        /// Determine if the internal limits have been changed, so that range copies are now outdated
        /// </summary>
        /// <returns>true if the limit range has not been changed since the range copies were last taken</returns>
        protected bool IsVersionOK()
        {
            // Any change in the limiter's version, up or down, makes the cached limits count as
            // outdated.
            return Limiter.Version == iLimiterVersion;
        }

        /// <summary>
        /// Determine if the coordinate calculations maintained by this object align with a given container object
        /// 
        /// The way this is performed is that the limiter object provides a "copy count" that tracks its own changes.
        /// </summary>
        /// <param name="bndTest"></param>
        /// <returns>'true' if the limiters are the same, and if no rows / cols have been added or removed from the limiting object since this one was updated last</returns>
        public bool IsBoundTo(B bndTest)
        {
            IRowColLimiter rcl = bndTest;
            // The limiter is compared by reference, so an equal but separate limiter object does
            // not count as bound.
            if (Limiter != rcl) return false;
            if (iLimiterVersion != rcl.Version) return false;
            return true;
        }

        
        /// <summary>
        /// Determine if a given row is within bounds, whether or not this object is available and intitialized
        /// </summary>
        /// <param name="iRow">row being tested</param>
        /// <returns>true if the row is within bounds</returns>
        public bool ValidRow(int iRow)
        {
            int rowLow; int rowHigh;
            // These checks query the limiter each time instead of using the cached limits, so they
            // reflect the current bounds even when the cached version is stale.
            Limiter.RowLimits(out rowLow, out rowHigh);
            return (iRow >= rowLow && iRow < rowHigh);
        }

        /// <summary>
        /// Determine if a given column is within bounds, whether or not this object is available and intitialized
        /// </summary>
        /// <param name="iCol">column being tested</param>
        /// <returns>true if the column is within bounds</returns>
        public bool ValidCol(int iCol)
        {
            int colLow; int colHigh;
            Limiter.ColumnLimits(out colLow, out colHigh);
            return (iCol >= colLow && iCol < colHigh);
        }

        /// <summary>
        /// Determine if a row-column pair is within bounds, whether or not this object is available and intitialized
        /// </summary>
        /// <param name="rc">row-column pair being tested</param>
        /// <returns>true if the position is within bounds</returns>
        public bool ValidRowCol(RowCol rc)
        { return ValidRow(rc.Row) && ValidCol(rc.Col); }

        /// <summary>
        /// Determine if a row-column pair is within bounds, as long as this object is available and intitialized
        /// </summary>
        /// <param name="rc">row-column pair being tested</param>
        /// <returns>true if the position is within bounds</returns>
        public bool ValidRowCol(B bnd, RowCol rc)
        { return IsBoundTo(bnd) && ValidRowCol(rc); }

        /// <summary>
        /// Determine if this object's row-column pair is within bounds
        /// </summary>
        /// <returns>true if the position is within bounds</returns>
        public bool IsValid()
        { return ValidRowCol(this); }

        /// <summary>
        /// "Bump" a row-column coordinate +1 values along either rows or columns, within limit.
        /// 
        /// The coordinate is actually manipulated by this method, so if it changes, the referenced object does too.  If the coordinate is not in bounds, this method tries to "resync" it within bounds.  Bumping starts with column based bumping, unless bByRow == true.
        /// </summary>
        /// <returns>true if the row-col manipulator is still in bounds after the bump, otherwise false.  Note that this means it may return false even while it's still bumping in-bounds</returns>
        public bool Bump(bool bByRow = false)
        {
            
            // If the limiter has changed since the limits were copied, the position is not moved
            // at all, and the caller must refresh the limits before stepping again.
            if(!IsVersionOK()) return false;

            // Bump works by comparing this position with the corner (RowHigh, ColHigh); once at or
            // past it, no further movement is made and the call keeps returning false.
            RowCol rcOut = new RowCol(RowHigh, ColHigh);

            if(this<rcOut)
            {
                // A position below either lower bound is snapped to the first cell (RowLow,
                // ColLow) rather than advanced, so the first Bump after a reset lands on the first
                // cell.
                if(Row<RowLow || Col<ColLow)
                {
                    Row = RowLow;
                    Col = ColLow;
                }
                else if(bByRow || ++Col >=ColHigh)
                {
                    Col = ColLow;
                    ++Row;
                }
            }
            
            // Column is reset to ColLow whenever the row advances, so only the row needs checking
            // here; past the last cell Row equals RowHigh and the result is false.
            return Row < RowHigh; // above means column is always valid
        }

        /// <summary>
        /// Decrements the internal position counter, if not already at the bottom of its range
        /// </summary>
        /// <param name="bByRow">default false</param>
        /// <returns>true if the decrement was done, false if already at the beginning of the range</returns>
        public bool Dec(bool bByRow = false)
        {

            // Same version rule as Bump: stale limits block the step and return false.
            if(!IsVersionOK()) return false;

            RowCol rcLow = new RowCol(RowLow, ColLow);

            // A void position is first parked one row past the end (RowHigh, ColLow), so the
            // decrement that follows wraps it onto the last cell, (RowHigh - 1, ColHigh - 1).
            if(IsVoid) { Row = RowHigh; Col = ColLow; }

            if (this >= rcLow)
            {
                // Stepping by row, or stepping the column below ColLow, moves to the last column
                // of the previous row; with limits 0..3 by 0..4, (2, 0) steps to (1, 3).
                if (bByRow || --Col < ColLow)
                {
                    Col = ColHigh - 1;
                    --Row;
                }   
            }

            // The column is always left in range by the step above, so only the row is tested;
            // going below RowLow means the start of the range has been passed.
            return Row >= RowLow; // above means column is always valid
        }

        /// <summary>
        /// Allows the use of a foreach loop to iterate over all the locations covered by the given limiter
        /// </summary>
        /// <param name="bRestart">default true, if true, the iterator will start at the low point, otherwise start where it is</param>
        /// <param name="bIncr">default true, indicates to go in increment direction</param>
        /// <param name="bByRow">default false, if true, the iterator will move along rows, otherwise columns</param>
        /// <returns>this object, iterated</returns>
        public IEnumerable<BoundRowCol<B>> Iterate(bool bRestart = true, bool bIncr = true, bool bByRow = false)
        {
            // With restart, the first Bump or Dec starts from the reset state and moves onto the
            // first or last cell.
            if(bRestart) this.Reset();
            // The same object is yielded on every pass, so a caller that keeps the yielded
            // reference sees it keep moving; copy the Row and Col values if they must be kept.
            if(bIncr) while(this.Bump(bByRow)) { yield return this; }
            else while(this.Dec(bByRow)) { yield return this; }
        }
        
    }

    /// <summary>
    /// An object that access another object or set of objects in a row-col oriented manner, but only within pre-set bounds
    /// </summary>
    /// <typeparam name="B">a particular limiter type that can restrict the coordinates used by this object</typeparam>
    public abstract class RowColAccessor<B, D> : BoundRowCol<B>
        where B:IRowColLimiter
    {

        /// <summary>
        /// Value of the object being accessed at this coordinate.  Data type is provided by the implementing object
        /// </summary>
        public abstract D Value { get; set; }
        
        /// <summary>
        /// Standard constructor
        /// 
        /// With the chosen limits object and a location
        /// </summary>
        /// <param name="bnd"></param>
        public RowColAccessor(B bnd) : base(bnd) { }

        /// <summary>
        /// Standard constructor
        /// 
        /// With the chosen limits object and a location
        /// </summary>
        /// <param name="bnd"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        public RowColAccessor(B bnd, int row, int col) : base(bnd, row, col) { }

        /// <summary>
        /// Standard constructor
        /// 
        /// With the chosen limits object and a location
        /// </summary>
        /// <param name="bnd"></param>
        /// <param name="rc"></param>
        public RowColAccessor(B bnd, RowCol rc) : base(bnd, rc) { }
    }

    /// <summary>
    /// A fairly strongly-typed implementation of the proto-tree base class.  Has a Children property which is a list of the same field type.
    /// </summary>
    public class HTBase : IEnumerable<HTBase>, IComparable<HTBase>
    {
        /// <summary>
        /// Holds children of the tree.  This derivation only permits children to be of the same modeled type.
        /// </summary>
        public List<HTBase> Children { get { return lstChildren; } }

        /// <summary>
        /// How many child nodes (0 means this is a tree endpoint
        /// </summary>
        public int ChildCount { get { return lstChildren.Count; } }

        private List<HTBase> lstChildren = new List<HTBase>();

        /// <summary>
        /// Adds an HT of the right strongly typed clas to the current HT's child list
        /// </summary>
        /// <param name="ht"></param>
        public virtual void Add(HTBase ht) { Children.Add(ht); }


        /// <summary>
        /// Creates a deep or shallow clone of this object
        /// </summary>
        /// <typeparam name="HTSub">The most-derived type of this object</typeparam>
        /// <param name="bDeep">Pass 'true' to copy the entire tree</param>
        /// <returns></returns>
        public virtual HTSub Clone<HTSub>(bool bDeep)
            where HTSub : HTBase
        {
            // MemberwiseClone copies every field as is, so a shallow clone shares the same child
            // list object with the original; adding to one adds to the other.
            HTSub htsClone = (HTSub)this.MemberwiseClone();
            if (bDeep)
            {
                // For a deep clone, the shared list is replaced before the children are cloned and
                // added to it.
                htsClone.lstChildren = new List<HTBase>();
                foreach (HTBase ht in Children)
                {
                    // Every child must be an HTSub, or the cast throws InvalidCastException
                    // partway through the clone.
                    HTSub htsChild = (HTSub)ht;
                    HTSub htsChildClone = htsChild.Clone<HTSub>(bDeep);
                    htsClone.Add(htsChildClone);
                }
            }
            return htsClone;
        }

        /// <summary>
        /// Replaces the children of this node with the given set of nodes
        /// </summary>
        /// <typeparam name="S"></typeparam>
        /// <param name="ienumChildren">the new children</param>
        public void SetChildren<S>(IEnumerable<S> ienumChildren) where S : HTBase
        {
            // The children are cleared first, so passing this node's own Children would empty the
            // list and leave it with no children.
            Children.Clear();
            foreach (S sChild in ienumChildren)
            {
                // Add is virtual, so derived classes still see each new child go through their own
                // Add.
                Add(sChild);
            }
        }

        /// <summary>
        /// Enumerate all directly contained enumerable objects (objects contained in this tree's immediate children), of the given type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public IEnumerable<T> EnumerateAs<T>() where T : HTBase
        {
            foreach (HTBase ht in this)
            {
                T tObj = ht as T;
                if (tObj != null) yield return tObj;
            }
            yield break;
        }

        /// <summary>
        /// Enumerate all enumerable objects (objects contained in this tree's immediate children), both direct and indirect.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<HTBase> EnumerateFully()
        {
            // This is an explicit stack of (node, next child index) pairs, so deep trees cannot
            // overflow the call stack.
            Stack<ParentIndexer> lstParents = new Stack<ParentIndexer>();
            lstParents.Push(new ParentIndexer(this));

            while (lstParents.Count > 0)
            {
                ParentIndexer pi = lstParents.Peek();
                if (pi.Parent.Children != null && pi.ChildIndex < pi.Parent.Children.Count)
                {
                    // The index is advanced before the child is pushed, so when control returns to
                    // this parent it moves on to its next child.
                    lstParents.Push(new ParentIndexer(pi.Parent.Children[pi.ChildIndex++]));
                }
                else
                {
                    // A node is yielded only after all of its children, so the order is
                    // post-order, and the root comes last.
                    yield return pi.Parent;
                    lstParents.Pop();
                }

            } // end of while loop

            yield break;
        }

        /// <summary>
        /// Allows iterative enumeration of the node tree, without recursion
        /// 
        /// When you call this method, you get a list that logs the calling node, with a zero placed in the counter.  Later on you can call the static ContinueParentEnumeration to get the calling node with a 1 in the counter.  Keeping calling until the list is empty.
        /// </summary>
        /// <returns></returns>
        public ParentIndexerList BeginParentEnumeration() { return new ParentIndexerList { new ParentIndexer(this) }; }

        /// <summary>
        /// Allows iterative enumeration of the node tree, without recursion
        /// 
        /// Repeated calls will iteratively step through all child tree elements in a depth-first manner.  Static call.  Pass in the result of BeginParentEnumeration for the first call, and subsequently the result of this function, until that result is null.
        /// </summary>
        /// <param name="lstParents"></param>
        /// <returns></returns>
        public static ParentIndexerList ContinueParentEnumeration(ParentIndexerList lstParents)
        {
            while (lstParents.Count > 0)
            {
                ParentIndexer pi = lstParents.GetLast();
                if (pi.Parent.Children != null && pi.ChildIndex < pi.Parent.Children.Count)
                {
                    // Exactly one node is pushed per call; the last entry in the list is the node
                    // just reached, and the earlier entries are its ancestors.
                    lstParents.Add(new ParentIndexer(pi.Parent.Children[pi.ChildIndex++]));
                    break;
                }
                else
                {
                    // Finished nodes are removed, and the loop keeps climbing until it finds an
                    // ancestor that still has unvisited children.
                    lstParents.RemoveLast();
                }

            } // end of while loop

            // When the list runs empty, null is returned in place of an empty list, which tells
            // the caller the walk is finished.
            return lstParents.Count > 0 ? lstParents : null;
        }

        /// <summary>
        /// Similar to enumerate fully, this function is an enumerator over each "head node," which is each enumerable object in this branch.  The current enumeration shows a list of all objects containing the current head node, in the same manner the GetAllParentTables function sets up.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<List<HTSub>> EnumerateParentally<HTSub>()
            where HTSub : HTBase
        {
            List<HTSub> lhts = new List<HTSub>(); // this is where the enumerator back-tracks to each node for each of its parents and so forth
            
            HTSub hBase = this as HTSub;
            // The node the walk starts from must itself be an HTSub, or nothing is enumerated.
            if (hBase == null) throw new ApplicationException("unexpected type in HTBase.EnumerateParentally");

            lhts.Add(hBase);

            //make the leaf enumerable via recursion (so it can call yield during an enumeration)
            return enumerateParentallyHelper<HTSub>(lhts);
        }
        private static IEnumerable<List<HTSub>> enumerateParentallyHelper<HTSub>(List<HTSub> lhts)
            where HTSub : HTBase
        {
            //first cycle through all the nodes (recursively for efficient treefication of all the referenced objects
            foreach(HTSub child in lhts.Last().Children)
            {
                // Children are cast to HTSub as they are reached; a child of another type throws
                // InvalidCastException.
                // Each child gets its own copy of the path, so lists already handed out are not
                // changed by later steps.
                List<HTSub> lhtsClone = new List<HTSub>(lhts);
                lhtsClone.Add(child); // souped-up depth first recursion
                foreach (List<HTSub> lht in enumerateParentallyHelper<HTSub>(lhtsClone))
                {
                    yield return lht;
                }

            }

            
            //now cycle through all the paths the node has with all of its parents
            yield return lhts; // the overall list (pass it in to the enumerator to get all children successively)


            // done
            yield break;
        }

        /// <summary>
        /// Function to find a given set of parents given a child item
        /// </summary>
        /// <param name="funcMatch"></param>
        /// <returns></returns>
        public static List<HTSub> SearchParentally<HTSub>(HTSub htsBase, Func<List<HTSub>, bool> funcMatch) 
            where HTSub : HTBase
        {
            foreach (List<HTSub> lhts in htsBase.EnumerateParentally<HTSub>())
            {
                // The first path the predicate accepts is returned, so with post-order that is the
                // deepest match first.
                if (funcMatch(lhts)) return lhts;
            }

            // null means no path matched.
            return null;    // failure state
        }


        /// <summary>
        /// Basic comparison function
        /// </summary>
        /// <param name="htOther"></param>
        /// <returns></returns>
        public virtual int Compare(HTBase htOther)
        {
            // The base class has no ordering, so sorting or comparing HTBase nodes throws unless a
            // derived class overrides Compare.
            throw new NotSupportedException();
        }

        // required interface implementations
        IEnumerator<HTBase> IEnumerable<HTBase>.GetEnumerator() { return this.Children.GetEnumerator(); }
        /// <summary>
        /// Enumerating a node gives only its direct children, not the node itself.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() { return this.Children.GetEnumerator(); }
        int IComparable<HTBase>.CompareTo(HTBase other) { return Compare(other); }

        /// <summary>
        /// Object to hold an element of the iterative enumeration of the tree
        /// 
        /// The parent is the object on whom the iterator is operating, with the ChildIndex being a marker showing where in the enumeration of children the iterator is.  Indexer objects are sort of a lightweight iterator.  Rather than passing them on the stack into every function, the iterative method makes a list of them.
        /// </summary>
        public class ParentIndexer
        {
            public HTBase Parent { get; internal set; }
            public int ChildIndex { get; internal set; }
            public ParentIndexer(HTBase htParent) { Parent = htParent; ChildIndex = 0; }
        }

        /// <summary>
        /// Iterator object for the ParentIndexer list
        /// 
        /// This class primarily supports the stack-like behavior used during iterative enumeration, it's typed, and it has the ability to translate the list into the dumbest level list of objects for easy outside consumption.
        /// </summary>
        public class ParentIndexerList : List<ParentIndexer>
        {
            /// <summary>
            /// Point-in-time translator of the lower level of the enumeration into a list of objects instead
            /// </summary>
            /// <returns></returns>
            public List<HTBase> ToList()
            {
                List<HTBase> lstOut = new List<HTBase>();
                // This builds a new list of the nodes at this moment, from the root down to the
                // current node; later steps of the walk do not change it.
                this.ForEach((pi) => lstOut.Add(pi.Parent));
                return lstOut;
            }

        } // end of ParentIndexerList class


    } // end of HTBase class
}
