/*
 * Holds a mutable 2D point with the geometry helpers that grooves use: rounded distance, direction
 * as an angle from 0 to 2π, polar offsets, midpoint, and distance to a line or arc segment. Equals
 * and Near both compare by distance, not by exact coordinates.
 */
using ProGen.CIL.Contracts;
using System;
using System.Linq;
namespace ProGen.CIL.Geometry
{
    public class Point2D : IEquatable<Point2D>
    {
        public Point2D()
        {
            X = 0;
            Y = 0;
        }
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }
        public Point2D(Point2D other)
        {
            X = other.X;
            Y = other.Y;
        }
        private static readonly IParameter parameter;
        public double X { get; set; }
        public double Y { get; set; }
        public bool Selected { get; set; }
        public bool Equals(Point2D other)
        {
            // Points closer than 0.5 count as equal, so two points 0.4 apart are equal even though
            // their coordinates differ.
            return Dist(other) < 0.5;
        }
        public override string ToString()
        {
            return string.Format("({0}; {1})", X, Y);
        }
        public double Dist(Point2D p)
        {
            // Rounded to three decimals, and every tolerance check built on Dist works with that
            // rounded value.
            return Math.Round(Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y)), 3);
        }
        public double Dir(Point2D p)
        {
            // Atan2 returns a value from -π to π, and negative results are shifted up by 2π. For
            // example, the direction from (0,0) to (0,-1) becomes 3π/2.
            double va = Math.Atan2((p.Y - Y), (p.X - X));
            if (va < 0)
            {
                va = va + 2 * Math.PI;
            }
            if (va > 2 * Math.PI)
            {
                va = va - 2 * Math.PI;
            }
            return va;
        }
        public double DirDeg(Point2D p)
        {
            return Dir(p) * 180 / Math.PI;
        }
        public double Dist2Seg(ISegment seg)
        {
            // For a line, turns the picture around this point so the segment lies flat and takes
            // the vertical gap to it as the perpendicular distance. When the foot of that
            // perpendicular falls outside the segment, the nearer end point is used instead.
            if (seg.Type == SegType.Line)
            {
                Point2D pp = new Point2D();
                Point2D pp2 = new Point2D();
                double dd = seg.P1.Dir(seg.P2);
                double dp = Dir(seg.P1);
                double dpp = Dist(seg.P1);
                // Segments within 0.05 radians of horizontal skip the rotation and drop straight
                // down to the segment's Y.
                if (Math.Abs(dd) < 0.05 || Math.Abs(dd - Math.PI) < 0.05 || Math.Abs(dd - 2 * Math.PI) < 0.05)
                {
                    pp = new Point2D(X, seg.P1.Y);
                    pp2 = pp;
                }
                else
                {
                    // Rotating the vector to P1 by -dd puts the height of the flattened segment in
                    // its Y. pp2 turns that foot back into the real frame for the range check.
                    pp = new Point2D(X, PolarPoint(dpp, dp - dd).Y);
                    pp2 = PolarPoint(Dist(pp), Dir(pp) + dd);
                }
                // The foot counts as on the segment when its distances to both ends add up to no
                // more than the segment's length plus 0.2.
                if ((pp2.Dist(seg.P1) + pp2.Dist(seg.P2)) <= seg.P1.Dist(seg.P2) + 0.2f)
                {
                    return Math.Abs(pp.Y - Y);
                }
                else
                {
                    return Math.Min(Dist(seg.P1), Dist(seg.P2));
                }
            }
            if (seg.Type == SegType.Arc)
            {
                // The distance is taken to the circle of radius R around C, along the ray from C
                // through this point.
                double dp = seg.C.Dir(this);
                Point2D pp = seg.C.PolarPoint(seg.R, dp); return Dist(pp);
            }
            // Any other segment type reports 1e6.
            return 1e6;
        }
        public Point2D MidPoint(Point2D p)
        {
            return new Point2D((X + p.X) / 2, (Y + p.Y) / 2);
        }
        public Point2D PolarPoint(double R, double phi)
        {
            return new Point2D(X + R * Math.Cos(phi), Y + R * Math.Sin(phi));
        }
        public bool Near(Point2D p)
        {
            // Near uses a looser tolerance than Equals: 0.75 instead of 0.5.
            return Dist(p) < 0.75;
        }
    }
}
