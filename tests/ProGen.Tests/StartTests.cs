using Xunit;

namespace ProGen.Tests
{
    public class StartTests
    {
        /// <summary>
        /// App.ConfigureContainer verifies its registrations at the start; every registered part,
        /// POCO types included, must be constructable.
        /// </summary>
        [Fact]
        public void ContainerMakesEveryRegisteredPart()
        {
            Program.Container.Verify();
        }
    }
}
