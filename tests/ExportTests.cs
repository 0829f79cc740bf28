/*
 * Runs the wall export command end to end on a copy of the example model opened in a Host, with
 * every dialog the command raises answered by a DialogCloser callback. The constructor makes a
 * fresh folder for each test, and Export writes the model there, edited or unchanged, before it
 * opens the model, sets ExportPXML_Wand.secure and executes the command. The tests then check the
 * returned Result, the dialog captions in the order they appeared, and the saved zip. Dispose
 * resets the static flag and deletes both the test folder and the shared ITC_TMP folder, so
 * nothing carries over to the next test.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHost;
using Xunit;
using ExportPXML_Wand = PlateDraw_Pxml.ExportDIO_ExternalCommand.ExportPXML_Wand;

namespace PlateDraw_Pxml.Tests
{
    /// <summary>The wall export behind the licence, on the example model, answering its windows.</summary>
    public class ExportTests : IDisposable
    {
        static string folder = Path.GetDirectoryName(typeof(ExportTests).Assembly.Location);
        /// <summary>
        /// The tests assert that this shared ITC_TMP folder under the system temp path is gone, or
        /// holds no zips, after an export; Dispose deletes it whenever it exists.
        /// </summary>
        static string tmp = Path.Combine(Path.GetTempPath(), "ITC_TMP");
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder, named with
        /// a 32-digit GUID.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "exporttests_" + Guid.NewGuid().ToString("N"));
        readonly string saved;

        public ExportTests()
        {
            Directory.CreateDirectory(dir);
            // The path the Save As callback types into the dialog; the tests check whether a zip
            // was written there.
            saved = Path.Combine(dir, "saved.zip");
        }

        public void Dispose()
        {
            // secure is static, so it is put back here; otherwise it would stay true for every
            // later test in the process.
            ExportPXML_Wand.secure = false;
            Directory.Delete(dir, true);
            if (Directory.Exists(tmp)) Directory.Delete(tmp, true);
        }

        /// <summary>Runs the export as the host does on the example model, edited by change.</summary>
        Result Export(Func<string, string> change, DialogResult nameAnswer, out DialogCloser closer, out string message)
        {
            string model = Path.Combine(dir, "model.txt");
            // change edits the example model text before the host opens it; m => m keeps the model
            // as shipped.
            File.WriteAllText(model, change(File.ReadAllText(Path.Combine(folder, "example-model.txt"))));
            Host host = new Host();
            host.Start(Path.Combine(folder, "PlateDraw_Pxml.addin"));
            host.Open(model);
            ExportPXML_Wand.secure = true;
            message = "";
            using (closer = new DialogCloser(form =>
                {
                    // The Save As dialog gets the saved path, and a form captioned Error gets
                    // nameAnswer, which is how a test answers the name question with OK or Cancel;
                    // every other form, such as Log, is closed with OK.
                    if (form.Text == "Save As")
                    {
                        // The first combo box with DropDown style is the editable file-name box,
                        // so the path goes there before Save is clicked.
                        DialogCloser.AllControls(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = saved;
                        DialogCloser.AllControls(form).OfType<Button>().First(b => b.Text == "Save").PerformClick();
                    }
                    else
                        form.DialogResult = form.Text == "Error" ? nameAnswer : DialogResult.OK;
                    return true;
                }))
            {
                // Execute runs inside the using block so that the closer is active for every
                // dialog; the tests read closer.captions after it has been disposed.
                return new ExportPXML_Wand().Execute(new ExternalCommandData(host.uiApplication), ref message, new ElementSet());
            }
        }

        [Fact]
        public void ExportWritesTheZipWithSummaryPxmlAndModel()
        {
            DialogCloser closer;
            string message;
            Assert.Equal(Result.Succeeded, Export(m => m, DialogResult.OK, out closer, out message));
            // The name longer than 8 characters, the save dialog, and the log with the warning
            // that the section has no contour.
            Assert.Equal(new[] { "Error", "Save As", "Log" }, closer.captions);
            using (ZipArchive zip = ZipFile.OpenRead(saved))
            {
                // One zip holds three entries, all named after the model file: the CSV summary,
                // the PXML and the model itself.
                Assert.Equal(new[] { "model.csv", "model.PXML", "model.txt" }, zip.Entries.Select(e => e.Name));
                using (StreamReader csv = new StreamReader(zip.GetEntry("model.csv").Open()))
                    Assert.Equal("WAND0012;Wand_200;4000;2700;100\r\nW2;Wand_200;3000;2700;100\r\n".Replace("\r\n", Environment.NewLine), csv.ReadToEnd());
                string pxml = Path.Combine(dir, "model.PXML");
                zip.GetEntry("model.PXML").ExtractToFile(pxml);
                // The PXML entry is stored encrypted, so it is extracted and decrypted in place,
                // with the same path as source and target, before it is loaded as XML.
                Util.DecryptFile(pxml, pxml);
                XElement[] elements = XDocument.Load(pxml).Root.Elements("Element").ToArray();
                // The first element comes out as the eight-character WAND0012 once the Error
                // dialog about the longer name has been answered with OK.
                Assert.Equal(new[] { "WAND0012", "W2" }, elements.Select(e => (string)e.Attribute("Name")));
                Assert.Equal(4, elements[0].Element("Contour").Elements("Point").Count());
                Assert.Equal(4, elements[0].Element("Cutout").Elements("Point").Count());
                Assert.Empty(elements[0].Elements("Material"));
                XElement rod = elements[0].Element("Rod");
                // The rod of the first element has type T, level 3 and diameter 8.
                Assert.Equal(new[] { "T", "3", "8" }, new[] { (string)rod.Attribute("Type"), (string)rod.Attribute("Level"), (string)rod.Attribute("Diameter") });
                // A bent bar: the joint of its two curves is written once.
                Assert.Equal(new[] { 3900, 100, 0, 100, 100, 0, 100, 2600, 0 },
                    rod.Elements("Point").SelectMany(p => new[] { "X", "Y", "Z" }.Select(a => (int)Math.Round((double)p.Attribute(a)))));
                // Only the second element carries a Material, with code DR; the first element has
                // none.
                Assert.Equal("DR", (string)elements[1].Element("Material").Attribute("Code"));
            }
            // A successful export leaves no ITC_TMP folder behind.
            Assert.False(Directory.Exists(tmp));
        }

        [Fact]
        public void TwoTitleblocksEndTheExportWithTheLogsError()
        {
            DialogCloser closer;
            string message;
            // Appends one titleblock symbol of family Stempel with two instances; the export then
            // fails after only the Log dialog, and nothing is saved.
            Result result = Export(m => m + "symbol 100 family=Stempel name=titleblock\ninstance 101 symbol=100 at=0,0,0\ninstance 102 symbol=100 at=1,0,0\n",
                DialogResult.OK, out closer, out message);
            Assert.Equal(Result.Failed, result);
            Assert.Equal(new[] { "Log" }, closer.captions);
            Assert.False(File.Exists(saved));
        }

        [Fact]
        public void DuplicateNameAnsweredWithCancelEndsWithoutZip()
        {
            DialogCloser closer;
            string message;
            // Renaming WAND-0012-A to W2 gives two walls the same name; answering Cancel ends with
            // Succeeded, but no save dialog appears.
            Result result = Export(m => m.Replace("name=\"WAND-0012-A\"", "name=W2"), DialogResult.Cancel, out closer, out message);
            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(new[] { "Error" }, closer.captions);
            Assert.False(File.Exists(saved));
            // Directory.GetFiles throws when the folder is missing, so this line also requires
            // ITC_TMP to still exist here, empty of zips.
            Assert.Empty(Directory.GetFiles(tmp, "*.zip", SearchOption.AllDirectories));
        }
    }
}
