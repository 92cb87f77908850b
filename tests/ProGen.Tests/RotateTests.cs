/*
 * Checks Main.Rotate on the rect.xml panel. A left turn swaps length and width and carries the
 * contours, holes and grooves with it, and a turn-over mirrors the panel in the way TurnOverMode
 * chooses. A turn followed by its inverse must give back an identical snapshot. TurnOverMode is
 * shared through the container, so it is reset in finally.
 */
using System;
using System.Linq;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;
using Xunit;
using static ProGen.Tests.Geometry;

namespace ProGen.Tests
{
    public class RotateTests
    {
        private const int Left = 1, Right = 2, Turn = 4;

        /// <summary>The panel's sizes, contours, grooves and holes as text, rounded to a thousandth.</summary>
        private static string Snapshot(ISpecification spec)
        {
            // Rounding to three places lets a turn there and back compare equal despite floating
            // error. A null point prints as "-".
            string P(Point2D p) => p == null ? "-" : $"{Math.Round(p.X, 3)};{Math.Round(p.Y, 3)}";
            return string.Join("|", new[] { $"{spec.Len}x{spec.Wid}" }
                .Concat(spec.Contour.Segments.Concat(spec.Contour.BlankSegments).Select(s => $"{P(s.P1)}>{P(s.P2)}"))
                .Concat(spec.GrooveList.Select(g => $"{g.Side}:{g.Direction}:{P(g.BaseStart)}>{P(g.BaseEnd)}"))
                .Concat(spec.Holes.Select(h => $"{h.Side}:{P(new Point2D(h.X, h.Y))}:{h.Hash}")));
        }

        [Fact]
        public void LeftTurnsTheWholePanel()
        {
            var spec = Program.Open("rect.xml").Spec;

            Program.Main.Rotate(Left);

            // A left turn maps (x; y) to (400 - y; x). The blank's x from 0.4 to 599.6 and y from
            // 2 to 398 become x from 2 to 398 and y from 0.4 to 599.6, and the groove's end (600;
            // 100) becomes (300; 600).
            Assert.Equal((400d, 600d), (spec.Len, spec.Wid));
            Assert.Equal((2, 0.4, 398, 599.6), Bounds(spec.Contour.BlankSegments));
            Assert.Equal((0, 0, 400, 600), Bounds(spec.Contour.Segments));
            AssertClosed(spec.Contour.Segments);
            var hole = spec.Holes[0];
            // The first hole at (73; 50) goes to (350; 73) and stays on face 0. The edge hole of
            // depth 30 moves from side 1 to side 2.
            Assert.Equal((350d, 73d, 0, "350x73x0x5x12x0x1"), (hole.X, hole.Y, hole.Side, hole.Hash));
            Assert.Equal(2, spec.Holes.Single(h => h.Dep == 30).Side);
            var groove = spec.GrooveList[0];
            AssertAt(300, 600, groove.BaseEnd);
            Assert.Equal(GrooveDir.Vertical, groove.Direction);
        }

        [Theory]
        [InlineData(0, 527, 50, 3)]
        [InlineData(1, 73, 350, 1)]
        public void TurnOverMirrorsThePanel(int mode, double x, double y, int edgeHoleSide)
        {
            Program.Par.TurnOverMode = mode;
            try
            {
                var spec = Program.Open("rect.xml").Spec;
                var grooveSide = spec.GrooveList[0].Side;

                Program.Main.Rotate(Turn);

                AssertClosed(spec.Contour.Segments);
                AssertClosed(spec.Contour.BlankSegments);
                Assert.Equal((600d, 400d), (spec.Len, spec.Wid));
                // In both modes the face hole goes from side 0 to side 5, and the groove changes
                // side.
                Assert.Equal((x, y, 5), (spec.Holes[0].X, spec.Holes[0].Y, spec.Holes[0].Side));
                Assert.Equal(edgeHoleSide, spec.Holes.Single(h => h.Dep == 30).Side);
                Assert.NotEqual(grooveSide, spec.GrooveList[0].Side);
            }
            finally
            {
                Program.Par.TurnOverMode = 0;
            }
        }

        /// <summary>
        /// Right undoes Left, and in each mode a second turn-over undoes the first.
        /// </summary>
        [Theory]
        [InlineData(Left, Right, 0)]
        [InlineData(Turn, Turn, 0)]
        [InlineData(Turn, Turn, 1)]
        public void TurningThereAndBackGivesThePanelBack(int there, int back, int mode)
        {
            Program.Par.TurnOverMode = mode;
            try
            {
                var spec = Program.Open("rect.xml").Spec;
                var before = Snapshot(spec);

                Program.Main.Rotate(there);
                // The snapshot must change first, so a panel that never moved cannot pass as
                // turned back.
                Assert.NotEqual(before, Snapshot(spec));
                Program.Main.Rotate(back);

                Assert.Equal(before, Snapshot(spec));
            }
            finally
            {
                Program.Par.TurnOverMode = 0;
            }
        }
    }
}
