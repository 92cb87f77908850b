/*
 * Checks route steps on the panels of rect.xml and shapes.xml. A step made from the container with
 * a bit and two points finds its trace along the blank and an axial trace offset by the bit's
 * radius. The automatic route, clearing and deleting, Route elements and the drilling report are
 * checked on the same files. The first router of Parameter.RouterList runs its axis 6 off the
 * blank.
 */
using System.Linq;
using System.Xml.Linq;
using DevExpress.Mvvm;
using ProGen.CIL.Common;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;
using Xunit;
using static ProGen.Tests.Geometry;

namespace ProGen.Tests
{
    public class RouteTests
    {
        /// <summary>A step as the property grid's initializer makes it: from the container.</summary>
        private static RouteStep Step(RouterBit bit, Point2D beg, Point2D end, RouteKind kind = RouteKind.Bit)
        {
            var step = Program.Container.GetInstance<RouteStep>();
            step.RouteKind = kind;
            step.Bit = bit;
            // Beg and End are set after the kind and the bit they are traced with.
            step.Beg = beg;
            step.End = end;
            return step;
        }

        [Fact]
        public void RightHandBitFollowsTheBlankOutsideIt()
        {
            var det = Program.Open("rect.xml");
            var bit = Program.Par.RouterList[0];

            // The points (0.4; 2) and (599.6; 2) are the ends of the blank's bottom line, its
            // second segment.
            var step = Step(bit, new Point2D(0.4, 2), new Point2D(599.6, 2));

            Assert.Same(det.Spec.Contour.BlankSegments[1], Assert.Single(step.Trace));
            // A right-hand bit runs outside the blank, with its axis 6 below y 2, at y -4.
            AssertAt(0.4, -4, step.AxialTrace[0].P1);
            AssertAt(599.6, -4, step.AxialEnd);
            Assert.Equal((100d, 18000d, BitType.Right), (step.Feed, step.RPM, step.BitType));
            // Making the step is enough to add it to the contour's Routes.
            Assert.Contains(step, det.Spec.Contour.Routes);

            // Setting Direction to true makes the trace run from End to Beg, so the axial trace
            // now begins at (599.6; -4).
            step.Direction = true;

            AssertAt(599.6, 2, step.Trace[0].P1);
            AssertAt(0.4, 2, step.Trace.Last().P2);
            AssertAt(599.6, -4, step.AxialTrace[0].P1);
        }

        [Fact]
        public void OffsetArcKeepsItsSweepWhenTheDirectionTurns()
        {
            Program.Open("shapes.xml");
            // Both points lie on the circle panel's blank of radius 148 around (150; 150), because
            // 150 + 148 = 298 and 150 - 148 = 2.
            var step = Step(Program.Par.RouterList[0], new Point2D(150, 298), new Point2D(2, 150));

            step.Direction = true;

            var (arc, offset) = (Assert.Single(step.Trace), Assert.Single(step.AxialTrace));
            Assert.NotEqual(arc.R, offset.R);
            // Comparing Per / R to six places checks that the two arcs span the same angle even
            // though their radii differ.
            Assert.Equal(arc.Per / arc.R, offset.Per / offset.R, 6);
        }

        [Fact]
        public void LeftHandBitWalksTheReversedContour()
        {
            Program.Open("rect.xml");
            // A 10 mm left-hand bit is built here directly, not taken from RouterList.
            var bit = new RouterBit { Code = "L10", Diameter = 10, Type = BitType.Left };

            var step = Step(bit, new Point2D(599.6, 2), new Point2D(0.4, 2));

            var trace = Assert.Single(step.Trace);
            AssertAt(599.6, 2, trace.P1);
            AssertAt(0.4, 2, trace.P2);
            // The axis begins half of 10 below the blank: 2 - 5 = -3.
            AssertAt(599.6, -3, step.AxialBeg);
        }

        [Fact]
        public void BeginningOffTheContourIsReported()
        {
            Program.Open("rect.xml");

            // The point (300; 200) lies inside the panel and not on the blank, so a Warning is
            // recorded and Trace stays null.
            var step = Step(Program.Par.RouterList[0], new Point2D(300, 200), new Point2D(599.6, 2));

            Assert.Equal("Warning", Assert.Single(Program.Notifier.Messages).Kind);
            Assert.Null(step.Trace);
        }

