using System;

namespace ZenraTra.General
{
public static class MathUtilities
{
  /// <summary>
  /// Gaussian density; rX = mean with SD 1 gives about 0.3989.
  /// </summary>
  public static double NormalDist (double rX, double rMean, double rSD)
  {
    double rRetVal;
    double r = 1 / (rSD * Math.Sqrt(2.0 * Math.PI));
    double rZ = (rX - rMean) / rSD;

    rZ = (rZ * rZ) / -2.0;
    rZ = Math.Exp(rZ);
    rRetVal = r * rZ;
    return rRetVal;
  }

  public static double Sigmoid (double dVal)
  {
    return 1.0 / (1 + Math.Exp(-dVal));
  }

  /// <summary>
  /// Relative comparison: true when the value of smaller magnitude divided by the larger is within
  /// 1e-6 of 1.
  /// </summary>
  public static bool Equal (double d1, double d2)
  {
    if (d1 == d2)
      return true;
    double dsmall, dlarge;
    if (Math.Abs(d1) < Math.Abs(d2)) {
      dsmall = d1;
      dlarge = d2;
    } else {
      dsmall = d2;
      dlarge = d1;
    }
    // Values of opposite sign give a negative ratio, so they are never equal.
    if (1.0 - dsmall / dlarge < .000001) {
      return true;
    }
    return false;
  }

  public static bool Equal (double d1, double d2, double dMinDiff)
  {
    if (d1 == d2)
      return true;
    double dRatio = Math.Abs(d1) < Math.Abs(d2) ? d1 / d2 : d2 / d1;
    if (1.0 - dRatio < dMinDiff) {
      return true;
    }
    return false;
  }

  public static bool Equal (float f1, float f2)
  {
    if (f1 == f2)
      return true;
    float fsmall, flarge;
    if (Math.Abs(f1) < Math.Abs(f2)) {
      fsmall = f1;
      flarge = f2;
    } else {
      fsmall = f2;
      flarge = f1;
    }
    if (1.0 - fsmall / flarge < .000001) {
      return true;
    }
    return false;
  }

  public static bool Equal (float f1, float f2, double dMinDiff)
  {
    if (f1 == f2)
      return true;
    float fRatio = Math.Abs(f1) < Math.Abs(f2) ? f1 / f2 : f2 / f1;
    if (1.0f - fRatio < dMinDiff) {
      return true;
    }
    return false;
  }

  // nthRoot()
  // a generalization of square root
  // sqrt(x) = nthRoot(x, 2) = x^(1/2)
  public static float NthRoot(float fValue, float fPwr)
  {
    // Only positive fValue gives a real result: zero gives 0 and negatives give NaN.
    double dlog = Math.Log((double) fValue);

    dlog /= ((double) fPwr);
    return (float)Math.Exp(dlog);
  }

  //-------------------------------------------------
  // ToPower()
  // raise a value to a power
  public static float ToPower (float fValue, float fPwr)
  {
    return (float)Math.Pow((double)fValue, (double)fPwr);
  }

  //-------------------------------------------------
  // toLogDirect()
  //
  // log of fValue to the base fPwr:
  // logb(x) = loge(x) / loge(b)
  public static float ToLogDirect (float fValue, float fPwr)
  {
    double dLogBase = Math.Log((double) fPwr);
    double dLogRslt = Math.Log((double) fValue);
    double dRslt    = dLogRslt / dLogBase;

    return (float)dRslt;
  }

  //----------------------------------------------
  // toLog()
  //
  // log of fValue to the base fPwr, using Math.Log
  public static float ToLog (float fValue, float fPwr)
  {
    // Same result as ToLogDirect, computed by the library overload.
    return (float)Math.Log((double)fValue, (double)fPwr);
  }

  //-------------------------------------------------------
  // toExp()
  //
  // calculates fPwr ^ fValue as e ^ (ln(fPwr) * fValue)
  public static float ToExp (float fValue, float fPwr)
  {
    // Needs fPwr > 0; ToExp(3, 2) gives 8.
    double dLogOfPwr = Math.Log((double) fPwr);

    return (float) Math.Exp (dLogOfPwr * fValue);
  }
}
}
