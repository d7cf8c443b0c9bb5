// ============================================================================
// TimeHelper.cs

using System;
using System.Diagnostics;

namespace ZenraTra.General
{
	#region class TimeHelper

	/// <summary>
	/// Provides general methods for determining a time span's scale and enumerating
	/// time scale parts within scale units.
	/// </summary>
	public static class TimeHelper
	{
		public static DateTime Midnight(DateTime dt)
		{
			return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, 0);
		}

		/// <summary>
		/// An unlisted scale falls through to hours, matching the default in ConvertToSpan so a
		/// round trip stays consistent.
		/// </summary>
		public static DoubleExplicit ConvertToExplicit(EScale esc, TimeSpan ts)
		{
			double d = 0.0;
			switch (esc)
			{
				case EScale.Days:    d = ts.TotalDays; break;
				default:
				case EScale.Hours:   d = ts.TotalHours; break;
				case EScale.Minutes: d = ts.TotalMinutes; break;
				case EScale.Seconds: d = ts.TotalSeconds; break;
			}
			return new DoubleExplicit(d);
		}

		public static TimeSpan ConvertToSpan(EScale esc, DoubleExplicit dblx)
		{
			double d = dblx.Value;
			long lTicks = 0L;
			switch (esc)
			{
				// dt ticks per timespan scale
				case EScale.Days:    lTicks = (long)(d * 864 * 1e9); break;
				default:
				case EScale.Hours:   lTicks = (long)(d * 36 * 1e9); break;
				case EScale.Minutes: lTicks = (long)(d * 600 * 1e6); break;
				case EScale.Seconds: lTicks = (long)(d * 10 * 1e6); break;
			}
			return new TimeSpan(lTicks);
		}

		#region Time and span formatting methods

		public static string FullTime(DateTime dt)
		{
			string s = dt.ToLongTimeString();
			// A long time string of the form "h:mm:ss AM" gets the milliseconds before its
			// designator; cultures without a space-separated designator get them at the end.
			string[] rgs = s.Split(' ');  // Check for len == 2
			if (rgs.Length < 2)
				return string.Format("{0} {1}.{2:000}", dt.ToShortDateString(), s, dt.Millisecond);
			return string.Format("{0} {1}.{2:000} {3}", dt.ToShortDateString(),
				rgs[0], dt.Millisecond, rgs[1]);
		}

		#endregion // Time and span formatting methods

		#region Canonical scaling methods

		public static TimeSpan SpanFloor(TimeSpan ts)
		{
			EScale esc = TimeHelper.GetScale(ts);
			DoubleExplicit dblx = ConvertToExplicit(esc, ts);
			// Dropping the fraction at the span's own scale; e.g. 2.7 hours becomes 2 hours.
			dblx.Fraction = 0;
			return ConvertToSpan(esc, dblx);
		}

		public static TimeSpan SpanCeiling(TimeSpan ts)
		{
			EScale esc = TimeHelper.GetScale(ts);
			DoubleExplicit dblx = ConvertToExplicit(esc, ts);
			// Fractions at or below 0.009 of a unit are treated as noise and do not round up; e.g.
			// 3.005 days stays 3 days.
			if (dblx.Fraction > 0.009)
				dblx.Integer += 1.0;
			dblx.Fraction = 0;
			return ConvertToSpan(esc, dblx);
		}

		public static DateTime RoundTime(DateTime dt, TimeSpan ts, bool bUp)
		{
			if (ts.Ticks == 0)
				return dt;

			// Determine smallest multiple of ticks in ts into dt
			long cTsInTm = dt.Ticks / ts.Ticks;
			long ticksHalfUnit = ts.Ticks / 2; // rounding threshhold
			long ticksSpan = cTsInTm * ts.Ticks; // quantized span

			// Adjust the ticks span as required
			if (bUp && Math.Abs(dt.Ticks - ticksSpan) > ticksHalfUnit)
				ticksSpan += ts.Ticks;

			// return quantized span presented as a date
			return new DateTime(ticksSpan);
		}

		public static TimeSpan RoundScaledSpan(EScale esc, TimeSpan ts,
												int cUnityParts, bool bForce)
		{
			DoubleExplicit dbla = ConvertToExplicit(esc, ts);
			dbla.Round(cUnityParts, bForce);
			return ConvertToSpan(esc, dbla);
		}

		/// <summary>
		/// Rounds to the magnitude unity level, displaying two unity values past the decimal point..
		/// </summary>
		public static TimeSpan RoundSpan(TimeSpan ts, int cUnityParts)
		{
			EScale esc = GetScale(ts);
			return RoundScaledSpan(esc, ts, cUnityParts, true); // always forced
		}

