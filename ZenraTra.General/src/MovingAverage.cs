/*
 * Averages the floats currently held by the bounded recent-item buffer it extends, returning -1
 * when it holds none.
 */
using System;

namespace ZenraTra.General
{
  public class MovingAverage : RecentHeap<float>
  {
    public MovingAverage (int cMax)
    : base(cMax)
    {
    }

    public MovingAverage ()
    {
    }

    public float Average ()
    {
      if (Range() == 0)
        return -1.0f;
      float fSum = 0.0f;

      foreach (float f in this) {
        fSum += f;
      }
      return fSum /= Range();
    }
  }
}
