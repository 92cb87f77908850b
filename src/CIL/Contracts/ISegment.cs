/*
 * Contract for one contour segment, either a line or an arc by Type, with points P1, P2, P3,
 * centre C, radius R, Per, a rotation direction and an attached Edge. Direct, Rotate, Rounding and
 * Shift each return an ISegment, and Cross returns the Point2D shared with another segment.
 */
using ProGen.CIL.Common;
using ProGen.CIL.Geometry;

namespace ProGen.CIL.Contracts
{
    public interface ISegment
    {
        SegType Type { get; set; }

        int Index { get; set; }

        Point2D P1 { get; set; }

        Point2D P2 { get; set; }

        Point2D P3 { get; set; }

        Point2D C { get; set; }

        double R { get; set; }

        double Per { get; set; }

        int RotDir { get; set; }

        Edge Edge { get; set; }


        void SetRotDir();

        ISegment Direct(Point2D point);

        bool Near(Point2D p);

        double Dist(Point2D p);

        double Angle(Point2D p);

        double StartAngle();

        double StopAngle();

        double DeltaA();

        ISegment Rotate(RotationDir dir);

        ISegment Rounding(ISegment seg1, ISegment seg2, double rad);

        ISegment Shift(double dir, double delta);

        Point2D Cross(ISegment seg);
    }
}
