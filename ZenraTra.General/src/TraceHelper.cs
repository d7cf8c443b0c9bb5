/*
 * Routes trace text to the Trace or Debug output, or nowhere, through two swappable delegates
 * chosen by Target. Every output method simply calls the current delegate.
 */
using System;
using System.Diagnostics;

namespace ZenraTra.General
{
public static class TraceHelper
{
public enum ETarget
{
  None,
  Trace,
  Debug
}

public delegate void OutputStringLine (string sline);
static TraceHelper ()
{
  // No-op delegates and target None come first, so the switch to Debug below counts as a change
  // and the setter's logging has a delegate to call.
  LineWrite = delegate (string s) {
  };
  StringWrite = delegate (string s) {
  };
  eTarget = ETarget.None;
  ETarget eTargetInitial = ETarget.Debug;

  Target = eTargetInitial;
}

private static ETarget eTarget;
/// <summary>
/// Public, so callers may supply their own writer, but any later change of Target replaces it.
/// </summary>
public static OutputStringLine LineWrite;
public static OutputStringLine StringWrite;

public static ETarget Target {
  get {
    return eTarget;
  }

  set {
    if (value != eTarget) {
      // Written through the old target's delegate, so this line is lost when leaving None.
      TraceOutLine("TraceHelper: Tracing changing from {0} to {1}", Target, value);
      eTarget = value;
      SetDelegates();
      TraceOutLine("TraceHelper: Tracing set to {0}", Target);
    }
  }
}

static void SetDelegates ()
{
  switch (Target) {
    case ETarget.Trace:
      LineWrite = delegate (string s) {
        Trace.WriteLine(s);
      };
      StringWrite = delegate (string s) {
        Trace.Write(s);
      };
      break;

    case ETarget.Debug:
      LineWrite = delegate (string s) {
        Debug.WriteLine(s);
      };
      StringWrite = delegate (string s) {
        Debug.Write(s);
      };
      break;

    default:
      LineWrite = delegate (string s) {
      };
      StringWrite = delegate (string s) {
      };
      break;
  }
}

public static void TraceOutLine (string format, params object[] args)
{
  LineWrite(String.Format(format, args));
}

public static void TraceOutLine (string sline)
{
  LineWrite(sline);
}

public static void TraceOutString (string format, params object[] args)
{
  StringWrite(String.Format(format, args));
}

public static void TraceOutString (string sline)
{
  StringWrite(sline);
}
}
}
