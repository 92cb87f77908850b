/*
 * Models one contour element: either a straight line from P1 to P2, or a circular arc that also
 * carries a center C, a radius R, an optional third point P3 and a rotation direction RotDir.
 * Direct reorients a segment so it starts at a given point, building a reversed copy through
 * LineSegment or ArcSegment and then recomputing RotDir with SetRotDir, so SetRotDir must run
 * after an arc's points are set. Angle helpers work in radians on top of Point2D.Dir, and
 * StartAngle and StopAngle convert to degrees. Rotation rewrites coordinates in place for a turn
 * of a whole L by W part, while Shift and Cross derive offsets and intersections for lines.
 */
using ProGen.CIL.Contracts;
using ProGen.CIL.Common;
using System;
using ProGen.CIL.Models;
using System.Security.Cryptography;

namespace ProGen.CIL.Geometry
{
    public partial class Segment : ISegment
    {
        static IMain _main = ServiceLocator.IMain;
        SegType _type;
        int _index;
        Point2D _p1;
        Point2D _p2;
        /// <summary>
        /// P3 is optional: SetRotDir, Rotation and hideY all check it for null, and SetRotDir falls
        /// back to C when it is missing.
        /// </summary>
        Point2D _p3;
        Point2D _c;
        double _r;
        double _per;
        /// <summary>
        /// SetRotDir sets this to -1 or 1; its sign decides which way angle() turns the radial
        /// direction and which way mid() walks from P1.
        /// </summary>
        int _rotDir;
        Edge _edge;
        public virtual SegType Type { get => _type; set => _type = value; }
        public virtual int Index { get => _index; set => _index = value; }
        public virtual Point2D P1 { get => _p1; set => _p1 = value; }
        public virtual Point2D P2 { get => _p2; set => _p2 = value; }
        public virtual Point2D P3 { get => _p3; set => _p3 = value; }
        public virtual Point2D C { get => _c; set => _c = value; }
        public virtual double R { get => _r; set => _r = value; }
        public virtual double Per { get => _per; set => _per = value; }
        public virtual int RotDir { get => _rotDir; set => _rotDir = value; }
        public Edge Edge { get => _edge; set => _edge = value; }

