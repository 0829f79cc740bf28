/*
 * Checks Dio's DIO file format by writing records under a fresh temporary folder and reading them
 * back through Dio. It also opens the element file with a plain BinaryReader and walks it block by
 * block, with the helper slots checking each header, and checks fixed record sizes and marshalled
 * layouts. xUnit builds a new instance for each test, so every test gets its own folder from the
 * constructor, which also points Dio's base path at it, and Dispose removes it. The base path is
 * set through a static Dio call and is shared, so these tests depend on the assembly-wide setting
 * that turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PlateDraw_Pxml;
using Xunit;

namespace PlateDraw_Pxml.Tests
{
    public class DioTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" format makes the folder name unique to this instance, so leftovers from
        /// one test never meet another.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "diotests_" + Guid.NewGuid().ToString("N"));
        readonly ZP_Project project = new ZP_Project();
        readonly ZP_Drawing drawing = new ZP_Drawing();

        // The export's set-up: base path X12345\DIO, drawing "12345", both folders created.
        public DioTests()
        {
            Directory.CreateDirectory(dir);
            // Every later Dio path is built from this base path, so it must be set before any
            // getPath, read or write call.
            Dio.setBasePath(dir + "\\X12345\\DIO");
            // Project and drawing keep empty po and prj, which is why the round-trip test can read
            // the project back with readProject("", "").
            project.po = "";
            project.prj = "";
            drawing.data.Drawing = "12345";
            drawing.drawing = "12345";
            drawing.project = project;
            drawing.po = project.po;
            drawing.prj = project.prj;
            project.drawings.Add(drawing);
            // The project folder and then the drawing folder below it are created here, before any
            // write puts files into them.
            Directory.CreateDirectory(Dio.getPath(drawing.po, drawing.prj));
            Directory.CreateDirectory(Dio.getPath(drawing.po, drawing.prj, drawing.drawing));
        }

        public void Dispose()
        {
            // The recursive delete also removes every file the test wrote under the base path.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ProjectDrawingSectionAndUnique_ReadBackAsWritten()
        {
            project.data.Description0 = "Woning 12";
            project.data.Place = "Zwolle";
            project.data.Country = "NL";
            // Only a few fields are filled with distinct values, so a field read back from the
            // wrong place shows up as a mismatch.
            drawing.data.Scale = 20;
            drawing.data.Tags[3] = "KLANT";
            drawing.data.Attribs[3] = "Bouw BV";

            var section = new ZP_Section();
            section.data.Section = "<3D>";
            section.data.SetName = "";
            section.data.DrawingName = drawing.data.Drawing;
            section.data.Scale = 1.0;
            // The unique copies Platform and AppVersion from the section below, so both records
            // must read back these same char values.
            section.data.Platform = (char)2;
            section.data.AppVersion = new char[] { (char)20, (char)17 };
            section.data.Limits[0] = -12.5;
            section.data.Limits[1] = 0;
            section.data.Limits[2] = 4800;
            section.data.Limits[3] = 2950.25;
            drawing.sections.Add(section);

            var unique = new ZP_ElUnique();
            unique.data.ElUnique = "WAND01";
            unique.data.ElmDef = "WAND01";
            unique.data.Pg = "V171";
            unique.data.Section = section.data.Section;
            unique.data.Platform = section.data.Platform;
            unique.data.AppVersion = section.data.AppVersion;
            unique.data.Rot[2] = 90.0;
            unique.data.Pos[0] = 1234.5;
            unique.data.Pos[2] = -300;
            unique.data.PickCube[3] = 4800;
            unique.data.PickCube[5] = 214;

            // Each kind of record is written through its own Dio call, and each is then read back
            // through the matching read call.
            Dio.writeProject(project);
            Dio.writeDrawing(project, drawing);
            Dio.writeSections(drawing, drawing.sections);
            Dio.writeElUnique(drawing, unique);

            ZP_Project p = Dio.readProject("", "");
            Assert.Equal("Woning 12", p.data.Description0);
            Assert.Equal("Zwolle", p.data.Place);
            Assert.Equal("NL", p.data.Country);

            // The drawing is read through the project record just read back, not through the one
            // written, so the round trip goes through the files.
            ZP_Drawing d = Dio.readDrawing(p, "12345");
            Assert.Equal(20, d.data.Scale);
            Assert.Equal("KLANT", d.data.Tags[3]);
            Assert.Equal("Bouw BV", d.data.Attribs[3]);

            List<ZP_Section> sections = Dio.readSections(d);
            ZP_Section s = Assert.Single(sections);
            Assert.Equal("<3D>", s.data.Section);
            Assert.Equal("", s.data.SetName);
            Assert.Equal("12345", s.data.DrawingName);
            Assert.Equal(new double[] { -12.5, 0, 4800, 2950.25 }, s.data.Limits);
            Assert.Equal(1.0, s.data.Scale);
            Assert.Equal((char)2, s.data.Platform);
            Assert.Equal(new char[] { (char)20, (char)17 }, s.data.AppVersion);
            // A section written with no contour comes back with a null contour, not an empty one.
            Assert.Null(s.contour);

            ZP_ElUnique u = Dio.readElUnique(d, "WAND01", true);
            Assert.Equal("WAND01", u.data.ElUnique);
            Assert.Equal("WAND01", u.data.ElmDef);
            Assert.Equal("V171", u.data.Pg);
            Assert.Equal("<3D>", u.data.Section);
            Assert.Equal((char)2, u.data.Platform);
            Assert.Equal(new char[] { (char)20, (char)17 }, u.data.AppVersion);
            Assert.Equal(new double[] { 0, 0, 90 }, u.data.Rot);
            Assert.Equal(new double[] { 1234.5, 0, -300 }, u.data.Pos);
            Assert.Equal(new double[] { 0, 0, 0, 4800, 0, 214 }, u.data.PickCube);

            // the section is found again for the unique by drawing and section name
            d.sections = sections;
            // d.sections was just replaced with the list read back, so Assert.Same proves that
            // completeDrawing links the unique to that very instance, found by drawing and section
            // name.
            Dio.completeDrawing(d);
            Assert.Same(s, u.section);
        }

        [Fact]
        public void Sections_ReadBackWithTheirLongContours()
        {
            var first = new ZP_Section();
            first.data.Section = "<3D>";
            first.data.DrawingName = drawing.data.Drawing;
            first.contour = new ZP_SectC();
            // The contour points alternate in y: (0,0), (100,50), (200,0) and so on, up to
            // (500,50).
            for (int i = 0; i < 6; i++)
                first.contour.data.Point.Add(new Point2d(i * 100, i % 2 * 50));
            var second = new ZP_Section();
            second.data.Section = "AANZICHT";
            second.data.DrawingName = drawing.data.Drawing;
            Dio.writeSections(drawing, new List<ZP_Section> { first, second });

            List<ZP_Section> sections = Dio.readSections(drawing);
            // The sections come back in the order they were written.
            Assert.Equal(new[] { "<3D>", "AANZICHT" }, sections.ConvertAll(s => s.data.Section));
            List<Point2d> points = sections[0].contour.data.Point;
            for (int i = 0; i < 6; i++)
                Assert.Equal(new[] { i * 100.0, i % 2 * 50.0 }, new[] { points[i].x, points[i].y });
            Assert.Null(sections[1].contour);
        }

        [Fact]
        public void ElementFile_HoldsItsBlocksInOrderWithTheirHeaders()
        {
            var el = new ZP_El();
            el.data.ElmDef = "WAND01";
            el.data.Layer = 'A';
            el.data.Pg = "V171";
            el.data.DwgName = "12345";
            el.data.SetName = "Wand_200mm_beton";
            el.data.Section = "<3D>";
            el.data.LayLength = el.data.ELLength = 4800;
            el.data.LayThickness = 200;
            el.data.LayArea = el.data.ElArea = 14.16;
            el.contour = new ZP_ElC();
            for (int i = 0; i < 10; i++)
                el.contour.data.Point.Add(new Point2d(i * 100.0, i % 2 * 2950.0));
            // nPoint must equal the contour's point count, because the contour's readData is given
            // this count to know when the last point is in.
            el.data.nPoint = el.contour.data.Point.Count;

            el.vars = new ZP_Vars();
            el.vars.data.SetName = "Wand_200";
            el.vars.data.Pg = "V171";
            el.vars.data.Thickness[0] = 200;
            el.vars.data.Distance[4] = 60;
            el.vars.data.Wcf[0] = 0.6;
            el.vars.data.Girder[0] = "150";
            el.vars.data.GirderSystem[1] = "1";
            el.vars.data.CQual[4] = "C20/25";
            el.vars.data.FixedSide = 'L';
            el.vars.data.CCR = -5;
            el.vars.data.VDiam[4] = 80;
            // Vars fields are set at scattered indexes, so a shifted field inside the 885-byte
            // vars slot would fail one of the asserts below.
            el.vars.data.GirderReinf = '0';

            var mat = new ZP_ElMat();
            mat.data.Xlength = mat.data.Ylength = mat.data.Zlength = 1;
            mat.data.Pos[0] = 600;
            mat.data.Pos[2] = 1050.5;
            mat.data.Angle = 90;
            mat.data.MatDef = "DR";
            el.Materialen.Add(mat);

            var cutout = new ZP_ElCutout();
            for (int i = 0; i < 10; i++)
                cutout.data.Points.Add(new Point3d(1000 + i, 500 + i, 0));
            cutout.data.nPoints = 10;
            el.Cutouts.Add(cutout);

            var rod = new ZP_ElRod();
            rod.data.ProgUser = 'H';
            rod.data.Level = 2;
            rod.data.Dia = 10;
            rod.data.Point.Add(new Point3d(50, 50, 30));
            rod.data.Point.Add(new Point3d(4750, 50, 30));
            rod.data.Point.Add(new Point3d(4750, 2900, 30));
            rod.data.nPoint = 3;
            el.ProdWap.Add(rod);

            Dio.writeEl(drawing, el);

            string file = Dio.getPath(drawing.po, drawing.prj, drawing.drawing) + "WAND01A.el";
            using (var r = new BinaryReader(File.OpenRead(file)))
            {
                var e = new ZP_El();
                // The element block is type 22 with one slot: its header gives a length of 138
                // (110 data bytes plus an offset of 28), and only 110 bytes follow on disk.
                Assert.True(e.readData(slots(r, 22, 110, 28, 1)[0], 0));
                Assert.Equal("WAND01", e.data.ElmDef);
                Assert.Equal('A', e.data.Layer);
                Assert.Equal("Wand_200mm", e.data.SetName);
                Assert.Equal("<3D>", e.data.Section);
                Assert.Equal(4800, e.data.ELLength);
                Assert.Equal(200, e.data.LayThickness);
                Assert.Equal(14.16, e.data.ElArea);
                Assert.Equal(10, e.data.nPoint);

                // 10 points, 4 per slot: 3 slots, the last one half padding
                var c = new ZP_ElC();
                // The contour block is type 31, with slots of 69 bytes after an offset of 41. Ten
                // points at four per slot need three slots.
                var contourSlots = slots(r, 31, 69, 41, 3);
                // readData returns false while points are still missing, and true only on the slot
                // that completes the ten.
                Assert.False(c.readData(contourSlots[0], 10));
                Assert.False(c.readData(contourSlots[1], 10));
                Assert.True(c.readData(contourSlots[2], 10));
                // Index ends at 2, the index of the last of the three contour slots.
                Assert.Equal(2, c.data.Index);
                Assert.Equal(10, c.data.Point.Count);
                for (int i = 0; i < 10; i++)
                    Assert.True(c.data.Point[i].almostEqual(el.contour.data.Point[i]));

                var v = new ZP_Vars();
                // Vars is type 13: 885 bytes after an offset of 24, so the header length is 909,
                // the same slot size that the vars record test measures.
                v.readData(slots(r, 13, 885, 24, 1)[0], 0);
                Assert.Equal("Wand_200", v.data.SetName);
                Assert.Equal(200, v.data.Thickness[0]);
                Assert.Equal(60, v.data.Distance[4]);
                Assert.Equal(0.6, v.data.Wcf[0]);
                Assert.Equal("150", (string)v.data.Girder[0]);
                Assert.Equal("1", (string)v.data.GirderSystem[1]);
                Assert.Equal("C20/25", (string)v.data.CQual[4]);
                Assert.Equal('L', v.data.FixedSide);
                Assert.Equal(-5, v.data.CCR);
                Assert.Equal(80, v.data.VDiam[4]);
                Assert.Equal('0', v.data.GirderReinf);

                var m = new ZP_ElMat();
                // The material block is type 23, with 52 bytes after an offset of 45.
                m.readData(slots(r, 23, 52, 45, 1)[0], 0);
                Assert.Equal("DR", m.data.MatDef);
                Assert.Equal(new double[] { 600, 0, 1050.5 }, m.data.Pos);
                Assert.Equal(90, m.data.Angle);

                // 10 points, 8 per slot: one cut-out over 2 slots, -1 takes the count from the slot
                var cu = new ZP_ElCutout();
                // The cut-out block is type 24, with 250 bytes after an offset of 41. A cut-out
                // may span slots, which is why ReadEl in the converter adds a new cut-out only
                // after readData has reported the previous one complete.
                var cutoutSlots = slots(r, 24, 250, 41, 2);
                Assert.False(cu.readData(cutoutSlots[0], -1));
                Assert.True(cu.readData(cutoutSlots[1], -1));
                Assert.Equal(1, cu.data.SubIndex);
                Assert.Equal(10, cu.data.nPoints);
                for (int i = 0; i < 10; i++)
                    Assert.Equal(new[] { 1000.0 + i, 500.0 + i, 0 }, new[] { cu.data.Points[i].x, cu.data.Points[i].y, cu.data.Points[i].z });

                // no girders: their block is left out
                var rd = new ZP_ElRod();
                // The rod block, type 27 with 335 bytes after an offset of 45, follows the
                // cut-outs directly.
                Assert.True(rd.readData(slots(r, 27, 335, 45, 1)[0], 0));
                Assert.Equal('H', rd.data.ProgUser);
                Assert.Equal(2, rd.data.Level);
                Assert.Equal(10, rd.data.Dia);
                Assert.Equal(3, rd.data.Point.Count);
                Assert.Equal(4750, rd.data.Point[2].x);
                Assert.Equal(2900, rd.data.Point[2].y);
                Assert.Equal(30, rd.data.Point[2].z);

                // A type of 0 ends the file, which is the same value ReadEl in the converter stops
                // on. The position check then proves nothing follows it.
                Assert.Equal(0, r.ReadUInt16());
                Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
            }
        }

        // Reads one block header (type, slot length, offset, count) as Dio writes it and returns
        // a reader on each slot.
        static List<BinaryReader> slots(BinaryReader r, short type, int size, int offset, int count)
        {
            Assert.Equal(type, r.ReadInt16());
            // The header's length field counts the offset as well, so the data on disk is length
            // minus offset bytes, as ReadEl in the converter reads it (for example 138 - 28 =
            // 110).
            Assert.Equal(size + offset, r.ReadInt16());
            Assert.Equal(offset, r.ReadUInt16());
            Assert.Equal(count, r.ReadInt32());
            var list = new List<BinaryReader>();
            for (int i = 0; i < count; i++)
                list.Add(new BinaryReader(new MemoryStream(r.ReadBytes(size))));
            return list;
        }

        [Fact]
        public void VarsRecord_FillsTheNativeSlotAfterItsHeader()
        {
            // Common.readAllVars: 909-byte slots, 24 header bytes skipped, the rest for readData
            var vars = new ZP_Vars();
            vars.data.Pg = "V171";
            vars.data.SetName = "Wand_200";
            vars.data.ElmType = "WAND";
            vars.data.RoelData[31] = 'x';
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            for (int n = 0; n < 2; n++)
            {
                // 24 zero header bytes plus writeData must come to 909 bytes per record, so
                // writeData writes 885 bytes, the same slot size as in the element file.
                w.Write(new byte[24]);
                vars.writeData(w, 0, 0, 0, 0);
            }
            Assert.Equal(2 * 909, ms.Length);

            ms.Position = 0;
            var r = new BinaryReader(ms);
            for (int n = 0; n < 2; n++)
            {
                var v = new ZP_Vars();
                // Seeking past the header and then reading must land exactly on the record
                // boundary: 909 after the first record and 1818 after the second.
                r.BaseStream.Seek(24, SeekOrigin.Current);
                v.readData(r, 0);
                // Pg and SetName are joined here only so both fields are checked in one assert.
                Assert.Equal("V171.Wand_200", v.data.Pg + "." + v.data.SetName);
                Assert.Equal("WAND", v.data.ElmType);
                Assert.Equal('x', v.data.RoelData[31]);
                Assert.Equal((n + 1) * 909, r.BaseStream.Position);
            }
        }

        /// <summary>
        /// Each row gives a fresh record holding only its default data, so the size check does not
        /// depend on any field values.
        /// </summary>
        public static IEnumerable<object[]> Records()
        {
            yield return new object[] { new ZP_El() };
            yield return new object[] { new ZP_ElUnique() };
            yield return new object[] { new ZP_Section() };
            yield return new object[] { new ZP_SectC() };
            yield return new object[] { new ZP_ElMat() };
            yield return new object[] { new ZP_Vars() };
        }

        [Theory]
        [MemberData(nameof(Records))]
        public void Record_WritesAsManyBytesAsItsSize(DIO_Interface record)
        {
            var ms = new MemoryStream();
            record.writeData(new BinaryWriter(ms), 0, 0, 0, 0);
            // getSize must match exactly the number of bytes writeData puts out, or readers that
            // step from slot to slot by size would drift.
            Assert.Equal(record.getSize(), ms.Length);
        }

        /// <summary>
        /// RECID is expected to hold the marshalled size of ZP_Girder.Data, so a change to that
        /// struct's layout changes RECID along with it.
        /// </summary>
        [Fact]
        public void GirderData_MarshalsWithItsDates()
        {
            // Common's static fields build a ZP_Girder; its data measures itself with Marshal.SizeOf
            Assert.Equal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(ZP_Girder.Data)), new ZP_Girder().data.RECID);
        }

        [Fact]
        public void VarsIO_MarshalsAtItsDocumentedOffsets()
        {
            // the record that Common.addVars hands to the native side, StekLeft at its documented 332
            var vars = new ZP_Vars();
            vars.data.ReinfCode = "D";
            vars.data.StekLeft = 7;
            BT_Vars_IO io = VarUtils.BT_Vars_IO_From_Var(vars);
            int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(BT_Vars_IO));
            // The unmanaged buffer has exactly the marshalled size of BT_Vars_IO. StructureToPtr
            // gets false because the new buffer has no old contents to free.
            IntPtr p = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            System.Runtime.InteropServices.Marshal.StructureToPtr(io, p, false);
            // The int at byte 332 is StekLeft, so reading 7 there proves the field sits at that
            // offset.
            Assert.Equal(7, System.Runtime.InteropServices.Marshal.ReadInt32(p, 332));
            System.Runtime.InteropServices.Marshal.FreeHGlobal(p);
        }
    }
}