		/// <summary>
		/// Rounds to the magnitude unity level, displaying two unity values past the decimal point..
		/// </summary>
		public static TimeSpan RoundSpan(TimeSpan ts)
		{
			return RoundSpan(ts, 2);
		}

		/// <summary>
		/// Returns the scale of the specified span
		/// </summary>
		public static EScale GetScale(TimeSpan ts)
		{
			// Picks the largest unit with at least one whole count; spans under a second,
			// including zero and negatives, report seconds.
			if (ts.TotalDays >= 1.0)
				return EScale.Days;
			else if (ts.TotalHours >= 1.0)
				return EScale.Hours;
			else if (ts.TotalMinutes >= 1.0)
				return EScale.Minutes;
			else
				return EScale.Seconds;
		}
		#endregion // Canonical scaling methods

		#region Timespan scale methods

		public static double ScaleInfo(EScale esc, bool bPlural, out string sPeriodName)
		{
			double dConv = 0.0;
			string sPlural = "";
			string sSingle = "";
			switch (esc)
			{
				case EScale.Days: 	sPlural = "days"; sSingle = "day";
									// Returns ticks per unit, the same values as TicksPer; an
									// unlisted scale returns 0 and empty names.
									dConv = 864 * 1e9; break;
				case EScale.Hours: 	sPlural = "hours"; sSingle = "hour";
									dConv = 36 * 1e9; break;
				case EScale.Minutes:sPlural = "minutes"; sSingle = "minute";
									dConv = 600 * 1e6; break;
				case EScale.Seconds:sPlural = "seconds"; sSingle = "second";
									dConv = 10 * 1e6; break;
			}
			sPeriodName = bPlural ? sPlural : sSingle;
			return dConv;
		}

		public static EScale SpanInfo(TimeSpan ts, out double dSpan)
		{
			EScale esc = EScale.Days;
			double d = ts.TotalDays;
			// Same thresholds as GetScale, but also returns the span measured in the chosen unit,
			// e.g. 90 minutes gives Hours and 1.5.
			if (d < 1.0)
			{
				esc = EScale.Hours;
				d = ts.TotalHours;
				if (d < 1.0)
				{
					esc = EScale.Minutes;
					d = ts.TotalMinutes;
					if (d < 1.0)
					{
						esc = EScale.Seconds;
						d = ts.TotalSeconds;
					}
				}
			}
			dSpan = d;
			return esc;
		}

		public static EScale SpanScale(TimeSpan ts)
		{
			double d = 0.0;
			return SpanInfo(ts, out d);
		}

		#endregion // Timespan scale methods

		#region Decimal scale methods

		/// <summary>
		/// Searches for the scale that best prints out the given decimal. All
		/// scales other than the input scale are queried, and the current input
		/// scaling is initially returned as the "best candidate".
		/// </summary>
		public static EScale RescaleDecimal(EScale esc, double din, out double dout)
		{
			TimeSpan tssrc = SpanScale(esc);
			double dout0 = din;
			EScale escOut = esc;
			// Relies on Days being first and Seconds last in the enum; the loop visits every scale
			// once.
			for (EScale s = EScale.Days; ; s++)
			{
				if (s != esc)
				{
					TimeSpan ts = SpanScale(s);
					// Converts the rate to scale s; e.g. 120 per minute becomes 2 per second via
					// ticks 10e6 over 600e6.
					double d = (din * ts.Ticks) / tssrc.Ticks;
					int EcOut = DoubleExplicit.PowerOf10(d);
					int EcCur =  DoubleExplicit.PowerOf10(dout0);
					int cDeltaLong = Math.Abs(EcOut) - Math.Abs(EcCur);
					// Want to have the smallest magnitude power correspond to the
					// largest time period.
					if (cDeltaLong < 0 ||
							(cDeltaLong == 0 && EcOut > 0) )
					{
						dout0 = d;
						escOut = s;
					}
				}
				if (s == EScale.Seconds)
					break;
			}
			dout = dout0;
			return escOut;
		}

		/// <summary>
		/// Returns "items rate" string for specified rate, automatically scaled to
		/// an appropriate periodic base.
		/// </summary>
		/// <param name="escaleIn">Rate is specified in terms of this scale</param>
		public static string PrettyRate(double dRate, EScale escaleIn)
		{
			double dOutRate = 0.0;
			EScale escOut = RescaleDecimal(escaleIn, dRate, out dOutRate);
			string sPeriod = null, sPeriodOut = null;
			ScaleInfo(escaleIn, false, out sPeriod);
			ScaleInfo(escOut, false, out sPeriodOut);
			// The "0.###" format keeps the digit before the point, so 0.5 shows as "0.5".
			string s = String.Format("{0:0.###} per {1}", dOutRate, sPeriodOut);
			return s;
		}

