/*
 * Drives the hole-replacement view model against rect.xml. Equal holes share one row, a saved rule
 * fills its row's new diameter and depth, and creating, applying, deleting and clearing rules
 * change the panel's holes and Parameter.HoleReplacment. The view model is a container singleton,
 * so Rules resets its rule list and reads the open panel's holes before each test uses it.
 */
using System.Collections.Generic;
using System.Linq;
using ProGen.PLL;
using Xunit;

namespace ProGen.Tests
{
    public class HoleReplacementTests
    {
        /// <summary>The dialog's view model as Parameter.HoleReplacementRules seeds it.</summary>
        private static HoleReplacementRulesVM Rules(params string[] savedRules)
        {
            var vm = Program.Container.GetInstance<HoleReplacementRulesVM>();
            // A rule is "old key: new key". The holes show a key as group@diameter@depth@type,
            // with group 1 for sides 1 to 4 and 0 otherwise, so the outer hole of 6 by 20, type 0,
            // has key 0@6@20@0.
            vm.Rules = savedRules.ToList();
            // ReadHoles runs after Rules is set, and the saved rule shows up in the rows it
            // builds, as the first test checks.
            vm.ReadHoles();
            return vm;
        }

        [Fact]
        public void EqualHolesMakeOneRowAndASavedRuleComesBack()
        {
            Program.Open("rect.xml");

            // Five holes give four rows, because the two face holes of 5 by 12 share the key
            // 0@5@12@1.
            var vm = Rules("0@5@12@1: 0@6@12@1");

            // Sides 1 to 4 are apart from the faces; the outer side 7 counts with the faces.
            Assert.Equal(new[] { "0@5@12@1", "0@8@10@1", "1@8@30@1", "0@6@20@0" }, vm.HoleRepList.Select(r => r.Key));
            Assert.Equal((6d, 12d), (vm.HoleRepList[0].NewDia, vm.HoleRepList[0].NewDep));
            // A row's NewKey is the right-hand side of the rule, so Key, ": " and NewKey give the
            // saved rule text back.
            Assert.Equal("0@5@12@1: 0@6@12@1", vm.HoleRepList[0].Key + ": " + vm.HoleRepList[0].NewKey);
        }

        [Fact]
        public void ApplyingRulesChangesOrRemovesTheMatchingHoles()
        {
            var spec = Program.Open("rect.xml").Spec;
            var vm = Rules();
            // With Dep set to "-", the rule still changes both 5 mm holes to 7 mm and leaves their
            // 12 mm depth.
            vm.HoleRepList[0].Dep = "-";
            vm.HoleRepList[0].NewDia = 7;
            // A new diameter and depth of 0 remove the matching holes, which is why the side 5
            // hole is gone after ApplyRules.
            vm.HoleRepList[1].NewDia = vm.HoleRepList[1].NewDep = 0;
            vm.HoleRepList[2].NewDia = 10;
            vm.HoleRepList[2].NewDep = 25;
            // CreateRules turns the edited rows into vm.Rules. ApplyRules then uses that list, and
            // it also ends up in Parameter.HoleReplacment.
            vm.CreateRules();

            vm.ApplyRules();

            // Four holes are left where there were five. The untouched fourth row leaves the side
            // 7 hole at 6 by 20.
            Assert.Equal(new[] { (7d, 12d), (7, 12), (10, 25), (6, 20) }, spec.Holes.Select(h => (h.Dia, h.Dep)));
            Assert.DoesNotContain(spec.Holes, h => h.Side == 5);
            Assert.Equal(vm.Rules, Program.Par.HoleReplacment);
        }

        [Fact]
        public void DeletingAndClearingRulesGiveTheHolesBack()
        {
            var spec = Program.Open("rect.xml").Spec;
            var vm = Rules();
            vm.HoleRepList[0].NewDia = 6;
            vm.HoleRepList[2].NewDia = 10;
            vm.CreateRules();
            // The selected rule is the 5 mm one, so after DeleteRule only the rule turning 8 into
            // 10 on group 1 remains. HoleRepList then holds three rows where it had four.
            vm.SelectedRule = vm.Rules[0];

            vm.DeleteRule();

            Assert.Equal(new[] { "1@8@30@1: 1@10@30@1" }, vm.Rules);
            Assert.Equal(3, vm.HoleRepList.Count);

            vm.ApplyRules();
            Assert.Equal(10, spec.Holes.Single(h => h.Side == 1).Dia);
            // ClearRules brings back the diameters read from the file, including 8 for the side 1
            // hole changed to 10 above. It sets Parameter.HoleReplacment to null, not to an empty
            // list.
            vm.ClearRules();

            Assert.Equal(new[] { 5d, 5, 8, 8, 6 }, Program.Main.SelectedDet.Spec.Holes.Select(h => h.Dia));
            Assert.Empty(vm.Rules);
            Assert.Null(Program.Par.HoleReplacment);
        }
    }
}
