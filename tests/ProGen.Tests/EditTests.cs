/*
 * Checks edits on the panel opened from rect.xml: deleting one hole, selecting by a point and a
 * type name, removing only the selected groove, and clearing a groove that was trimmed. Each test
 * opens the file anew through Program.Open and works on the specification it gives.
 */
using System.Linq;
using ProGen.CIL.Geometry;
using ProGen.PLL;
using Xunit;
using static ProGen.Tests.Geometry;

namespace ProGen.Tests
{
    public class EditTests
    {
        [Fact]
        public void DeletingAHoleTakesOnlyThatHole()
        {
            var spec = Program.Open("rect.xml").Spec;
            var hole = (Hole)spec.Holes[0];

            hole.Del();

            Assert.DoesNotContain(hole, spec.Holes);
            // The file yields five holes at X 73, 169, 105, 9 and 137, and Del takes the first
            // one; the other four keep their order.
            Assert.Equal(new[] { 169d, 105, 9, 137 }, spec.Holes.Select(h => h.X));
        }

        [Fact]
        public void SelectingAPointSelectsOnlyWhatItsTypeNames()
        {
            var spec = (Specification)Program.Open("rect.xml").Spec;
            var begin = new Point2D(0, 100);
            spec.GrooveBegPoints.Add(begin);
            // A groove is selected beforehand to show that SelectPoint also clears selections
            // outside the type it is given.
            spec.GrooveList[0].Selected = true;

            // The point (73; 50) is where the first hole lies. The type "Hole" selects that hole
            // only and leaves the begin point at (0; 100) unselected.
            spec.SelectPoint(new Point2D(73, 50), "Hole");

            Assert.Equal(new[] { true, false, false, false, false }, spec.Holes.Select(h => h.Selected));
            Assert.False(begin.Selected);
            Assert.DoesNotContain(spec.GrooveList, g => g.Selected);

            // Selecting by "BegPoint" selects the added begin point and drops the hole that was
            // selected before.
            spec.SelectPoint(begin, "BegPoint");

            Assert.True(begin.Selected);
            Assert.DoesNotContain(spec.Holes, h => h.Selected);
        }

        [Fact]
        public void RemovingGroovesTakesOnlyTheSelectedOne()
        {
            var spec = (Specification)Program.Open("rect.xml").Spec;
            // With no groove selected there is nothing to remove.
            Assert.False(spec.CanRemoveGroove());
            spec.GrooveList[1].Selected = true;

            // Only the second groove is selected, so only it goes, and the first one, named Back,
            // stays.
            spec.RemoveGroove();

            Assert.Equal("Back", Assert.Single(spec.GrooveList).Name);
        }

        [Fact]
        public void ClearingAGrooveGivesItsUntrimmedContourBack()
        {
            var spec = (Specification)Program.Open("rect.xml").Spec;
            var groove = spec.GrooveList[0];
            groove.BuildContour(0, 50, 50, 0);
            AssertAt(50, 100, groove.Contour[0].P1);
            groove.Selected = true;

            Assert.True(spec.CanClearGroove());
            // ClearGroove acts on the selected groove. Its contour runs again from edge to edge,
            // (0; 100) to (600; 100), and Index and Phase go back to -1.
            spec.ClearGroove();

            AssertAt(0, 100, groove.Contour[0].P1);
            AssertAt(600, 100, groove.Contour[0].P2);
            Assert.Equal((-1, -1), (groove.Index, groove.Phase));
        }
    }
}
