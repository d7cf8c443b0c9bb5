/*
 * A wallet row holding string fields that belong to a SafeSet. Init keeps the row's length equal
 * to the parent's FieldCount and runs when Parent is set, on Repair, and on every Fields read.
 * Changes mark the parent Dirty. Parent is excluded from XML serialization, so a deserialized row
 * has no parent and is not resized until Repair or a Parent assignment.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace QuaveTec.DataWallet {
	public class SafeRow: ICloneable {
		private ArrayList alstFields;
		/// <summary>
		/// While this is null, Init and SetDirty do nothing, so the row keeps whatever length it
		/// has.
		/// </summary>
		private SafeSet setParent;			// used at runtime only

		public SafeRow() {
			Init();
		}

		[XmlIgnore]
		public SafeSet Parent {
			set {
				setParent = value;
				Init();
			}
			get {
				return(setParent);
			}
		}

		private void SetDirty() {
			if (setParent == null) 
				return;
			setParent.Dirty = true;
		}

		public ArrayList Fields {
			set {
				alstFields = value;
				SetDirty();
			}
			get {
				Init();
				return(alstFields);
			}
		}

		/// <summary>
		/// The index is checked against FieldCount. With FieldCount 3, index 3 throws. The write
		/// goes through the Fields getter, so the list is resized before it is indexed.
		/// </summary>
		public void SetField(int ifld, string s) {
			if (ifld < 0 || ifld >= setParent.FieldCount)
				throw new SafeException("invalid safe row field update");
			Fields[ifld] = s;
			setParent.Dirty = true;
		}


		[XmlIgnore]
		public string[] FieldStrings {
			get {
				// Read through Fields, which first sizes the row to FieldCount.
				string[] asRet = new string[setParent.FieldCount];
				int origin = 0;
				foreach (string s in Fields) {
					asRet[origin++] = s;
				}
				return(asRet);
			}
		}

		/// <summary>
		/// With FieldCount 4, a row holding 2 values gets two "" entries added, and a row holding 6
		/// loses its last two.
		/// </summary>
		private void Init() {
			if (setParent == null)
				return;
			// A count mismatch keeps the values, pads with blanks or drops those past FieldCount,
			// and marks the set dirty.
			if (alstFields != null && alstFields.Count == setParent.FieldCount)
				return;
			SetDirty();
			if (alstFields == null)
				alstFields = new ArrayList();
			for (int i = alstFields.Count; i < setParent.FieldCount; i++) {
				alstFields.Add("");
			}
			if (alstFields.Count > setParent.FieldCount)
				alstFields.RemoveRange(setParent.FieldCount, alstFields.Count - setParent.FieldCount);
		}

		public void Repair(SafeSet ssParent) {
			setParent = ssParent;
			Init();
		}

		# region ICloneable Members

		/// <summary>
		/// The clone gets its own copy of the string list, so editing it leaves this row unchanged,
		/// and it shares this row's parent. Setting sr.Parent runs Init on an empty row, which
		/// marks the parent Dirty.
		/// </summary>
		public object Clone() {
#pragma warning disable 219
			SafeFile safe = setParent.Parent;
#pragma warning restore 219

			SafeRow sr = new SafeRow();
			sr.Parent = Parent;

			ArrayList al = new ArrayList();
			foreach (string s in alstFields) {
				al.Add(s);
			}
			sr.Fields = al;

			return (sr);
		}

		# endregion

	}
}
