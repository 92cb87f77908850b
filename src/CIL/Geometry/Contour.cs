/*
 * Builds a two-dimensional part contour from an XML description and derives the blank outline from
 * it. Recover is the entry point, and it stores the spec that later methods read. It reads the
 * POLYLINE and ARC children into line and arc segments, with ellipses approximated by chains of
 * circular arcs, and aligns them into a closed path. Next it may round one inner corner, then
 * moves each segment by its edge's material thickness and joins the gaps between the moved pieces.
 * With EdgeOffset on, it also moves the blank to the origin and records the shift and size in the
 * spec. Other methods rotate, reverse or re-walk the segment lists.
 */
namespace ProGen.CIL.Geometry;

using CIL.Common;
using CIL.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DevExpress.Mvvm.DataAnnotations;

/// <summary>
/// Holds one contour in three forms: DefSegments as read, Segments as the working path, and
/// BlankSegments offset by edge material. Most methods replace or mutate these lists directly.
/// </summary>
public class Contour : IContour
{
    /// <summary>
    /// Supplies the coordinate rounding digits, the inner-corner rounding size and the EdgeOffset
    /// switch.
    /// </summary>
    private readonly IParameter par;
    /// <summary>
    /// Set only by Recover. RebuildClosedSegments, NewStartPoint, GetUpperTangentArc and
    /// ZeroingContour read it, so Recover has to run before them.
    /// </summary>
    private ISpecification spec;
    private ContourType type;
    private Point2D startPoint;
    /// <summary>
    /// Segments as read from the file; ReadSegments clears and refills it with one entry per
    /// polyline edge and per circular arc, and elliptic arcs add none.
    /// </summary>
    private List<ISegment> defSegments;
    /// <summary>
    /// Working contour: Recover replaces it with the aligned path and, when EdgeOffset is on, with
    /// the shifted blank.
    /// </summary>
    private List<ISegment> segments;
    /// <summary>
    /// Contour moved by each edge's material thickness, filled by ComputeBlankSegments.
    /// </summary>
    private List<ISegment> blankSegments;
    private ObservableCollection<RouteStep> routes;

    /// <summary>
    /// Starts every list empty so the properties are not null before Recover; StartPoint is left
    /// unset until Recover assigns it.
    /// </summary>
    public Contour(IParameter par)
    {
        this.par = par;
        Routes = new();
        Segments = new();
        BlankSegments = new();
        DefSegments = new();
    }

    public ContourType Type { get => type; set => type = value; }

    public virtual Point2D StartPoint { get => startPoint; set => startPoint = value; }

    public List<ISegment> DefSegments { get => defSegments; set => defSegments = value; }

    public virtual List<ISegment> Segments { get => segments; set => segments = value; }

    public virtual List<ISegment> BlankSegments { get => blankSegments; set => blankSegments = value; }

    public virtual ObservableCollection<RouteStep> Routes { get => routes; set => routes = value; }

    /// <summary>
    /// Returns true when the read segments cannot be aligned into a closed path. It returns false
    /// otherwise, including when the CONTOUR node yields no segments at all.
    /// </summary>
    [Command(false)]
    public bool Recover(XElement node, ISpecification spec)
    {
        //----------------------------------------------------------------
        // Сегменты восстанавливаются с сохраненной точности
        // затем выравниваются, чтобы координаты совпадали без ошибки
        // затем по выровнанным концам проверяется замкнутость контура
        //----------------------------------------------------------------

        this.spec = spec;

        Segments = this.ReadSegments(node);
        if (!Segments.Any())
        {
            // An empty contour gives false, the same value as success, with Segments empty and
            // BlankSegments untouched.
            return false;
        }

        // BuildPath(true) returns the aligned chain and leaves the joint gaps in distances; both
        // are checked before Segments is replaced.
        var align = new SegmentPathBuilder(Segments, this.spec);
        var alignSegments = align.BuildPath(true);
        // выровненные сегменты не замкнулись: a segment is missing, or a joint, the closing one
        // included, leaves a gap wider than Near allows
        if (alignSegments.Count < Segments.Count || align.distances.Any(d => d >= 0.75))
        {
            // Returning here leaves Segments as read, not aligned, and BlankSegments as before.
            return true;
        }
        Segments = alignSegments.ToList();
        StartPoint = Segments[0].P1;

        // Rounding runs before the blank is built so the inserted arc is offset and joined like
        // every other segment.
        if (par.InnerCornerRounding > 0)
        {
            this.InnerCornerRounding();
        }

        BlankSegments = this.ComputeBlankSegments();
        if (par.EdgeOffset)
        {
            // ZeroingContour moves the blank segments themselves, and Segments then becomes a new
            // list of those same segments, so the part contour is replaced by the shifted blank.
            this.ZeroingContour();
            Segments = BlankSegments.ToList();
        }

        return false;
    }

