using System;
using ZenraTra.General;

namespace ZenraTra.General
{
    /// <summary>
    /// Domain specific, relating to my usage of it in Audio processing and analysis.
    ///  
    /// This structure will be useful for when you want to keep track of a value as it is
    /// manipulated mathematically, but you also want to track exact information about when
    /// an expression switched to producing rounded, or inexact, results.
    /// </summary>
    public struct DoubleExplicit
    {
        /// <summary>
        /// Value is (dinteger + dfraction) * 10^ipwr10; after Split the integer part holds a single
        /// digit and the fraction holds the rest of the mantissa.
        /// </summary>
        double dinteger;
        double dfraction;
        int ipwr10;

        public DoubleExplicit(double dint, double dfract, int ipwr)
        {
            dinteger = dint;
            dfraction = dfract;
            ipwr10 = ipwr;
        }
        public DoubleExplicit(double dbl)
        {
            // Split normalises the mantissa into [1, 10). Example: 1234.5 gives exponent 3,
            // mantissa 1.2345, integer 1, fraction 0.2345.
            Split(dbl, out dinteger, out dfraction, out ipwr10);
            // The round trip through Math.Pow and division is inexact, so only closeness within
            // 1e-7 is checked, and only in debug builds.
            System.Diagnostics.Debug.Assert(MathUtilities.Equal(dbl, Value, 0.0000001));
        }
        public static implicit operator DoubleExplicit(double dbl)
        {
            return new DoubleExplicit(dbl);
        }
        public static implicit operator DoubleExplicit(float f)
        {
            return new DoubleExplicit((double)f);
        }
        /// <summary>
        /// Convert.ToInt64 rounds to the nearest integer, with ties to even, rather than
        /// truncating.
        /// </summary>
        public static implicit operator Int64(DoubleExplicit dblx)
        {
            return Convert.ToInt64(dblx.Value);
        }
        public static implicit operator Double(DoubleExplicit dblx)
        {
            return dblx.Value;
        }
        public static implicit operator Single(DoubleExplicit dblx)
        {
            return Convert.ToSingle(dblx.Value);
        }

        public static void Split(double din, out double dint, out double dfract, out int ipwr10)
        {
            double dtemp = din;
            // Dividing by 10^exponent leaves a magnitude in [1, 10), or a tiny value when the
            // exponent is -20.
            ipwr10 = DoubleExplicit.PowerOf10(dtemp);
            dtemp = (dtemp / DoubleExplicit.Exponentiate(ipwr10));
            // The cast truncates toward zero, so for negative input both the integer and fraction
            // parts are negative. Example: -2.5 gives exponent 0, integer -2, fraction -0.5.
            dint = (int)dtemp;
            dfract = dtemp - dint;
        }
        public static double Join(double dint, double dfract, int ipwr10)
        {
            double dValue = dint + dfract;
            dValue = dValue * Exponentiate(ipwr10);
            return dValue;
        }
        public void Reconvert()
        {
            Reconvert(this.Value);
        }
        public void Reconvert(double dvalue)
        {
            Split(dvalue, out dinteger, out dfraction, out ipwr10);
        }
        public static int PowerOf10(double d)
        {
            d = Math.Abs(d);
            // Magnitudes below 1e-19 count as zero and get the fixed exponent -20, which stops the
            // multiply loop below from running forever on 0.
            if (d < 1.0e-19) // assume 0
                return -20;

            int ipwr = 0;
            // The loops divide and multiply by 10 repeatedly, so each step can add rounding error;
            // 1e300 takes 300 steps.
            while (d >= 10)
            {
                d /= 10;
                ipwr++;
            }
            while (d < 1.0)
            {
                d *= 10.0;
                ipwr--;
            }

            return ipwr;
        }
        public bool IsInteger { get { return dfraction == 0.0; } }
        public double Integer { get { return dinteger; } set { dinteger = value; } }
        public double Fraction { get { return dfraction; } set { dfraction = value; } }
        public double Mantissa
        {
            get
            {
                return dinteger + dfraction;
            }
            set
            {
                // A new mantissa must lie in [1, 10) by magnitude, that is exponent 0; anything
                // else throws rather than silently shifting the exponent.
                DoubleExplicit mantissaExplicit = new DoubleExplicit(value);
                if (mantissaExplicit.Exponent != 0)
                {
                    throw new Exception("DoubleExplicit Mantissa out of range");
                }
                this.Integer = mantissaExplicit.Integer;
                this.Fraction = mantissaExplicit.Fraction;
            }
        }

