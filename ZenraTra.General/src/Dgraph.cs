/*
 * Keeps a directed graph whose vertices and edges all hang in one circular doubly linked list,
 * headed by a base anchor that marks where each walk stops. Each edge also sits in two rings. One
 * holds the edges sharing its parent, which GraphEnum walks to reach children. The other holds the
 * edges sharing its child, which GraphEnum walks to reach parents. Setting an anchor's Owner links
 * it into or out of a graph and raises the birth and death events, so creating and disposing
 * vertices and edges is what fills and empties the list. TopologicalSort clears the marks, runs a
 * depth-first Visit from every vertex and copies the marks into TopLevel, optionally raising each
 * vertex to one below its lowest child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace ZenraTra.General
{
	public class Dgraph : IDisposable
	{
		/// <summary>
		/// Sentinel of the anchor list, created with Base set so that enumerations stop when they
		/// come back round to it.
		/// </summary>
		private Anchor _anchor = null;

	#region Constructors

		/// <summary>
		/// Setting Owner to this graph links the sentinel to itself, leaving a ring of one, and
		/// Birth ignores the sentinel, so no event fires.
		/// </summary>
		public Dgraph() { _anchor = new Anchor(true); _anchor.Owner = this; }

	#endregion

	#region Iteration

		/// <summary>
		/// Lazy: each foreach walks the list afresh, newest anchor first because Link inserts right
		/// after the sentinel, and yields only anchors of type T.
		/// </summary>
		public EntityEnumeration<T> Entities<T>() where T : Anchor
		{
			return new EntityEnumeration<T>(this);
		}

		/// <summary>
		/// Copies the matching anchors into a new list and sorts it only when cmpr is non-null;
		/// with null the list keeps list order, newest first.
		/// </summary>
		public List<T> ListOf<T>(IComparer<T> cmpr) where T : Anchor
		{
			EntityEnumeration<T> entity_enum = new EntityEnumeration<T>(this);
			List<T> list = new List<T>();

			foreach (T entity in entity_enum)
			{
				list.Add(entity);
			}

			if (cmpr != null)
			{
				list.Sort(cmpr);							
			}

			return list;
		}

		public List<T> ListOf<T>() where T : Anchor { return ListOf<T>(null); }
	#endregion

		/// <summary>
		/// True when the sentinel's Next points back to itself, meaning no vertex or edge is left
		/// in the graph.
		/// </summary>
		public bool IsEmpty { get { return BaseAnchor.Empty; } }

		internal Anchor BaseAnchor { get { return _anchor; } }

		/// <summary>
		/// The edge joins the graph that owns vtxFrom, because Edge takes its Owner from the parent
		/// vertex, and it goes last in vtxFrom's child ring; no check for an existing edge is made,
		/// so two calls give two parallel edges.
		/// </summary>
		public Edge EdgeAdd(Vertex vtxFrom, Vertex vtxTo)
		{
			Edge edg = new Edge(vtxFrom, vtxTo);
			return edg;
		}

		/// <summary>
		/// Walks only the children of vtxFrom and returns the first edge whose child is vtxTo, or
		/// null; the out edge from NextVertex is the edge that led to the returned vertex.
		/// </summary>
		public Edge EdgeExists(Vertex vtxFrom, Vertex vtxTo)
		{
			GraphEnum enumer = new GraphEnum(vtxFrom, ERelation.Children);
			Dgraph.Edge	edg;

			Vertex vtx;
			while ((vtx = enumer.NextVertex(out edg)) != null)
			{
				if (vtxTo == vtx) return edg;
			}

			return null; 
		}

		/// <summary>
		/// Zeroes IMark on every vertex so that Visit treats each one as unseen.
		/// </summary>
		protected void ClearMarks()
		{
			EntityEnumeration<Vertex> ens = Entities<Vertex>();
			foreach (Vertex vtx in ens) { vtx.IMark = 0; }
		}

		/// <summary>
		/// Starts a visit from each vertex; vertices already reached from an earlier start return
		/// at once, so each vertex is descended only once.
		/// </summary>
		protected void VisitAll(ERelation erel)
		{
			EntityEnumeration<Vertex> ens = Entities<Vertex>();
			foreach (Vertex vtx in ens) { vtx.Visit(erel); }
		}

		/// <summary>
		/// Repeats passes until one moves nothing: a vertex whose TopLevel is more than one below
		/// its lowest child's is raised to that child's level minus one. After a Parents sort roots
		/// are 1, so with Q-&gt;X and A-&gt;B-&gt;C-&gt;X, X is 4 and Q rises from 1 to 3, next to
		/// its child.
		/// </summary>
		protected void MinimizeTopLevels()
		{
			int iMovement = 0;

			do
			{
				iMovement = 0;
				
				EntityEnumeration<Vertex> ens = Entities<Vertex>();
				foreach (Vertex vtx in ens)
				{
					// Int32.MaxValue stays when there are no children, and such vertices are left
					// where they are.
					int iChildTopLevel = Int32.MaxValue;
					
					GraphEnum	enumer = new GraphEnum(vtx, ERelation.Children);
					Vertex		vtxChild = null;
					while ((vtxChild = enumer.NextVertex()) != null)
					{
						if (vtxChild.TopLevel < iChildTopLevel) iChildTopLevel = vtxChild.TopLevel;
					}

					// Values only grow, and raising one vertex can open a gap above one of its
					// parents, hence the outer loop.
					if (iChildTopLevel != Int32.MaxValue && vtx.TopLevel < (iChildTopLevel - 1))
					{
						vtx.TopLevel = iChildTopLevel - 1;
						iMovement++;
					}
				}
			} while (iMovement > 0);
		}

		/// <summary>
		/// ClearMarks must come before VisitAll, since a leftover nonzero IMark makes Visit skip
		/// that vertex. With Children, a vertex without children gets 1 and each parent one more
		/// than its highest child, so A-&gt;B-&gt;C gives C=1, B=2, A=3; with Parents, roots get 1
		/// and levels grow toward the leaves.
		/// </summary>
		public void TopologicalSort(ERelation erel, bool bMinimize)
		{
			ClearMarks();
			VisitAll(erel);

			// copy successive visit from IMark to TopLevel
			EntityEnumeration<Vertex> ens = Entities<Vertex>();
			foreach (Vertex vtx in ens) { vtx.TopLevel = vtx.IMark; }
			
			if (bMinimize) MinimizeTopLevels();
		}

		/// <summary>
		/// Keys are serial numbers; the sentinel's serial maps to the graph itself rather than to
		/// the sentinel, and every other anchor maps to itself.
		/// </summary>
		public Hashtable IndexBySerial()
		{
			Hashtable table = new Hashtable();
			table[BaseAnchor.Serial] = this;

			for (Anchor anc = BaseAnchor.Next; !anc.Base; anc = anc.Next)
			{
				table[anc.Serial] = anc;
			}
			
			return table;
		}

		public enum ERelation { Parents, Children };

		/// <summary>
		/// Base of every graph element: a node in its owner's circular list, plus a serial number
		/// and two working integers used by the sort.
		/// </summary>
		public class Anchor
		{
			private Anchor				_dlNext		= null;
			private Anchor				_dlPrev		= null;
			private Dgraph				_dgOwner	= null;
			private bool				bBase		= false;
			/// <summary>
			/// Taken from a static counter shared by all anchors, sentinels included, so serials
			/// rise by one per anchor across all graphs.
			/// </summary>
			private int					_iSerial	= -1;
			
			private int					_iMark		= 0;
			private int					_iTopLevel	= -1;

			/// <summary>
			/// Reset leaves the anchor as an ownerless ring of one, which is the state Link
			/// asserts.
			/// </summary>
			internal Anchor() { Reset(); _iSerial = _iSerialNext++; }
			/// <summary>
			/// True marks the sentinel at which enumerations of the list stop.
			/// </summary>
			internal Anchor(bool bBase) : this() { this.bBase = bBase; }

			public int Serial { get { return _iSerial; } }
			public bool Base { get { return bBase; } }

			public virtual string DisplayName
			{
				get { return ToString(); }
			}

			public override string ToString()
			{
				// Gives the runtime type's full name plus the serial, e.g. ...Dgraph+Vertex:#5 for
				// a vertex with serial 5.
				return String.Format("{0}:#{1}", base.ToString(), _iSerial);
			}

			// working values for general graph traversal
			public int IMark { get { return _iMark; } set { _iMark = value; } }
			
			// working values for topological levelling
			public int TopLevel { get { return _iTopLevel; } set { _iTopLevel = value; } }

			// internal doubly-linked list implementation

				static private int			_iSerialNext = 0;

				// success guaranteed
				private void Link(Anchor dl)
				{
					// Splices this anchor in just after dl, so the newest anchor is first after
					// the sentinel; the anchor must be a ring of one beforehand.
					Debug.Assert(Empty);
					
					_dlNext = dl._dlNext;
					dl._dlNext = this;
					_dlPrev = dl;
					_dlNext._dlPrev = this;
				}
				
				// success guaranteed
				private void Unlink()
				{
					Debug.Assert (!Empty);
					
					// Joins the two neighbours to each other, then Reset makes this a ring of one
					// and clears its owner.
					_dlNext._dlPrev = _dlPrev;
					_dlPrev._dlNext = _dlNext;
					Reset();
				}
				
				// success guaranteed
				private void Reset()
				{
					_dgOwner = null;
					_dlNext = this;
					_dlPrev = this;
				}
				
				/// <summary>
				/// On the sentinel this means the list is empty; on any other anchor it means the
				/// anchor is not linked.
				/// </summary>
				internal bool Empty   { get { return Next == this; } }
				internal Anchor Next     { get { return _dlNext; } }
				internal Anchor Previous { get { return _dlPrev; } }

				protected internal Dgraph Owner
				{
					get { return _dgOwner; }
					set
					{
						// Order matters: Death is raised while the anchor is still in the old list
						// before Unlink takes it out, and Birth comes after Link, so handlers of
						// the new graph already find it listed. Unlink's Reset clears _dgOwner,
						// which is then set again.
						if (_dgOwner == value) return;

					// remove the link to the current owner
						if (_dgOwner != null) { _dgOwner.Death(this); Unlink(); }

					// put the link to the new owner
						_dgOwner = value;
						if (_dgOwner != null) { Link(_dgOwner.BaseAnchor); _dgOwner.Birth(this); }
					}
				}

				/// <summary>
				/// Lets an element report a change; an anchor without an owner raises nothing, and
				/// Change filters out the sentinel.
				/// </summary>
				protected internal void NotifyChange() { if (_dgOwner != null) _dgOwner.Change(this); }
		}

		/// <summary>
		/// Holds only the serials of an edge's parent and child, not the vertices themselves;
		/// building one needs both endpoints set, as Parent and Child are null on an unlinked edge.
		/// </summary>
		public struct EdgeIdentity
		{
			private int iSerialParent;
			private int iSerialChild;
			public EdgeIdentity(Edge edg) { iSerialParent = edg.Parent.Serial; iSerialChild = edg.Child.Serial; }
		}

		/// <summary>
		/// A directed link from parent to child that sits in three lists: the graph's anchor list
		/// and the two rings of edges below.
		/// </summary>
		public class Edge : Anchor, IDisposable
		{
			protected internal Vertex		_vtxChild		= null;
			protected internal Vertex		_vtxParent		= null;
			// Edges are merged into both parent & child contexts
			// and are traversable from either direction.

			protected internal Edge		_edgChildNext   = null;
			/// <summary>
			/// The child links chain the edges that share this edge's child (that vertex's incoming
			/// ring); the parent links chain the edges that share its parent (that vertex's
			/// outgoing ring).
			/// </summary>
			protected internal Edge		_edgChildPrev   = null;
			protected internal Edge		_edgParentNext  = null;
			protected internal Edge		_edgParentPrev  = null;
			
			/// <summary>
			/// Reset puts the rings into their self-pointing state before Link attaches the edge to
			/// both vertices and to the parent's graph.
			/// </summary>
			protected internal Edge(Vertex vtxParent, Vertex vtxChild)
			{
				Reset();
				Link(vtxParent, vtxChild);
			}

			public EdgeIdentity Identity { get { return new EdgeIdentity(this); } }
			
			/// <summary>
			/// Detaches the edge from both vertices and from the graph, raising its death event.
			/// </summary>
			public void Dispose() { Unlink(); }
			
			public Vertex Parent     { get { return _vtxParent; } }
			public Vertex Child      { get { return _vtxChild;  } }
		
			/// <summary>
			/// Owner = null goes through the Anchor setter, which unlinks the edge from its graph
			/// and raises the death event if it had an owner.
			/// </summary>
			private void Reset()
			{
			// Reset the link structure
				_edgParentNext   = this;
				_edgParentPrev   = this;
				_edgChildNext    = this;
				_edgChildPrev    = this;
				_vtxParent       = null;
				_vtxChild        = null;

			// Reset the owner info
				Owner = null;
			}
			
			/// <summary>
			/// On an edge that is already linked this first detaches it, so it moves the edge; the
			/// graph comes from the parent, and the child's graph is not checked.
			/// </summary>
			internal void Link(Vertex vtxParent, Vertex vtxChild)
			{
			// If already linked, remove the previous links
				Unlink();

			// install the new links for parent & child
				LinkParent(vtxParent);
				LinkChild(vtxChild);

			// install the new owner info
				Owner = vtxParent.Owner;
			}

			/// <summary>
			/// Owner is cleared first so that Death handlers still see the edge attached to both
			/// vertices.
			/// </summary>
			internal void Unlink()
			{
			// remove the owner info
				Owner = null;

			// remove the topology links
				UnlinkParent();
				UnlinkChild();

			// remove future unintended effects
				Reset();
			}

			~Edge() { Unlink(); }
			
			private void LinkParent(Vertex vtxParent)
			{
				Debug.Assert(_vtxParent == null && vtxParent != null);

				// install new links for the parent
				_vtxParent = vtxParent;
				// A parent with no child edges gets this edge as a ring of one and as its head;
				// otherwise the edge goes just before the head, i.e. at the ring's end, so
				// children are walked in the order they were linked.
				if (_vtxParent._edgChild == null)
				{
					_edgParentNext = this;
					_edgParentPrev = this;
					_vtxParent._edgChild = this;
				}
				else
				{
					_edgParentNext = _vtxParent._edgChild;
					_edgParentPrev = _edgParentNext._edgParentPrev;
					_edgParentPrev._edgParentNext = this;
					_edgParentNext._edgParentPrev = this;
				}
			}

			private void LinkChild(Vertex vtxChild)
			{
				Debug.Assert(_vtxChild == null && vtxChild != null);

				// install new Child links
				_vtxChild = vtxChild;
				// Mirror of LinkParent on the child's incoming ring: the edge becomes the head
				// when the ring is empty, otherwise it is appended before the head.
				if (_vtxChild._edgParent == null)
				{
					_edgChildNext = this;
					_edgChildPrev = this;
					_vtxChild._edgParent  = this;
				}
				else
				{
					_edgChildNext = _vtxChild._edgParent;
					_edgChildPrev = _edgChildNext._edgChildPrev;
					_edgChildPrev._edgChildNext = this;
					_edgChildNext._edgChildPrev = this;
				}
			}

			private void UnlinkParent()
			{
				// Nothing to do when the edge has no parent, as after Reset.
				if (_vtxParent == null) return;

				_edgParentNext._edgParentPrev = _edgParentPrev;
				_edgParentPrev._edgParentNext = _edgParentNext;
				
				// If this edge was the head, the head moves to the next edge, or to null when this
				// edge was the only one.
				if (_vtxParent._edgChild == this)
				{
					_vtxParent._edgChild = _edgParentNext;
					// the last edge has been removed from the list
					if (_edgParentNext == this) _vtxParent._edgChild = null;
				}
				
				_edgParentNext = this;
				_edgParentPrev = this;
				_vtxParent = null;
			}

			private void UnlinkChild()
			{
				// Same steps as UnlinkParent, on the ring of edges that share this child.
				if (_vtxChild == null) return;

				_edgChildNext._edgChildPrev = _edgChildPrev;
				_edgChildPrev._edgChildNext = _edgChildNext;

				if (_vtxChild._edgParent == this)
				{
					_vtxChild._edgParent = _edgChildNext;
					// the last edge has been removed from the list
					if (_edgChildNext == this) _vtxChild._edgParent = null;
				}

				_edgChildNext = this;
				_edgChildPrev = this;
				_vtxChild = null;
			}
		}

		/// <summary>
		/// A graph node; _edgParent heads the ring of incoming edges and _edgChild the ring of
		/// outgoing edges, each null when there are none.
		/// </summary>
		public class Vertex : Anchor, IDisposable
		{
			protected internal Edge		_edgParent		= null;
			protected internal Edge		_edgChild		= null;
				
			/// <summary>
			/// Throws ApplicationException for a null graph; the Owner = null inside Reset does
			/// nothing on a new vertex.
			/// </summary>
			public Vertex(Dgraph dgOwner)
			{
				Reset();

			// link it to the owning graph
				if (dgOwner == null)
					throw new ApplicationException("Dgraph.Vertex: cannot construct orphan Vertex");
				
				Owner = dgOwner;
			}

			public void Dispose() { Unlink(); }
			
			/// <summary>
			/// Removes every incoming and outgoing edge, each raising its own death event, before
			/// Reset clears the owner and raises the vertex's death event.
			/// </summary>
			internal void Unlink()
			{
			// remove the parent links
				UnlinkParents();

			// remove the child links
				UnlinkChildren();

			// clear everything out
				Reset();
			}

			private void Reset()
			{
				_edgParent = null;
				_edgChild  = null;

			// clear the owner info
				Owner = null;
			}

			~Vertex() { Unlink(); }
			
			/// <summary>
			/// Unlinking the head edge moves the head to the next one, so the loop ends when the
			/// ring is empty.
			/// </summary>
			protected internal void UnlinkParents()
			{
				// remove them from edge->parent contexts with accurate iterator
				while (_edgParent != null) { _edgParent.Unlink(); }
			}

			protected internal void UnlinkChildren()
			{
				// remove them from edge->child contexts with accurate iterator
				while (_edgChild != null) { _edgChild.Unlink(); }
			}

			/// <summary>
			/// Two spaces per level: 3 gives six spaces, and zero or a negative value gives an
			/// empty string.
			/// </summary>
			protected string Indent(int i)
			{
				System.Text.StringBuilder	sb = new System.Text.StringBuilder();
				while (i-- > 0) { sb.Append("  "); }

				return sb.ToString();
			}

			protected internal void Visit(ERelation erel)
			{
				// whether done or in process,
				// do not descend for second visit
				if (IMark > 0) return;
				IMark = 1;

				GraphEnum	enumer = new GraphEnum(this, erel);
				int iMaxSeen = 0;
				
				Vertex vtx = null;
				while ((vtx = enumer.NextVertex()) != null)
				{
					vtx.Visit(erel);
					if (vtx.IMark > iMaxSeen) iMaxSeen = vtx.IMark;
				}

				IMark = iMaxSeen + 1;
			}
		}

		/// <summary>
		/// Walks one vertex's ring of outgoing (Children) or incoming (Parents) edges once, keeping
		/// the start edge to know when the ring has come full circle.
		/// </summary>
		public class GraphEnum
		{
			protected internal Edge _edg;

			protected internal Edge _edgNext;
			protected internal bool _bParents;

			public GraphEnum(Vertex vtx, ERelation erel)
			{
				_bParents = (erel == ERelation.Parents);
				// For Parents the walk starts at the head of the incoming edges and follows the
				// child-side links; for Children it starts at the head of the outgoing edges and
				// follows the parent-side links.
				_edg      = (_bParents) ? vtx._edgParent : vtx._edgChild;
				_edgNext  = _edg;
			}
			
			public Vertex NextVertex() { Edge edgJunk = null; return NextVertex(out edgJunk); }

			public Vertex NextVertex(out Edge edgFollowed)
			{
				// edgFollowed is the edge that leads to the returned vertex, or null once the walk
				// is over.
				edgFollowed = _edgNext;
				if (_edgNext == null) return null;

				Vertex vtxReturn = null;
				if (_bParents)
				{
					vtxReturn = _edgNext._vtxParent;
					_edgNext  = _edgNext._edgChildNext;
				}
				else
				{
					vtxReturn = _edgNext._vtxChild;
					_edgNext  = _edgNext._edgParentNext;
				}
				// Being back at the starting edge means the ring is done; null then ends every
				// later call.
				if (_edgNext == _edg) _edgNext = null;

				return vtxReturn;
			}

			/// <summary>
			/// Same walk as NextVertex but returns edges; both share _edgNext, so mixing the two
			/// calls advances a single cursor.
			/// </summary>
			public Edge NextEdge()
			{
				Edge edgReturn = _edgNext;

				if (edgReturn != null)
				{
					_edgNext = (_bParents) ? _edgNext._edgChildNext : _edgNext._edgParentNext;
					if (_edgNext == _edg) _edgNext = null;
				}

				return edgReturn;
			}
			
			/// <summary>
			/// The edge the next call will return, or null when the walk is over.
			/// </summary>
			public Edge EdgeNext { get { return _edgNext; } }
		}

		/// <summary>
		/// Filters GraphEnum's walk by type: only steps whose edge is a TE and whose vertex is a TV
		/// are returned.
		/// </summary>
		public class RelationEnumerator<TV,TE> : Dgraph.GraphEnum where TV : Vertex where TE : Edge
		{
			public RelationEnumerator(Vertex vtx, ERelation erel) : base(vtx, erel) {}
			
			public TV GetNextVertex()
			{
				Vertex	vtx = null;
				Edge	edg = null;

				while ((vtx = NextVertex(out edg)) != null)
				{
					if (edg is TE && vtx is TV) break;
				}
				
				// When the walk runs out vtx is null, and the cast then yields null instead of
				// throwing, since TV is a class type.
				return (TV) vtx;
			}

			public TE  GetNextEdge()
			{
				Edge	edg = null;

				while ((edg = NextEdge()) != null)
				{
					if (edg is TE) break;
				}

				return (TE) edg;
			}
		}

		/// <summary>
		/// Holds only the graph, so each GetEnumerator call starts from the list as it is at that
		/// moment.
		/// </summary>
		public class EntityEnumeration<T> : IEnumerable<T> where T : Anchor
		{
			private Dgraph	_dg = null;
			public EntityEnumeration(Dgraph dg) { _dg = dg; }
			
		#region IEnumerable<T> Members

			public IEnumerator<T> GetEnumerator()
			{
				// Stops on reaching an anchor with Base set, the sentinel.
				for (Anchor anc = _dg.BaseAnchor.Next; !anc.Base; anc = anc.Next)
				{
					T t = anc as T;
					if (t != null) yield return t;
				}
			}
		#endregion

		#region IEnumerable Members

			IEnumerator IEnumerable.GetEnumerator()
			{
				// Delegate to the GetEnumerator method.
				return GetEnumerator();
			}
			#endregion
		}

	#region GrowthControl

		/// <summary>
		/// Orders vertices by ascending TopLevel, for use with ListOf after TopologicalSort.
		/// </summary>
		public class TopologicalComparer : IComparer<Vertex>
		{
		#region IComparer Members

			int IComparer<Vertex>.Compare(Vertex x, Vertex y)
			{
				return x.TopLevel - y.TopLevel;
			}
			#endregion
		}

	#endregion

	#region Events
		public delegate void EntityBirth(object sender, Anchor anc);
		public delegate void EntityDeath(object sender, Anchor anc);
		public delegate void EntityChange(object sender, Anchor anc);

		public event EntityBirth			EntityBirthEvent;

		public event EntityDeath			EntityDeathEvent;

		public event EntityChange			EntityChangeEvent;

		private void RaiseBirthEvent(Anchor anc)
		{
			if (EntityBirthEvent == null) return;
			// The invocation list is copied first, so handlers added or removed while the handlers
			// run do not change this round.
			Delegate[] aDel = EntityBirthEvent.GetInvocationList();
			
			foreach (EntityBirth del in aDel) { del(this, anc); }
		}

		private void RaiseDeathEvent(Anchor anc)
		{
			if (EntityDeathEvent == null) return;
			Delegate[] aDel = EntityDeathEvent.GetInvocationList();

			foreach (EntityDeath del in aDel) { del(this, anc); }
		}

		private void RaiseChangeEvent(Anchor anc)
		{
			if (EntityChangeEvent == null) return;
			Delegate[] aDel = EntityChangeEvent.GetInvocationList();

			foreach (EntityChange del in aDel) { del(this, anc); }
		}
	#endregion

		protected internal void Birth(Anchor anc)
		{
			// Called by the Owner setter; the sentinel's own linking is filtered out, so handlers
			// only ever see vertices and edges.
			if (anc == BaseAnchor) return;
			RaiseBirthEvent(anc);
		}

		protected internal void Death(Anchor anc)
		{
			if (anc == BaseAnchor) return;
			RaiseDeathEvent(anc);
		}

		protected internal void Change(Anchor anc)
		{
			if (anc == BaseAnchor) return;
			RaiseChangeEvent(anc);
		}

	#region IDispose

		[SuppressMessage("Microsoft.Usage", "CA2215:DisposeMethodsShouldCallBaseClassDispose")]
		~Dgraph() { Dispose(); }

		public virtual void Dispose()
		{
			// Each pass disposes the first anchor, which unlinks it, and a vertex takes its edges
			// with it, so the list shrinks on every pass until only the sentinel is left.
			while (!BaseAnchor.Empty)
			{
				Anchor	anc = BaseAnchor.Next;
				Vertex	vtx = anc as Vertex;
				Edge	edg = null;

				if (vtx != null) vtx.Dispose();
				else
				{
					edg = anc as Edge;
					Debug.Assert(edg != null);
					if (edg != null) edg.Dispose();
				}
			}
			
			Debug.Assert(IsEmpty);
		}

	#endregion
	}
}