		#endregion // Decimal scale methods

		/// <summary>
		/// Returns natural English description of the given period.
		/// </summary>
		public static EScale PrettySpan(TimeSpan ts, out string sOut)
		{
			double dSpan = 0.0;
			EScale esc = SpanInfo(ts, out dSpan);
			string sScale = null;
			double dScale = ScaleInfo(esc, Math.Round(dSpan, 3) != 1.0, out sScale);
			sOut = String.Format("{0:0.###} {1}", dSpan, sScale);
			return esc;
		}

		/// <summary>
		/// Returns natural English description of the given period.
		/// </summary>
		public static string PrettySpan(TimeSpan ts)
		{
			string s;
			PrettySpan(ts, out s);
			return s;
		}

		#region Size/multitudes pretty printers

		/// <summary>
		/// Returns a string representing the magnitude of the given span, 
		/// where the (unscaled) magnitude is specified as a long value.
		/// </summary>
		public static string PrettySize(long lSize)
		{
			// Current ceiling of the long type is 9.2E18 (64 bits of magnitude)
			long[] rgPowers = { 1000000000000000000L, 1000000000000000L, 1000000000000L,
				1000000000L, 1000000L, 1000, 1 };
			string[] rgsPowers = { "EB", "PB", "TB", "GB", "MB", "KB", "B" };
			return prettySizeHelper(lSize, rgPowers, rgsPowers);
		}

		public static string PrettySizeBinary(long lSize)
		{
			// Current ceiling of the long type is 9.2E18 (64 bits of magnitude)
			long[] rgPowers = { 1L << 60, 1L << 50, 1L << 40,
				1L << 30, 1L << 20, 1L << 10, 1 };
			// All metric units convey binary order of magnitude
			string[] rgsPowers = { "EB", "PB", "TB", "GB", "MB", "KB", "B" };
			return prettySizeHelper(lSize, rgPowers, rgsPowers);
		}

		private static string prettySizeHelper(long lSize, long[] rgPowers,
			string[] rgsPowers)
		{
			long lw = 1;
			string s = "B";
			for (int i = 0; i < rgPowers.Length; ++i)
			{
				// Picks the largest unit not exceeding the size; zero and negative sizes stay in
				// bytes.
				if (lSize >= rgPowers[i])
				{
					lw = rgPowers[i];
					s = rgsPowers[i];
					break;
				}
			}
			double db = Convert.ToDouble(lSize) / Convert.ToDouble(lw);
			// Unit names are lowered, so 1500 prints as "1.5kb".
			string sOut = string.Format("{0:#0.##}{1}", db, s.ToLower());
			return sOut;
		}
		#endregion // Size/multitudes pretty printers

		/// <summary>
		/// Converts a scale to its precise TimeSpan equivalent
		/// </summary>
		public static TimeSpan SpanScale(EScale esc)
		{
			switch (esc)
			{
				case EScale.Days: return new TimeSpan(1, 0, 0, 0);
				default:
				case EScale.Hours: return new TimeSpan(1, 0, 0);
				case EScale.Minutes: return new TimeSpan(0, 1, 0);
				case EScale.Seconds: return new TimeSpan(0, 0, 1);
			}
		}

		public static DateTime ScaleDate(DateTime dt, EScale esc)
		{
			int hour = dt.Hour;
			int minute = dt.Minute;
			int second = dt.Second;
			switch (esc)
			{
				// Sub-second parts are always dropped, whatever the scale; Kind is not carried
				// over.
				case EScale.Days: hour = minute = second = 0; break;
				case EScale.Hours: minute = second = 0; break;
				case EScale.Minutes: second = 0; break;
				case EScale.Seconds: break;
			}
			return new DateTime(dt.Year, dt.Month, dt.Day, hour, minute, second);
		}

		public static DateTime IncrDate(DateTime dt, EScale esc)
		{
			return dt.Add(UnitSpan(esc));
		}

		public static DateTime IncrDate(DateTime dt, EScale esc, int cParts)
		{
			return dt.Add(UnitSpan(esc, cParts));
		}

		public static DateTime DecrDate(DateTime dt, EScale esc)
		{
			return dt.Subtract(UnitSpan(esc));
		}

		public static DateTime DecrDate(DateTime dt, EScale esc, int cParts)
		{
			return dt.Subtract(UnitSpan(esc, cParts));
		}

		public static TimeSpan UnitSpan(EScale esc)
		{
			return new TimeSpan(TicksPer(esc));
		}

