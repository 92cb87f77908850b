/*
 * Orders a set of segments into one chained contour that starts at the top of the profile, and
 * records the gap at each join. BuildPath picks a start segment: either the second half of an arc
 * split at height Wid, or one of the two segments nearest the top-left endpoint. It then keeps
 * appending whichever remaining segment lies nearest the current end point. Afterwards it attaches
 * specification edges by segment index, optionally snaps arc endpoints onto their neighbours,
 * fills missing arc midpoints, and appends each gap to distances, closing gap included.
 */
using ProGen.CIL;
using ProGen.CIL.Common;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SegmentPathBuilder
{
    private readonly IList<ISegment> sourceSegments;
    private readonly ISpecification specification;
    /// <summary>
    /// Filled by BuildPath with one entry per join in path order; the last entry is the gap from
    /// the final segment's P2 back to the first segment's P1.
    /// </summary>
    internal readonly IList<double> distances;

    internal SegmentPathBuilder(IList<ISegment> segments, ISpecification specification)
    {
        this.sourceSegments = segments;
        this.specification = specification;
        this.distances = new List<double>();
    }
    internal List<ISegment> BuildPath(bool needRealTransition)
    {
        List<ISegment> remaining = sourceSegments.ToList<ISegment>();
        Point2D topLeft = this.FindTopLeftPoint(remaining);
        // If the highest endpoint lies more than 1.0 below Wid, the top of the contour is inside
        // an arc rather than at an endpoint. That arc is split there, its second half starts the
        // path, and its first half stays in remaining to be chained later.
        ISegment segment = this.specification.Wid - topLeft.Y > 1.0
            ? this.SplitTopArc(ref remaining)
            : this.TakeNearestSegment(ref remaining, topLeft);

        List<ISegment> path = new List<ISegment>() { segment };

        Point2D p2 = segment.P2;
        while (remaining.Count > 0)
        {
            ISegment next = this.TakeNextSegment(ref remaining, p2);
            path.Add(next);
            p2 = next.P2;
        }
        Dictionary<int, Edge> dictionary = new Dictionary<int, Edge>();
        if (this.specification.Edges != null && this.specification.Edges.Any<Edge>())
            dictionary = this.specification.Edges.ToDictionary<Edge, int>(edge => edge.Side);

        ISegment oldSeg = null;
        foreach (var newSegment in path)
        {
            Edge edge;
            if (dictionary.TryGetValue(newSegment.Index, out edge))
                newSegment.Edge = edge;
            if (oldSeg != null)
            {
                // Lines keep their endpoints and arcs absorb the gap. A following arc's start
                // moves to the previous end, or a preceding arc's end moves to the next start.
                // Distances are taken after this, so a snapped join records 0.
                if (needRealTransition)
                {
                    if (newSegment.Type == SegType.Arc)
                        newSegment.P1 = oldSeg.P2;
                    if (oldSeg.Type == SegType.Arc)
                        oldSeg.P2 = newSegment.P1;
                }
                this.distances.Add(oldSeg.P2.Dist(newSegment.P1));
            }
            oldSeg = newSegment;
            // This runs after the snapping above, so the midpoint uses the moved start. Arcs that
            // already have a P3 keep it.
            if (newSegment.Type == SegType.Arc && newSegment.P3 == null)
                newSegment.P3 = this.ArcMidPoint(newSegment);
        }
        // Closes the loop between the last and first segments, using the same snapping rule.
        if (needRealTransition && oldSeg != null)
        {
            if (oldSeg.Type == SegType.Arc)
                oldSeg.P2 = path[0].P1;
            if (path[0].Type == SegType.Arc)
                path[0].P1 = oldSeg.P2;
        }
        this.distances.Add(((oldSeg != null ? oldSeg.P2 : null) ?? new Point2D())
            .Dist(path[0].P1));

        return path;
    }

    /// <summary>
    /// The sweep runs from P1's direction to P2's, adding 2π when P2's direction is smaller.
    /// Example: 4.712 and 1.571 give 7.854, so the midpoint direction is 6.283. A clockwise arc
    /// covers the other part of the circle, whose midpoint is opposite.
    /// </summary>
    private Point2D ArcMidPoint(ISegment seg)
    {
        double beg = seg.C.Dir(seg.P1);
        double end = seg.C.Dir(seg.P2);
        if (end < beg)
            end += Math.Tau;
        double ang = beg + (end - beg) / 2.0;
        if (seg.RotDir < 0)
            ang += Math.PI;
        return seg.C.PolarPoint(seg.R, ang);
    }

    internal ISegment TakeNextSegment(ref List<ISegment> remaining, Point2D source)
    {
        // OrderBy is stable, so equally near candidates resolve to the earliest one in the list.
        // The chain continues from the P2 of what Direct returns.
        ISegment segment = remaining.OrderBy(candidate => candidate.Dist(source)).First<ISegment>();
        
        remaining.Remove(segment);

        return segment.Direct(source);
    }

    internal ISegment SplitTopArc(ref List<ISegment> segments)
    {
        ISegment arc = this.FindTopArc(segments);
        if (arc == null)
            return null;
        Point2D top = new Point2D(arc.C.X, this.specification.Wid);
        int index = segments.IndexOf(arc);
        segments.Remove(arc);
        // The first half, from P1 to the top, takes the arc's place in the list. Both halves copy
        // the points and keep Index and RotDir.
        segments.Insert(index, Segment.ArcSegment(arc.Index, 0.0, new Point2D(arc.P1), new Point2D(top), new Point2D(arc.C), arc.RotDir));
        return Segment.ArcSegment(arc.Index, 0.0, new Point2D(top), new Point2D(arc.P2), new Point2D(arc.C), arc.RotDir);
    }

    internal ISegment FindTopArc(IList<ISegment> segments)
    {
        foreach (ISegment arc in segments)
        {
            if (arc.Type != SegType.Arc)
                continue;
            // Keeps only arcs whose circle top, C.Y + R, is within 1.0 of Wid. Example: Wid 50,
            // C.Y 40 and R 9.5 differ by 0.5, so the arc qualifies.
            if (!(Math.Abs(this.specification.Wid - arc.R - arc.C.Y) > 1.0))
            {
                if (arc.RotDir == 1)
                {
                    double beg = arc.C.Dir(arc.P1);
                    double end = arc.C.Dir(arc.P2);
                    if (beg < 1.5707963267948966 || beg > end)
                        return arc;
                }
                else
                {
                    double end = arc.C.Dir(arc.P2);
                    double beg = arc.C.Dir(arc.P1);
                    if (end < 1.5707963267948966 || end > beg)
                        return arc;
                }
            }
        }
        return null;
    }

    internal ISegment TakeNearestSegment(ref List<ISegment> segments, Point2D target)
    {
        List<ISegment> sorted = segments
            .ToLookup<ISegment, double, ISegment>(
                candidate => candidate.Dist(target),
                p => p)
            .OrderBy<IGrouping<double, ISegment>, double>(
                group => group.Key)
                .SelectMany<IGrouping<double, ISegment>, ISegment>(
                group => group)
                .ToList<ISegment>();

        // With fewer than two segments, returns null and removes nothing.
        if (sorted.Count < 2)
            return null;
        ISegment first = sorted[0];
        ISegment second = sorted[1];
        ISegment seg = this.AngleFromPoint(first, target) < this.AngleFromPoint(second, target) ? first : second;
        segments.Remove(seg);
        return seg.Direct(target);
    }

    internal double AngleFromPoint(ISegment seg, Point2D pt)
    {
        // Uses the endpoint farther from pt, or P3 for an arc.
        Point2D p2 = seg.P1.Dist(pt) < seg.P2.Dist(pt) ? seg.P2 : seg.P1;
        if (seg.Type == SegType.Arc)
            p2 = seg.P3;
        double angle = pt.Dir(p2);
        // Directions below 0.01 become 2π, and those below π/2 get 2π added, so values rank from
        // π/2 upward. Example: 0.005 gives 6.283, 1.0 gives 7.283, and 3.0 stays 3.0, so 3.0 wins
        // in TakeNearestSegment.
        if (angle < 0.01)
            angle = Math.Tau;
        if (angle < 1.5707963267948966)
            angle += Math.Tau;
        return angle;
    }

    internal Point2D FindTopLeftPoint(IList<ISegment> segments)
    {
        // With no segments, the result is (1000000, -1000000).
        double y = -1000000.0;
        foreach (ISegment segment in segments)
        {
            if (segment.P1.Y > y)
                y = segment.P1.Y;
            if (segment.P2.Y > y)
                y = segment.P2.Y;
        }
        double x = 1000000.0;
        foreach (ISegment segment in segments)
        {
            // Among endpoints within 1.0 of the highest Y, keeps the smallest X. Example: (5,10),
            // (2,9.5) and (8,10) give (2,10).
            if (Math.Abs(segment.P1.Y - y) < 1.0 && segment.P1.X < x)
                x = segment.P1.X;
            if (Math.Abs(segment.P2.Y - y) < 1.0 && segment.P2.X < x)
                x = segment.P2.X;
            if (x < 1.0)
                break;
        }
        return new Point2D(x, y);
    }
}
