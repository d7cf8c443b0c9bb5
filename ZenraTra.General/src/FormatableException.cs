/*
 * Lets one static monitor observe each FormatableException when it is constructed, not when it is
 * thrown. Every constructor reports the new exception to the monitor, which passes it to each
 * subscribed handler. Plain text messages travel the same event with a null exception, and
 * exceptions with a null message.
 */
using System;
using ZenraTra.General;

namespace ZenraTra.General
{
public class FormatableMonitor
{
  public delegate void MonitorMessage (string sMsg, FormatableException fmtex);
  public event MonitorMessage MonitorMessageEvent = null;

  public FormatableMonitor ()
  {
  }

  public void Message (string sMsg)
  {
    RaiseMonitorMessageEvent(sMsg, null);
  }

  public void Exception (FormatableException fmtex)
  {
    RaiseMonitorMessageEvent(null, fmtex);
  }

  public void Message (string sFmt, params object[] args)
  {
    string s = String.Format(sFmt, args);
    RaiseMonitorMessageEvent(s, null);
  }

  private void RaiseMonitorMessageEvent (string sMsg, FormatableException fmtex)
  {
    if (MonitorMessageEvent == null)
      return;
    // Handlers run in order inside one try, so when a handler throws, the exception is swallowed
    // and the handlers after it are not called.
    try {
      foreach (MonitorMessage mm in MonitorMessageEvent.GetInvocationList()) {
        mm(sMsg, fmtex);
      }
    } catch {
    }
  }
}

public class FormatableException : System.Exception
{
  /// <summary>
  /// Shared by every instance; null turns reporting off.
  /// </summary>
  private static FormatableMonitor fmtmnt = null;

  public static FormatableMonitor Monitor {
    get {
      return fmtmnt;
    }

    set {
      fmtmnt = value;
    }
  }

  public FormatableException (string sMsg)
    : base(sMsg)
  {
    RaiseExceptionEvent();
  }

  public FormatableException (string sMsg, System.Exception exInner)
    : base(sMsg, exInner)
  {
    RaiseExceptionEvent();
  }

  /// <summary>
  /// Chains to the one-argument constructor, which raises the event.
  /// </summary>
  public FormatableException (string sMsg, params object[] args)
    : this(String.Format(sMsg, args))
  {
  }

  /// <summary>
  /// Chains to the (message, inner) constructor, which raises the event.
  /// </summary>
  public FormatableException (System.Exception exInner, string sMsg, params object[] args)
    : this(String.Format(sMsg, args), exInner)
  {
  }

  public string ExtractMessages ()
  {
    return ExtractMessages(this);
  }

  /// <summary>
  /// Appends each inner message in nested parentheses: outer "A" with inner "B", whose own inner is
  /// "C", gives "A (B (C))".
  /// </summary>
  public static string ExtractMessages (System.Exception ex)
  {
    string s = "";
    if (ex.InnerException != null) {
      s = String.Format(" ({0})", ExtractMessages(ex.InnerException));
    }
    return String.Format("{0}{1}", ex.Message, s);
  }

  private void RaiseExceptionEvent ()
  {
    if (Monitor == null)
      return;
    // A failing monitor must not stop the exception from being built.
    try {
      Monitor.Exception(this);
    } catch {
    }
  }
}
}
