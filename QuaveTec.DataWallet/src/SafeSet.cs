using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Collections;
using System.Xml.Serialization;

using ZenraTra.Encryption;

namespace QuaveTec.DataWallet
{
	/// <summary>
	/// SafeSet is one collection of data in a safe file.  It has a colection
	/// of field names and then some number of rows each with some number of
	/// datum in it.
	/// </summary>
	public class SafeSet : System.ICloneable, ISafeUndoable
	{
		private SafeFile fileParent;
		private System.Collections.ArrayList alstRows = new ArrayList();
		/// <summary>
		/// This is null after the parameterless constructor until FieldNames is set, as it is by
		/// XmlSerializer.
		/// </summary>
		private System.Collections.ArrayList alstFieldNames;
		private System.Collections.ArrayList alstColSizes = new ArrayList();
		/// <summary>
		/// Each set keeps its own undo history, which holds at most 10 snapshots by default.
		/// </summary>
		private SafeStack stkSet = new SafeStack();
		private string sSetName = null;

		private bool bDirty = false;

		/// <summary>
		/// Required for XmlSerializer.Deserialize Method
		/// </summary>
		public SafeSet()
		{
		}


		/// <summary>
		/// Constructs a set by name and string array of field names.
		/// </summary>
		/// <param name="sName">string (The name of the SafeSet object)</param>
		/// <param name="asFields">string[] (The names of the fields)</param>
		/// <returns>void</returns>
		public SafeSet(string sName, string[] asFields)
		{
			this.sSetName = sName;
			this.alstFieldNames = new ArrayList();
			for (int i = 0; i < asFields.Length; i++)
			{
				this.alstFieldNames.Add(asFields[i]);
			}
			this.ResetColSizes();
		}

		#region Undo Redo support

		/// <summary>
		/// Save the current value of this SafeSet for possible future undo.
		/// </summary>
		/// <returns>void</returns>
		/// <remarks>
		/// <para>This routine uses the clone mechanism to save the current
		/// state of the SafeSet so that it can later be restored
		/// if the user performs an undo operation.
		/// </para>
		/// </remarks>
		public void PushUndo()
		{
			// A deep clone is pushed so that later edits to this set do not change the saved
			// snapshot.
			this.stkSet.Push(this.Clone());
		}

		/// <summary>
		/// Revert the current set state to what the user had prior to the
		/// most recent editing action.
		/// </summary>
		/// <returns>this set, or null when the undo stack is empty</returns>
		public object PopUndo()
		{
			SafeSet ssetUndo = this.stkSet.Pop() as SafeSet;

			// found the end of the undo stack
			if (ssetUndo == null)
				return null;

			// The lists of the popped snapshot are taken over directly; the snapshot has already
			// left the stack, so nothing else shares them.
			this.alstFieldNames = ssetUndo.alstFieldNames;
			this.sSetName = ssetUndo.sSetName;
			this.alstRows = ssetUndo.alstRows;

			this.alstColSizes = ssetUndo.alstColSizes;
			// The restored dirty flag comes from the snapshot, and it is assigned to the field
			// rather than the property, so the parent file's flag is not raised.
			this.bDirty = ssetUndo.bDirty;
			return this;
		}

		/// <summary>
		/// Returns true if there are any undo operations left on the
		/// undo stack for this SafeSet.
		/// </summary>
		/// <returns></returns>
		public bool Undoable()
		{
			return this.stkSet.Count > 0;
		}

		/// <summary>
		/// Clears the stack so that the undo state is cleaned up.
		/// </summary>
		/// <remarks>
		/// <para>
		///  This is an implementation of ISafeUndoable interface.
		/// </para>
		/// </remarks>
		public void ClearUndo()
		{
			this.stkSet.Clear();
		}

		#endregion

		#region Accessors Properties

		/// <summary>
		/// Property for the parent SafeFile of this SafeSet.
		/// </summary>
		/// <remarks>
		/// <para>The parent is not serialized to XML - doing so would cause
		/// circular references and make the XmlSerializer fail.
		/// </para></remarks>
		[XmlIgnore]
		public SafeFile Parent
		{
			get
			{
				return this.fileParent;
			}
			set
			{
				this.fileParent = value;
				// Assigning a parent also walks every row so that each row points back to this
				// set.
				this.Repair(this.fileParent);
			}
		}

