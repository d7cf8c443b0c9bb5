using System;
using System.Collections.Generic;

namespace ZenraTra.General
{
  /// <summary>
  /// An object to protect a state change by blocking access to a function.
  /// </summary>
  /// <remarks>
  /// <para>
  /// A barrier may be blocked several times, at which point it needs to be
  /// unblocked a like number of times to return to its allowed state.
  /// </para>
  /// </remarks>
  public class Barrier
  {
    /// <summary>
    /// Number of outstanding blocks; 0 means allowed.
    /// </summary>
    private int cBlock = 0;
    public Barrier() { }
    /// <summary>
    /// The start count is kept as given, so a barrier can start blocked.
    /// </summary>
    public Barrier(int iInitialCount)
    {
      cBlock = iInitialCount;
    }
    public virtual void Allow(bool b)
    {
      cBlock += (b ? -1 : 1);
      // Extra unblocks clamp at 0, so an unmatched Allow(true) does not cancel a later block.
      if (cBlock < 0)
        cBlock = 0;
    }
    public bool Allowed
    {
      get
      {
        return 0 == cBlock;
      }
    }
    public bool Forbidden
    {
      get
      {
        return !Allowed;
      }
    }
    public virtual int Reset()
    {
      // Returns the count as it was before clearing.
      int icBlock = cBlock;
      cBlock = 0;
      return icBlock;
    }
    public int Count()
    {
      return cBlock;
    }
    /// <summary>
    /// ALLOW semantics.
    /// </summary>
    /// <param name="abar"></param>
    /// <returns></returns>
    public static bool AllAllowed(params Barrier[] abar)
    {
      foreach (Barrier bar in abar)
      {
        if (!bar.Allowed)
          return false;
      }
      return true;
    }
    /// <summary>
    /// FORBID semantics.
    /// </summary>
    /// <param name="abar"></param>
    /// <returns></returns>
    public static bool AnyForbidden(params Barrier[] abar)
    {
      // With no barriers, AllAllowed is true and AnyForbidden is false.
      return !AllAllowed(abar);
    }
  }
  /// <summary>
  /// A Barrier that executes a block or unblock code when a flip of state is
  /// encountered.
  /// </summary>
  public class BracketBarrier : Barrier
  {
    public delegate void DlgBegin();
    public delegate void DlgEnd();
    protected DlgBegin dbu = null;
    protected DlgEnd deu = null;
    public BracketBarrier(DlgBegin dbu, DlgEnd deu)
    {
      this.dbu = dbu;
      this.deu = deu;
    }
    public BracketBarrier()
    {
    }
    /// <summary>
    /// Barrier interface.
    /// </summary>
    /// <param name="b"></param>
    public override void Allow(bool b)
    {
      int icBlockBefore = this.Count();
      base.Allow(b);
      int icBlockAfter = this.Count();
      // Callbacks fire only on a 0->1 or 1->0 change of the count. Nested blocks and an
      // Allow(true) clamped at 0 fire nothing.
      if (0 == icBlockBefore && 1 == icBlockAfter)
      {
        if (null != dbu)
          dbu();
      }
      else if (1 == icBlockBefore && 0 == icBlockAfter)
      {
        if (null != deu)
          deu();
      }
    }
    public override int Reset()
    {
      int icBlock = base.Reset();
      // Clearing any positive count fires the end callback once, not once per nesting level.
      if (icBlock > 0 && null != deu)
        deu();
      return icBlock;
    }
  }
  /// <summary>
  /// An object to block a barrier and unblock it upon disposal.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This class can be used when one barrier needs to control something else.
  /// </para>
  /// </remarks>
  public class BarrierGuard : IDisposable
  {
    private Barrier bar = null;
    public BarrierGuard(Barrier bar)
    {
      this.bar = bar;
      // The block is taken in the constructor, so the guard is meant for a using block whose
      // Dispose unblocks.
      this.bar.Allow(false);
    }
    #region IDisposable Members
    public void Dispose()
    {
      if (null != bar)
        bar.Allow(true);
      // Nulling the reference makes a second Dispose a no-op.
      bar = null;
    }
    #endregion
  }
  public class BarrierGuardList : IDisposable
  {
    private Barrier[] abar = null;
    public BarrierGuardList(List<Barrier> lbar)
    {
      // The list is copied, so later changes to it do not change which barriers are released.
      abar = new Barrier[lbar.Count];
      for (int i = 0; i < lbar.Count; i++)
      {
        abar[i] = lbar[i];
      }
      Acquire();
    }
    public BarrierGuardList(Barrier[] abar)
    {
      // The caller's array is kept as is, so changes to it before Dispose change which barriers
      // get unblocked.
      this.abar = abar;
      Acquire();
    }
    public BarrierGuardList(Barrier bar)
    {
      abar = new Barrier[1];
      abar[0] = bar;
      Acquire();
    }
    protected void Acquire()
    {
      for (int i = 0; i < this.abar.Length; i++)
      {
        Barrier bar = abar[i];
        bar.Allow(false);
      }
    }
    protected void Release()
    {
      // Release runs in reverse order of Acquire, so BracketBarrier callbacks unwind like nested
      // brackets.
      for(int i = this.abar.Length; --i >= 0;)
      {
        Barrier bar = abar[i];
        bar.Allow(true);
      }
    }
    #region IDisposable Members
    void IDisposable.Dispose()
    {
      Release();
    }
    #endregion
  }
}
