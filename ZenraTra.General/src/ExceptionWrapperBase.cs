/*
 * Runs a caller's delegate, keeps any exception it throws in Exception instead of letting it
 * escape, and reports it afterwards. Every Run method follows the same order. Start clears the
 * last exception and builds a guard list from Barriers, and the delegate then runs inside try.
 * Finish disposes the guard list and, when AutomaticError is set and the run failed, calls the
 * subclass's MessageBox with ErrorCaption. On failure the returned value is default(TResult).
 */
using System;
using System.Threading;

namespace ZenraTra.General
{
	public abstract class ExceptionWrapperBase
    {
    #region Properties

		private Exception _ex;
		public Exception Exception { get => _ex; internal set => _ex = value; }
		/// <summary>
		/// Reflects only the latest run, since Start clears Exception each time.
		/// </summary>
		public bool Success { get { return (Exception == null); } }

		private string _sErrorCaption;
		public string ErrorCaption { get => _sErrorCaption; set => _sErrorCaption = value; }

		private bool _bAutomaticError;
		public bool AutomaticError { get => _bAutomaticError; set => _bAutomaticError = value; }

		private Barrier[] _arBarriers;
		public Barrier[] Barriers { get => _arBarriers; set => _arBarriers = value; }

		private BarrierGuardList _barrierList;
		protected BarrierGuardList BarrierList { get => _barrierList; set => _barrierList = value; }

	#endregion

	#region Construction

		public ExceptionWrapperBase(bool bAutomaticError = true, string sCaption = null)
		{
			Exception = null;
			Barriers = null;
			BarrierList = null;

			AutomaticError = bAutomaticError;
			// A null caption falls back to the default text; an empty caption is kept as it is.
			ErrorCaption = (sCaption != null) ? sCaption : "Exception Occurred";
		}

		public ExceptionWrapperBase(Barrier[] abar, bool bAutomaticError = true, string sCaption = null)
			: this(bAutomaticError, sCaption)
		{
			Barriers = abar;
		}

	#endregion

	#region Message

		/// <summary>
		/// Supplied by a subclass; Finish calls it with ErrorCaption after a failed run when
		/// AutomaticError is true.
		/// </summary>
		public abstract void MessageBox(string sCaption);

	#endregion

	#region Execution

		protected virtual void Start()
		{
			// Each run starts with no exception; the guard list is made fresh for each run and
			// released in Finish.
			Exception = null;
			BarrierList = (Barriers != null) ? new BarrierGuardList(Barriers) : null;
		}

		protected virtual void Finish()
		{
			if (BarrierList != null)
			{
				((IDisposable)BarrierList).Dispose();
				BarrierList = null;
			}

			if (AutomaticError && !Success) MessageBox(ErrorCaption);
		}

		public void RunAction(Action act)
		{
			Start();
			try { act(); }
			catch (Exception e) { Exception = e; }
			Finish();
		}

		public void RunAction<T1>(Action<T1> act, T1 t1)
		{
			Start();
			try { act(t1); }
			catch (Exception e) { Exception = e; }
			Finish();
		}

		public delegate void InOutAction<T1, T2>(T1 a, out T2 b);

		public void RunAction<T1, T2>(InOutAction<T1, T2> act, T1 a, out T2 b)
		{
			Start();
			// b starts at default; because out passes the caller's variable, any value act assigns
			// before throwing is kept.
			b = default(T2);
			try { act(a, out b); }
			catch (Exception e) { Exception = e; }
			Finish();
		}

		public TResult RunFunction<TResult>(Func<TResult> fun)
		{
			Start();
			// Starts at default, so a failed call returns default(TResult), e.g. 0 for int or null
			// for a reference type.
			TResult t; t = default(TResult);
			try { t = fun(); }
			catch (Exception e) { Exception = e; }
			Finish();
			return t;
		}

		public TResult RunFunction<T1, TResult>(Func<T1, TResult> fun, T1 t1)
		{
			Start();
			TResult t; t = default(TResult);
			try { t = fun(t1); }
			catch (Exception e) { Exception = e; }
			Finish();
			return t;
		}

		public TResult RunFunction<T1, T2, TResult>(Func<T1, T2, TResult> fun, T1 t1, T2 t2)
		{
			Start();
			TResult t; t = default(TResult);
			try { t = fun(t1, t2); }
			catch (Exception e) { Exception = e; }
			Finish();
			return t;
		}

		public delegate TResult InOutFunction<T1, T2, TResult>(T1 a, out T2 b);

		public TResult RunFunction<T1, T2, TResult>(InOutFunction<T1, T2, TResult> fun, T1 t1, out T2 t2)
		{
			// Set before Start because the catch path would leave t2 unassigned otherwise; any
			// value the callee assigns before a throw still sticks.
			t2 = default(T2);

			Start();
			TResult t; t = default(TResult);
			try { t = fun(t1, out t2); }
			catch (Exception e) { Exception = e; }
			Finish();
			return t;
		}

		public delegate TResult InInOutFunction<T1, T2, T3, TResult>(T1 a, T2 b, out T3 c);

		public TResult RunFunction<T1, T2, T3, TResult>(InInOutFunction<T1, T2, T3, TResult> fun, T1 t1, T2 t2, out T3 t3)
		{
			t3 = default(T3);

			Start();
			TResult t; t = default(TResult);
			try { t = fun(t1, t2, out t3); }
			catch (Exception e) { Exception = e; }
			Finish();
			return t;
		}

	#endregion

		
		/// <summary>
		/// Empty after a successful run; otherwise the text FormatableException.ExtractMessages
		/// builds from Exception.
		/// </summary>
		public string ExceptionMessage { get { return (Exception == null) ? String.Empty : FormatableException.ExtractMessages(Exception); } }
	}
}