    /// <summary>
    /// Each segment's own Rotate produces its new form. Both working lists are rotated so they stay
    /// in step, while DefSegments and StartPoint are left as they were.
    /// </summary>
    [Command(false)]
    public void Rotate(RotationDir dir)
    {
        switch (dir)
        {
            case RotationDir.Left:
            case RotationDir.Right:
                Segments = Segments.Select(x => x.Rotate(dir)).ToList();
                BlankSegments = BlankSegments.Select(x => x.Rotate(dir)).ToList();
                break;
            case RotationDir.Turn:
                // A turn also reverses the list order. Left and right rotations keep the order.
                Segments = Segments.Select(x => x.Rotate(dir)).Reverse().ToList();
                BlankSegments = BlankSegments.Select(x => x.Rotate(dir)).Reverse().ToList();
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(dir), dir, null);
        }
    }

    /// <summary>
    /// Returns a new list that runs the blank backwards: the last blank segment comes first, and
    /// every segment swaps its ends. Arcs also negate RotDir so they trace the same curve.
    /// BlankSegments itself is not changed.
    /// </summary>
    public List<ISegment> ReverseContour()
    {
        var list = new List<ISegment>();
        foreach (var seg in BlankSegments.ToArray().Reverse())
        {
            switch (seg.Type)
            {
                case SegType.Line:
                    list.Add(Segment.LineSegment(seg.Index, seg.Per, seg.P2, seg.P1));
                    break;

                case SegType.Arc:
                    list.Add(Segment.ArcSegment(seg.Index, seg.Per, seg.P2, seg.P1, seg.C,-seg.RotDir));
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        return list;
    }

    #region Данное представление контура по технологическому файлу
    /// <summary>
    /// Reads the CONTOUR children in document order; POLYLINE and ARC become segments and any other
    /// name is skipped. DefSegments is refilled as a side effect, while the working list is
    /// returned, not stored.
    /// </summary>
    public List<ISegment> ReadSegments(XElement node)
    {
        DefSegments = new();
        var nodeType = string.Empty;
        var segments = new List<ISegment>();

        foreach (var singleNode in node.Element("CONTOUR").Elements())
        {
            nodeType = singleNode.Name.ToString();

            switch (nodeType)
            {
                case "POLYLINE":
                    // VSETCH gives the index stamped on every segment of this polyline.
                    var count = int.Parse(singleNode.Element("VSETCH").Value);
                    // Points are walked from the last down to the second, each paired with the one
                    // before it, so segments run opposite to file order: points A, B, C give C→B,
                    // then B→A. Fewer than two points give no segment.
                    var vPoints = singleNode.Elements("POINTS").Elements("PNT").Count() - 1;
                    while (vPoints > 0)
                    {
                        var point = singleNode.Elements("POINTS").Elements("PNT").ElementAt(vPoints);
                        // текущая точка Декарт CIL
                        var cdx = Double.Parse(point.Element("X").Value.Replace(',', '.'),
                            CultureInfo.InvariantCulture);
                        var cdy = Double.Parse(point.Element("Y").Value.Replace(',', '.'),
                            CultureInfo.InvariantCulture);
                        // предыдущая точка для примитива "отрезок" Декарт CIL
                        var pt = singleNode.Elements("POINTS").Elements("PNT").ElementAt(vPoints - 1);
                        var pdx = Double.Parse(pt.Element("X").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                        var pdy = Double.Parse(pt.Element("Y").Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                        //отрезок
                        var p1 = new Point2D(Math.Round(cdx, this.par.SegmentXYRound),
                            Math.Round(cdy, this.par.SegmentXYRound));
                        var p2 = new Point2D(Math.Round(pdx, this.par.SegmentXYRound),
                            Math.Round(pdy, this.par.SegmentXYRound));
                        segments.Add(Segment.LineSegment(count, p1.Dist(p2), p1, p2));
                        // DefSegments gets a second segment built from the same values, not the
                        // one added to the working list.
                        DefSegments.Add(Segment.LineSegment(count, p1.Dist(p2), p1, p2));
                        vPoints--;
                    }

                    break;

                case "ARC":
                    // The semi-axes are the distances from the transformed first point to the
                    // transformed second and third points, rounded like polyline coordinates.
                    var arc = new ProfileGeometry(singleNode);
                    var center = arc.ApplyTransform(arc.FirstPoint);
                    var xAxisEnd = arc.ApplyTransform(arc.SecondPoint);
                    var yAxisEnd = arc.ApplyTransform(arc.ThirdPoint);
                    arc.SemiAxisX = Math.Round(arc.DistanceBetween(center, xAxisEnd), this.par.SegmentXYRound);
                    arc.SemiAxisY = Math.Round(arc.DistanceBetween(center, yAxisEnd), this.par.SegmentXYRound);
                    var startEllipse = arc.PointOnEllipse(arc.Width);
                    var endEllipse = arc.PointOnEllipse(arc.Height);
                    var angle = arc.Height - arc.Width;
                    // The sweep from Width to Height is brought into [0, 2π), so a wrap past zero
                    // stays positive. For example, Width 5.5 and Height 0.5 give 0.5 − 5.5 + 2π ≈
                    // 1.28.
                    angle = angle < 0 ? angle + Math.PI * 2 : angle;
                    var midEllipse = arc.PointOnEllipse(arc.Width + angle / 2);
                    var start = arc.ApplySecondaryTransform(startEllipse);
                    var end = arc.ApplySecondaryTransform(endEllipse);
                    var mid = arc.ApplySecondaryTransform(midEllipse);

                    // Semi-axes within 0.01 of each other are treated as a circle; anything else
                    // goes to CurveSegment.
                    if (Math.Abs(arc.SemiAxisX - arc.SemiAxisY) < 0.01)
                    {
                        var p2 = new Point2D(arc.FirstPoint.X, arc.FirstPoint.Y);
                        var p1 = new Point2D(start.X, start.Y);
                        var p0 = new Point2D(end.X, end.Y);

                        DefSegments.Add(Segment.ArcSegment(arc.Count, arc.Length, p1, p0, p2, mid));

                        // A full-turn sweep whose ends coincide is split into four quarter arcs,
                        // each a quarter of the length. They run top → left → bottom → right → top
                        // around the centre with RotDir 1.
                        if (Math.Abs(angle - Math.PI * 2) < 0.01 && arc.DistanceBetween(p1, p0) < 0.01)
                        {
                            segments.Add(Segment.ArcSegment(arc.Count, arc.Length / 4, new Point2D(p2.X, p2.Y + arc.SemiAxisX), new Point2D(p2.X - arc.SemiAxisX, p2.Y), p2, 1));
                            segments.Add(Segment.ArcSegment(arc.Count, arc.Length / 4, new Point2D(p2.X - arc.SemiAxisX, p2.Y), new Point2D(p2.X, p2.Y - arc.SemiAxisX), p2, 1));
                            segments.Add(Segment.ArcSegment(arc.Count, arc.Length / 4, new Point2D(p2.X, p2.Y - arc.SemiAxisX), new Point2D(p2.X + arc.SemiAxisX, p2.Y), p2, 1));
                            segments.Add(Segment.ArcSegment(arc.Count, arc.Length / 4, new Point2D(p2.X + arc.SemiAxisX, p2.Y), new Point2D(p2.X, p2.Y + arc.SemiAxisX), p2, 1));
                        }
                        else
                        {
                            segments.Add(Segment.ArcSegment(arc.Count, arc.Length, p1, p0, p2, mid));
                        }
                    }
                    else
                    {
                        // Elliptic arcs reach only the working list, as a chain of circular arcs.
                        this.CurveSegment(startEllipse, endEllipse, arc, ref segments);
                    }
                    break;
            }
        }

        return segments;
    }

    #endregion Данное представление контура по технологическому файлу

    /// <summary>
    /// Appends to l circular arcs through consecutive samples of the ellipse. The samples are the
    /// start point, then points every half step of polar angle strictly before the end angle, then
    /// the end point.
    /// </summary>
    private void CurveSegment(Point2D start, Point2D end, ProfileGeometry arc,
        ref List<ISegment> l)
    {
        var angle = arc.PolarAngleOf(start);
        var endAngle = arc.PolarAngleOf(end);
        // An end angle below the start, or within 0.05 of it, is moved a full turn on, so the
        // sweep runs forward and near-equal ends are read as a whole ellipse.
        if (Math.Abs(endAngle - angle) < .05 || endAngle < angle)
        {
            endAngle += Math.PI * 2;
        }

        var step = 0.3107103801394316;
        var points = new List<Point2D> { arc.ApplySecondaryTransform(start) };

        var cangle = angle + (step / 2);
        while (cangle < endAngle)
        {
            points.Add(arc.ApplySecondaryTransform(arc.PointOnEllipse(arc.ConvertEllipseAngle(cangle))));
            cangle += (step / 2);
        }

        points.Add(arc.ApplySecondaryTransform(end));

        // Each triple of consecutive samples fixes a circle through its circumcentre. Every triple
        // but the last yields an arc over its first two points, and the last spans all three, so
        // the arcs chain without overlap: samples 0–4 give arcs 0→1, 1→2 and 2→4. With only start
        // and end sampled the loop does not run and nothing is added.
        for (var index = 0; index < points.Count - 2; index++)
        {
            var point1 = arc.FindCircumcenter(points.ElementAt(index), points.ElementAt(index + 1),
                points.ElementAt(index + 2));
            var r = point1.Dist(points.ElementAt(index));
            if (index + 2 < points.Count - 1)
            {
                var arcRad = arc.ArcLength(point1, points.ElementAt(index), points.ElementAt(index + 1));
                var midArc = points.ElementAt(index).MidPoint(points.ElementAt(index + 1));
                // The fourth point lies on the circle in the direction of the chord's midpoint as
                // seen from the centre.
                l.Add(Segment.ArcSegment(arc.Count, arcRad, points.ElementAt(index),
                    points.ElementAt(index + 1), point1, point1.PolarPoint(r, point1.Dir(midArc))));
            }
            else
            {
                var arcRad = arc.ArcLength(point1, points.ElementAt(index), points.ElementAt(index + 2));
                var midArc = points.ElementAt(index).MidPoint(points.ElementAt(index + 2));

                l.Add(Segment.ArcSegment(arc.Count, arcRad, points.ElementAt(index),
                    points.ElementAt(index + 2), point1, point1.PolarPoint(r, point1.Dir(midArc))));
            }
        }
    }

    /// <summary>
    /// Определяется точка контура с наибольшим Y и наименьшим X.
    /// Контур рисуется с этого места
    /// </summary>
    private void GetStartPoint()
    {
        // Sentinel start; with no segments, the result is (1000000, −1000000).
        double maxY = -1000000;

        // высчитываем максимальный Y
        foreach (var segment in Segments)
        {
            if (segment.P1.Y > maxY)
            {
                maxY = segment.P1.Y;
            }
            if (segment.P2.Y > maxY)
            {
                maxY = segment.P2.Y;
            }
        }

        double maxX = 1000000;

        // высчитываем минимальный координат x с учетом того, что y равно maxY
        foreach (var segment in Segments)
        {
            // Endpoints within 1 of maxY count as the top row, so a vertex 0.5 lower can still
            // supply the smallest X.
            if (Math.Abs(segment.P1.Y - maxY) < 1 && segment.P1.X < maxX)
            {
                maxX = segment.P1.X;
            }
            if (Math.Abs(segment.P2.Y - maxY) < 1 && segment.P2.X < maxX)
            {
                maxX = segment.P2.X;
            }

            // The scan stops as soon as some X below 1 has been taken, and later endpoints are not
            // examined.
            if (maxX < 1)
            {
                break;
            }
        }

        StartPoint = new Point2D(maxX, maxY);
    }

    #region Запись файла сегментов контура

    // тестовая функция записи сегментов
    private void WriteSegmentsFile(int count)
    {
        // Writes one brace-wrapped line per working segment, giving both ends for a line and both
        // ends plus R for an arc. The text goes to res/Dir{count}.txt, replacing any earlier
        // content, and numbers are formatted with the current culture.
        var txt = new StringBuilder(1024);

        foreach (var segment in this.Segments)
        {
            if (segment.Type == SegType.Line)
            {
                txt.AppendLine($"{{ 'LINE', {segment.P1.X}, {segment.P1.Y}, {segment.P2.X}, {segment.P2.Y} }},");
            }
            else
            {
                txt.AppendLine(
                    $"{{ 'ARC', {segment.P1.X}, {segment.P1.Y}, {segment.P2.X}, {segment.P2.Y}, {segment.R} }},");
            }
        }
        File.WriteAllText($"res/Dir{count}.txt", txt.ToString());
    }

    #endregion Запись файла сегментов контура

    #region Поиск выступающей стрелы контура

    /// <summary>
    /// Of the two segments nearest sp, both closer than 1, it picks the one whose direction from
    /// StartPoint comes first when angles are counted on from a quarter turn. Returns null when
    /// fewer than two segments are that close.
    /// </summary>
    private ISegment FindArrow(Point2D sp)
    {
        IOrderedEnumerable<Pair<ISegment, double>> selectSegm =
            (from segment in this.Segments
             let dist = segment.Dist(sp)
             where dist < 1
             select new Pair<ISegment, double>(segment, dist)).OrderBy(d => d.Second());

        var arr = selectSegm.ToArray();
        if (arr.Length < 2)
        {
            return null;
        }

        var seg1 = arr[0].First();
        var seg2 = arr[1].First();

        // Each segment is judged by its end away from StartPoint, or an arc by its P3, the point
        // that RebuildClosedSegments places at an arc's middle.
        Point2D p1 = seg1.P1.Near(this.StartPoint) ? seg1.P2 : seg1.P1;
        Point2D p2 = seg2.P1.Near(this.StartPoint) ? seg2.P2 : seg2.P1;

        if (seg1.Type == SegType.Arc)
        {
            p1 = seg1.P3;
        }

        if (seg2.Type == SegType.Arc)
        {
            p2 = seg2.P3;
        }

        var angle1 = this.StartPoint.Dir(p1);
        var angle2 = this.StartPoint.Dir(p2);

        // Angles under 0.01 count as a full turn, and any below a quarter turn are raised by 2π,
        // so the order starts at straight up. For example, 0.3 and 3.0 become 6.58 and 3.0, and
        // the second segment wins.
        if (angle1 < 0.01)
        {
            angle1 = Math.PI * 2;
        }

        if (angle2 < 0.01)
        {
            angle2 = Math.PI * 2;
        }

        if (angle1 < RightAngle)
        {
            angle1 += Math.PI * 2;
        }

        if (angle2 < RightAngle)
        {
            angle2 += Math.PI * 2;
        }

        // Equal angles pick seg2.
        if (!(angle1 < angle2))
        {
            return seg2.Direct(this.StartPoint);
        }

        else
        {
            return seg1.Direct(this.StartPoint);
        }
    }

    #endregion Поиск выступающей стрелы контура

    #region Проверка и формирование контура по сегментам

    /// <summary>
    /// A quarter turn in radians, used by the angle tests and the rounding arc length.
    /// </summary>
    private static readonly double RightAngle = Math.PI / 2;

    /// <summary>
    /// Walks the contour from StartPoint, each step following an unused segment that touches the
    /// current end. It rebuilds each one as a new segment from the previous point to the next, with
    /// its Edge looked up by Index in spec.Edges. Returns false after replacing Segments once the
    /// walk is back at StartPoint, or false without change for a single segment. Returns true when
    /// FindArrow finds nothing or the walk takes more steps than there are segments.
    /// </summary>
    internal bool RebuildClosedSegments()
    {
        var k = new List<ISegment>();
        var swd = new Point2D(this.StartPoint.X, this.StartPoint.Y);
        // Starts far from any contour point so the loop body runs at least once.
        var point = new Point2D(-100000, 100000);

        if (this.Segments.Count == 1)
        {
            return false;
        }

        var seg = this.FindArrow(this.StartPoint);
        if (seg == null)
        {
            return true;
        }

        var sg = this.Segments.ToList();
        Dictionary<int, Edge> edges = new();
        if (this.spec.Edges?.Any() == true)
        {
            // ToDictionary throws if two edges share a Side.
            edges = this.spec.Edges.ToDictionary(x => x.Side);
        }

        while (!point.Near(StartPoint))
        {
            point = seg.P1.Near(swd) ? seg.P2 : seg.P1; //  новая точка

            ISegment cseg;
            switch (seg.Type)
            {
                case SegType.Line:
                    cseg = Segment.LineSegment(seg.Index, seg.Per, swd, point);
                    break;

                case SegType.Arc:
                    cseg = Segment.ArcSegment(seg.Index, seg.Per, swd, point, seg.C, seg.P3);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (edges.TryGetValue(cseg.Index, out var val))
            {
                cseg.Edge = val;
            }

            k.Add(cseg);

            sg.Remove(seg);
            // The first candidate touching point is taken, and with exactly two segments the other
            // one is taken even if it does not touch. If nothing matches, seg is unchanged and the
            // next pass repeats the same step until the count check below ends the walk.
            foreach (var candidate in sg)
            {
                if (candidate.Near(point))
                {
                    seg = candidate.Direct(point); // сегментов направлены к точке point 
                    swd = point;
                    sg.Remove(candidate);
                    break;
                }

                else if (Segments.Count == 2 && candidate != seg)
                {
                    seg = candidate.Direct(point);
                    swd = point;
                    sg.Remove(candidate);
                    break;
                }
            }

            // A closed walk takes exactly Segments.Count steps, so one more means it never got
            // back to StartPoint.
            if (k.Count > Segments.Count)
            {
                return true;
            }
        }

        // если контур замкнулся то заменяем сегменты
        this.Segments = k.ToList();
        foreach (var sx in Segments.Where(x => x.Type == SegType.Arc && x.P3 == null))
        {
            var angSt = sx.C.Dir(sx.P1);
            var angEnd = sx.C.Dir(sx.P2);
            // The counter-clockwise sweep: start 350° and end 10° become 350° to 370°, with the
            // midpoint at 0°. A clockwise arc covers the other part, whose midpoint is opposite.
            if (angEnd < angSt)
            {
                angEnd += Math.PI * 2;
            }

            sx.P3 = sx.C.PolarPoint(sx.R, angSt + ((angEnd - angSt) / 2) + (sx.RotDir < 0 ? Math.PI : 0));
        }
        return false;
    }

    /// <summary>
    /// Начальная точка переносится в верхнюю точку дуги, касающейся ширины заготовки
    /// </summary>
    private void NewStartPoint()
    {
        var arc = this.GetUpperTangentArc();
        if (arc == null)
        {
            return;
        }

        // The top of an arc touching y = Wid is at its centre's X. The arc is cut there into two
        // arcs with the same centre and direction, index 0 and length 0, placed where the original
        // stood.
        this.StartPoint = new Point2D(arc.C.X, this.spec.Wid);

        var index = this.Segments.IndexOf(arc);
        this.Segments.Remove(arc);
        this.Segments.Insert(index, Segment.ArcSegment(0, 0, new Point2D(arc.P1), new Point2D(this.StartPoint), new Point2D(arc.C), arc.RotDir));
        this.Segments.Insert(++index, Segment.ArcSegment(0, 0, new Point2D(this.StartPoint), new Point2D(arc.P2), new Point2D(arc.C), arc.RotDir));
    }

    /// <summary>
    /// Returns the first arc with RotDir above zero whose top, C.Y + R, lies within 0.01 of
    /// spec.Wid, and whose start angle is below a quarter turn or above its end angle. Returns null
    /// when none qualifies. For example, centre (50, 40) with R 10 passes the height test for Wid
    /// 50.
    /// </summary>
    private ISegment GetUpperTangentArc()
    {
        ISegment result = null;

        foreach (var segment in this.Segments.Where(s => s.Type == SegType.Arc && s.RotDir > 0))
        {
            result = segment;
            if (Math.Abs(this.spec.Wid - result.C.Y - result.R) > 0.01)
            {
                continue;
            }

            var ang1 = result.C.Dir(result.P1);
            var ang2 = result.C.Dir(result.P2);
            if (ang1 < RightAngle || ang1 > ang2)
            {
                return result;
            }
        }

        return null;
    }
    #endregion Проверка и формирование контура по сегментам

    #region Сегменты заготовки
    /// <summary>
    /// Blank construction runs in this order: offset each segment, then close the gaps between the
    /// offset pieces.
    /// </summary>
    internal List<ISegment> ComputeBlankSegments()
    {
        this.BuildBlankSegments();
        this.JoinBlankGaps();

        return this.BlankSegments;
    }

    #region Подготовка сегментов без использования смещения
    /// <summary>
    /// Rebuilds BlankSegments from Segments, so each segment's Edge and its Mat must be set before
    /// this runs.
    /// </summary>
    internal IList<ISegment> BuildBlankSegments()
    {
        this.BlankSegments = new List<ISegment>();
        foreach (var seg in this.Segments)
        {
            var deltaRad = seg.Edge.Mat.Thick;
            // A thickness below 0.05 on the material with this one name counts as no offset.
            if (Math.Abs(seg.Edge.Mat.Thick) < .05 && seg.Edge.Mat.Name == "Напом.")
            {
                deltaRad = 0;
            }

            switch (seg.Type)
            {
                case SegType.Line:
                    // Lines move a quarter turn counter-clockwise from their own direction. For
                    // example, a line along +X with thickness 2 moves 2 up in Y.
                    var ang = seg.Angle(seg.P1) + (Math.PI / 2);
                    var x1 = seg.P1.X + (deltaRad * Math.Cos(ang));
                    var y1 = seg.P1.Y + (deltaRad * Math.Sin(ang));
                    var x2 = seg.P2.X + (deltaRad * Math.Cos(ang));
                    var y2 = seg.P2.Y + (deltaRad * Math.Sin(ang));
                    this.BlankSegments.Add(Segment.LineSegment(seg.Index, seg.Per, new Point2D(x1, y1), new Point2D(x2, y2)));

                    break;

                case SegType.Arc:
                    // Arcs keep their centre and change radius by RotDir times the thickness: R 10
                    // with thickness 2 gives 8 for RotDir 1 and 12 for RotDir −1. The ends are
                    // projected from the centre along their old angles.
                    var deltaRadius = seg.R - (seg.RotDir * deltaRad);

                    var angle1 = Math.Atan2(seg.P1.Y - seg.C.Y, seg.P1.X - seg.C.X);
                    var x3 = seg.C.X + (deltaRadius * Math.Cos(angle1));
                    var y3 = seg.C.Y + (deltaRadius * Math.Sin(angle1));
                    var angle2 = (float)Math.Atan2(seg.P2.Y - seg.C.Y, seg.P2.X - seg.C.X);
                    var x4 = seg.C.X + (deltaRadius * Math.Cos(angle2));
                    var y4 = seg.C.Y + (deltaRadius * Math.Sin(angle2));

                    this.BlankSegments.Add(Segment.ArcSegment(seg.Index, seg.Per, new Point2D(x3, y3), new Point2D(x4, y4), seg.C, seg.RotDir));
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        return BlankSegments;
    }
    #endregion Подготовка сегментов без использования смещения

    #region Стыковка сегментов заготовки
    /// <summary>
    /// Visits each blank segment with the one after it, the last pairing with the first. Where
    /// their ends are 0.01 or more apart, it moves both ends to the crossing of the two curves, and
    /// pairs with no crossing keep their gap. Segments change in place, so the first segment's
    /// start may move at the final step.
    /// </summary>
    internal void JoinBlankGaps()
    {
        for (var i = 0; i < this.BlankSegments.Count; i++)
        {
            var ss = this.BlankSegments[i];
            var nextSeg = i < this.BlankSegments.Count - 1 ? this.BlankSegments[i + 1] : this.BlankSegments[0];
            if (ss.P2.Dist(nextSeg.P1) < .01)
            {
                continue;
            }

            var cross = new Point2D();
            // For two lines the ends are passed in reverse, so the crossing is measured from P2
            // along the extended line and may lie beyond either segment.
            if (ss.Type == SegType.Line) //первый сегмент отрезок
            {
                //второй сегмент - отрезок
                if (nextSeg.Type == SegType.Line && lineCrossing(ss.P2, ss.P1, nextSeg.P2, nextSeg.P1, ref cross))
                {
                    ss.P2 = cross;
                    nextSeg.P1 = cross;
                }
            }

            //первый сегмент отрезок, второй дуга
            if (ss.Type == SegType.Line && nextSeg.Type == SegType.Arc &&
                        this.ArcLineCrossing(ss.P2, nextSeg.C, ss.P1.Dir(ss.P2), nextSeg.R, ref cross))
            {
                // The line runs through ss.P2 in the direction P1→P2 and is crossed with the whole
                // circle of the following arc.
                ss.P2 = cross;
                nextSeg.P1 = cross;
            }

            //первый сегмент дуга, второй - отрезок
            if (ss.Type == SegType.Arc && nextSeg.Type == SegType.Line &&
                        this.ArcLineCrossing(nextSeg.P1, ss.C, nextSeg.P2.Dir(nextSeg.P1), ss.R, ref cross))
            {
                // Here the line runs through nextSeg.P1, pointing back toward the arc, and is
                // crossed with the circle of ss.
                ss.P2 = cross;
                nextSeg.P1 = cross;
            }

            //первый и второй сегменты - дуги
            if (ss.Type == SegType.Arc && nextSeg.Type == SegType.Arc &&
                        this.ArcCrossing(ss.P2, ss.C, ss.R, nextSeg.C, nextSeg.R, ref cross))
            {
                ss.P2 = cross;
                nextSeg.P1 = cross;
            }
        }
    }

    //  пересечение окружностей
    private bool ArcCrossing(Point2D p1, Point2D c1, double r1, Point2D c2, double r2, ref Point2D cross)
    {
        // Crosses two whole circles and keeps the crossing nearer p1; returns false when the
        // circles are apart or one lies inside the other. a is the angle at c1 between the centre
        // line and a crossing. For example, centres (0,0) and (8,0) with radii 5 give a =
        // acos(0.8) ≈ 0.644 and crossings (4,3) and (4,−3).
        var d = c1.Dist(c2);
        if (d > r1 + r2 || d < Math.Abs(r1 - r2))
        {
            return false;
        }

        var a = Math.Acos((((r1 * r1) - (r2 * r2)) + (d * d)) / (2 * d) / r1);
        var centreDir = c1.Dir(c2);
        if (centreDir < 0)
        {
            centreDir += Math.PI * 2;
        }

        var cr1 = c1.PolarPoint(r1, centreDir + a);
        var cr2 = c1.PolarPoint(r1, centreDir - a);
        var d1 = p1.Dist(cr1);
        var d2 = p1.Dist(cr2);
        cross = d1 < d2 ? cr1 : cr2;

        return true;
    }

    //  пересечение отрезка и дуги
    private bool ArcLineCrossing(Point2D p, Point2D c, double ang, double r, ref Point2D cross)
    {
        // Crosses the line through p with direction ang and the circle around c. The offset of p
        // from c is turned by π − ang so the line lies flat at height p3.Y, where x = ±√(r² − y²);
        // the root nearer p3.X is kept and turned back. For example, c (0,0), r 5, p (3,4) and ang
        // 0 give p3 (−3,−4), roots ±3, −3 kept, and the crossing (3,4).
        var ac = Math.Atan2(p.Y - c.Y, p.X - c.X);
        if (ac < 0)
        {
            ac += Math.PI * 2;
        }

        var rx = Math.Sqrt(((p.X - c.X) * (p.X - c.X)) + ((p.Y - c.Y) * (p.Y - c.Y)));
        // p must lie within 5 of the circle, or the pair is left unjoined.
        if (Math.Abs(r - rx) > 5)
        {
            return false;
        }

        var ac3 = Math.PI - ang;
        ac += ac3;
        var p3 = new Point2D(rx * Math.Cos(ac), rx * Math.Sin(ac));
        var xx = Math.Sqrt((r * r) - (p3.Y * p3.Y));
        // A line that misses the circle has no crossing, and the old end is left as it was.
        if (double.IsNaN(xx))
        {
            return false;
        }

        double px;
        if (xx > 0)
        {
            var xx1 = xx;
            var xx2 = -xx;
            px = (Math.Abs(p3.X - xx1) < Math.Abs(p3.X - xx2)) ? xx1 : xx2;
        }
        else
        {
            // A tangent touches at the top of the turned circle.
            px = 0;
        }

        ac = Math.Atan2(p3.Y, px) - ac3;
        if (ac < 0)
        {
            ac += Math.PI * 2;
        }

        cross = new Point2D(c.X + (r * Math.Cos(ac)), c.Y + (r * Math.Sin(ac)));
        return true;
    }

    /// <summary>
    /// Crosses two infinite lines. The second is written as p·x + q·y + r = 0, u1 and u2 are its
    /// values at the first line's ends, and w is the fraction along start1→end1. For example,
    /// (0,0)→(2,0) against (1,−1)→(1,1) gives u1 2, u2 −2, w 0.5 and (1,0). Equal u values mean
    /// parallel lines and return false.
    /// </summary>
    private bool lineCrossing(Point2D start1, Point2D end1, Point2D start2, Point2D end2, ref Point2D cross)
    {
        Point2D xx = new(end1.X - start1.X, end1.Y - start1.Y), yy = new(end2.X - start2.X, end2.Y - start2.Y);

        var p = -yy.Y;
        var q = yy.X;
        var r = -((p * start2.X) + (q * start2.Y));
        double u1 = (p * start1.X) + (q * start1.Y) + r;
        double u2 = (p * end1.X) + (q * end1.Y) + r;
        if (Math.Abs(u1 - u2) < 1e-9)
        {
            return false;
        }

        var w = u1 / (u1 - u2);
        cross = new Point2D(start1.X + (w * xx.X), start1.Y + (w * xx.Y));

        return true;
    }

    /// <summary>
    /// Tests whether two segments meet. Any pair of ends within Near counts as meeting; otherwise
    /// each segment's ends must lie strictly on opposite sides of the other's line, so touching or
    /// collinear segments give false.
    /// </summary>
    private bool lineCrossing(Point2D start1, Point2D end1, Point2D start2, Point2D end2)
    {
        if (start1.Near(start2) || start1.Near(end2))
        {
            return true;
        }

        if (end1.Near(start2) || end1.Near(end2))
        {
            return true;
        }

        Point2D xx = new(end1.X - start1.X, end1.Y - start1.Y), yy = new(end2.X - start2.X, end2.Y - start2.Y);

        var A1 = -xx.Y;
        var B1 = xx.X;
        var C2 = -((A1 * start1.X) + (B1 * start1.Y));

        var p = -yy.Y;
        var q = yy.X;
        var r = -((p * start2.X) + (q * start2.Y));
        double u1 = (p * start1.X) + (q * start1.Y) + r;
        double u2 = (p * end1.X) + (q * end1.Y) + r;
        var u3 = (A1 * start2.X) + (B1 * start2.Y) + C2;
        double u4 = (A1 * end2.X) + (B1 * end2.Y) + C2;

        if (u1 * u2 >= 0.0 || u3 * u4 >= 0.0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    #endregion Стыковка сегментов заготовки
    #endregion Сегменты заготовки

    #region Смещение

    #region Обнуление контура

    /// <summary>
    /// Finds the blank's bounding box, including arc bulges beyond their ends, and rounds it to one
    /// decimal. It stores the lower-left corner as spec.EdgeShift and the size as Len0 and Wid0,
    /// then moves every blank segment so that corner sits at the origin.
    /// </summary>
    private void ZeroingContour()
    {
        // Sentinels; with no blank segments the box stays at these values.
        double LowX = 100000;
        double LowY = 100000;
        double UpX = -100000;
        double UpY = -100000;

        foreach (var segment in this.BlankSegments)
        {
            if (segment.P1.X < LowX)
            {
                LowX = segment.P1.X;
            }
            if (segment.P2.X < LowX)
            {
                LowX = segment.P2.X;
            }
            if (segment.P1.Y < LowY)
            {
                LowY = segment.P1.Y;
            }
            if (segment.P2.Y < LowY)
            {
                LowY = segment.P2.Y;
            }

            if (segment.P1.X > UpX)
            {
                UpX = segment.P1.X;
            }
            if (segment.P2.X > UpX)
            {
                UpX = segment.P2.X;
            }
            if (segment.P1.Y > UpY)
            {
                UpY = segment.P1.Y;
            }
            if (segment.P2.Y > UpY)
            {
                UpY = segment.P2.Y;
            }

            if (segment.Type != SegType.Arc)
            {
                continue;
            }

            var tAngle = segment.Angle(segment.P1) * 180 / Math.PI;
            var sAngle = segment.Angle(segment.P2) * 180 / Math.PI;
            // The span runs counter-clockwise from tAngle to sAngle: a clockwise arc covers the
            // span from its end to its start, and a span that passes 0° runs on past 360°.
            if (segment.RotDir < 0)
            {
                (tAngle, sAngle) = (sAngle, tAngle);
            }
            if (sAngle < tAngle)
            {
                sAngle += 360;
            }
            // Each test asks whether the span reaches an axis direction, directly or after a full
            // turn. For example, 300° to 30° becomes 300° to 390°, which passes 360°, so C.X + R
            // becomes a candidate for UpX.
            if ((tAngle <= 180 && sAngle >= 180) || sAngle >= 540)
            {
                var point = segment.C.PolarPoint(segment.R, Math.PI);
                if (point.X < LowX)
                {
                    LowX = point.X;
                }
            }

            if ((tAngle <= 270 && sAngle >= 270) || sAngle >= 630)
            {
                var point = segment.C.PolarPoint(segment.R, Math.PI * 1.5);
                if (point.Y < LowY)
                {
                    LowY = point.Y;
                }
            }

            if (tAngle <= 360 && sAngle >= 360)
            {
                var point = segment.C.PolarPoint(segment.R, 0);
                if (point.X > UpX)
                {
                    UpX = point.X;
                }
            }

            if ((tAngle <= 90 && sAngle >= 90) || sAngle >= 450)
            {
                var point = segment.C.PolarPoint(segment.R, Math.PI / 2);
                if (point.Y > UpY)
                {
                    UpY = point.Y;
                }
            }
        }

        // Only the box is rounded, so the shift and sizes land on tenths while the moved
        // coordinates keep their full precision.
        LowX = Math.Round(LowX, 1);
        LowY = Math.Round(LowY, 1);
        UpX = Math.Round(UpX, 1);
        UpY = Math.Round(UpY, 1);

        this.spec.EdgeShift = new Point2D(LowX, LowY);
        this.spec.Len0 = UpX - LowX;
        this.spec.Wid0 = UpY - LowY;

        foreach (var seg in this.BlankSegments)
        {
            seg.P1 = new Point2D(seg.P1.X - LowX, seg.P1.Y - LowY);
            seg.P2 = new Point2D(seg.P2.X - LowX, seg.P2.Y - LowY);
            if (seg.Type == SegType.Line)
            {
                continue;
            }

            // Arcs also need P3 and C moved, so every blank arc must have P3 set.
            seg.P3 = new Point2D(seg.P3.X - LowX, seg.P3.Y - LowY);
            seg.C = new Point2D(seg.C.X - LowX, seg.C.Y - LowY);
        }
    }
    #endregion Обнуление контура

    #region Округление внутренних углов
    /// <summary>
    /// Looks for consecutive line pairs, not wrapping from last to first, where the second's start
    /// angle is 90 degrees less than the first's (within 0.1) and both are longer than the rounding
    /// size. Only the last such corner is rounded.
    /// </summary>
    private void InnerCornerRounding()
    {
        int index = -1;

        #region Ищем углы для округления
        for (var i = 0; i < this.Segments.Count - 1; i++)
        {
            var rr = this.Segments[i];
            var next = this.Segments[i + 1];
            if (rr.Type == SegType.Arc || next.Type == SegType.Arc)
            {
                continue;
            }

            double angle1 = rr.StartAngle();
            double angle2 = next.StartAngle();
            var angRadius = angle1 - 90;

            if (angRadius < 0)
            {
                angRadius += 360;
            }

            if (Math.Abs(angle2 - angRadius) > 0.1 || rr.Per <= this.par.InnerCornerRounding ||
                next.Per <= this.par.InnerCornerRounding)
            {
                continue;
            }

            index = i;
        }
        #endregion Ищем углы для округления

        if (index < 0)
        {
            return;
        }

        var seg1 = Segments[index];
        var seg2 = Segments[index + 1];
        // rad is cut back from the corner along each line. The two cut points form a chord of
        // length InnerCornerRounding whose midpoint is the centre, and the corner X lies on the
        // same circle, so the arc is a half circle through the corner. For example, size 10 gives
        // rad ≈ 7.07, radius 5 and length 10·π/2 ≈ 15.71.
        var rad = this.par.InnerCornerRounding * Math.Sqrt(2) / 2;
        var cp1 = seg1.P1.PolarPoint(seg1.Per - rad, seg1.P1.Dir(seg1.P2));
        var cp2 = seg2.P1.PolarPoint(rad, seg2.P1.Dir(seg2.P2));
        Point2D X = new(seg1.P2);
        Point2D cnt = cp1.MidPoint(cp2);
        var newSeg = Segment.ArcSegment(seg1.Index, this.par.InnerCornerRounding * RightAngle, cp1, cp2, cnt, X);
        // The blank is computed from every segment's edge, the rounding's too.
        newSeg.Edge = seg1.Edge;
        // Both lines are trimmed to the arc ends before the arc is inserted between them.
        seg1.P2 = new Point2D(newSeg.P1);
        seg2.P1 = new Point2D(newSeg.P2);
        this.Segments.Insert(index + 1, newSeg);
    }
    #endregion Округление внутренних углов

    #endregion Смещение
}