		/// <summary>
		/// Property for the column sizes in this SafeSet.
		/// </summary>
		/// <remarks>
		/// This element of the XML file must be preceded by:
		/// [XmlElement(typeof(int))]  to take effect
		/// </remarks>
		[XmlElement(typeof(int))]
		public ArrayList ColumnSizes
		{
			get
			{
				return this.alstColSizes;
			}
			set
			{
				this.alstColSizes = value;
				// The column sizes, field names and rows setters mark the set dirty, and the dirty
				// flag is passed up to the parent when one is set.
				this.Dirty = true;
			}
		}

		/// <summary>
		/// Property for the field names in this SafeSet.
		/// </summary>
		/// <remarks>
		/// This element of the XML file must be preceded by:
		/// [XmlElement(typeof(string))]  to take effect
		/// </remarks>
		[XmlElement(typeof(string))]
		public System.Collections.ArrayList FieldNames
		{
			get
			{
				return this.alstFieldNames;
			}
			set
			{
				this.alstFieldNames = value;
				this.Dirty = true;
			}
		}

		/// <summary>
		/// Property for the rows in this SafeSet.
		/// </summary>
		/// <remarks>
		/// This element of the XML file must be preceded by:
		/// [XmlElement(typeof(SafeRow))]  to take effect
		/// </remarks>
		[XmlElement(typeof(SafeRow))]
		public ArrayList Rows
		{
			get
			{
				return this.alstRows;
			}
			set
			{
				this.alstRows = value;
				this.Dirty = true;
			}
		}

		/// <summary>
		/// Retrieves the number of fields in this set.
		/// </summary>
		/// <remarks>
		/// This is a cover to the internal ArrayList.
		/// </remarks>
		[XmlIgnore]
		public int FieldCount
		{
			get
			{
				return this.alstFieldNames.Count;
			}
		}

		/// <summary>
		/// Logicial name of the data set.  This is what will appear
		/// in the tab at the top of the page.
		/// </summary>
		public string Name
		{
			get
			{
				return this.sSetName;
			}
			set
			{
				this.sSetName = value;
				this.Dirty = true;
			}
		}

		#endregion Accessors and Properties

		#region Row Operations
		/// <summary>
		/// Adds a new row to the end of the set.
		/// </summary>
		/// <returns></returns>
		public SafeRow AddRow()
		{
			SafeRow sr = new SafeRow();
			sr.Parent = this;
			this.alstRows.Add(sr);
			this.Dirty = true;
			return sr;
		}

		/// <summary>
		/// Adds a new row after a particular index in the set.
		/// </summary>
		/// <param name="iRowAfter">the index after which to add a row</param>
		/// <returns>the new SafeRow object</returns>
		public SafeRow AddRow(int iRowAfter)
		{
			if (iRowAfter < 0)
			{
				// A negative index inserts after the last row, which appends. On an empty set it
				// gives -1, and the insert goes at 0.
				iRowAfter = this.alstRows.Count-1;
			}
			else if (iRowAfter >= this.alstRows.Count)
			{
				throw new SafeException("invalid row insertion attempt in safe set");
			}

			SafeRow sr = new SafeRow();
			sr.Parent = this;
			// The new row goes directly after iRowAfter; for example, iRowAfter 2 inserts it at
			// index 3.
			this.alstRows.Insert(iRowAfter+1, sr);
			this.Dirty = true;
			return sr;
		}

		/// <summary>
		/// Deletes record  at a given index.
		/// </summary>
		/// <param name="r">the row to delete</param>
		/// <returns>void</returns>
		public void DeleteRow(int r)
		{
			if (r >= this.alstRows.Count)
			{
				throw new SafeException("out of bounds in attempt to delete row");
			}
			this.alstRows.RemoveAt(r);
			this.Dirty = true;
		}

		/// <summary>
		/// Swaps two rows in the SafeSet set.
		/// </summary>
		public void SwapRow(int iFrom, int iTo)
		{
			if (iFrom < 0 ||
				iFrom >= this.alstRows.Count ||
				iTo < 0 ||
				iTo >= this.alstRows.Count ||
				iFrom == iTo)
			{
				throw new SafeException("invalid row swap arguments in safe set");
			}
			SafeRow sr = (SafeRow)alstRows[iFrom];
			alstRows[iFrom] = alstRows[iTo];
			alstRows[iTo] = sr;
			this.Dirty = true;
		}

