/*
 * Holds the most recent items up to a fixed capacity in a circular array, overwriting the oldest
 * once full, and enumerates them oldest first. A serial number bumped on every change lets
 * enumerators detect modification. The history subclass rebuilds the buffer on each Add, so the
 * newest item comes first in enumeration and equal items appear once; its Remove drops matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


namespace ZenraTra.General
{
public class RecentHeap<T> : IEnumerable<T>
{
  protected static int cMaxDefault = 50;
  /// <summary>
  /// One more slot than the capacity, so a full buffer (high just behind low) differs from an empty
  /// one (high equal to low).
  /// </summary>
  protected int cMax = cMaxDefault;
  /// <summary>
  /// Next slot to write; cLow is the oldest held item.
  /// </summary>
  protected int cHigh = 0;
  protected int cLow = 0;
  protected T[] aitm = null;
  protected int iSerial = 0;

  public RecentHeap (int cLimit)
  {
    // Zero picks the default capacity of 49. A negative limit goes to Reset(int), which keeps the
    // current capacity, also 49 here.
    if (cLimit == 0)
      Reset();
    else
      Reset(cLimit);
  }

  public RecentHeap ()
  {
    Reset();
  }

  public int Maximum {
    get {
      return cMax - 1;
    }
  }

  public void Reset (int cLimit)
  {
    // A limit below 1 keeps the current capacity; every reset discards all items.
    if (cLimit < 1)
      cLimit = Maximum;
    ++iSerial;
    cMax = cLimit + 1;
    aitm = new T[cMax];
    cLow = cHigh = 0;
  }

  public void Reset ()
  {
    Reset(cMaxDefault - 1);
  }

  public virtual void Add (T t)
  {
    Debug.Assert(cHigh <= cMax);
    int iIdx = cHigh++;

    if (cHigh == cMax)
      cHigh = 0;
    // When the write catches up with the oldest item, the oldest is dropped to keep the spare slot
    // free.
    if (cHigh == cLow)
      cLow = Inc(cLow);
    aitm[iIdx] = t;
    ++iSerial;
  }

  public T Oldest (bool bRemove)
  {
    if (Range() == 0)
      return default(T);
    T t = aitm[cLow];

    if (bRemove) {
      aitm[cLow] = default (T);
      cLow = Inc(cLow);
      ++iSerial;
    }
    return t;
  }

  public T Newest (bool bRemove)
  {
    if (Range() == 0)
      return default(T);
    int i = Dec(cHigh);
    T t = aitm[i];

    if (bRemove) {
      aitm[i] = default (T);
      cHigh = Dec(cHigh);
      ++iSerial;
    }
    return t;
  }

  /// <summary>
  /// With 5 slots, low 3 and high 1, low becomes -2 and the count is 3: slots 3, 4 and 0.
  /// </summary>
  public int Range ()
  {
    if (cLow == cHigh)
      return 0;
    int iLow = cLow;

    if (iLow >= cHigh)
      iLow -= cMax;
    return cHigh - iLow;
  }

  private int Inc (int i)
  {
    Debug.Assert(i <= cMax);
    if (++i >= cMax)
      i = 0;
    return i;
  }

  private int Dec (int i)
  {
    if (--i < 0)
      i = cMax - 1;
    return i;
  }

  #region IEnumerable

  protected class Enumerator : IEnumerator<T>
  {
    private RecentHeap<T> rhp = null;
    private int iNext = -1;
    private int iSerial = -1;

    public Enumerator (RecentHeap<T> rhp)
    {
      this.rhp = rhp;
      ((IEnumerator)this).Reset();
    }

    /// <summary>
    /// Any add, removal or reset after the enumerator was created or reset makes it throw.
    /// </summary>
    protected void CheckSerial ()
    {
      if (iSerial != rhp.iSerial)
        throw new ApplicationException("RecentHeap changed during enumeration: enumerator invalid");
    }

    protected T Next {
      get {
        CheckSerial();
        return rhp.aitm[iNext];
      }
    }

    #region IEnumerator

    T IEnumerator<T>.Current {
      get {
        return Next;
      }
    }

    void IDisposable.Dispose ()
    {
      rhp = null;
    }

    object System.Collections.IEnumerator.Current {
      get {
        return Next;
      }
    }

    bool System.Collections.IEnumerator.MoveNext ()
    {
      CheckSerial();
      if (rhp.Range() == 0)
        return false;
      // The first move starts at the oldest item, and stepping onto the write slot ends the walk.
      iNext = iNext < 0 ? rhp.cLow : rhp.Inc(iNext);
      return iNext != rhp.cHigh;
    }

    void System.Collections.IEnumerator.Reset ()
    {
      iSerial = rhp.iSerial;
      iNext = -1;
    }

    #endregion
  }

  IEnumerator IEnumerable.GetEnumerator ()
  {
    return new Enumerator(this);
  }

  IEnumerator<T> IEnumerable<T>.GetEnumerator ()
  {
    return new Enumerator(this);
  }

  public IEnumerator GetEnumerator ()
  {
    return new Enumerator(this);
  }

  #endregion
}

public class HistoryHeap<T> : RecentHeap<T> where T : IComparable
{
  public HistoryHeap (int cMax = 0)
    : base (cMax)
  {
  }

  public HistoryHeap (List<T> lstt, int cMax = 0)
  {
    FromList(lstt, cMax);
  }

  public virtual List<T> ToList ()
  {
    return new List<T>(this);
  }

  public virtual void FromList (List<T> lstt, int cMax = 0)
  {
    Reset(cMax);
    // Add puts each item first, so the list is added from its end to keep its order.
    for (int i = lstt.Count - 1; i >= 0; i--) {
      Add(lstt[i]);
    }
  }

  /// <summary>
  /// Rebuilds from scratch: the new item is added first, then up to capacity minus one of the
  /// previous items in their order, skipping any that equal it.
  /// </summary>
  public override void Add (T t)
  {
    List<T> lstObjects = ToList();

    Reset(this.Maximum);
    base.Add(t);
    // On a full heap the least recent item, last in the list, is the one left out.
    int cLeft = this.Maximum - 1;
    foreach (T tEnum in lstObjects) {
      if (tEnum.CompareTo(t) == 0)
        continue;
      if (cLeft-- <= 0)
        break;
      base.Add(tEnum);
    }
  }

  /// <summary>
  /// Removes every item that compares equal; returns false, leaving the heap untouched, when none
  /// does.
  /// </summary>
  public bool Remove (T t)
  {
    bool bFound = false;
    T tEnum;

    foreach (object o in this) {
      tEnum = (T)o;
      if (tEnum.CompareTo(t) == 0) {
        bFound = true;
        break;
      }
    }
    if (!bFound)
      return false;
    List<T> lstObjects = ToList();

    Reset(this.Maximum);
    foreach (T tEnum1 in lstObjects) {
      tEnum = tEnum1;
      if (tEnum.CompareTo(t) == 0)
        continue;
      base.Add(tEnum);
    }
    return true;
  }
}
}
