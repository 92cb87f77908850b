/*
 * Holds the assertions the geometry tests share. One compares a point to 0.001 on each axis, one
 * checks a contour for gaps between consecutive segments, and one takes the bounding box of
 * segment ends rounded to three places, so that tuples of doubles compare exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;
using Xunit;

namespace ProGen.Tests
{
    internal static class Geometry
    {
        internal static void AssertAt(double x, double y, Point2D point)
        {
            Assert.True(Math.Abs(point.X - x) < 0.001 && Math.Abs(point.Y - y) < 0.001, $"expected ({x}; {y}), got {point}");
        }

        /// <summary>Each segment ends where the next one begins, the last one where the first begins.</summary>
        internal static void AssertClosed(IList<ISegment> segments)
        {
            // The index wraps with %, so the last segment is checked against the first. An empty
            // list passes with no check.
            for (var i = 0; i < segments.Count; i++)
                Assert.True(segments[i].P2.Near(segments[(i + 1) % segments.Count].P1), $"gap after segment {i}: {segments[i]}");
        }

        internal static (double MinX, double MinY, double MaxX, double MaxY) Bounds(IEnumerable<ISegment> segments)
        {
            var points = segments.SelectMany(s => new[] { s.P1, s.P2 }).ToList();
            // Only segment end points count, so an arc that bulges past its ends does not widen
            // the box. On an empty sequence, LINQ's Min throws.
            return (Math.Round(points.Min(p => p.X), 3), Math.Round(points.Min(p => p.Y), 3), Math.Round(points.Max(p => p.X), 3), Math.Round(points.Max(p => p.Y), 3));
        }
    }
}
