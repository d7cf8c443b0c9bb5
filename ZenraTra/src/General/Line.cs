/*
 * Holds a segment as start and end Points and derives signed lengths, a midpoint, a bounding
 * rectangle and an angle from them; TrigUtilities computes the length and slope and converts the
 * points between a control's coordinates and its parent's.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenraTra.General
{
	public struct Line
	{
		private Point ptStart;
		private Point ptEnd;

		public Line(Point ptStart, Point ptEnd)
		{
			this.ptStart = ptStart;
			this.ptEnd = ptEnd;
		}

		public Line(int ixStart, int iyStart, int ixEnd, int iyEnd)
		{
			this.ptStart = new Point(ixStart, iyStart);
			this.ptEnd = new Point(ixEnd, iyEnd);
		}

		public Line Reverse()
		{
			return new Line(ptEnd, ptStart);
		}

		public Line(Line ln)
		{
			this.ptStart = ln.ptStart;
			this.ptEnd = ln.ptEnd;
		}

		public Point Start
		{
			get { return ptStart; }
			set { this.ptStart = value; }
		}

		public Point End
		{
			get { return ptEnd; }
			set { this.ptEnd = value; }
		}

		public double Length
		{
			get
			{
				return TrigUtilities.LineLength(ptStart, ptEnd);
			}
		}

		/// <summary>
		/// Signed: negative when the end lies left of the start.
		/// </summary>
		public int XLength
		{
			get { return ptEnd.X - ptStart.X;  }
		}

		public int YLength
		{
			get { return ptEnd.Y - ptStart.Y; }
		}

		public Point Center
		{
			// Integer division truncates toward zero: (0,0) to (5,-3) gives (2,-1).
			get { return new Point(XLength / 2 + ptStart.X, YLength / 2 + ptStart.Y); }
		}

		public double Slope(bool bCartesian)
		{
			return bCartesian ? TrigUtilities.SlopeInRadiansCartesian(ptStart, ptEnd)
				: TrigUtilities.SlopeInRadiansGDI(ptStart, ptEnd);
		}

		public Line FromContainer(Control ctl)
		{
			return new Line(TrigUtilities.ParentPointToSelf(ctl, ptStart), TrigUtilities.ParentPointToSelf(ctl, ptEnd));
		}

		public Line ToContainer(Control ctl)
		{
			return new Line(TrigUtilities.SelfPointToParent(ctl, ptStart), TrigUtilities.SelfPointToParent(ctl, ptEnd));
		}

		public override string ToString()
		{
			return string.Format("{0}-->{1}", ptStart, ptEnd);
		}

		public Rectangle Bounds()
		{
			// Normalised to a non-negative size: (4,1) to (1,5) gives location (1,1) and size 3x4.
			return new Rectangle(
				new System.Drawing.Point(Math.Min(Start.X, End.X), Math.Min(Start.Y, End.Y)),
				new System.Drawing.Size(Math.Abs(XLength), Math.Abs(YLength))
			);
		}
	}
}
