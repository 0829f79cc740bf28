/*
 * Checks the Util helpers: profile values read from INI-style files located through
 * MainApplication.applicationFolder, in-place file encryption, fixed-width padding, integer
 * parsing from an offset, the XYZ extension methods and XVector2D/XVector3D segment math. Each
 * test gets its own temp folder, and applicationFolder is static, so Dispose sets it back to null;
 * the shipped-file test depends on that null.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using PlateDraw_Pxml;
using Xunit;

namespace PlateDraw_Pxml.Tests
{
    public class HelperTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "helpertests_" + Guid.NewGuid().ToString("N"));

        public HelperTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            MainApplication.applicationFolder = null;
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Profile_ReadsWallsAndMaterialsLikeTheExport()
        {
            // The file mixes in a comment line, a section header in mixed case, spaces around '=',
            // a blank line and two sections, so the reads below exercise each of these.
            File.WriteAllText(Path.Combine(dir, "PLATEDRAW_PXML.ini"),
                "; settings\r\n[Walls]\r\nID_8RIGHT = 2\r\nWand_200=1\r\nWand_300=0\r\n\r\n[MATERIALS]\r\nDeur=DR\r\nRaam=1\r\n");
            // With the folder set, the first argument PLATEDRAW_PXML is matched to
            // PLATEDRAW_PXML.ini in dir, while NO_SUCH_FILE below falls back to the default.
            MainApplication.applicationFolder = dir;

            // "ID_8RIGHT = 2" still reads as 2, so the spaces around the key and the value are
            // dropped.
            Assert.Equal(2, Util.GetProfileInteger("PLATEDRAW_PXML", "WALLS", "ID_8RIGHT", 0));
            Assert.Equal(1, Util.GetProfileInteger("PLATEDRAW_PXML", "WALLS", "Wand_200", 0));
            // Section "walls" and key "WAND_200" still find [Walls] Wand_200=1, so names are
            // matched without regard to case.
            Assert.Equal(1, Util.GetProfileInteger("PLATEDRAW_PXML", "walls", "WAND_200", 0));
            // A stored 0 is returned as 0, not replaced by the default 9.
            Assert.Equal(0, Util.GetProfileInteger("PLATEDRAW_PXML", "WALLS", "Wand_300", 9));
            Assert.Equal("DR", Util.GetProfileString("PLATEDRAW_PXML", "MATERIALS", "Deur", ""));
            // The string "1" is converted by ToInt32 starting at index 0.
            Assert.Equal(1, Util.GetProfileString("PLATEDRAW_PXML", "MATERIALS", "Raam", "").ToInt32(0));

            // missing key, key of another section, missing section, missing file
            Assert.Equal(0, Util.GetProfileInteger("PLATEDRAW_PXML", "WALLS", "Wand_400", 0));
            Assert.Equal("", Util.GetProfileString("PLATEDRAW_PXML", "MATERIALS", "Kozijn", ""));
            // Deur exists only under MATERIALS, so looking it up under WALLS gives the default.
            Assert.Equal("x", Util.GetProfileString("PLATEDRAW_PXML", "WALLS", "Deur", "x"));
            Assert.Equal(7, Util.GetProfileInteger("PLATEDRAW_PXML", "FLOORS", "Wand_200", 7));
            Assert.Equal(5, Util.GetProfileInteger("NO_SUCH_FILE", "WALLS", "Wand_200", 5));
        }

        [Fact]
        public void Profile_ShippedFileBesideTheAssemblyEnablesTheExampleModel()
        {
            // Null applicationFolder makes the lookup use the file shipped beside the assembly;
            // ID_8RIGHT comes back as 0 rather than the default 9.
            MainApplication.applicationFolder = null;

            Assert.Equal(0, Util.GetProfileInteger("PLATEDRAW_PXML", "WALLS", "ID_8RIGHT", 9));
            Assert.Equal(1, Util.GetProfileInteger("PLATEDRAW_PXML", "WALLS", "Wand_200", 0));
            Assert.Equal("DR", Util.GetProfileString("PLATEDRAW_PXML", "MATERIALS", "Deur", ""));
            Assert.Equal(1, Util.GetProfileString("PLATEDRAW_PXML", "MATERIALS", "Raam", "").ToInt32(0));
        }

        [Fact]
        public void EncryptDecrypt_InPlace_RoundTripsByteForByte()
        {
            string file = Path.Combine(dir, "parm.dba");
            byte[] original = System.Text.Encoding.ASCII.GetBytes("[EXPORT_PXML]\r\nPATH=c:\\temp\\x.pxml\r\n[QUIT]\r\n");
            File.WriteAllBytes(file, original);

            // Source and target are the same file, and decryption takes no key argument.
            Util.EncryptFile(file, file, 1480040931u);
            byte[] encrypted = File.ReadAllBytes(file);
            Util.DecryptFile(file, file);

            Assert.NotEqual(original, encrypted);
            // The ciphertext no longer contains the plain section name, yet decryption restores
            // every byte.
            Assert.DoesNotContain("EXPORT_PXML", System.Text.Encoding.ASCII.GetString(encrypted));
            Assert.Equal(original, File.ReadAllBytes(file));
        }

        [Fact]
        public void FixedArrays_PadPastTheirSpaceBufferWithSpaces()
        {
            // "AB" padded to 200 bytes gives 198 trailing spaces, and null turns into 200 spaces.
            Assert.Equal("AB" + new string(' ', 198), System.Text.Encoding.ASCII.GetString(ToFixedByteArray.toFixedByteArray("AB", 200)));
            Assert.Equal(new string(' ', 200), new string(ToFixedCharArray.toFixedCharArray(null, 200)));
        }

        [Theory]
        [InlineData("ITC_ELWP_T_3", 3)]
        [InlineData("ITC_ELWP_B_12", 12)]
        [InlineData("ITC_ELWP_T_-1", -1)]
        [InlineData("ITC_ELWP_T_x", 0)]
        public void ToInt32_FromStart_ReadsTheRebarLevel(string barTypeName, int level)
        {
            // The search starts at index 9, past the underscores at 3 and 8; in ITC_ELWP_T_3 it
            // finds 10, so the parse starts at 11 and reads 3, while "x" reads as 0.
            int positionOfSeparator = barTypeName.IndexOf('_', 9);
            Assert.Equal(level, barTypeName.ToInt32(positionOfSeparator + 1));
        }

        [Fact]
        public void Extended_SetAndPolar2dGiveTheirPointAndSameDirectionLooksAtDirectionsOnly()
        {
            // set fills X and Y from a two-element array and leaves Z at 0.
            XYZ point = XYZ.Zero.set(new double[] { 1, 2 });
            Assert.Equal(new[] { 1.0, 2.0, 0.0 }, new[] { point.X, point.Y, point.Z });
            // Going from (1,2) at angle pi/2 over a distance of 3 gives (1,5), rounded to 9
            // places.
            point = point.polar2d(point, Math.PI / 2, 3);
            Assert.Equal(new[] { 1.0, 5.0 }, new[] { point.X, point.Y }.Select(v => Math.Round(v, 9)));

            // Length is ignored, so (2,0,0) matches BasisX, while (1,1,0) at 45 degrees does not.
            Assert.True(new XYZ(2, 0, 0).sameDirection(XYZ.BasisX));
            Assert.False(new XYZ(1, 1, 0).sameDirection(XYZ.BasisX));
        }

        [Fact]
        public void XVector2D_AngleOfASegmentWithItselfIsZeroAndTrimLeavesAHitBeforeP1Alone()
        {
            XVector2D steep = new XVector2D(0, 0, 1, 21);
            Assert.Equal(0.0, steep.getAngleRad(steep));

            XVector2D segment = new XVector2D(0, 0, 10, 0);
            // The line at x = -2 lies before p1; trim still returns true but leaves p1 at 0 and p2
            // at 10.
            Assert.True(segment.trim(new XVector2D(-2, -1, -2, 1)));
            Assert.Equal(new[] { 0.0, 10.0 }, new[] { segment.p1.X, segment.p2.X });
        }

        [Fact]
        public void XVector3D_AngleOfASegmentWithItselfIsZeroAndTheOrthogonalPartOfAParallelVectorKeepsItsLength()
        {
            XVector3D diagonal = new XVector3D(0, 0, 0, 1, 1, 1);
            // The plane angle of a segment with itself is 0, but getInnerAngle gives pi, also
            // against the 2D segment with the same direction.
            Assert.Equal(0.0, diagonal.GetPlaneAngleRad(diagonal));
            Assert.Equal(Math.PI, diagonal.getInnerAngle(diagonal));
            Assert.Equal(Math.PI, new XVector3D(0, 0, 0, 1, 5, 0).getInnerAngle(new XVector2D(0, 0, 1, 5)));

            XVector3D axis = new XVector3D(0, 0, 0, 1, 0, 0);
            XVector3D along = new XVector3D(0, 0, 0, 2, 0, 0);
            // A vector parallel to the axis keeps its length of 2 and ends with a zero dot product
            // against the axis.
            axis.makeVectorOrthoToCurrent(ref along);
            Assert.Equal(2.0, along.getLength(), 9);
            Assert.Equal(0.0, axis.dot(along), 9);
            axis.makeVectorOrthoToCurrent(ref diagonal);
            // For (1,1,1) the X component is taken out, which leaves p2 at (0,1,1).
            Assert.Equal(new[] { 0.0, 1.0, 1.0 }, new[] { diagonal.p2.X, diagonal.p2.Y, diagonal.p2.Z }.Select(v => Math.Round(v, 9)));
        }
    }
}
