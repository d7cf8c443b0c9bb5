/*
 * Samples total processor time from the system performance counter and reports the mean of the
 * last five samples, so each reading is smoothed over recent calls. Reset drops that history.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace ZenraTra.General
{
  public class CPUUtilization
  {
   private PerformanceCounter cpuCounter = new PerformanceCounter();
   private static readonly int cPerfAvg = 5;
   private List<float> lstPerf = new List<float> (cPerfAvg);

   public CPUUtilization()
   {
      cpuCounter.CategoryName = "Processor";
      cpuCounter.CounterName = "% Processor Time";
      cpuCounter.InstanceName = "_Total";
   }

   public float Percentage()
   {
      float fPctRetval = -1;

      // A counter that cannot be read gives -1 rather than an exception.
      try {
        float fPerfValue = cpuCounter.NextValue();
        lstPerf.Add(fPerfValue);
        while (lstPerf.Count > cPerfAvg) {
          lstPerf.RemoveAt(0);
        }
        float fPerfAvg = 0;

        foreach (float f in lstPerf) {
          fPerfAvg += f;
        }
        fPctRetval = fPerfAvg / lstPerf.Count;
      } catch {
        fPctRetval = -1;
      }
      return fPctRetval;
   }

   public void Reset ()
   {
      lstPerf.Clear();
   }

   public override string ToString()
   {
    // Formatting takes a fresh sample, so it also changes the running average.
    float fpct = Percentage();

    string s = String.Format("{0:##0.00}%", fpct);
    return s;
   }
  }
}