        [Fact]
        public void SawStepCutsTheSideGrooveAcrossThePanel()
        {
            Program.Open("rect.xml");

            // The saw line at y 102 crosses the full 600 mm length, and its depth of 8 comes
            // without any depth being given here.
            var step = Step(Program.Par.RouterList[0], new Point2D(0, 102), new Point2D(600, 102), RouteKind.Saw);

            Assert.Equal(8, step.Depth);
            var cut = Assert.Single(step.Trace);
            AssertAt(0, 102, cut.P1);
            AssertAt(600, 102, cut.P2);
        }

        [Fact]
        public void AutomaticRouteGoesOnceRoundTheBlank()
        {
            var det = Program.Open("rect.xml");

            // One step goes round the whole blank in four closed segments, at depth 18, which is
            // more than the 16 mm thickness.
            det.AutoRoute();

            var step = Assert.Single(det.RouteStepList);
            Assert.Equal(4, step.Trace.Count);
            AssertClosed(step.Trace);
            Assert.Equal(18, step.Depth);

            // With AutoRoute set, opening the file makes the automatic route by itself.
            Program.Par.AutoRoute = true;
            try
            {
                var opened = Program.Open("rect.xml");
                AssertClosed(Assert.Single(opened.Spec.Contour.Routes).Trace);
                // The shelf has its own Route element beside the automatic one.
                Assert.Equal(2, Program.Main.Dets[1].Spec.Contour.Routes.Count);
            }
            finally
            {
                Program.Par.AutoRoute = false;
                Program.Par.EdgeOffset = false;
            }
        }

        [Fact]
        public void ClearingAsksFirstAndDeleteTakesOneStep()
        {
            var det = Program.Open("rect.xml");
            det.AutoRoute();
            // A second call adds a second step and does not replace the first.
            det.AutoRoute();

            // Answering No to the question keeps both steps.
            Program.Notifier.Answer = MessageResult.No;
            det.ClearRoute(true);
            Assert.Equal(2, det.RouteStepList.Count);

            det.ActiveStep = det.RouteStepList[0];
            // Delete removes only ActiveStep, from both the step list and the contour's Routes.
            det.Delete();
            Assert.Single(det.RouteStepList);
            Assert.Single(det.Spec.Contour.Routes);

            Program.Notifier.Answer = MessageResult.Yes;
            det.ClearRoute(true);
            Assert.Empty(det.RouteStepList);
            Assert.Empty(det.Spec.Contour.Routes);
        }

        [Fact]
        public void RouteElementsBecomeSteps()
        {
            var det = Program.Open("rect.xml");
            var shelf = (Presentation.Details.DetailViewModel)Program.Main.Dets[1];
            Assert.Single(shelf.RouteStepList);

            // Direction="true" makes the trace run from End to Beg, so it starts at (0.4; 2).
            det.Add(XElement.Parse("<Route Kind=\"Bit\" Bit=\"R12\" Beg=\"599.6;2\" End=\"0.4;2\" Direction=\"true\" />"), DetType.Simple);

            var step = Assert.Single(det.RouteStepList);
            Assert.Equal("R12", step.Bit.Code);
            AssertAt(0.4, 2, step.Trace[0].P1);
            AssertAt(599.6, 2, step.Trace.Last().P2);

            // A bit the router list lacks is reported and its step skipped.
            det.Add(XElement.Parse("<Route Kind=\"Bit\" Bit=\"X99\" Beg=\"0;0\" End=\"0;0\" />"), DetType.Simple);

            Assert.Single(det.RouteStepList);
            Assert.Equal(("Error", "Фреза X99 не найдена."), (Program.Notifier.Messages.Last().Kind, Program.Notifier.Messages.Last().Message));
        }

        [Fact]
        public void DrillingReportCountsHolesBySideAndKind()
        {
            var det = Program.Open("rect.xml");

            Assert.Equal(new[] { 2, 1, 0, 0, 0, 1 }, det.HoleDrillingArray());
            // The report gives one key and its count per line, joined with \n. Here the side 7
            // hole is counted under 1@6@20@0, while the replacement rows key it as 0@6@20@0.
            Assert.Equal(new[] { "0@5@12@1: 2", "0@8@10@1: 1", "1@8@30@1: 1", "1@6@20@0: 1" }, det.HoleDrillingReport().Split('\n'));
        }
    }
}
