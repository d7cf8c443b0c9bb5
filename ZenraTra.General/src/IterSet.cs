/*
 * Steps through every combination of several integer ranges like nested loops, with the last added
 * dimension varying fastest. Each dimension runs from its minimum up to, but not including, its
 * maximum by its step. Init positions the set and returns the start. Next advances a caller-held
 * index array in place and reports false after the last combination. Linear folds the current
 * position into one offset using per-dimension strides.
 */
using System;

namespace ZenraTra.General
{
public class IterSet
{
  private IterDim[] aitDims = new IterDim[0];

  public IterSet ()
  {
  }

  public int AddDim (int iMin, int iMax, int iStep, int iStride)
  {
    return AddDim(new IterDim(iMin, iMax, iStep, iStride));
  }

  public int AddDim (int iMin, int iMax, int iStep)
  {
    return AddDim(new IterDim(iMin, iMax, iStep));
  }

  public int AddDim (int iMin, int iMax)
  {
    return AddDim(new IterDim(iMin, iMax));
  }

  public int AddDim (int iMax)
  {
    return AddDim(new IterDim(iMax));
  }

  /// <summary>
  /// Grows the array by one slot per call and returns the new dimension's index.
  /// </summary>
  protected int AddDim (IterDim id)
  {
    int cdims = aitDims.Length;

    IterDim[] ait = new IterDim[cdims + 1];
    Array.Copy(aitDims, ait, aitDims.Length);
    ait[cdims] = id;
    aitDims = ait;
    return cdims;
  }

  public void Reset ()
  {
    for (int idx = 0; idx < aitDims.Length; idx++) {
      bool bFinal = idx == aitDims.Length - 1;

      // The last dimension starts one step below its minimum, so the first Next lands on the first
      // combination.
      aitDims[idx].Reset(bFinal);
    }
  }
  public int[] Current ()
  {
    int[] ait = new int [aitDims.Length];

    for (int idx = 0; idx < aitDims.Length; idx++) {
      ait[idx] = aitDims[idx].Current;
    }
    return ait;
  }
  /// <summary>
  /// With strides 3 and 1 and position [1, 2], this gives 1*3 + 2*1 = 5.
  /// </summary>
  public int Linear ()
  {
    int iAccum = 0;

    for (int i = 0; i < aitDims.Length; i++) {
      IterDim id = aitDims[i];

      iAccum += id.Current * id.Stride;
    }
    return iAccum;
  }

  public int[] Init ()
  {
    Reset();
    return Current();
  }

  public bool Next (ref int[] aiDimsIn)
  {
    if (aiDimsIn.Length != aitDims.Length)
      throw new ApplicationException("invalid Next call in IterSet");
    int idx = aitDims.Length;

    // Carries like an odometer: ranges 0..2 and 0..3, starting from Init's [0, -1], give [0,0]
    // through [1,2], six combinations, and then false.
    while (--idx >= 0) {
      if (aitDims[idx].Next(ref aiDimsIn[idx]))
        return true;
    }
    Reset();
    return false;
  }

  protected class IterDim
  {
    protected int iMin = 0;
    protected int iMax = 0;
    protected int iStep = 1;
    protected int iStride = 1;
    protected int iNext = 0;

    public IterDim (int iMin, int iMax, int iStep, int iStride)
    {
      Init(iMin, iMax, iStep, iStride);
    }

    public IterDim (int iMin, int iMax, int iStep)
    {
      Init(iMin, iMax, iStep, 1);
    }

    public IterDim (int iMin, int iMax)
    {
      // Passes the step field's initial value of 1.
      Init(iMin, iMax, iStep, 1);
    }

    public IterDim (int iMax)
    {
      Init(0, iMax, iStep, 1);
    }

    protected void Init (int iMin, int iMax, int iStep, int iStride)
    {
      this.iMax = iMax;
      this.iMin = iMin;
      this.iStep = iStep;
      this.iStride = iStride;
    }

    public int Current {
      get {
        return iNext;
      }
    }

    public int Stride {
      get {
        return iStride;
      }
    }

    public int Step {
      get {
        return iStep;
      }
    }

    public int Min {
      get {
        return iMin;
      }
    }

    public int Max {
      get {
        return iMax;
      }
    }

    public bool Next (ref int i)
    {
      iNext += iStep;
      i = iNext;
      if (iNext < iMax) {
        return true;
      }
      i = iNext = iMin;
      return false;
    }

    public void Reset (bool bFinal)
    {
      iNext = iMin;
      if (bFinal)
        iNext -= iStep;
    }
  }
}
}
