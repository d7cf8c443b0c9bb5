using System;

namespace ZenraTra.General
{
  /// <summary>
  /// Provide a simple coordinate container object.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This is a class instead of a struct due to mutability.  Ideally, it
  /// would be better as an immutable structure.
  /// </para>
  /// </remarks>
  public class RowCol
  {
    private int cc;
    private int cd;
    /// <summary>
    /// Coordinate values indicating that a rowcol is not present are
    /// defined as integer's minimum value.
    /// </summary>
    public static int MinValue
    {
      get
      {
        return Int32.MinValue;
      }
    }
    public int Row
    {
      get
      {
        return cc;
      }
      set
      {
        cc = value;
      }
    }
    public int Col
    {
      get
      {
        return cd;
      }
      set
      {
        cd = value;
      }
    }
    public RowCol()
    {
      Reset();
    }
    public RowCol(int row, int col)
    {
      Row = row;
      Col = col;
    }
    public RowCol(RowCol rc)
    {
      Row = rc.Row;
      Col = rc.Col;
    }
    public void Reset()
    {
      // Both coordinates at MinValue mark the void state; IsVoid needs both.
      Row = Col = MinValue;
    }
    public bool IsVoid
    {
      get
      {
        return this.Row == MinValue && this.Col == MinValue;
      }
    }
    public static bool operator !=(RowCol rc1, RowCol rc2)
    {
      return !(rc1 == rc2);
    }
    public static bool operator ==(RowCol rc1, RowCol rc2)
    {
      // Also covers both operands being null, which counts as equal.
      if (ReferenceEquals(rc1, rc2))
        return true;
      // The casts to object avoid calling this operator recursively.
      if ((object)rc1 == null || (object)rc2 == null)
        return false;
      return rc1.Row == rc2.Row && rc1.Col == rc2.Col;
    }
    public static bool operator <(RowCol rc1, RowCol rc2)
    {
      // Row-major order: (1,9) < (2,0). A null operand throws NullReferenceException, unlike ==.
      if (rc1.Row < rc2.Row)
        return true;
      else if (rc1.Row == rc2.Row && rc1.Col < rc2.Col)
        return true;
      else
        return false;
    }
    public static bool operator >(RowCol rc1, RowCol rc2)
    {
      if (rc1.Row > rc2.Row)
        return true;
      else if (rc1.Row == rc2.Row && rc1.Col > rc2.Col)
        return true;
      else
        return false;
    }
    public static bool operator <=(RowCol rc1, RowCol rc2)
    {
      return rc1 < rc2 || rc1 == rc2;
    }
    public static bool operator >=(RowCol rc1, RowCol rc2)
    {
      return rc1 > rc2 || rc1 == rc2;
    }
    public override bool Equals(object obj)
    {
      RowCol rc = obj as RowCol;
      // The cast makes the overloaded == handle a null or non-RowCol obj.
      if (rc == (RowCol)null)
        return false;
      else
        return this.Col == rc.Col && this.Row == rc.Row;
    }
    public override int GetHashCode()
    {
      // unchecked lets the product wrap instead of throwing in a checked build. (1,2) hashes to
      // 397^2 = 399; equal RowCols hash alike.
      return unchecked((Row * 397) ^ Col);
    }
    public override string ToString()
    {
      return String.Format("({0},{1})", Row, Col);
    }
  }
}
