/*
 * Angle, point and rectangle arithmetic for drawing on Windows Forms controls. Angles are in
 * radians, counted counter-clockwise. GDI points, whose y grows downward, are flipped or recentred
 * into Cartesian coordinates before slopes are taken, and the rectangle helpers compare a
 * control's bounds with its parent's client area.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace ZenraTra.General
{
    public static class TrigUtilities
    {

        // always increment to counter-clockwise....
        #region TRIG

        public static double RadiansFromDegrees(double ddeg)
        {
            return ddeg * Math.PI / 180.0;
        }
        public static double DegreesFromRadians(double drad)
        {
            return drad * 180.0 / Math.PI;
        }

        /// <summary>
        /// The result keeps its sign and lies strictly between -360 and 360. For example, 725 gives
        /// 5, -400 gives -40, and exactly 360 gives 0.
        /// </summary>
        public static double ReduceDegrees(double cDegrees)
        {
            while (cDegrees >= 360.0) cDegrees -= 360.0;
            while (cDegrees <= -360.0) cDegrees += 360.0;

            return cDegrees;
        }

        // 0 <= X <= +2Pi
        public static double SlopeInRadiansCartesian(Point pta, Point ptb)
        {
            double dY = ptb.Y - pta.Y;
            double dX = ptb.X - pta.X;

            double dYA = Math.Abs(dY);
            double dXA = Math.Abs(dX);

            // The angle is first measured from the x axis in the first quadrant, using absolute
            // differences. A zero dX divides to infinity, which gives π/2; when both differences
            // are zero the result is NaN, which is also mapped to π/2.
            double slope = Math.Atan(dYA / dXA);

            if (double.IsNaN(slope)) {
                slope = Math.PI / 2.0;
            }

            // Quadrant corrections: from (0,0) to (-1,1), the base π/4 becomes 3π/4; to (0,-1),
            // π/2 becomes 3π/2; to (1,-1), π/4 becomes 7π/4. The result lies in [0, 2π).
            if (dY >= 0 && dX < 0) {
                slope = Math.PI - slope;
            }
            else if (dY < 0 && dX < 0) {
                slope = Math.PI + slope;
            }
            else if (dY < 0) {
                slope = 2 * Math.PI - slope;
            }

            if (double.IsNaN(slope))
                throw new ApplicationException("TrigHelpers: invalid slope computed");

            return slope;
        }
        #endregion

        public static double SlopeInRadiansGDI(Point pta, Point ptb)
        {
            // Negating both y values turns GDI's downward y axis into an upward one before the
            // Cartesian slope is taken.
            return SlopeInRadiansCartesian(ConvertPoint(pta), ConvertPoint(ptb));
        }

        public static bool PointInRect(Point pt, Rectangle r)
        {
            // Edges are inclusive, so a point at X+Width or Y+Height counts as inside.
            return (pt.X >= r.X && pt.X <= r.X + r.Width &&
                    pt.Y >= r.Y && pt.Y <= r.Y + r.Height);
        }

        public static Rectangle ContainerRectangle(Control ctl)
        {
            return new Rectangle(ctl.Location, ctl.Size);
        }

        public static Rectangle Union(Rectangle ra, Rectangle rb)
        {
            // Gives the smallest rectangle holding both. For example, (0,0,10,10) and (5,5,10,10)
            // give (0,0,15,15).
            Point ptLoc = new Point(Math.Min(ra.Location.X, rb.Location.X), Math.Min(ra.Location.Y, rb.Location.Y));
            int offWidthA = (ra.Width + ra.Location.X) - ptLoc.X;
            int offWidthB = (rb.Width + rb.Location.X) - ptLoc.X;

            int offHeightA = (ra.Height + ra.Location.Y) - ptLoc.Y;
            int offHeightB = (rb.Height + rb.Location.Y) - ptLoc.Y;

            Size szTotal = new Size(Math.Max(offWidthA, offWidthB), Math.Max(offHeightA, offHeightB));

            return new Rectangle(ptLoc, szTotal);
        }

        public static bool IsEntirelyVisible(Control ctl)
        {
            bool bIsEntirelyVisible = false;

            Rectangle rectControl = TrigUtilities.ContainerRectangle(ctl);
            // The control's location is in parent client coordinates, so the union equals the
            // parent rectangle only when the control lies wholly inside it. A control with no
            // parent throws NullReferenceException here.
            Rectangle rectParent = new Rectangle(new Point(0, 0), ctl.Parent.ClientSize);

            Rectangle rUnion = Union(rectParent, rectControl);

            bIsEntirelyVisible = (rUnion.Location == rectParent.Location &&
                                 rUnion.Size == rectParent.Size);

            return bIsEntirelyVisible;
        }

        public static Point SelfPointToParent(Control ctl, Point pt)
        {
            pt.Y += ctl.Top;
            pt.X += ctl.Left;

            return pt;
        }

        public static Point ParentPointToSelf(Control ctl, Point pt)
        {
            pt.Y -= ctl.Top;
            pt.X -= ctl.Left;

            return pt;
        }


        public static double LineLength(Point ptStart, Point ptEnd)
        {
            // Casting to double before subtracting keeps large coordinates from overflowing int.
            double dX = Math.Abs((double)ptStart.X - ptEnd.X);
            double dY = Math.Abs((double)ptStart.Y - ptEnd.Y);
            return Math.Sqrt(dX * dX + dY * dY);
        }

        public static Point Convert(PointF ptf)
        {
            // The casts truncate toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
            return new Point((int)ptf.X, (int)ptf.Y);
        }



        #region point conversions
        public static Point CartesianFromSelfGDI(Control ctl, Point pt)
        {
            // The origin is the middle of the left edge, with y pointing up. The mapping y →
            // Height/2 − y is its own inverse, which is why SelfGDIFromCartesian computes the same
            // thing.
            return new Point(pt.X, ctl.Height / 2 - pt.Y);
        }


        public static Point SelfGDIFromCartesian(Control ctl, Point pt)
        {
            return new Point(pt.X, ctl.Height / 2 - pt.Y);
        }


        // transform from gdi to centered cartesianness
        public static Point CenteredCartesianFromSelfGDI(Control ctl, Point pt)
        {
            // The origin is the control's centre. For a 100×50 control, GDI (60,10) maps to
            // (10,15), and SelfGDIFromCenteredCartesian maps it back to (60,10).
            return new Point(pt.X - ctl.Width / 2, -pt.Y + ctl.Height / 2);
        }


        public static Point SelfGDIFromCenteredCartesian(Control ctl, Point pt)
        {
            return new Point(ctl.Width / 2 + pt.X, ctl.Height / 2 - pt.Y);
        }

        public static Point ContainerCentriod(Control ctl)
        {
            // Gives the centre in the parent's coordinates; SelfCentriod gives it in the control's
            // own coordinates.
            return new Point(ctl.Width / 2 + ctl.Left, ctl.Height / 2 + ctl.Top);
        }

        public static Point SelfCentriod(Control ctl)
        {
            return new Point(ctl.Width / 2, ctl.Height / 2);
        }

        public static Point ConvertPoint(Point pt)
        {
            return new Point(pt.X, -pt.Y);
        }

        #endregion

        public static Rectangle DeflateRect(Rectangle r, int cFactor)
        {
            // Removes 1/cFactor of each dimension, half from each side. For example, cFactor 4 on
            // width 100 gives cx 25, moves X by 12 and leaves width 75. This is integer division,
            // so cFactor 0 throws DivideByZeroException.
            int cx = r.Width / cFactor, cy = r.Height / cFactor;
            return new Rectangle(new Point(r.X + cx / 2, r.Y + cy / 2), new Size(r.Width - cx, r.Height - cy));
        }

        public static double ShiftIntoFirstQuadrant(double drad, out int iMpyX, out int iMpyY)
        {
            // Reduces the angle to [0, 2π), then reflects it into [0, π/2]. iMpyX and iMpyY carry
            // the signs of the cosine and sine. For example, 2π/3 returns π/3 with iMpyX −1, since
            // cos(2π/3) = −cos(π/3).
            iMpyX = iMpyY = 1;
            while (drad >= 2 * Math.PI) drad -= 2 * Math.PI;
            while (drad < 0) drad += 2 * Math.PI;

            if (drad >= Math.PI / 2 && drad < Math.PI)
            {
                drad = Math.PI - drad;
                iMpyX = -1;
            }
            else if (drad >= Math.PI && drad < 1.5 * Math.PI)
            {
                drad -= Math.PI;
                iMpyX = -1; iMpyY = -1;
            }
            else if (drad >= 1.5 * Math.PI)
            {
                drad = 2 * Math.PI - drad;
                iMpyY = -1;
            }
            return drad;
        }
    }
}
