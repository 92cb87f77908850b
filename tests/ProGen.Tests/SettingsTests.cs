using Xunit;

namespace ProGen.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void AutoRouteSwitchesEdgeOffsetOnThroughThePocoSubclass()
        {
            var par = Program.Par;
            par.EdgeOffset = false;
            par.AutoRoute = false;

            par.AutoRoute = true;

            Assert.True(par.EdgeOffset);
            par.AutoRoute = false;
            par.EdgeOffset = false;
        }
    }
}