		public static TimeSpan UnitSpan(EScale esc, int cParts)
		{
			// Integer division truncates; cParts of zero throws.
			return new TimeSpan(TicksPer(esc) / cParts);
		}

		/// <summary>
		/// Helper struct for defining scalable grids in UI coordinates.
		/// </summary>
		public struct GridHelper
		{
			public float fRangeMax;
			public float cGridWidth;
			public float cDataMax;
			public float fDeltaUnit;
			public float fRangeSize;
			/// <summary>
			/// Outputs
			/// </summary>
			public float cUnitsPerGrid;
			public float cGridDrawMax;

			public GridHelper(float fRangeMax, float cGridWidth, float cDataMax,
				float fDeltaUnit, float fRangeSize)
			{
				this.fRangeMax = fRangeMax;
				this.cGridWidth = cGridWidth;
				this.cDataMax = cDataMax;
				this.fDeltaUnit = fDeltaUnit;
				this.fRangeSize = fRangeSize;
				cUnitsPerGrid = 0.0f;
				cGridDrawMax = 0;
			}

			/// <summary>
			/// Operates on this class's initialized data members
			/// </summary>
			public void ParameterizeGrid()
			{
				// Grid count is capped by pixel room and by one more than the data maximum.
				float fGridDrawMax = fRangeSize / cGridWidth;
				if (fGridDrawMax > cDataMax + 1)
					fGridDrawMax = cDataMax + 1;
				float fUiUnitsInGrid = fRangeSize / fDeltaUnit;
				// Harmonize for fractional grids
				cGridDrawMax = fGridDrawMax;
				cUnitsPerGrid = fUiUnitsInGrid / cGridDrawMax;
				// When units per grid fall below one, one unit per grid is used and at least two
				// grid lines are drawn.
				if (cUnitsPerGrid < 1)
				{
					// Fractional grid, just convert to whole #
					cUnitsPerGrid = 1;
					if (cGridDrawMax < 2)
						cGridDrawMax = 2;
				}
				else
				{
					// Confirm that we rendered and the correct # of grids
					float cGridsPrev = cUnitsPerGrid;
					int cTests = 0;
					do
					{
						// Hone in on the proper grid size and upper grid count
						cUnitsPerGrid = cGridsPrev;
						DoubleExplicit dblReduc = (DoubleExplicit)cUnitsPerGrid;
						dblReduc.Round(2, true);
						float fdblUpper = (float)dblReduc * fUiUnitsInGrid;
						if (cDataMax <= fdblUpper && !dblReduc.IsInteger)
						{
							// prefer to round down one more magnitude
							dblReduc.Round(1, false);
						}
						double dm = dblReduc.Mantissa;
						// Mantissa snaps to the 1-2-5-10 series; 7.5 and above becomes 1 at the
						// next power of ten.
						if (dm >= 7.5)
							dm = 10.0;
						else if (dm >= 3)
							dm = 5;
						else if (dm >= 2)
							dm = 2;
						else
							dm = 1;
						if (dm < 10)
							dblReduc.Mantissa = dm;
						else
							dblReduc = new DoubleExplicit(1.0, 0.0, dblReduc.Exponent+1);
						cUnitsPerGrid = (float)dblReduc;
						cGridDrawMax = fUiUnitsInGrid / cUnitsPerGrid;
						// Stops once the snapped step gives no more grids than fit; otherwise
						// grows the step by 10% and retries.
						if (cGridDrawMax <= fGridDrawMax)
							break;
						cGridsPrev *= 1.1f;
						++cTests;
						Debug.Assert(cTests < 10);
					}
					while (true);
				}
				// Whole grid lines only; the assert checks the cap still holds after flooring.
				cGridDrawMax = (float)Math.Floor(cGridDrawMax);
				Debug.Assert (cGridDrawMax <= fGridDrawMax);
			}
		}

		#region Public enumerated types

		/// <summary>
		/// Canonical scale
		/// </summary>
		public enum EScale {Days, Hours, Minutes, Seconds};

		#endregion // Public enumerated types

		/// <summary>
		/// Returns the ticks count for the specified EScale. 
		/// </summary>
		public static long TicksPer(EScale esc)
		{
			long l = 0;
			switch (esc)
			{
				// 100 ns ticks; an unlisted scale counts as seconds here, unlike ConvertToSpan
				// which uses hours.
				case EScale.Days:    l = 864000000000; break;
				case EScale.Hours:   l = 36000000000; break;
				case EScale.Minutes: l = 600000000; break;
				case EScale.Seconds:
				default:
					l = 10000000; break;
			}
			return l;
		}
	} // End of class TimeHelper

	#endregion // TimeHelper
} // End of namespace ZenraTra
