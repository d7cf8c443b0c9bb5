using System;

namespace ZenraTra.General
{
  /// <summary>
  /// A base object that reports the limits on rows and columns of a
  /// rectangular, screen-like arrangement.
  /// </summary>
  public abstract class RowColLimiter : IRowColLimiter
  {
    // Method interface...
    /// <summary>
    /// Check the column limits on this RowColLimiter.
    /// </summary>
    /// <param name="iLow"></param>
    /// <param name="iHigh"></param>
    public abstract void ColumnLimits(out int iLow, out int iHigh);
    /// <summary>
    /// Check the row limits on this RowColLimiter.
    /// </summary>
    /// <param name="iLow"></param>
    /// <param name="iHigh"></param>
    public abstract void RowLimits(out int iLow, out int iHigh);
    public abstract int Version { get; }

    // Explicit Interface Re-implementations...
    void IRowColLimiter.ColumnLimits(out int iLow, out int iHigh) 
    {       
      // Interface callers are forwarded to the abstract members, so subclasses override those and
      // never the interface methods.
      ColumnLimits(out iLow, out iHigh);
    }
    void IRowColLimiter.RowLimits(out int iLow, out int iHigh)
    {
      RowLimits(out iLow, out iHigh);
    }
    int IRowColLimiter.Version
    {
      get
      {
        // Forwards to the abstract Version the subclass supplies.
        return Version;
      }
    }
  }
}
