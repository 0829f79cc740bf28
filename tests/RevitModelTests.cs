/*
 * Builds small models in the line-based text format, where each line names a kind, an id and
 * key=value attributes in feet, and opens them as a Document to check Util geometry, contour
 * bookkeeping, entity data, VarUtils merkbol sets and family loading and editing. The constructor
 * writes a MATERIALS ini into a folder of its own and points applicationFolder at it; Dispose
 * resets it to null. Results in feet are turned into millimetres with the factor 304.8.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using PlateDraw_Pxml;
using Xunit;

namespace PlateDraw_Pxml.Tests
{
    /// <summary>The model helpers (geometry, entity data, families) on a model read by the Revit stand-in.</summary>
    public class RevitModelTests : IDisposable
    {
        /// <summary>
        /// A separate folder per test instance, holding both the ini file and the written model.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "revitmodeltests_" + Guid.NewGuid().ToString("N"));

        // A wall of 10 x 8 ft, 200 mm thick, with a window (Raam, 1000 x 1200 mm, sill 900 mm)
        // and a door (Deur, 900 x 2100 mm, sill 300 mm), all three in one assembly.
        const string model =
            "level 1 name=L0 elevation=0\n" +
            "walltype 2 name=\"Wand 200\" layers=0.328084,0.32808\n" +
            "wall 10 type=2 level=1 from=0,0,0 to=10,0,0 height=8\n" +
            "symbol 20 family=Raam name=R category=Windows\n" +
            "instance 21 symbol=20 host=10 at=3,0,0 width=3.280840 height=3.937008 sill=2.952756\n" +
            "symbol 30 family=Deur name=D category=Doors\n" +
            "instance 31 symbol=30 host=10 at=7.5,0,0 width=2.952756 height=6.889764 sill=0.984252\n" +
            "assembly 40 name=A1 members=10,21,31\n";

        public RevitModelTests()
        {
            Directory.CreateDirectory(dir);
            // Raam=1 and Deur=DR decide which insert the removal test keeps and which it takes
            // out.
            File.WriteAllText(Path.Combine(dir, "PLATEDRAW_PXML.ini"), "[MATERIALS]\r\nRaam=1\r\nDeur=DR\r\n");
            MainApplication.applicationFolder = dir;
        }

        public void Dispose()
        {
            MainApplication.applicationFolder = null;
            Directory.Delete(dir, true);
        }

        // Three walls, a merkbol on the first and one without a host, a macbase on the first.
        const string contourModel =
            "level 1 name=L0 elevation=0\n" +
            "walltype 2 name=\"Wand 200\" layers=0.328084,0.32808\n" +
            "wall 10 type=2 level=1 from=0,0,0 to=10,0,0 height=8\n" +
            "wall 11 type=2 level=1 from=0,5,0 to=10,5,0 height=8\n" +
            "wall 12 type=2 level=1 from=0,10,0 to=10,10,0 height=8\n" +
            "symbol 20 family=merkbol name=merkbol\n" +
            "instance 21 symbol=20 host=10 at=1,0,1\n" +
            "instance 22 symbol=20 at=1,20,1\n" +
            "symbol 30 family=macbase name=macbase\n" +
            "instance 31 symbol=30 host=10 at=2,0,4\n" +
            "view 50 name=V level=1 active=true\n";

        Document Open(string text = model)
        {
            string file = Path.Combine(dir, "model.txt");
            File.WriteAllText(file, text);
            // Every call overwrites the same model.txt and opens it anew.
            return new Autodesk.Revit.ApplicationServices.Application("2017").OpenDocumentFile(file);
        }

        /// <summary>Extent of the points along the wall and upwards, in mm, in the wall's frame.</summary>
        static double[] LocalExtent(Transform tr, List<XYZ> points)
        {
            // Points go into the wall frame and from feet to millimetres; the result is min X, max
            // X, min Y, max Y.
            List<XYZ> local = points.Select(p => tr.pointWorldToLocal(p) * 304.8).ToList();
            return new[] { local.Min(p => p.X), local.Max(p => p.X), local.Min(p => p.Y), local.Max(p => p.Y) };
        }

        [Fact]
        public void WallSizeContourAndCutOutsComeFromTheModel()
        {
            Document document = Open();
            Wall wall = (Wall)document.GetElement(new ElementId(10));

            double l, w, h;
            // Wall 10 is 10 ft long (3048 mm) and 8 ft high (2438.4 mm), and its two layers add up
            // to about 200 mm.
            Transform tr = Util.getElementTransformAndSize(wall, out l, out w, out h);
            Assert.Equal(3048.0, l, 1);
            Assert.Equal(2438.4, w, 1);
            Assert.Equal(200.0, h, 1);

            List<List<XYZ>> cutouts = new List<List<XYZ>>();
            // With false no insert is removed, and the list passed in is filled with one loop per
            // opening.
            List<XYZ> contour = Util.getElementContourWorldFeet(wall, 0.0, cutouts, false);
            Assert.Equal(4, contour.Count);
            double[] outline = LocalExtent(tr, contour);
            Assert.Equal(3048.0, outline[1] - outline[0], 1);
            Assert.Equal(2438.4, outline[3] - outline[2], 1);

            Assert.Equal(2, cutouts.Count);
            // Sorting by the lowest local Y puts the door, with its 300 mm sill, before the window
            // at 900 mm.
            double[][] sizes = cutouts.Select(c => LocalExtent(tr, c)).OrderBy(e => e[2]).ToArray();
            Assert.All(cutouts, c => Assert.Equal(4, c.Count));
            // the door from 300 mm up, the window from 900 mm up
            Assert.Equal(new[] { 900.0, 2100.0, 300.0 }, new[] { sizes[0][1] - sizes[0][0], sizes[0][3] - sizes[0][2], sizes[0][2] - outline[2] }.Select(v => Math.Round(v, 1)));
            Assert.Equal(new[] { 1000.0, 1200.0, 900.0 }, new[] { sizes[1][1] - sizes[1][0], sizes[1][3] - sizes[1][2], sizes[1][2] - outline[2] }.Select(v => Math.Round(v, 1)));
        }

        [Fact]
        public void RemovedInsertsLeaveNoCutOutAndAreBackAfterTheRollback()
        {
            Document document = Open();
            Wall wall = (Wall)document.GetElement(new ElementId(10));
            Transform tr = Util.getElementTransformAndSize(wall, out _, out _, out _);

            // Raam has a number in MATERIALS and stays; Deur ("DR") has none and is taken out.
            List<List<XYZ>> cutouts = new List<List<XYZ>>();
            // With true the door is removed, and only the window's 1000 x 1200 mm opening remains.
            List<XYZ> contour = Util.getElementContourWorldFeet(wall, 0.0, cutouts, true);
            Assert.Equal(4, contour.Count);
            double[] cutout = LocalExtent(tr, Assert.Single(cutouts));
            Assert.Equal(1000.0, cutout[1] - cutout[0], 1);
            Assert.Equal(1200.0, cutout[3] - cutout[2], 1);

            // The door exists again and no transaction is left pending, so the removal was rolled
            // back.
            Assert.NotNull(document.GetElement(new ElementId(31)));
            Assert.False(PlateDraw_Pxml.Transaction.IsPending());
            Util.getElementContourWorldFeet(wall, 0.0, cutouts, false);
            // The count is 2, not 3, so each call refills the list rather than appending to what
            // it holds.
            Assert.Equal(2, cutouts.Count);
        }

        [Fact]
        public void SetsOnSeveralMerkbolsAreReadTogether()
        {
            Document document = Open(model + "symbol 50 family=merkbol name=merkbol category=GenericModel\n" +
                "instance 51 symbol=50 host=10 at=1,0,1\ninstance 52 symbol=50 host=10 at=5,0,1\n");
            foreach (int id in new[] { 51, 52 })
            {
                // Each merkbol gets its own ZP_Vars read from the ini before it is set on the
                // instance.
                var vars = new ZP_Vars();
                VarUtils.ReadVarFromIni(vars, "V171", "Wand_200", 0);
                VarUtils.setVarMerkbol((FamilyInstance)document.GetElement(new ElementId(id)), vars);
            }
            // The sets on both merkbols come back as a single entry with key "*".
            Assert.Equal("*", Assert.Single(VarUtils.readAllVarsFromModel(document)).Key);
        }

        static List<ElementId> Ids(params int[] ids)
        {
            return ids.Select(i => new ElementId(i)).ToList();
        }

        /// <summary>
        /// A contour for the given host, with empty point, macbase, material and girder lists.
        /// </summary>
        static Util.FILTER_CONTOUR Contour(Document document, int host)
        {
            return new Util.FILTER_CONTOUR { host = (HostObject)document.GetElement(new ElementId(host)), contourFeet = new List<XYZ>(),
                macbase = new List<FamilyInstance>(), materials = new List<FamilyInstance>(), girders = new List<FamilyInstance>() };
        }

        [Fact]
        public void ANewHostGetsOneContourAndAnUnhostedMerkbolIsPassedOver()
        {
            Document document = Open(contourModel);
            Element merkbol = document.GetElement(new ElementId(21));
            List<Util.FILTER_CONTOUR> contouren = new List<Util.FILTER_CONTOUR>();
            // With an empty active contour, the ids 10, 21 and 31 give one new contour, which
            // holds merkbol 21.
            Util.modifyContouren(document, new Util.FILTER_CONTOUR(), contouren, Ids(10, 21, 31), Ids(), Ids());
            Assert.Same(merkbol, Assert.Single(contouren).merkBol);

            List<HostObject> walls = new List<HostObject> { contouren[0].host, (HostObject)document.GetElement(new ElementId(11)) };
            // Wall 10 gets merkbol 21 and wall 11 gets none; instance 22 has no host and attaches
            // nowhere.
            List<Util.FILTER_CONTOUR> built = Util.filterContouren(document, walls, false, true, true, true);
            Assert.Equal(new[] { merkbol, null }, built.Select(c => c.merkBol));
        }

        [Fact]
        public void ContoursFollowUpdatedHostsInsertsInTheActiveContourAndDeletedInserts()
        {
            Document document = Open(contourModel);
            Util.FILTER_CONTOUR active = Contour(document, 10), second = Contour(document, 11), third = Contour(document, 12);
            active.merkBol = (FamilyInstance)document.GetElement(new ElementId(21));
            active.contourFeet = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 0, 8), new XYZ(0, 0, 8) };
            active.normal = XYZ.BasisY;
            List<Util.FILTER_CONTOUR> contouren = new List<Util.FILTER_CONTOUR> { second, third, active };

            // Passing 11, 12 and 31 fills the contour of wall 12 and puts macbase 31, hosted on
            // wall 10, into the active contour.
            Util.modifyContouren(document, active, contouren, Ids(), Ids(), Ids(11, 12, 31));
            Assert.NotEmpty(third.contourFeet);
            Assert.Same(document.GetElement(new ElementId(31)), Assert.Single(active.macbase));

            document.Delete(new ElementId(31));
            // Once 31 is deleted from the model and passed as a deleted id, it leaves the active
            // contour's macbase list.
            Util.modifyContouren(document, active, contouren, Ids(), Ids(31), Ids());
            Assert.Empty(active.macbase);
        }

        [Fact]
        public void ARayThatHitsNoFaceGivesNoReferenceAndNoMerkbol()
        {
            Document document = Open(contourModel);
            // The perspective view is created first; the tests then expect both the reference
            // lookup and the merkbol lookup from (5,-3,4) to give null.
            View3D.CreatePerspective(document, ElementId.InvalidElementId);
            HostObject wall = (HostObject)document.GetElement(new ElementId(10));
            Assert.Null(Util.findClosestReferenceOnHost(wall, new XYZ(5, -3, 4), XYZ.BasisY, FindReferenceTarget.Face));
            Assert.Null(Util.merkbolFromPointInActiveView(document, new XYZ(5, -3, 4)));
        }

        [Fact]
        public void CloneOfAResultWithoutMatchesIsEmpty()
        {
            Document document = Open();
            // The model has no view lines, so the View3D filter matches nothing and its clone
            // stays empty.
            Assert.True(Filter.classType<View3D>(document).clone(document).isEmpty());
        }

        [Fact]
        public void CutAtTheLevelGivesTheWallsPiecesBesideADoorFromTheFloor()
        {
            // The door now stands on the floor, so the cut at the level meets the wall on both of
            // its sides; the window lies wholly above the cut.
            Document document = Open(model.Replace("sill=0.984252", "sill=0"));
            List<Util.BoundaryLine> lines;
            // The closer answers any dialog with OK; the empty captions show that none appeared.
            using (DialogCloser closer = new DialogCloser(System.Windows.Forms.DialogResult.OK))
            {
                lines = Util.createBoundaryLines((Wall)document.GetElement(new ElementId(10)), 0);
                Assert.Empty(closer.captions);
            }
            Assert.Equal(new[] { true, false }, lines.Select(l => l.isContour));
            Assert.Equal(new[] { false, true }, lines.Select(l => l.isCutout));
            // The door is centred at 7.5 ft with half its width 1.476 ft, so the left piece ends
            // at 6.02 and the right piece starts at 8.98.
            Assert.Equal(new[] { 0.0, 6.02 }, new[] { lines[0].vertices.Min(p => p.X), lines[0].vertices.Max(p => p.X) }.Select(v => Math.Round(v, 2)));
            Assert.Equal(new[] { 8.98, 10.0 }, new[] { lines[1].vertices.Min(p => p.X), lines[1].vertices.Max(p => p.X) }.Select(v => Math.Round(v, 2)));
        }

        [Fact]
        public void EntityDataKeepsTheStringSetOnAnElement()
        {
            Element wall = Open().GetElement(new ElementId(10));
            // A string stored on an element is read back unchanged.
            Util.EntityData.setData(wall, "A1");
            Assert.Equal("A1", Util.EntityData.getData(wall));
        }

        [Fact]
        public void FamilyOfATakenNameLoadsFromTheFolderUnderAStubName()
        {
            // A window family KOZIJN is in the model already, so KOZIJN.rfa loads only as a stub.
            Document document = Open(model + "symbol 50 family=KOZIJN name=K category=Windows\n");
            // An empty KOZIJN.rfa is enough; the folder is passed with a trailing separator and
            // the name in another case, and the stub file the load leaves in temp is deleted
            // afterwards.
            File.WriteAllText(Path.Combine(dir, "KOZIJN.rfa"), "");
            FamilySymbol symbol = new Util.FamilyInstanceModelManager(document).loadFamilySymbol(dir + Path.DirectorySeparatorChar, "Kozijn");
            File.Delete(Path.Combine(Path.GetTempPath(), "_insert_stub.rfa"));
            Assert.Equal("kozijn", symbol?.Family.Name);
        }

        [Fact]
        public void FamilyParametersOfASecondRunAreUpdated()
        {
            Document document = Open();
            // Opens the family of window symbol 20 for editing.
            Document family = document.EditFamily(((FamilySymbol)document.GetElement(new ElementId(20))).Family);
            Util.FamilyEditor editor = new Util.FamilyEditor(family);
            using (DialogCloser closer = new DialogCloser(System.Windows.Forms.DialogResult.OK))
            {
                // The same parameter Merk is added twice, first with A and then with B; the second
                // call updates the current type's value without raising a dialog.
                editor.addFamilyParametersModelRFA(new List<ParameterDefinition> { new ParameterDefinition("Merk", BuiltInParameterGroup.PG_DATA, ParameterType.Text, false, "", "A") });
                editor.addFamilyParametersModelRFA(new List<ParameterDefinition> { new ParameterDefinition("Merk", BuiltInParameterGroup.PG_DATA, ParameterType.Text, false, "", "B") });
                Assert.Empty(closer.captions);
            }
            Assert.Equal("B", family.FamilyManager.CurrentType.AsString(family.FamilyManager.get_Parameter("Merk")));
        }
    }
}
