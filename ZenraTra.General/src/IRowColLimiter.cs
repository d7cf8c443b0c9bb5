/*
 * Reports low and high row and column limits, plus a version number.
 */
using System;

namespace ZenraTra.General
{
	public interface IRowColLimiter
	{
		void ColumnLimits(out int iLow, out int iHigh);
		void RowLimits(out int iLow, out int iHigh);
		int Version { get; }
	}
}
