/*
 * Adapts a delay in milliseconds to processor load. Each Poll, at most once per poll cycle, reads
 * the smoothed utilization. It lengthens the delay when load is above the threshold band and
 * shortens it when load is below, keeping the delay between the minimum and maximum. Reset primes
 * the sampler and makes the next Poll sample at once. Setting either delay bound moves the current
 * delay back to the midpoint of the bounds.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics;
using ZenraTra.General;

namespace ZenraTra.General
{
public class ProcessorMonitor
{
  public static readonly float fThreshholdDefault = 60;
  public static readonly float fThreshholdMinimum = 10;
  public static readonly float fThreshholdMaximum = 90;
  public static readonly float fThreshholdAdjustDefault = .3f;
  public static readonly float fThreshholdToleranceDefault = 5;
  public static readonly int cMsMinimumLimit = 1;
  public static readonly int cMsMinimumDefault = 10;
  public static readonly int cMsMinimumMaximum = 200;
  public static readonly int cMsMaximumDefault = 100;
  public static readonly int cMsMaximumLimit = 2000;
  public static readonly DateTime dtVoid = GeneralDefaults.DateVoid;
  public static readonly TimeSpan tsPollCycleDefault = new TimeSpan(0,0,2);
  public static readonly TimeSpan tsPollCycleMax = new TimeSpan(0,0,20);
  public static readonly TimeSpan tsPollCycleMin = new TimeSpan(0,0,1);

  private DateTime TimeLastPoll = DateTime.Now;
  private TimeSpan tsPollCycle = tsPollCycleDefault;
  private int cMsCurrent = cMsMinimumDefault;
  private int cMsMinimum = cMsMinimumDefault;
  private int cMsMaximum = cMsMaximumDefault;
  private float fThreshhold = fThreshholdDefault;
  private float fThreshholdAdjust = fThreshholdAdjustDefault;
  private float fThreshholdTolerance = fThreshholdToleranceDefault;

  [XmlIgnore]
  public CPUUtilization Utilization = new CPUUtilization();

  /// <summary>
  /// Clamped to 10..90 percent.
  /// </summary>
  public float Threshhold {
    get {
      return fThreshhold;
    }

    set {
      fThreshhold = value;
      if (fThreshhold < fThreshholdMinimum)
        fThreshhold = fThreshholdMinimum;
      else if (fThreshhold > fThreshholdMaximum)
        fThreshhold = fThreshholdMaximum;
    }
  }

  /// <summary>
  /// Not written to XML; PollCycleSeconds carries the cycle instead.
  /// </summary>
  [XmlIgnore]
  public TimeSpan PollCycle {
    get {
      return tsPollCycle;
    }

    set {
      tsPollCycle = value;
      if (tsPollCycle < tsPollCycleMin)
        tsPollCycle = tsPollCycleMin;
      else if (tsPollCycle > tsPollCycleMax)
        tsPollCycle = tsPollCycleMax;
    }
  }

  public int MaximumDelayMs {
    get {
      return cMsMaximum;
    }

    // Clamped to at most 2000 and to no less than the current minimum, so when both bounds move,
    // the order of setting them matters.
    set {
      cMsMaximum = value;
      if (cMsMaximum > cMsMaximumLimit)
        cMsMaximum = cMsMaximumLimit;
      else if (cMsMaximum < cMsMinimum)
        cMsMaximum = cMsMinimum;
      SetCurrentMidpoint();
    }
  }

  public int MinimumDelayMs {
    get {
      return cMsMinimum;
    }

    // Clamped to at least 1 and to no more than the current maximum.
    set {
      cMsMinimum = value;
      if (cMsMinimum < cMsMinimumLimit)
        cMsMinimum = cMsMinimumLimit;
      else if (cMsMinimum > cMsMaximum)
        cMsMinimum = cMsMaximum;
      SetCurrentMidpoint();
    }
  }

  public int CurrentDelayMs {
    get {
      return cMsCurrent;
    }
  }

  public int PollCycleSeconds {
    get {
      // Returns the seconds component, which equals the whole cycle while it stays within the
      // setter's 1 to 20 seconds.
      return PollCycle.Seconds;
    }

    set {
      PollCycle = new TimeSpan(0, 0, value);
    }
  }

  public float ThreshholdAdjustment {
    get {
      return fThreshholdAdjust;
    }

    // Fraction of the current delay added or removed per adjustment, held between 0.1 and 2.
    set {
      fThreshholdAdjust = value;
      if (fThreshholdAdjust > 2.0f)
        fThreshholdAdjust = 2.0f;
      else if (fThreshholdAdjust < .1f)
        fThreshholdAdjust = .1f;
    }
  }

  public float ThreshholdTolerance {
    get {
      return fThreshholdTolerance;
    }

    // Width, in percentage points, of the band on each side of the threshold in which the delay is
    // left alone; held between 1 and 25.
    set {
      fThreshholdTolerance = value;
      if (fThreshholdTolerance > 25.0f)
        fThreshholdTolerance = 25.0f;
      else if (fThreshholdTolerance < 1.0f)
        fThreshholdTolerance = 1.0f;
    }
  }

  private void SetCurrentMidpoint ()
  {
    // Minimum 10 and maximum 100 give 45 + 10 = 55.
    cMsCurrent = ((cMsMaximum - cMsMinimum) / 2) + cMsMinimum;
  }

  public ProcessorMonitor ()
  {
  }

  public ProcessorMonitor (float fUtilizationThreshhold, TimeSpan tsPolling, int cMsMinDelay, int cMsMaxDelay)
    : this ()
  {
    // These assignments bypass the property clamps, so the values are used as given.
    fThreshhold = fUtilizationThreshhold;
    tsPollCycle = tsPolling;
    cMsMaximum = cMsMaxDelay;
    cMsMinimum = cMsMinDelay;
    Reset();
  }

  public int Poll ()
  {
    DateTime dtNow = DateTime.Now;
    TimeSpan tsSinceLastPoll = dtNow - TimeLastPoll;

    // Calls made within the cycle return the last delay without sampling.
    if (tsSinceLastPoll >= tsPollCycle || TimeLastPoll == dtVoid) {
      TimeLastPoll = dtNow;
      float fCurrentUtilization = Utilization.Percentage();
      // With threshold 60 and tolerance 5, load above 65 lengthens the delay and load below 55
      // shortens it. A failed read gives -1, so it counts as low load.
      bool bAdjusted = false;

      // The adjustment multiplies the delay: 55 at 0.3 becomes 71 on a rise or 38 on a drop,
      // truncated to an integer; a rise adds at least 1, so a small delay still grows.
      if (bAdjusted = fCurrentUtilization > fThreshhold + fThreshholdTolerance)
        cMsCurrent = Math.Max(cMsCurrent + 1, (int)(cMsCurrent + cMsCurrent * fThreshholdAdjust));
      else if (bAdjusted = fCurrentUtilization < fThreshhold - fThreshholdTolerance)
        cMsCurrent = (int)(cMsCurrent - cMsCurrent * fThreshholdAdjust);
      // The bounds are applied only when the delay was changed.
      if (bAdjusted) {
        if (cMsCurrent > cMsMaximum)
          cMsCurrent = cMsMaximum;
        if (cMsCurrent < cMsMinimum)
          cMsCurrent = cMsMinimum;
      }
      Trace.WriteLine(String.Format("ProcessorMonitor: utilization {0:##0.00}%, current delay {1}ms", fCurrentUtilization, cMsCurrent));
    }
    return cMsCurrent;
  }

  public int Reset ()
  {
    // Primes the counter so the first Poll gets a meaningful sample, then drops the priming
    // sample from the average.
    Utilization.Percentage();
    Utilization.Reset();
    // Marks the last poll as void so the next Poll samples regardless of elapsed time.
    TimeLastPoll = dtVoid;
    SetCurrentMidpoint();
    Trace.WriteLine("ProcessMonitor: reset");
    return cMsCurrent;
  }
}
}
