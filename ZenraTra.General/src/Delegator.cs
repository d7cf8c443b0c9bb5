using System;

namespace ZenraTra.General
{
  /// <summary>
  /// A class wrapped around several call-by-value delegates.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The delegates that are
  /// called should be non-static methods of other objects.  The whole point
  /// of this framework is to control thread access by creating a persistent
  /// object to maintain barriers, threads and results that can be carried out
  /// in methods attached to that object.
  /// </para>
  /// </remarks>
  public class Delegator
  {
    /// <summary>
    /// Create a list of messages using recursion.
    /// </summary>
    /// <remarks>
    /// <para>
    /// When we throw as exception, it is recommended to include the
    /// inner exception, if one has generated the thrown exception.
    /// When we handle that exception, the inner exception is then
    /// available, but the legacy TextMessage is not.
    /// </para>
    /// <para>
    /// The inner message is parenthesized, and this method uses recursion
    /// to create the full message, whatever its structure.
    /// </para>
    /// </remarks>
    /// <param name="ex"></param>
    /// <returns></returns>
    public static string ExtractMessages(System.Exception ex)
    {
      // Inner messages nest in parentheses: outer "A" over inner "B" over inner "C" gives "A (B
      // (C))".
      string sMsgInner = "";
      if (ex.InnerException != null)
      {
        sMsgInner = string.Format(" ({0})",
          ExtractMessages(ex.InnerException));
      }
      return string.Format("{0}{1}", ex.Message, sMsgInner);
    }
    #region Generic Delegates
    public delegate void GenericAction0();
    public delegate void GenericAction1<T>(T t);
    public delegate void GenericAction2<T,U>(T t, U u);
    public delegate void GenericAction3<T,U,V>(T t, U u, V v);
    #endregion // Generic Delegates
    #region Actors
    /// <summary>
    /// Actor0 calls a delegate without parameters from a list of Barriers.
    /// </summary>
    public class Actor0
    {
      /// <summary>
      /// An empty array by default, so an Actor built without barriers just runs its delegate and
      /// catches exceptions.
      /// </summary>
      private Barrier[] abar = new Barrier[0];
      private GenericAction0 act0 = null;
      public Actor0(GenericAction0 act0)
      {
        this.act0 = act0;
      }
      public Actor0(Barrier[] abar, GenericAction0 act0)
      {
        this.abar = abar;
        this.act0 = act0;
      }
      /// <summary>
      /// Each Run adds one block to every barrier for the length of the call and removes it
      /// afterwards. The delegate runs even if a barrier was already forbidden.
      /// </summary>
      public Exception Run()
      {
        return PerformAction0(abar, act0);
      }
    }
    /// <summary>
    /// Actor1 calls a delegate with one parameter from a list of Barriers.
    /// </summary>
    public class Actor1<T>
    {
      private Barrier[] abar = new Barrier[0];
      GenericAction1<T> actt = null;
      public Actor1(GenericAction1<T> actt)
      {
        this.actt = actt;
      }
      public Actor1(Barrier[] abar, GenericAction1<T> actt)
      {
        this.abar = abar;
        this.actt = actt;
      }
      public Exception Run(T t)
      {
        return PerformAction1(abar, actt, t);
      }
    }
    /// <summary>
    /// Actor2 calls a delegate with two parameter from a list of Barriers.
    /// </summary>
    public class Actor2<T,U>
    {
      private Barrier[] abar = new Barrier[0];
      private GenericAction2<T,U> actt = null;
      public Actor2(GenericAction2<T,U> actt)
      {
        this.actt = actt;
      }
      public Actor2(Barrier[] abar, GenericAction2<T,U> actt)
      {
        this.abar = abar;
        this.actt = actt;
      }
      public Exception Run(T t, U u)
      {
        return PerformAction2(abar, actt, t, u);
      }
    }
    /// <summary>
    /// Actor3 calls a delegate with three parameters from a list of Barriers.
    /// </summary>
    public class Actor3<T,U,V>
    {
      private Barrier[] abar = new Barrier[0];
      private GenericAction3<T,U,V> actt = null;
      public Actor3(GenericAction3<T,U,V> actt)
      {
        this.actt = actt;
      }
      public Actor3(Barrier[] abar, GenericAction3<T,U,V> actt)
      {
        this.abar = abar;
        this.actt = actt;
      }
      public Exception Run(T t, U u, V v)
      {
        return PerformAction3(abar, actt, t, u, v);
      }
    }
    #endregion // Actors
    #region Actions
    /// <summary>
    /// Invoke a delegate within a region protected by barriers.
    /// </summary>
    /// <param name="abar"></param>
    /// <param name="act0"></param>
    /// <returns></returns>
    public static Exception PerformAction0(Barrier[] abar, GenericAction0 act0)
    {
      Exception ex = null;
      // The barriers are blocked before the delegate runs. The exception is caught inside the
      // using block, so they are always unblocked on the way out.
      using (BarrierGuardList bgl = new BarrierGuardList(abar))
      {
        try
        {
          // A null delegate throws NullReferenceException here, which is caught and returned like
          // any other.
          act0();
        }
        catch (Exception xpn)
        {
          // Exceptions are returned, never rethrown; a null result means the delegate completed.
          ex = xpn;
        }
      }
      // The exception is handed back only after every barrier has been released.
      return ex;
    }
    public static Exception PerformAction0(GenericAction0 act0)
    {
      // An empty barrier array means nothing is blocked; the call only traps exceptions.
      return PerformAction0(new Barrier[0], act0);
    }
    /// <summary>
    /// Invoke a delegate with parameter within a region protected by barriers.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="abar"></param>
    /// <param name="actt"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    public static Exception PerformAction1<T>(Barrier[] abar, 
      GenericAction1<T> actt, T t)
    {
      Exception ex = null;
      // Same guard-then-catch order as PerformAction0.
      using (BarrierGuardList bgl = new BarrierGuardList(abar))
      {
        try
        {
          actt(t);
        }
        catch (Exception xpn)
        {
          ex = xpn;
        }
      }
      return ex;
    }
    public static Exception PerformAction1<T>(
      GenericAction1<T> actt, T t)
    {
      return PerformAction1<T>(new Barrier[0], actt, t);
    }
    /// <summary>
    /// Invoke a delegate with two parameters within a region protected by
    /// barriers.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="U"></typeparam>
    /// <param name="abar"></param>
    /// <param name="acttu"></param>
    /// <param name="t"></param>
    /// <param name="u"></param>
    /// <returns></returns>
    public static Exception PerformAction2<T,U>(Barrier[] abar,
      GenericAction2<T,U> acttu, T t, U u)
    {
      Exception ex = null;
      // Same guard-then-catch order as PerformAction0.
      using (BarrierGuardList bgl = new BarrierGuardList(abar))
      {
        try
        {
          acttu(t,u);
        }
        catch (Exception xpn)
        {
          ex = xpn;
        }
      }
      return ex;
    }
    public static Exception PerformAction2<T,U>(
      GenericAction2<T,U> acttu, T t, U u)
    {
      return PerformAction2<T,U>(new Barrier[0], acttu, t, u);
    }
    /// <summary>
    /// Invoke a delegate with three parameters within a region protected
    /// by barriers.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="U"></typeparam>
    /// <typeparam name="V"></typeparam>
    /// <param name="abar"></param>
    /// <param name="acttuv"></param>
    /// <param name="t"></param>
    /// <param name="u"></param>
    /// <param name="v"></param>
    /// <returns></returns>
    public static Exception PerformAction3<T,U,V>(Barrier[] abar, 
      GenericAction3<T,U,V> acttuv, T t, U u, V v)
    {
      Exception ex = null;
      // Same guard-then-catch order as PerformAction0.
      using (BarrierGuardList bgl = new BarrierGuardList(abar))
      {
        try
        {
          acttuv(t,u,v);
        }
        catch (Exception xpn)
        {
          ex = xpn;
        }
      }
      return ex;
    }
    public static Exception PerformAction3<T,U,V>(
      GenericAction3<T,U,V> acttuv, T t, U u, V v)
    {
      return PerformAction3<T,U,V>(new Barrier[0], acttuv, t, u, v);
    }
    #endregion // Actions
  }
}
