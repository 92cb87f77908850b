using System;
using ProGen.CIL.Contracts;
using ProGen.CIL.Models;

namespace ProGen.CIL.Geometry
{
    public partial class Segment
    {
        public static Segment LineSegment(int index, double per, Point2D p1, Point2D p2)
        {
            return new Segment { Type = SegType.Line, Index = index, Per = per, P1 = p1, P2 = p2 };
        }

        /// <summary>
        /// An arc with a known turning direction: 1 counterclockwise, -1 clockwise. P3 is the middle
        /// of its sweep, which the path builder and the zeroing of the blank read.
        /// </summary>
        public static Segment ArcSegment(int index, double per, Point2D p1, Point2D p2, Point2D c, int rotDir)
        {
            var r = c.Dist(p1);
            var sweep = rotDir > 0 ? c.Dir(p2) - c.Dir(p1) : c.Dir(p1) - c.Dir(p2);
            if (sweep <= 0) sweep += 2 * Math.PI;
            var p3 = c.PolarPoint(r, c.Dir(p1) + rotDir * sweep / 2);
            return new Segment { Type = SegType.Arc, Index = index, Per = per, P1 = p1, P2 = p2, C = c, R = r, RotDir = rotDir, P3 = p3 };
        }

        /// <summary>
        /// An arc through p3; its turning direction follows from which side of the chord p3 lies on.
        /// </summary>
        public static Segment ArcSegment(int index, double per, Point2D p1, Point2D p2, Point2D c, Point2D p3)
        {
            var seg = new Segment { Type = SegType.Arc, Index = index, Per = per, P1 = p1, P2 = p2, C = c, R = c.Dist(p1), P3 = p3 };
            seg.SetRotDir();
            return seg;
        }

        /// <summary>
        /// A turned copy on the selected panel, whose sizes are already the turned ones. A turn over
        /// mirrors the panel and swaps the ends, so a contour reversed as a whole still chains.
        /// </summary>
        public ISegment Rotate(RotationDir dir)
        {
            var seg = (Segment)MemberwiseClone();
            var spec = _main.SelectedDet.Spec;
            switch (dir)
            {
                case RotationDir.Left:
                    seg.Rotation(90, spec.Len, spec.Wid);
                    break;
                case RotationDir.Right:
                    seg.Rotation(270, spec.Len, spec.Wid);
                    break;
                case RotationDir.Turn:
                    Point2D Mirror(Point2D p) => p == null ? null
                        : _main.Par.TurnOverMode == 0 ? new Point2D(spec.Len - p.X, p.Y) : new Point2D(p.X, spec.Wid - p.Y);
                    seg.P1 = Mirror(P2);
                    seg.P2 = Mirror(P1);
                    seg.P3 = Mirror(P3);
                    seg.C = Mirror(C);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dir), dir, null);
            }
            return seg;
        }
    }

    /// <summary>
    /// Two values taken together, such as a segment and its distance from a point.
    /// </summary>
    public class Pair<T1, T2>
    {
        private readonly T1 _first;
        private readonly T2 _second;

        public Pair(T1 first, T2 second)
        {
            _first = first;
            _second = second;
        }

        public T1 First() => _first;

        public T2 Second() => _second;
    }
}