		/// <summary>
		/// Reorders the field names, column sizes, and array list of fields in the class ArrayList Rows in the class SafeSet .
		/// </summary>
		/// <param name="aiNewOrder">int[] (The reordered indices)</param>
		/// <returns>void</returns>
		public void ReorderFields(int[] aiNewOrder)
		{
			if (aiNewOrder.Length != this.FieldCount)
			{
				throw new SafeException("invalid attempt to reorder fields (1)");
			}
			for (int i = 0; i < this.FieldCount; i++)
			{
				if (aiNewOrder[i] >= this.FieldCount)
				{
					throw new SafeException("invalid attempt to reorder fields (2)");
				}
			}
			// Position i takes the field that stood at aiNewOrder[i], in names, sizes and every row.
			ArrayList alstNames = (ArrayList)this.alstFieldNames.Clone();
			ArrayList alstSizes = (ArrayList)this.alstColSizes.Clone();
			for (int i = 0; i < this.FieldCount; i++)
			{
				this.alstFieldNames[i] = alstNames[aiNewOrder[i]];
				this.alstColSizes[i] = alstSizes[aiNewOrder[i]];
			}
			foreach(SafeRow sr in this.alstRows)
			{
				ArrayList alst = sr.Fields;
				ArrayList alstOld = (ArrayList)alst.Clone();
				for (int i = 0; i < this.FieldCount; i++)
				{
					alst[i] = alstOld[aiNewOrder[i]];
				}
			}
			this.Dirty = true;
		}

		#endregion

		#region Field Operations

		/// <summary>
		/// Adds a new field to the set.
		/// </summary>
		/// <param name="icolAfter">the column index to add after</param>
		/// <param name="sName">the new field name to add</param>
		/// <param name="icolSize">the column size associated with the new field</param>
		/// <remarks>
		/// This routine will also add the column size to the size array for the set and an
		/// empty field in all the existing data.
		/// </remarks>
		public void AddField(int icolAfter, string sName, int icolSize)
		{
			if (icolAfter < 0)
			{
				// A negative index appends the field after the last column. With no fields, it
				// inserts at 0.
				icolAfter = this.FieldCount-1;
			}
			else if (icolAfter > this.FieldCount-1)
			{
				throw new SafeException("invalid attempt to add field to set");
			}

			// Every existing row gets an empty value at the same position so that row width keeps
			// matching FieldCount.
			foreach (SafeRow sr in this.alstRows)
			{
				ArrayList alst = sr.Fields;
				alst.Insert(icolAfter + 1, "");
			}
			this.alstFieldNames.Insert(icolAfter + 1, sName);
			// The column size is inserted at the same index as the name, so the two lists stay the
			// same length.
			this.alstColSizes.Insert(icolAfter + 1, icolSize);
			this.Dirty = true;
		}

		/// <summary>
		/// Deletes a field from the set (and all rows).
		/// </summary>
		/// <param name="ifld">the index of the field to delete</param>
		public void DeleteField(int ifld)
		{
			if (ifld < 0 || ifld > FieldCount - 1)
			{
				throw new SafeException("invalid attempt to delete field from set");
			}

			// The field is removed from rows, names and sizes at the same index so that all three
			// stay aligned.
			foreach (SafeRow sr in this.alstRows)
			{
				ArrayList alst = sr.Fields;
				alst.RemoveAt(ifld);
			}
			this.alstFieldNames.RemoveAt(ifld);
			this.alstColSizes.RemoveAt(ifld);
			this.Dirty = true;
		}

		/// <summary>
		/// Renames a field
		/// </summary>
		/// <param name="ifld">the index of the field to rename</param>
		/// <param name="sName">the new name of the field</param>
		public void RenameField(int ifld, string sName)
		{
			if (ifld < 0 || ifld > this.FieldCount - 1)
			{
				throw new SafeException("invalid attempt to delete field from set");
			}

			this.alstFieldNames[ifld] = sName;
			this.Dirty = true;
		}       

		/// <summary>
		/// This is the placeholder text for a field. For the field "PIN" it gives "&lt;new
		/// PIN&gt;".
		/// </summary>
		public string DummyFieldData(int ifld)
		{
			if (ifld < 0 || ifld >= this.FieldCount)
			{
				throw new SafeException("invalid field index in safe set dummy data");
			}
			return string.Concat("<new ", this.alstFieldNames[ifld], ">");
		}

		public void PurgeDummyData()
		{
			// The state before the purge is saved, so the whole purge can be undone in one step.
			this.PushUndo();
			foreach (SafeRow sr in this.alstRows)
			{
				ArrayList alst = sr.Fields;
				for (int ifld = 0; ifld < this.FieldCount; ifld++)
				{
					string sDummy = this.DummyFieldData(ifld);
					string s = alst[ifld] as string;
					// A value is cleared only when it matches the placeholder exactly,
					// case-sensitively; for example, "<New PIN>" is kept.
					if (String.Compare(sDummy, s, false) == 0)
					{
						alst[ifld] = "";
					}
				}
			}
		}

