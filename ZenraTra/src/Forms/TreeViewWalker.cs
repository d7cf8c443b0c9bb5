/*
 * Finds the next or previous tree node whose check state matches a requested one;
 * CheckState.Indeterminate matches any node, and the start node is never returned. NodeStack walks
 * depth-first with an explicit stack of NodeWalk entries that keeps its position between calls, so
 * repeated Next calls continue past the last match. TreeViewWalker runs a stateless walk from a
 * given start node on each call, climbing through parents instead of keeping a stack. Both expose
 * a virtual ExtractCheck so derived classes decide how a node's state is read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ZenraTra.Forms 
{
    public class NodeWalk
    {
        public TreeNode tnd = null;
        /// <summary>
        /// Set once the node's first or last child has been pushed, so the walk does not descend
        /// into the same children twice.
        /// </summary>
        public bool bVisited = false;
        public NodeWalk(TreeNode tnd) { this.tnd = tnd; }
        public TreeNode Node { get { return tnd; } }
        public bool Visited { get { return bVisited; } set { bVisited = value; } }

        public override string ToString()
        {
            return String.Format("{0} ({1})", tnd.ToString(), bVisited ? "Visited" : "Unvisited");
        }
    }

    public class NodeStack : Stack<NodeWalk>
    {
        protected TreeNode tndStart = null;

        public NodeStack(TreeNode tnd) : base()
        {
            if (tnd == null) throw new ApplicationException("invalid tree node in NodeStack");

            // Next skips this node by reference. Its ancestors sit below it on the stack
            // unvisited, but they are only ever left by sibling moves, so they are never reported.
            tndStart = tnd;
            // invert the stack with a second stack
            Stack<TreeNode> ststmp = new Stack<TreeNode>();

            // back up to root
            while (tnd != null)
            {
                ststmp.Push(tnd);
                tnd = tnd.Parent;
            }

            // popping out of the tmp gives us the root of the tree first and the starting node last
            while (ststmp.Count > 0) Push(ststmp.Pop()); 
        }

        protected void Push(TreeNode tnd)
        {
            base.Push(new NodeWalk(tnd));
        }
        

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            NodeWalk[] nda = this.ToArray();
            // Stack<T>.ToArray lists entries from the top, so this shows the current entry and at
            // most three beneath it.
            for (int i = 0; i < nda.Length && i < 4; i++)
            {
                sb.Append(nda[i].ToString());
                sb.Append(';');
            }

            return sb.ToString();
        }

        public virtual CheckState ExtractCheck(TreeNode tnd) 
        { 
            return tnd.Checked ? CheckState.Checked : CheckState.Unchecked; 
        }

        /// <summary>
        /// Trace for tree R{A{A1},B}, started at R, forward, Indeterminate: call 1 enters R and
        /// pushes A, which matches, and A1 is pushed before returning A. Call 2 returns A1 and
        /// swaps A for B. Call 3 returns B. Call 4 empties the stack and returns null.
        /// </summary>
        public TreeNode Next(CheckState ckst, bool bForward)
        {
            TreeNode tnd = null;
            while (tnd == null && this.Count > 0)
            {
                NodeWalk nw = this.Peek();
                CheckState ckstPeek = ExtractCheck(nw.Node);
                if (nw.Node != tndStart &&
                    (ckst == CheckState.Indeterminate || ckst == ckstPeek))
                {
                    // The walk still moves past the match below, so the next call continues.
                    tnd = nw.Node;
                }
                // see if we've visited this node before
                TreeNode tndVisit = null;
                // Children are entered only once: the first time a node is on top it is marked,
                // and its first child (forward) or last child (backward) is pushed.
                if (nw.Visited == false)
                {
                    nw.Visited = true;
                    if (nw.Node.Nodes.Count > 0) {
                        int index = (bForward) ? 0 : nw.Node.Nodes.Count - 1;
                        tndVisit = nw.Node.Nodes[index];
                    }
                }

                if( tndVisit != null) Push(tndVisit);
                else
                {
                    TreeNode tndNext = null;
                    // With no child to enter, the walk moves to a sibling. A level with no sibling
                    // is popped and its parent tried, until a sibling exists or the stack empties,
                    // which ends the walk with whatever this pass matched.
                    while((tndNext = (bForward) ? nw.Node.NextNode : nw.Node.PrevNode) == null)
                    {
                        Pop();
                        if (Count == 0) break;
                        nw = this.Peek();
                    }
                    if (tndNext == null) break;
                    // The entry is replaced by its sibling, so stack depth matches tree depth.
                    // Going backward still reports a parent before its children; it only takes
                    // siblings last to first.
                    Pop();
                    Push(tndNext);
                }
            }
            return tnd;
        }
    }
 
    public class TreeViewWalker
    {
        public virtual CheckState ExtractCheck(TreeNode tnd)
        {
            return tnd.Checked ? CheckState.Checked : CheckState.Unchecked;
        }

        public TreeNode Next(TreeNode tndStart, CheckState ckst, bool bForward)
        {
            return (bForward) ? next(tndStart, ckst) : prev(tndStart, ckst);
        }

        private TreeNode next(TreeNode tndStart, CheckState ckst)
        {
            TreeNode tnd = null;
            TreeNode tndCur = tndStart;
            // True when tndCur was just reached by climbing from a child, so it is neither
            // reported again nor re-entered, and only its next sibling or its parent is tried.
            bool bGoingUp = false;
            while (tnd == null && tndCur != null)
            {
                if( (tndCur != tndStart && !bGoingUp) &&
                    (ckst == CheckState.Indeterminate || ckst == ExtractCheck(tndCur)))
                {
                    tnd = tndCur;
                }
                else if (tndCur.Nodes.Count > 0 && !bGoingUp)
                {
                    tndCur = tndCur.Nodes[0];
                }
                else
                {
                    bGoingUp = false;
                    // back up? try the next sibling
                    if (tndCur.NextNode == null)
                    {
                        // back up to parent's level
                        bGoingUp = true;
                        // Climbing above a root leaves tndCur null, which ends the search with
                        // null.
                        tndCur = tndCur.Parent; // going up
                    }
                    else
                    {
                        tndCur = tndCur.NextNode;
                    }
                }
            }
            return tnd;
        }


        // search children first
        private TreeNode prev(TreeNode tndStart, CheckState ckst)
        {
            TreeNode tnd = null;
            TreeNode tndCur = tndStart;
            while (tnd == null && tndCur != null)
            {
                if ((tndCur != tndStart) &&
                     (ckst == CheckState.Indeterminate || ckst == ExtractCheck(tndCur)))
                {
                    tnd = tndCur;
                }
                else if (tndCur.PrevNode == null)
                {
                    tndCur = tndCur.Parent;
                }
                else
                {
                    // Going back from a node means the deepest last descendant of its previous
                    // sibling, or else its parent, which is the exact reverse of next's order. For
                    // example, in A{B{B1},C}, prev from C gives B1, then B, then A.
                    tndCur = tndCur.PrevNode;
                    while (tndCur.Nodes.Count > 0)
                        tndCur = tndCur.Nodes[tndCur.Nodes.Count - 1];

                }
            }
            return tnd;
        }
    }
}
