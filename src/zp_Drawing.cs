/*
 * Converts one drawing record to and from a fixed binary layout of 2876 bytes. The values live in
 * the nested Data class. writeData emits them in a fixed order, readData consumes them in that
 * same order, and getSize reports the byte count both sequences add up to. The order and widths
 * must stay in step across all three methods, because moving or resizing one field shifts every
 * later offset. Text fields are fixed-width on disk and trimmed when read, so whitespace around a
 * value does not survive a round trip.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;


namespace PlateDraw_Pxml
{
    /// <summary>
    /// Exposes the drawing record through the DIO_Interface overrides below. Of this class's state,
    /// writeData and readData only touch the fields of data, so the lists and project references
    /// sit beside the record without being stored in it.
    /// </summary>
    public class ZP_Drawing : DIO_Interface
    {
        #region variables
        /// <summary>
        /// Holds one record's values. The fields are declared in the same order they are written
        /// and read, and the ArraySize arguments repeat the widths that writeData and readData use,
        /// so changing a width means changing it in all three places and in getSize.
        /// </summary>
        public class Data
        {
            /// <summary>
            /// Bureau occupies bytes 0 to 3 of the record, and Drawing follows at bytes 4 to 11.
            /// </summary>
            [ArraySize(4)]
            public string Bureau;
            [ArraySize(8)]
            public string Drawing;
            /// <summary>
            /// DocNr sits at offset 12 and Scale at offset 16, each as a 4-byte little-endian
            /// integer, which is how BinaryWriter and BinaryReader store an int.
            /// </summary>
            public int DocNr;
            public int Scale;
            /// <summary>
            /// Description1 takes bytes 20 to 59, Description2 takes 60 to 99, and Author takes 100
            /// to 107.
            /// </summary>
            [ArraySize(40)]
            public string Description1;
            [ArraySize(40)]
            public string Description2;
            [ArraySize(8)]
            public string Author;
            /// <summary>
            /// SizeX is at offset 108 and SizeY at offset 112.
            /// </summary>
            public int SizeX;
            public int SizeY;
            /// <summary>
            /// The array starts with four default chars, so a fresh record still writes four
            /// characters. It is counted as 4 bytes at offsets 116 to 119.
            /// </summary>
            [ArraySize(4)]
            public char[] status = new char[4];
            /// <summary>
            /// nAtt is stored at offset 120 and round-trips as it is. It does not limit how many
            /// Tags or Attribs slots are stored, because all 40 of each are always written and
            /// read.
            /// </summary>
            public int nAtt;
            /// <summary>
            /// Tags begin at offset 124, and slot i starts at 124 + 20 * i. For example, slot 5
            /// starts at 224 and slot 39 ends at 923. Entries start out null until they are
            /// assigned or read.
            /// </summary>
            [ArraySize(40, 20)]
            public string[] Tags = new string[40];
            /// <summary>
            /// Attribs begin right after Tags at offset 924, and slot i starts at 924 + 48 * i, so
            /// slot 39 spans 2796 to 2843.
            /// </summary>
            [ArraySize(40, 48)]
            public string[] Attribs = new string[40];
            /// <summary>
            /// Pos holds three doubles at offsets 2844, 2852 and 2860. Angle follows at 2868 and
            /// closes the record at byte 2875.
            /// </summary>
            [ArraySize(3)]
            public double[] Pos = new double[3];
            public double Angle;
        }
        #endregion

        /// <summary>
        /// Forwards to data.Drawing, so assigning it changes the 8-character field that writeData
        /// emits at offset 4.
        /// </summary>
        public string drawing { get { return data.Drawing; } set { data.Drawing = value; } }
        /// <summary>
        /// This is the only state the stream methods use. readData fills the existing object in
        /// place, but it replaces the status array with the one ReadChars returns.
        /// </summary>
        public Data data = new Data();
        public List<ZP_El> elmdefs = new List<ZP_El>();
        public List<ZP_ElUnique> uniques = new List<ZP_ElUnique>();
        public List<ZP_Section> sections = new List<ZP_Section>();
        public string po, prj;
        public ZP_Project project;

        /// <summary>
        /// Record type number of the drawing record; Dio writes and reads drawing.dat under this
        /// number.
        /// </summary>
        public const int ID = 34;

        /// <summary>
        /// Writes the record in exactly the order readData consumes it. The total is 2876 bytes
        /// when each char encodes to a single byte under the writer's encoding. The method returns
        /// the incoming index as it is.
        /// </summary>
        public override int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)
        {
            // Each text field goes through toFixedCharArray with the same width that readData
            // later reads back, which keeps every field boundary in place.
            // BinaryWriter.Write(char[]) then encodes the chars with the writer's own encoding.
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Bureau, 4));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Drawing, 8));
            // Integers and doubles need no padding, because BinaryWriter always writes them at 4
            // and 8 bytes.
            writer.Write(data.DocNr);
            writer.Write(data.Scale);
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Description1, 40));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Description2, 40));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Author, 8));
            writer.Write(data.SizeX);
            writer.Write(data.SizeY);
            // status is written directly rather than through the fixed-width helper. Its four
            // slots in the layout therefore depend on the array still holding four chars that
            // encode to one byte each.
            writer.Write(data.status);
            writer.Write(data.nAtt);
            // Tags are written one slot at a time, in ascending order from 0 to 39, each cut
            // or padded to 20 characters.
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[0], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[1], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[2], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[3], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[4], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[5], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[6], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[7], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[8], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[9], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[10], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[11], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[12], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[13], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[14], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[15], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[16], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[17], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[18], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[19], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[20], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[21], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[22], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[23], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[24], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[25], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[26], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[27], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[28], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[29], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[30], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[31], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[32], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[33], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[34], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[35], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[36], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[37], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[38], 20));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Tags[39], 20));
            // Attribs follow the last tag with no gap, and each slot is fitted to 48 characters.
            // As with Tags, every one of the 40 slots is written regardless of nAtt.
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[0], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[1], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[2], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[3], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[4], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[5], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[6], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[7], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[8], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[9], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[10], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[11], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[12], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[13], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[14], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[15], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[16], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[17], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[18], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[19], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[20], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[21], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[22], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[23], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[24], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[25], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[26], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[27], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[28], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[29], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[30], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[31], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[32], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[33], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[34], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[35], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[36], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[37], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[38], 48));
            writer.Write(ToFixedCharArray.toFixedCharArray(data.Attribs[39], 48));
            // The three position values and then Angle end the record as four 8-byte doubles, 32
            // bytes in all.
            writer.Write(data.Pos[0]);
            writer.Write(data.Pos[1]);
            writer.Write(data.Pos[2]);
            writer.Write(data.Angle);
            return index;
        }

        /// <summary>
        /// Fills data from the stream using the same order and widths that writeData uses. Text is
        /// decoded with Encoding.Default, which must agree with the writer's encoding for the same
        /// characters to come back. ReadInt32 and ReadDouble throw EndOfStreamException on a short
        /// stream. ReadBytes instead returns fewer bytes, so a truncated text field decodes to a
        /// shorter string.
        /// </summary>
        public override bool readData(BinaryReader reader, int filledPoints)
        {
            // Nothing below sets ok to false, so any call that completes returns true. Read
            // failures surface only as exceptions from the reader.
            bool ok = true;
            // Decoding is followed by Trim, which strips leading and trailing whitespace. For
            // example, the 4 bytes for "AB" followed by two spaces come back as "AB". Characters
            // that are not whitespace, such as a NUL, are kept.
            data.Bureau = System.Text.Encoding.Default.GetString(reader.ReadBytes(4)).Trim();
            data.Drawing = System.Text.Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
            // BinaryReader reads the little-endian ints written at offsets 12 and 16.
            data.DocNr = reader.ReadInt32();
            data.Scale = reader.ReadInt32();
            data.Description1 = System.Text.Encoding.Default.GetString(reader.ReadBytes(40)).Trim();
            data.Description2 = System.Text.Encoding.Default.GetString(reader.ReadBytes(40)).Trim();
            data.Author = System.Text.Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
            data.SizeX = reader.ReadInt32();
            data.SizeY = reader.ReadInt32();
            // ReadChars(4) decodes four characters with the reader's own encoding, not with
            // Encoding.Default. It can consume more than four bytes if a character needs several.
            // With single-byte characters it takes exactly bytes 116 to 119.
            data.status = reader.ReadChars(4);
            // nAtt is read as stored. The loops over the slots that follow do not consult it.
            data.nAtt = reader.ReadInt32();
            // Each Tags slot consumes exactly 20 bytes whatever it holds, so slot 0 is read from
            // offset 124 and slot 39 from offset 904.
            data.Tags[0] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[1] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[2] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[3] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[4] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[5] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[6] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[7] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[8] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[9] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[10] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[11] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[12] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[13] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[14] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[15] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[16] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[17] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[18] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[19] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[20] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[21] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[22] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[23] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[24] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[25] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[26] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[27] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[28] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[29] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[30] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[31] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[32] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[33] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[34] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[35] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[36] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[37] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[38] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            data.Tags[39] = System.Text.Encoding.Default.GetString(reader.ReadBytes(20)).Trim();
            // Each Attribs slot consumes 48 bytes, beginning at offset 924. The reads stay aligned
            // only if every earlier tag was exactly 20 bytes on disk.
            data.Attribs[0] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[1] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[2] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[3] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[4] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[5] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[6] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[7] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[8] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[9] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[10] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[11] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[12] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[13] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[14] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[15] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[16] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[17] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[18] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[19] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[20] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[21] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[22] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[23] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[24] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[25] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[26] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[27] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[28] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[29] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[30] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[31] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[32] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[33] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[34] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[35] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[36] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[37] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[38] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            data.Attribs[39] = System.Text.Encoding.Default.GetString(reader.ReadBytes(48)).Trim();
            // The final 32 bytes are read back as the three position doubles and then Angle,
            // mirroring the end of writeData.
            data.Pos[0] = reader.ReadDouble();
            data.Pos[1] = reader.ReadDouble();
            data.Pos[2] = reader.ReadDouble();
            data.Angle= reader.ReadDouble();
            return ok;
        }

        /// <summary>
        /// Reports the fixed record length. It must equal the sum of the widths that writeData
        /// emits and readData consumes, or records after this one would be found at the wrong
        /// place.
        /// </summary>
        public override int getSize()
        {
            // The sum breaks down as 124 bytes for Bureau through nAtt, 800 for 40 tags of 20,
            // 1920 for 40 attribs of 48, and 32 for Pos and Angle. That gives 124 + 800 + 1920 +
            // 32 = 2876.
            return 4 + 8 + 4 + 4 + 40 + 40 + 8 + 4 + 4 + 4 + 4 + 40 * 20 + 40 * 48 + 3 * 8 + 8;      // = 2876
        }


    }
}