        public int Exponent { get { return ipwr10; } set { ipwr10 = value; } }
        public static double Exponentiate(int iPower10)
        {
            return Math.Pow(10.0, iPower10);
        }
        public double ExponentMultiplier
        {
            get
            {
                return Exponentiate(ipwr10);
            }
        }
        public double Value
        {
            get
            {
                return Mantissa * ExponentMultiplier;
            }
            set
            {
                Reconvert(value);
            }
        }
        public void Round(int cUnityParts, bool bForce)
        {
            // cUnityParts splits the unit into equal steps; 4 gives steps of 0.25. Zero gives an
            // infinite step size.
            Double dpart = 1.0 / cUnityParts;
            // Only the fraction is rounded. Example with 4 parts: fraction 0.6 gives step index 2,
            // base 0.5 and delta 0.1, which is below 0.125, so the result is 0.5.
            int iwhichPart = (int)(Fraction / dpart);
            Double dValue = dpart * iwhichPart;
            Double dDelta = Math.Abs(Fraction - dValue);
            Double dHalf = dpart / 2.0;
            // A negative fraction steps away from zero, the same as a positive one.
            Double dSign = Fraction < 0.0 ? -1.0 : 1.0;
            // With bForce set, any remainder rounds up to the next step, like a ceiling; otherwise
            // it rounds to the nearest step, with a half going up. Split leaves floating-point
            // noise in the fraction, so both compare within 1e-9.
            if (bForce ? (dDelta > 1e-9) : (dDelta >= dHalf - 1e-9))
                dValue += dSign * dpart;
            // Rounding up can reach 1.0, so the carry moves into the integer part. The exponent is
            // not renormalised, so the integer can become 10.
            if (Math.Abs(dValue) >= 1.0)
            {
                Integer += dSign;
                dValue -= dSign;
            }
            Fraction = dValue;
        }
        /// <summary>
        /// Convention states, that in the case of rounding .5 to an integer,
        /// the result will always be an even number.
        /// Ex: Round(1.5) = 2.0, Round(2.5) = 2.0
        /// </summary>
        public void RoundEven()
        {
            // Is odd ?
            long lInt = (long)this.Integer;
            // A fraction above one half rounds away from zero. Exactly one half does so only for
            // an odd integer.
            double dFract = Math.Abs(this.Fraction);
            if (dFract > 0.5 || (dFract == 0.5 && (lInt & 1) > 0))
                this.Integer += Math.Sign(this.Fraction);
            this.Fraction = 0.0;
            // Renormalises after the carry. Example: integer 9 plus 1 becomes 10, which Reconvert
            // turns into mantissa 1 with the exponent increased by one.
            this.Reconvert();
        }

        /// <summary>
        /// assumes exponent always a power of 10 (independent of decimal numeric base)
        /// </summary>
        public void Round10(int cUnityParts, bool bForce)
        {
            // A zero mantissa has nothing to round; without this, the integer would be replaced by
            // 1 below.
            if (Mantissa == 0.0)
                return;

            double dvalue = Value;
            double dintKeep = Integer; // restore after experiment
            // The integer is set to 1 during rounding so that Round sees a positive mantissa, then
            // the real integer is put back with any carry from Round.
            Integer = 1.0;
            Round(cUnityParts, bForce);
            Integer = dintKeep + (Integer - 1.0); // restore
            if (dvalue != Value)
                System.Diagnostics.Trace.WriteLine(string.Format("TimeHelper.Round10: in {0}, out {1}", dvalue, Value));
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
