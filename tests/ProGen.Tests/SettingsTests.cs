/*
 * Tests how the Parameter settings are kept and the rules that tie them together. Tests that write
 * or delete the settings file run inside a SettingsFile, which holds the file's bytes from
 * construction and writes them back on dispose, so the file is left as each test found it.
 * Program.Par is shared by all tests, so the rules test puts its fields back in a finally block.
 * The last test drives the file-name rule editor and checks the pattern and example it builds from
 * its keys.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DevExpress.Mvvm.POCO;
using ProGen.CIL.Common;
using ProGen.PLL;
using Xunit;

namespace ProGen.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Keeps the settings file of the working folder (the shipped default one) as it was before
        /// the test, which saves over it or takes it away.
        /// </summary>
        private sealed class SettingsFile : IDisposable
        {
            internal const string Name = "h1733599516";
            /// <summary>
            /// The read runs at construction and throws if the file is missing, so the file must
            /// exist before a test starts; deleting happens only after this snapshot.
            /// </summary>
            private readonly byte[] _content = File.ReadAllBytes(Name);

            /// <summary>
            /// Writes the kept bytes even if the test deleted the file, which creates it again.
            /// </summary>
            public void Dispose() => File.WriteAllBytes(Name, _content);
        }

        /// <summary>
        /// A fresh instance per test keeps Load and Save away from the shared Program.Par.
        /// </summary>
        private static Parameter NewParameter() => ViewModelSource.Create<Parameter>();

        [Fact]
        public void SavedSettingsLoadBackAndTheSaveAfterALoadIsSkippedOnce()
        {
            using var file = new SettingsFile();
            var saved = NewParameter();
            saved.RouterList = new RouterList { new RouterBit { Code = "A", Diameter = 8, Type = BitType.Left }, new RouterBit { Code = "B" } };
            saved.Translit = true;
            saved.WoodWopPars = new[] { "a", "b", "c" };
            saved.ActiveCnc = new List<int> { 1, 3 };
            saved.EdgeList = new EdgeListBase { new EdgeType { Type = "1", Thick = 2, Color = Color.Red } };
            saved.Save();

            var loaded = NewParameter();
            loaded.Load();

            Assert.Equal(new[] { "A", "B" }, loaded.RouterList.Select(b => b.Code));
            Assert.Equal((8d, BitType.Left), (loaded.RouterList[0].Diameter, loaded.RouterList[0].Type));
            Assert.True(loaded.Translit);
            Assert.Equal(new[] { "a", "b", "c" }, loaded.WoodWopPars);
            Assert.Equal(new[] { 1, 3 }, loaded.ActiveCnc);
            // ToArgb is compared because Color equality also compares the known-color name, and a
            // colour read back from stored ARGB would not equal Color.Red.
            Assert.Equal(Color.Red.ToArgb(), loaded.EdgeList[0].Color.ToArgb());

            // The first Save after a Load is skipped, so false is not written and the next load
            // still sees true; the following Save does write.
            loaded.Translit = false;
            loaded.Save();
            var afterSkipped = NewParameter();
            afterSkipped.Load();
            Assert.True(afterSkipped.Translit);

            loaded.Save();
            var afterSaved = NewParameter();
            afterSaved.Load();
            Assert.False(afterSaved.Translit);
        }

        [Fact]
        public void WithoutASettingsFileTheDefaultsStay()
        {
            using var file = new SettingsFile();
            // Deleted after the snapshot, so Dispose still restores it.
            File.Delete(SettingsFile.Name);
            var par = NewParameter();

            par.Load();

            Assert.Empty(par.RouterList);
            Assert.Equal((-1, 1d), (par.SawBladeIndex, par.EdgeThickRate));
            Assert.Equal(new[] { "h1733596820", "h1733611571", "h1733596697" }, par.WoodWopPars);
        }

        [Fact]
        public void SettingsFollowTheirRules()
        {
            var par = Program.Par;
            try
            {
                par.AutoRoute = true;
                // Turning AutoRoute on also turns EdgeOffset on.
                Assert.True(par.EdgeOffset);

                par.GrooveOnTopEdge = true;
                par.GrooveOnBottomEdge = true;
                // Top and bottom groove exclude each other, so setting one clears the other.
                Assert.False(par.GrooveOnTopEdge);
                par.GrooveOnTopEdge = true;
                Assert.False(par.GrooveOnBottomEdge);

                par.FelderGroove = true;
                par.KdtGroove = true;
                // Felder and Kdt grooves exclude each other in the same way.
                Assert.Equal((false, true), (par.FelderGroove, par.KdtGroove));
                par.FelderGroove = true;
                Assert.Equal((true, false), (par.FelderGroove, par.KdtGroove));

                par.RouterBit = par.RouterList[0];
                par.SawBlade = par.SawBladeList[0];
                // SawBladeIndex follows the chosen blade, here the first entry.
                Assert.Equal(0, par.SawBladeIndex);
                // Groove type 3 drops the saw blade but keeps the router bit; type 1 drops the
                // router bit.
                par.GrooveType = 3;
                Assert.Null(par.SawBlade);
                Assert.NotNull(par.RouterBit);
                par.GrooveType = 1;
                Assert.Null(par.RouterBit);
            }
            finally
            {
                // Resets every flag changed above so later tests see the shared instance
                // unchanged.
                par.AutoRoute = par.EdgeOffset = par.GrooveOnTopEdge = par.FelderGroove = false;
                par.GrooveType = 0;
                par.SawBlade = null;
            }
        }

        [Fact]
        public void ChosenCncsBecomeTheActiveOnesAndAreSaved()
        {
            using var file = new SettingsFile();

            // The selection arrives as objects; setting it copies it to ActiveCnc and saves it,
            // which the fresh load below confirms.
            Program.Main.SelectedCnc = new List<object> { 2, 5 };

            Assert.Equal(new[] { 2, 5 }, Program.Par.ActiveCnc);
            var loaded = NewParameter();
            loaded.Load();
            Assert.Equal(new[] { 2, 5 }, loaded.ActiveCnc);
        }

        [Fact]
        public void FileNameRuleEditorBuildsThePatternFromItsKeys()
        {
            var vm = Program.Container.GetInstance<EditFileNameRulesVM>();
            // Starts from an empty pattern whatever state the editor had.
            vm.Clear();

            vm.Add("h1733600685");
            Assert.Equal("h1733593718", vm.CncFileName);
            Assert.Equal("h1733599822h1733599971", vm.CncFileNameExample);

            // With ReplaceDot on, the same key adds a different part to the pattern and example.
            vm.ReplaceDot = true;
            vm.Add("h1733600685");
            vm.Add("-side");
            Assert.Equal("h1733593718h1733593683-side", vm.CncFileName);
            Assert.Equal("h1733599822h1733599782-sideh1733599971", vm.CncFileNameExample);

            vm.Clear();
            Assert.Equal("", vm.CncFileNameExample);
        }
    }
}
