/*
 * These tests start the add-in through a Host that reads the manifest next to the test assembly
 * and opens a text model, then check the ribbon, command results and dialogs. Licence state sits
 * in static fields (Secure.ButtonWand, ExportPXML_Wand.secure and the floor counterparts), so
 * tests that set them must also reset them. DialogCloser answers modal dialogs while its using
 * block is open and records their captions.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;

namespace PlateDraw_Pxml.Tests
{
    /// <summary>The start and the small commands, run as the host runs them from the manifest.</summary>
    public class StartTests
    {
        /// <summary>
        /// The manifest and example-model.txt are looked up in the test output folder, so both must
        /// be copied there.
        /// </summary>
        static string folder = Path.GetDirectoryName(typeof(StartTests).Assembly.Location);
        static string manifest = Path.Combine(folder, "PlateDraw_Pxml.addin");

        /// <summary>
        /// Start must succeed before Open runs; a null model falls back to the example model.
        /// </summary>
        static Host StartHost(string model = null)
        {
            Host host = new Host();
            Assert.Equal(Result.Succeeded, host.Start(manifest));
            host.Open(model ?? Path.Combine(folder, "example-model.txt"));
            return host;
        }

        [Fact]
        public void OnStartupBuildsTheRibbonWithTheExportButtonsDisabledWithoutLicence()
        {
            Host host = StartHost();
            // Exactly one tab must exist, holding a single panel.
            Assert.Equal(new[] { "TorriNor Export" }, host.controlledApplication.RibbonTabNames);
            RibbonPanel panel = host.controlledApplication.GetRibbonPanels("TorriNor Export").Single();
            Assert.Equal("Export", panel.Name);
            // With no licence, both export buttons start disabled and their tooltip carries the
            // licence marker.
            foreach (string name in new[] { "Export.ExportPXML_Wand", "Export.ExportPXML_Vloer" })
            {
                RibbonItem button = host.Buttons().Single(b => b.Name == name);
                Assert.False(button.Enabled);
                Assert.Contains("[Geen licentie]", button.ToolTip);
            }
            PulldownButton help = panel.GetItems().OfType<PulldownButton>().Single();
            Assert.Equal("Help & License", help.ItemText);
            Assert.Equal(new[] { "Licentie", "About" }, help.GetItems().Select(b => b.ItemText));
            string message;
            // Through the host, a disabled button fails with a fixed message, so the command
            // itself does not run.
            Assert.Equal(Result.Failed, host.Run("Export.ExportPXML_Wand", out message));
            Assert.Equal("The button is disabled.", message);
        }

        [Fact]
        public void ExecuteFailsNamingTheCheckTheDocumentDoesNotMeet()
        {
            // A unique temp name keeps runs apart; Replace strips every " sketchplane=80" so the
            // model no longer meets the sketch plane check.
            string model = Path.Combine(Path.GetTempPath(), "starttests_" + System.Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(model, File.ReadAllText(Path.Combine(folder, "example-model.txt")).Replace(" sketchplane=80", ""));
            Host host = StartHost(model);
            File.Delete(model);
            string message;
            Assert.Equal(Result.Failed, host.Run("Log", out message));
            // The failure message starts with the name of the failed check and a colon.
            Assert.StartsWith("checkActiveSketchPlane:", message);
        }

        [Fact]
        public void OnStartupFailsOnAnotherRevitVersion()
        {
            // Every dialog shown inside the block is answered with OK.
            using (DialogCloser closer = new DialogCloser(DialogResult.OK))
            {
                // Starting with version "2019" fails after exactly one dialog captioned "Fatal
                // Error".
                Assert.Equal(Result.Failed, new Host().Start(manifest, "2019"));
                Assert.Equal(new[] { "Fatal Error" }, closer.captions);
            }
        }

        [Fact]
        public void LicentieRereadsTheRefusingLicence()
        {
            Host host = StartHost();
            // The flags are set true first, so the assertions below prove that the License command
            // cleared them.
            Secure.ButtonWand.Enabled = true;
            ExportDIO_ExternalCommand.ExportPXML_Wand.secure = true;
            string message;
            using (DialogCloser closer = new DialogCloser(DialogResult.OK))
            {
                // Once its dialog is answered, the licence is reread and refused, turning off both
                // buttons and both secure flags.
                Assert.Equal(Result.Succeeded, host.Run("Help.License", out message));
                Assert.Equal(new[] { "Licence key" }, closer.captions);
            }
            Assert.False(Secure.ButtonWand.Enabled);
            Assert.False(ExportDIO_ExternalCommand.ExportPXML_Wand.secure);
            Assert.False(Secure.ButtonVloer.Enabled);
            Assert.False(ExportDIO_ExternalCommand.ExportPXML_Vloer.secure);
        }

        [Fact]
        public void AboutShowsTheAboutFormUntilOk()
        {
            Host host = StartHost();
            string message;
            // The callback closes the form by clicking its OK button.
            using (DialogCloser closer = new DialogCloser(form =>
                {
                    DialogCloser.AllControls(form).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                    return true;
                }))
            {
                Assert.Equal(Result.Succeeded, host.Run("Help.About", out message));
                Assert.Single(closer.captions);
            }
        }

        [Fact]
        public void FloorExportAnswersNoLicenseThenNotAvailable()
        {
            Host host = StartHost();
            // Calling Execute directly skips the host's disabled-button check, so only the secure
            // flag decides the outcome.
            ExternalCommandData data = new ExternalCommandData(host.uiApplication);
            string message = "";
            ExportDIO_ExternalCommand.ExportPXML_Vloer.secure = false;
            Assert.Equal(Result.Failed, new ExportDIO_ExternalCommand.ExportPXML_Vloer().Execute(data, ref message, null));
            Assert.Equal("No license", message);
            // Even with secure set, the floor export still fails, now with "N/A".
            ExportDIO_ExternalCommand.ExportPXML_Vloer.secure = true;
            try
            {
                Assert.Equal(Result.Failed, new ExportDIO_ExternalCommand.ExportPXML_Vloer().Execute(data, ref message, null));
                Assert.Equal("N/A", message);
            }
            finally
            {
                // The static flag is reset so no other test sees it switched on.
                ExportDIO_ExternalCommand.ExportPXML_Vloer.secure = false;
            }
        }
    }
}