        public ISegment Direct(Point2D point)
        {
            ISegment seg;
            // When P1 already matches the point within the tolerance of Point2D.Near, the segment
            // itself is returned; otherwise a new segment is built with P1 and P2 swapped, keeping
            // the same Index and Per.
            if (P1.Near(point)) seg = this;
            else
                switch (Type)
                {
                    case SegType.Line:
                        seg = LineSegment(Index, Per, P2, P1);
                        break;
                    case SegType.Arc:
                        seg = ArcSegment(Index, Per, P2, P1, C, P3);
                        // Swapping the endpoints reverses the traversal, so the rotation direction
                        // is recomputed from the swapped points rather than copied.
                        seg.SetRotDir();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

            return seg;
        }

        public double StartAngle()
        {
            // For a line, StartAngle and StopAngle both equal the chord direction; for an arc they
            // differ because angle() follows the radius to each endpoint.
            return angle(P1) * 180 / Math.PI;
        }

        public double StopAngle()
        {
            return angle(P2) * 180 / Math.PI;
        }

        public void SetRotDir()//P3 можно пересчитывать по формуле дуга в дугу, наверное ничего делать не надо
        {
            // For arcs up to a half circle, a point on the arc and the center lie on opposite
            // sides of the chord, which is why the result is negated at the end when C is used.
            Point2D center = P3 ?? C;//смотрим по третьей точке из какого положения проверить, при обратном перестроении, т.е. не маастерки, информация о третьей точке будет другой и нечего не получится
            double dir0 = P1.Dir(P2);
            double dir = P1.MidPoint(P2).Dir(center);
            // dir becomes the direction of the reference point seen from the chord midpoint,
            // measured from the chord direction; one addition of 2π moves a negative difference
            // into 0..2π. Example: chord direction 0 and reference direction π/2 give π/2, which
            // is under π, so RotDir is -1 with P3 and 1 with only C.
            dir -= dir0;
            if (dir < 0) dir += 2 * Math.PI;
            if (dir < Math.PI) RotDir = -1;
            else RotDir = 1;
            if (P3 == null) RotDir = -RotDir;
        }
        public double Angle(Point2D p)
        {
            double dir = 0;
            if (Type == SegType.Line) dir = P1.Dir(P2); 
            // Unlike angle(), an arc here gives the radial direction from C to p, not the tangent,
            // and p is ignored for a line.
            if (Type == SegType.Arc) dir = C.Dir(p); // Дуга только в зоне обработки!!!
            return dir;
        }
        public double DeltaA()
        {
            // mid() uses this ratio as the swept angle in radians; an R of zero makes it infinite
            // or NaN.
            return Per / R;
        }
        public double Dist(Point2D p) // расстояние от точки до сегмента
        {
            // Only the two endpoints are measured, so a point beside the middle of a long segment
            // can still get a large distance.
            return Math.Min(P1.Dist(p), P2.Dist(p));
        }
        public bool Near(Point2D p)
        {
            return Math.Min(P1.Dist(p), P2.Dist(p)) < 0.5;  /// точность распознавания задаётся здесь! [мм]
        }

        // Скругление **************************************************
        public ISegment Rounding(ISegment seg1, ISegment seg2, double rad)
        {
            return null;
        }

        /// <summary>
        /// Смещение отрезка на delta по нормали в сторону dir (1:right, -1: left)
        /// </summary>
        public ISegment Shift(double dir, double delta)
        {
            double d;
            switch (Type)
            {
                case SegType.Line:
                    // The normal is the chord direction turned by dir·90°, and both endpoints move
                    // by delta along it, so the result is parallel to the original and has the
                    // same length.
                    d = P1.Dir(P2) + dir * Math.PI / 2;
                    return LineSegment(Index, Per, P1.PolarPoint(delta, d), P2.PolarPoint(delta, d));
                case SegType.Arc:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Возвращает точку пересечения отезков, если они пересекаются 
        // если касание то точку касания, если нет пересечения, то null
        public Point2D Cross(ISegment seg)
        {
            // Only line–line pairs are intersected; any pair involving an arc returns null.
            if (Type == SegType.Line && seg.Type == SegType.Line)
            {
                // p is this segment's direction vector and p1 is the other segment's; (c, d) =
                // (-p1.Y, p1.X) is the normal of the other line.
                var p =  new Point2D(P2.X -  P1.X, P2.Y - P1.Y);
                var p1 = new Point2D(seg.P2.X - seg.P1.X, seg.P2.Y - seg.P1.Y);
                double c, d;
                c = -p1.Y;
                d = p1.X;
                double e = -(c * seg.P1.X + d * seg.P1.Y); // уравнение прямой в нормальном виде
                // pr1 and pr2 are scaled signed distances of this segment's endpoints from the
                // other line; they have opposite signs when the endpoints lie on opposite sides of
                // it.
                double pr1 = c * P1.X + d * P1.Y + e;
                double pr2 = c * P2.X + d * P2.Y + e;
                // Parallel lines keep the same offset along this segment and never cross.
                if (pr1 == pr2) return null;
                // t is where linear interpolation between pr1 and pr2 reaches zero. Example: this
                // (0,0)-(4,0) and other (2,-1)-(2,1) give c=-2, d=0, e=4, pr1=4, pr2=-4, t=0.5,
                // and the result (2,0).
                double t = pr1 / (pr1 - pr2);
                var res = new Point2D(P1.X + t * p.X, P1.Y + t * p.Y); // если t < 0, то это вторая прямая пересекает отрезок дальше конца отрезка
                return res;
            }
            else
                return null;
        }
        public override string ToString()
        {
            string res;
            switch (Type)
            {
                case SegType.Line:
                    // Coordinates are printed with up to five decimals; arcs also append R and
                    // RotDir.
                    res = string.Format("{0}:{1:0.#####} {2:0.#####}  -  {3:0.#####} {4:0.#####}", Type, P1.X, P1.Y, P2.X, P2.Y);
                    break;
                case SegType.Arc:
                    res = string.Format("{0}:{1:0.#####} {2:0.#####}  -  {3:0.#####} {4:0.#####}  R {5:0.#####} {6:0.#####}", Type, P1.X, P1.Y, P2.X, P2.Y, R, RotDir);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return res;
        }
        double angle(Point2D a)      // Угол вектора l из т.p до т.a для линии или из т.с до т.а, для дуги
                                     // для ориентации вне  зоны обработки
        {
            if (Type == SegType.Line)
                return P1.Dir(P2);
            // For arcs, the radial direction from C is turned a quarter turn in the RotDir sense,
            // giving the direction of travel at a.
            return Angle(a) + RotDir * Math.PI / 2;
        }
        double angleP1()
        {
            return angle(P1);
        }
        double angleP2()
        {
            return angle(P2);
        }
        double len()
        {
            return Per * Math.PI / R;
        }
        Point2D mid()
        {
            Point2D pmid = new Point2D(); if (Type == SegType.Line) pmid = P1.MidPoint(P2);
            // The arc midpoint is reached from P1's radial angle by half the swept angle, in the
            // RotDir direction.
            if (Type == SegType.Arc) pmid = C.PolarPoint(R, Angle(P1) + RotDir * DeltaA() / 2);
            return pmid;
        }
        double tan()
        {
            double atan = 0;
            if (Type == SegType.Line)
                atan = P1.Dir(P2) - Math.PI / 2;
            if (Type == SegType.Arc)
            {
                // For arcs, the radial direction to the midpoint is used, reversed by π when
                // RotDir is negative; the result is then mirrored as 2π minus the angle.
                atan = C.Dir(mid());
                if (RotDir < 0) atan -= Math.PI;
            }
            return 2 * Math.PI - atan;
        }
        double hideY(double y)
        {
            if (Type == SegType.Line)
            {
                // Returns the X where the segment meets the horizontal line at y within 0.01, with
                // 1e6 meaning no hit; a line lying along y gives its larger X.
                if (Math.Abs(P1.Y - y) > 0.01 && Math.Abs(P2.Y - y) > 0.01) return 1e6;
                if (Math.Abs(P1.Y - y) < 0.01 && Math.Abs(P2.Y - y) < 0.01) return Math.Max(P1.X, P2.X);
                if (Math.Abs(P1.Y - y) < 0.01) return P1.X;
                if (Math.Abs(P2.Y - y) < 0.01) return P2.X;
            }
            if (Type == SegType.Arc)
            {
                if (Math.Abs(P1.Y - y) < 0.01) return P1.X;
                if (Math.Abs(P2.Y - y) < 0.01) return P2.X;
                // Past the endpoint checks, an arc can only be hit at the top of its circle, y =
                // C.Y + R, where the hit X is C.X.
                if (Math.Abs(y - C.Y - R) > 0.01) return 1e6;
                if (Math.Abs(y - C.Y - R) < 0.01)
                {
                    double atan0 = Math.PI / 2;
                    double atan3 = C.Dir(P1);
                    double atan2 = C.Dir(P2);
                    double atan1;
                    if (P3 != null)
                    {
                        atan1 = C.Dir(P3);
                        if (P3.Y > Math.Max(P1.Y, P2.Y)) return C.X;
                        // The top of the circle lies at angle π/2 from C; it counts as covered if
                        // P3 is above both endpoints or if π/2 falls within half the swept angle
                        // on either side of P3's angle.
                        if (atan0 <= atan1 + Per / (2 * R) && atan0 >= atan1 - Per / (2 * R)) return C.X;
                    }
                    double da = Per / R;
                    if (atan3 > atan2) atan3 = atan2 - Per / R;
                    // Otherwise the endpoint angles are tested for spanning π/2, in either order,
                    // with a 0.05 rad tolerance on their difference matching the swept angle.
                    if (Math.Abs(atan3 + da - atan2) < 0.05 && atan0 > atan3 && atan0 < atan2) return C.X;
                    if (Math.Abs(atan2 + da - atan3) < 0.05 && atan0 > atan2 && atan0 < atan3) return C.X;
                }
            }
            return 1e6;
        }
        double angle_(Point2D a)
        {
            Point2D pnt = new Point2D();
            double dir = 0;
            if (Type == SegType.Line)
            {
                var d1 = P1.Dist(a);
                var d2 = P2.Dist(a);
                // For a line, a must coincide with one endpoint within 0.0001; the direction then
                // points from a toward the other endpoint.
                if (d1 < 0.0001) pnt = P2;
                if (d2 < 0.0001) pnt = P1;
                dir = Math.Atan2(pnt.Y - a.Y, pnt.X - a.X);
            }
            if (Type == SegType.Arc)
                dir = Math.Atan2(a.Y - C.Y, a.X - C.X) + Math.PI / 2;
            if (dir < 0) dir += 2 * Math.PI;
            return dir;
        }

        public double Dist1(Point2D p)
        {
            return P1.Dist(p);
        }

        public double Dist2(Point2D p)
        {
            return P2.Dist(p);
        }

        // RotAngle = 0 - поворот на 0 градусов, 90 - по часовой стрелке, 180 и 270
        public void Rotation(double RotAngle, double L, double W)
        {
            // Only the exact values 0, 90, 180 and 270 are handled; any other angle leaves the
            // segment unchanged. Example at 90° with L=100: P1 (10,20) becomes (80,10).
            if (RotAngle == 0) return;
            // Each mapping is a proper rotation plus a shift, so orientation is kept and RotDir
            // stays valid without being recomputed.
            if (RotAngle == 90)
            {
                P1 = new Point2D(L - P1.Y, P1.X); P2 = new Point2D(L - P2.Y, P2.X);
                if (Type == SegType.Arc)
                {
                    if (P3 != null) P3 = new Point2D(L - P3.Y, P3.X);
                    C = new Point2D(L - C.Y, C.X);
                }
            }
            if (RotAngle == 180)
            {
                P1 = new Point2D(L - P1.X, W - P1.Y); P2 = new Point2D(L - P2.X, W - P2.Y);
                if (Type == SegType.Arc)
                {
                    if (P3 != null) P3 = new Point2D(L - P3.X, W - P3.Y);
                    C = new Point2D(L - C.X, W - C.Y);
                }
            }
            if (RotAngle == 270)
            {
                P1 = new Point2D(P1.Y, W - P1.X); P2 = new Point2D(P2.Y, W - P2.X);
                if (Type == SegType.Arc)
                {
                    if (P3 != null) P3 = new Point2D(P3.Y, W - P3.X);
                    C = new Point2D(C.Y, W - C.X);
                }
            }
        }
        int Direct()  // Только для прошивки
        {
            if (Type == SegType.Line) return 1;
            // An arc whose RotDir is still 0, not yet set by SetRotDir, falls through to 2.
            if (RotDir > 0) return 3;
            return 2;
        }
    }
}
