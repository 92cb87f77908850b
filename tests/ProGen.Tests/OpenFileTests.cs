/*
 * Checks how files in Data are opened. rect.xml gives the Side and Shelf panels with edges,
 * grooves, holes and a blank. shapes.xml gives six panels with arcs, a rounded inner corner and
 * one contour that does not close. Settings such as EdgeOffset and InnerCornerRounding change what
 * is read. Parameter is a container singleton shared by tests that run one at a time, so each test
 * that changes a setting puts it back in finally.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;
using Xunit;
using static ProGen.Tests.Geometry;

namespace ProGen.Tests
{
    public class OpenFileTests
    {
        [Fact]
        public void RectangularPanelGetsABlankInsideItsEdges()
        {
            var det = Program.Open("rect.xml");
            var main = Program.Main;

            Assert.Equal(new[] { "Side", "Shelf" }, main.Dets.Select(d => d.Name));
            Assert.Same(det, main.SelectedDet);
            Assert.Equal("rect", main.Model);
            Assert.Equal(main.ModelFile.FullName, main.RecentFiles[0]);
            Assert.Equal(main.ModelFile.DirectoryName, main.Par.LastFolderName);
            Assert.False(det.HasError);
            Assert.Equal((600d, 400d, 16d), (det.Spec.Len, det.Spec.Wid, det.Spec.Thk));
            Assert.Equal(4, det.Spec.Contour.Segments.Count);
            AssertClosed(det.Spec.Contour.Segments);
            // Sides 1 and 3 carry a 2 mm edge, sides 2 and 4 a 0.4 mm one, side 4 under BasicMat.
            Assert.Equal(new[] { "2mm", "0.40mm", "2mm", "0.40mm" }, det.Spec.Edges.Select(e => e.Mat.Name));
            AssertClosed(det.Spec.Contour.BlankSegments);
            // The blank lies inside the 600 by 400 panel by each edge's thickness. That is 0.4 at
            // left and right (sides 2 and 4) and 2 at bottom and top (sides 1 and 3), giving x
            // from 0.4 to 599.6 and y from 2 to 398.
            Assert.Equal((0.4, 2, 599.6, 398), Bounds(det.Spec.Contour.BlankSegments));
        }

        [Fact]
        public void EdgeOffsetMovesTheBlankToTheOrigin()
        {
            Program.Par.EdgeOffset = true;
            try
            {
                var spec = Program.Open("rect.xml").Spec;

                // EdgeOffset moves the blank by its lower corner (0.4; 2) to the origin: 599.6 -
                // 0.4 = 599.2 and 398 - 2 = 396. These sizes become Len0 and Wid0, and the shift
                // is kept in EdgeShift.
                Assert.Equal((0, 0, 599.2, 396), Bounds(spec.Contour.BlankSegments));
                // With the shift, the blank's first segment is the very object that is the
                // contour's first segment.
                Assert.Same(spec.Contour.BlankSegments[0], spec.Contour.Segments[0]);
                Assert.Equal(599.2, spec.Len0, 3);
                Assert.Equal(396, spec.Wid0, 3);
                AssertAt(0.4, 2, spec.EdgeShift);

                // The arch's flat arcs come from circles that reach far past the panel.
                Program.Open("shapes.xml");
                // The arch, the second panel, must keep 400 by 200, so the far-reaching circles
                // behind its flat arcs must not widen its size.
                Assert.Equal((400d, 200d), (Program.Main.Dets[1].Spec.Len0, Program.Main.Dets[1].Spec.Wid0));
            }
            finally
            {
                Program.Par.EdgeOffset = false;
            }
        }

        [Fact]
        public void ArcsAreReadAsCircularArcsAndInnerCornersRounded()
        {
            Program.Par.InnerCornerRounding = 10;
            try
            {
                Program.Open("shapes.xml");
                // Not a single message may be recorded while shapes.xml is read, even with
                // rounding on.
                Assert.Empty(Program.Notifier.Messages.Select(m => m.Message));
                var dets = Program.Main.Dets;

                var circle = dets[0].Spec.Contour;
                Assert.Equal(4, circle.Segments.Count);
                // The circle panel is read as four arcs, all of radius 150 and turning the same
                // way (RotDir 1), that close on one another.
                Assert.All(circle.Segments, s => Assert.Equal((SegType.Arc, 150d, 1), (s.Type, s.R, s.RotDir)));
                AssertClosed(circle.Segments);
                // The blank's arcs have radius 148, which is 2 less, so the circle's edge takes 2
                // off the radius.
                Assert.All(circle.BlankSegments, s => Assert.Equal(148, s.R, 3));

                var arch = dets[1].Spec.Contour.Segments;
                // The arch's element with Index 2 is split into more than ten segments, and each
                // of them is an arc.
                Assert.True(arch.Count(s => s.Index == 2) > 10);
                Assert.All(arch.Where(s => s.Index == 2), s => Assert.Equal(SegType.Arc, s.Type));
                AssertClosed(arch);

                var corner = dets[2].Spec.Contour.Segments;
                // A setting of 10 adds one arc to the corner panel, which makes seven segments,
                // and the arc's radius is 5, half the setting.
                Assert.Equal(7, corner.Count);
                var rounding = Assert.Single(corner, s => s.Type == SegType.Arc);
                Assert.Equal(5, rounding.R, 2);
                AssertClosed(corner);

                // The round end's edge is thicker, so the blank's lines miss its arc and keep
                // their ends.
                var round = dets[4].Spec.Contour.BlankSegments;
                Assert.Equal(SegType.Arc, round[2].Type);
                // The blank's lines end at x 300, at y 0.4 and 199.6, each 0.4 in from the panel's
                // edges, and the arc joins them.
                AssertAt(300, 0.4, round[1].P2);
                AssertAt(300, 199.6, round[3].P1);

                // An oval that starts at its left end runs once round in short steps.
                var oval = dets[5].Spec.Contour.Segments;
                AssertClosed(oval);
                Assert.All(oval, s => Assert.True(s.P1.Dist(s.P2) < 60, s.ToString()));
            }
            finally
            {
                Program.Par.InnerCornerRounding = 0;
            }
        }

        [Fact]
        public void ContourThatDoesNotCloseMarksTheError()
        {
            Program.Open("shapes.xml");

            // Only the fourth panel of shapes.xml has HasError set.
            Assert.Equal(new[] { false, false, false, true, false, false }, Program.Main.Dets.Select(d => d.HasError));
        }

        [Fact]
        public void GroovesGetTheirLabelsAndOffsets()
        {
            // The program runs with a decimal comma (App.ConfigureContainer); the file has a dot.
            var culture = CultureInfo.CurrentCulture;
            // This culture uses a comma as decimal separator, while the file's numbers use a dot.
            // The old culture is restored in finally before the asserts, so a failed read does not
            // leave it changed for later tests.
            CultureInfo.CurrentCulture = new CultureInfo("pl-PL") { NumberFormat = { NumberDecimalSeparator = "," } };
            IList<Groove> grooves;
            try
            {
                grooves = Program.Open("rect.xml").Spec.GrooveList;
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            var back = grooves[0];
            // Back's offsets and width add up to the 400 mm width of the panel: 298 + 4 + 98 =
            // 400.
            Assert.Equal(("4x8.1", "4x8: Back", 4d, 8d), (back.Label, back.Description, back.Width, back.MinOffset));
            Assert.Equal((GrooveDir.Horizontal, 298d, 98d), (back.Direction, back.LeadOffset, back.TrailOffset));
            AssertAt(600, 100, back.EndPoint);
            var divider = grooves[1];
            Assert.Equal(("16x6.2", GrooveDir.Vertical), (divider.Label, divider.Direction));
            // For the vertical divider they add up to the 600 mm length: 292 + 16 + 292 = 600.
            Assert.Equal((292d, 292d), (divider.LeadOffset, divider.TrailOffset));
        }

        [Fact]
        public void HolesOffTheSystemRowsAreDroppedAndOuterSidesRead()
        {
            var holes = Program.Open("rect.xml").Spec.Holes;

            // Five holes are kept, in file order, once the holes off the system rows are dropped.
            Assert.Equal(new[] { 73d, 169, 105, 9, 137 }, holes.Select(h => h.X));
            var outer = holes.Single(h => h.Side == 7);
            // The hash joins the hole's values with x: X and Y first, then diameter, depth, side
            // and type last.
            Assert.Equal((6d, 20d, 0, "137x60x8x6x20x7x0"), (outer.Dia, outer.Dep, outer.Type, outer.Hash));
            Assert.Equal("0@8@10@1", holes.Single(h => h.Side == 5).Key);
        }

        [Fact]
        public void MissingFileIsReportedAndTheProjectStays()
        {
            Program.Open("rect.xml");
            var dets = Program.Main.Dets;

            // A path that does not exist is recorded as one Error. Dets stays the same list
            // object, so the open project is kept.
            Program.Main.Open(Path.Combine("Data", "missing.xml"));

            Assert.Equal("Error", Assert.Single(Program.Notifier.Messages).Kind);
            Assert.Same(dets, Program.Main.Dets);
        }
    }
}
