/*
 * Checks the numeric helpers with xUnit facts: relative comparison of floats and doubles, the
 * normal density, splitting a double into decimal parts and rounding it to steps, stepping through
 * nested index ranges, and line length. Each fact builds its own values, so the classes share no
 * state.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZenraTra.General;

namespace DataWallet.Tests
{
    public class MathUtilitiesTests
    {
        [Fact]
        public void EqualIsRelativeAndKeepsSign()
        {
            // These values are 1e-7 apart at a magnitude of 1000, a relative gap of 1e-10, so they
            // match only because the tolerance scales with size.
            Assert.True(MathUtilities.Equal(1000.0, 1000.0000001));
            Assert.True(MathUtilities.Equal(-3.0f, -3.0000001f));
            // Same-sign, opposite-sign and against-zero pairs must all differ, both with the
            // default tolerance and with an explicit 0.01, so sign is kept when magnitudes are
            // compared.
            Assert.False(MathUtilities.Equal(-2.0, -1.0));
            Assert.False(MathUtilities.Equal(-1.0, 1.0));
            Assert.False(MathUtilities.Equal(-5.0, 0.0));
            Assert.False(MathUtilities.Equal(-2.0, -1.0, 0.01));
            Assert.False(MathUtilities.Equal(-1.0f, 1.0f));
            Assert.False(MathUtilities.Equal(-5.0f, 0.0f, 0.01));
            // At arguments 0, 0 and 1 the result is the standard normal peak, 1/sqrt(2π) ≈
            // 0.39894, checked to four places.
            Assert.Equal(0.3989, MathUtilities.NormalDist(0, 0, 1), 4);
        }
    }

    public class DoubleExplicitTests
    {
        [Fact]
        public void SplitsIntoMantissaAndExponent()
        {
            // 1234.5 is 1.2345 × 10^3, so Exponent is 3, Integer is the leading digit 1, and the
            // cast back rebuilds the value.
            DoubleExplicit d = 1234.5;
            Assert.Equal(3, d.Exponent);
            Assert.Equal(1.0, d.Integer);
            Assert.Equal(1234.5, (double)d, 6);
        }

        [Fact]
        public void RoundingWorksForNegativesAndCarries()
        {
            DoubleExplicit d = -1.7;
            // A step of 4 rounds to quarters: -1.7 goes to -1.75 and 1.6 to 1.5, the nearest
            // multiples of 0.25; a step of 10 rounds to tenths, and the tie 1.25 goes up to 1.3.
            d.Round(4, false);
            Assert.Equal(-1.75, (double)d, 9);
            d = 1.6;
            d.Round(4, false);
            Assert.Equal(1.5, (double)d, 9);
            d = 1.25;
            d.Round(10, false);
            Assert.Equal(1.3, (double)d, 9);

            // Only exact halves go to the even neighbour, -1.5 to -2 and 2.5 to 2; -2.7 is not a
            // tie and goes to -3.
            d = -2.7; d.RoundEven(); Assert.Equal(-3.0, (double)d, 9);
            d = -1.5; d.RoundEven(); Assert.Equal(-2.0, (double)d, 9);
            d = 2.5; d.RoundEven(); Assert.Equal(2.0, (double)d, 9);

            d = 1.9; d.Round10(1, false); Assert.Equal(2.0, (double)d, 9);
            d = 19; d.Round10(1, false); Assert.Equal(20.0, (double)d, 9);
        }
    }

    public class IterSetTests
    {
        [Fact]
        public void StepsThroughNestedRanges()
        {
            IterSet its = new IterSet();
            its.AddDim(0, 2, 1, 3);
            its.AddDim(0, 3, 1, 1);
            int[] ai = its.Init();
            List<int> linear = new List<int>();
            while (its.Next(ref ai))
                linear.Add(its.Linear());
            // Ranges of 2 and 3 give six positions, and Linear numbers them 0 to 5 in order with
            // none repeated.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, linear);
        }
    }

    public class TrigAndLineTests
    {
        [Fact]
        public void MeasuresLines()
        {
            Assert.Equal(5.0, TrigUtilities.LineLength(new System.Drawing.Point(0, 0), new System.Drawing.Point(3, 4)), 9);
        }
    }
}