		/// <summary>
		/// Self-sort this set by index in the set.
		/// </summary>
		public void Sort(int ifld)
		{
			if (ifld < 0 || ifld > this.FieldCount)
			{
				throw new SafeException("invalid field index in safe set sort");
			}
			SetSorter setsort = new SetSorter(this, ifld);
			// ArrayList.Sort is not stable, so rows with equal keys may change their relative
			// order.
			this.alstRows.Sort(setsort);
		}

		/// <summary>
		/// Sets the parent of this set and repairs the parent references
		/// of all its rows.
		/// </summary>
		/// <param name="sfile">SafeFile (the SafeFile object who will become the parent of this
		/// SafeSet object)</param>
		public void Repair(SafeFile sfile)
		{
			this.fileParent = sfile;
			foreach (SafeRow sr in this.alstRows)
			{
				sr.Repair(this);
			}
		}

		#endregion

		/// <summary>
		/// Resizes the number of columns to match the number of fields.
		/// </summary>
		private void ResetColSizes()
		{
			// Every column starts at size 0, with one entry per field name.
			this.alstColSizes = new System.Collections.ArrayList();
			for (int ix = 0; ix < this.alstFieldNames.Count; ix++)
			{
				this.alstColSizes.Add(0);
			}
		}

		/// <summary>
		/// Flags whether the current SafeSet has changed and marks the parent
		/// file as changed so that a save is known to be needed.
		/// </summary>
		[XmlIgnore]
		public bool Dirty
		{
			get
			{
				return this.bDirty;
			}
			set
			{
				this.bDirty = value;
				// A false value is not passed up, so clearing a set's flag never clears the file's
				// flag.
				if (this.bDirty && this.Parent != null)
				{
					this.Parent.Dirty = true;
				}
			}
		}

		#region Implementation of ICloneable
		/// <summary>
		/// Creates a deep copy of this set.
		/// </summary>
		/// <returns>object the new  SafeSet</returns>
		public object Clone()
		{
			// The clone has no parent, so setting its name and sizes only marks the clone dirty.
			// The parent file is not affected.
			SafeSet sst = new SafeSet();
			sst.Name = this.Name;
			// deep copy field names
			ArrayList al = new ArrayList();
			foreach (string s in this.FieldNames)
			{
				al.Add(s);
			}
			// Column sizes hold ints, so a shallow ArrayList copy is enough to make them
			// independent.
			sst.ColumnSizes = (ArrayList)this.alstColSizes.Clone();
			sst.alstFieldNames = al;
			ArrayList alCloned = sst.alstRows;
			foreach (SafeRow sr in this.alstRows)
			{
				// Each row is cloned through its own Clone, so the two sets do not share row
				// objects.
				alCloned.Add(sr.Clone());
			}
			return sst;
		}

		#endregion

		/// <summary>
		/// Set sorter of the SafeSet class.
		/// </summary>
		protected class SetSorter : System.Collections.IComparer
		{
			private SafeSet sset;
			private int ifld = -1;

			/// <summary>
			/// Constructor for the set sorting class.  This sort really
			/// only functions with the fileds are strings so if you need
			/// to sort dates or integers you need to enhance this.
			/// </summary>
			/// <param name="ssetSort">SafeSet (SafeSet object to sort)</param>
			/// <param name="ifldSort">int (the field to sort the the set object)</param>
			/// <returns>void</returns>
			public SetSorter(SafeSet ssetSort, int ifldSort)
			{
				sset = ssetSort;
				ifld = ifldSort;
			}

			/// <summary>
			/// Method to handle sortables.
			/// </summary>
			/// <param name="x">object (A sortable object x cast to SafeRow)</param>
			/// <param name="y">object (A sortable object y cast to SafeRow)</param>
			/// <returns>int (-1, 0, 1)</returns>
			public int Compare(Object x, Object y)
			{
				SafeRow r1 = (SafeRow)x;
				SafeRow r2 = (SafeRow)y;
				// The sort key must be a string in every row, because any other type fails this
				// cast.
				string s1 = (string)r1.Fields[ifld];
				string s2 = (string)r2.Fields[ifld];

				// A null value in the first row being compared throws here, and the comparison is
				// culture-sensitive.
				return s1.CompareTo(s2);
			}

		}
	}
}
