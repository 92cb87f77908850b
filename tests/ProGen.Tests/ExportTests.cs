/*
 * Checks that a failing CNC export on the rect.xml panel is recorded once as an Error and leaves
 * the files under the working directory as they were. It also checks that a later open and
 * automatic route still work.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace ProGen.Tests
{
    public class ExportTests
    {
        [Fact]
        public void HiddenExportIsReportedWritesNothingAndTheProgramGoesOn()
        {
            Program.Open("rect.xml");
            var files = Directory.GetFiles(".", "*", SearchOption.AllDirectories);

            // The call must not throw. Its failure is expected to come back only as one recorded
            // message whose text contains "hidden body".
            Program.Main.Export(null);

            var (kind, caption, message) = Assert.Single(Program.Notifier.Messages);
            Assert.Equal(("Error", "Экспорт ЧПУ"), (kind, caption));
            Assert.Contains("hidden body", message);
            Assert.Equal(files, Directory.GetFiles(".", "*", SearchOption.AllDirectories));

            var det = Program.Open("rect.xml");
            det.AutoRoute();
            Assert.Single(det.Spec.Contour.Routes);
        }
    }
}
