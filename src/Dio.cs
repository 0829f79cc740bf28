/*
 * Reads and writes a project's binary record files (project, drawing, element, unique, section and
 * vars files) and generates the C# code that serializes each record type. Path helpers build
 * folders from a shared base-path template and build file names from element names. The public
 * methods open the files and pass the streams to the nested IO<T> helpers, which frame records in
 * headers and call each record's own readData, writeData and getSize. Byte-typed data records
 * chain through absolute file offsets ending in 0xFFFFFFFF; Int16-typed element groups carry a
 * slot count and fixed-size slots. GenerateDIO_ReadWrite emits those three methods by reflecting
 * over a record class's fields.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PlateDraw_Pxml
{
    class Dio
    {
        /// <summary>
        /// Folder template shared by every path this class builds. It may contain $PO, $PRJ and
        /// $PROJECT, which getPath substitutes on each call, so one stored template serves every
        /// project.
        /// </summary>
        private static string basePath = "";

        /// <summary>
        /// Stores the template and makes it end in a backslash, so getPath can append a drawing
        /// folder or a file name directly; a path that already ends in one is stored unchanged.
        /// </summary>
        public static void setBasePath(string path)
        {
            Dio.basePath = path;
            if (!Dio.basePath.EndsWith("\\"))
            {
                Dio.basePath += "\\";
            }
        }

        /// <summary>
        /// Fills the template's placeholders and optionally appends a drawing subfolder with its
        /// own trailing backslash. Example: template $PO\$PRJ\ with po P1 and prj X gives P1\X\,
        /// and with drawing D3 gives P1\X\D3\. $PRJ and $PROJECT both take prj. A null drawing
        /// yields the project folder, which holds project.dat and is where readSections and
        /// readVars look for the project-wide files.
        /// </summary>
        public static string getPath(string po, string prj, string drawing = null)
        {
            string path = Dio.basePath;
            path = path.Replace("$PO", po);
            path = path.Replace("$PRJ", prj);
            path = path.Replace("$PROJECT", prj);
            if (drawing != null)
            {
                path += drawing + @"\";
            }
            return path;
        }

        /// <summary>
        /// Turns an element name into its file name. A name made only of digits, dots and spaces
        /// counts as numeric and loses its leading zeros; any other character keeps the name as
        /// given. A non-zero layer char is appended, then .el. Example: 007 with layer 'A' becomes
        /// 7A.el, while A07 with layer 'B' becomes A07B.el. The name must not be empty: the scan
        /// then rejects nothing and name[0] throws.
        /// </summary>
        public static string getRealNameEl(string name, char layer)
        {
            string ret;
            int onlyDigits = 1;
            int i = 0;
            for (i = 0; i < name.Length; i++)
            {
                // Dots and spaces are ignored by the numeric test, so 1.50 and 12 3 still count as
                // numeric.
                if (name[i] != '.' && name[i] != ' ')
                {
                    if (name[i] < '0' || name[i] > '9')
                    {
                        onlyDigits = 0; break;
                    }
                }
            }
            if (onlyDigits == 1)
            {
                // Only a leading zero triggers trimming, and TrimStart removes the whole run, so
                // 0012 becomes 12.
                if (name[0] == '0')
                {
                    ret = name.TrimStart('0');
                }
                else
                {
                    ret = name;
                }
            }
            else
            {
                ret = name;
            }
            // A layer of '\0' means no layer suffix.
            if (layer != 0)
                ret = ret + layer;
            ret += ".el";
            return ret;
        }

        /// <summary>
        /// Uses the same numeric test and zero trimming as getRealNameEl, without a layer, and ends
        /// in .unq: 0042 becomes 42.unq. readElUnique and writeElUnique both build the file name
        /// here, so the two agree on which file holds a given unique.
        /// </summary>
        public static string getRealNameUnique(string name)
        {
            string ret;
            int onlyDigits = 1;
            int i = 0;
            for (i = 0; i < name.Length; i++)
            {
                if (name[i] != '.' && name[i] != ' ')
                {
                    if (name[i] < '0' || name[i] > '9')
                    {
                        onlyDigits = 0; break;
                    }
                }
            }
            if (onlyDigits == 1)
            {
                if (name[0] == '0')
                {
                    ret = name.TrimStart('0');
                }
                else
                {
                    ret = name;
                }
            }
            else
            {
                ret = name;
            }
            ret += ".unq";
            return ret;
        }

        /*
         * project.dat
         */

        public static void writeProject(ZP_Project project)
        {
            // project.dat sits in the project folder, with no drawing subfolder, and holds one
            // single-block data record; FileMode.Create replaces the whole file on every write.
            string path = Dio.getPath(project.po, project.prj, null) + "project.dat";
            Dio.IO<ZP_Project>.writeSingleDataRecord(project, path, ZP_Project.ID);
        }

        public static ZP_Project readProject(string po, string prj)
        {
            ZP_Project project = Dio.IO<ZP_Project>.getSingleDataRecord(Dio.getPath(po, prj, null) + "project.dat", ZP_Project.ID);
            if (project != null)
            {
                // po and prj are set from the arguments, so writeProject and readDrawing, which
                // build paths from these fields, reach the same folder this call read from.
                project.po = po;
                project.prj = prj;
            }
            return project;
        }

        /*
         * Drawing.dat
         */

        public static void writeDrawing(ZP_Project project, ZP_Drawing drawing)
        {
            // Each drawing has its own subfolder named by drawing.drawing; drawing.dat there holds
            // one single-block data record.
            string path = Dio.getPath(project.po, project.prj, drawing.drawing) + "drawing.dat";
            Dio.IO<ZP_Drawing>.writeSingleDataRecord(drawing, path, ZP_Drawing.ID);
        }

        public static ZP_Drawing readDrawing(ZP_Project project, string name)
        {
            ZP_Drawing drawing = Dio.IO<ZP_Drawing>.getSingleDataRecord(Dio.getPath(project.po, project.prj, name) + "drawing.dat", ZP_Drawing.ID);
            if (drawing != null)
            {
                // The drawing is linked back to its project and given the folder keys, so later
                // calls through it (readSections, readElUnique, writeEl) resolve paths from
                // drawing.po, drawing.prj and drawing.drawing.
                drawing.project = project;
                drawing.po = project.po;
                drawing.prj = project.prj;
                drawing.drawing = name;
            }
            return drawing;
        }

        /*
         * complete Drawing -> koppelen Section & Unique aan El & ElUnique
         */

        public static void completeDrawing(ZP_Drawing drawing)
        {
            // Links each unique to its element definitions and its section. For every unique whose
            // first element slot is empty, the elmdefs entries with the same ElmDef are stored by
            // layer. Then the first section whose DrawingName equals this drawing's folder name
            // and whose Section equals the unique's is attached to the unique and to its first
            // five element slots. A unique with no matching section keeps whatever section links
            // it had.
            int i;
            System.Collections.Generic.List<ZP_Section> sectionList = drawing.sections;
            foreach (ZP_ElUnique unique in drawing.uniques)
            {
                // The fill runs only while slot 0 is empty, so a unique that is already linked is
                // not rescanned; one without a layer 'A' element is rescanned on every call and
                // gets the same matches again.
                if (unique.el[0] == null)
                {
                    foreach (ZP_El el in drawing.elmdefs)
                    {
                        if (unique.data.ElmDef == el.data.ElmDef)
                        {
                            // Layer is a letter, so subtracting 65 maps 'A' to slot 0, 'B' to slot
                            // 1 and so on; a layer outside the array's range throws
                            // IndexOutOfRangeException.
                            int l = el.data.Layer - 65;
                            unique.el[l] = el;
                        }
                    }
                }


                // Sections are matched on drawing name as well as section name, and the search
                // stops at the first match, so a duplicate pair later in the list is never used.
                foreach (ZP_Section section in sectionList)
                {
                    if (drawing.drawing == section.data.DrawingName &&
                        unique.data.Section == section.data.Section)
                    {
                        unique.section = section;
                        // Only slots 0 to 4 ('A' to 'E') get the section link, so unique.el must
                        // have at least five slots; empty slots are skipped.
                        for (i = 0; i < 5; i++)
                        {
                            if (unique.el[i] != null)
                            {
                                unique.el[i].section = section;
                            }
                        }
                        break;
                    }
                }
            }
        }

        /*
         * write El
         */

        public static void writeEl(ZP_Drawing drawing, ZP_El el)
        {
            // The element file lives in the drawing folder under the name getRealNameEl builds
            // from ElmDef and layer; FileMode.Create replaces an existing file.
            string path = Dio.getPath(drawing.po, drawing.prj, drawing.drawing) + Dio.getRealNameEl(el.data.ElmDef, el.data.Layer);
            try
            {
                using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(new System.IO.FileStream(path, System.IO.FileMode.Create)))
                {
                    // The file is a sequence of Int16-typed groups in a fixed order: the element
                    // itself, its contour, its vars, then the Materialen, Cutouts, Tralies and
                    // ProdWap lists. Each group's stored length is its slot size plus the given
                    // offset (28 here), and getSingleElRecord subtracts the offset again to find
                    // the slot size.
                    Dio.IO<ZP_El>.writeSingleElRecord(el, writer, ZP_El.ID, 28);

                    // maximaal 4 punten (Point) per struct
                    Dio.IO<ZP_ElC>.writeSingleElRecordIndex(el.contour, writer,
                                                            ZP_ElC.ID, 41,
                                                            el.data.nPoint, 4);

                    // Vars is a one-slot group like the element header, written with offset 24.
                    Dio.IO<ZP_Vars>.writeSingleElRecord(el.vars, writer,
                                                       ZP_Vars.ID, 24);

                    // An empty list writes no group at all, so a reader finds the next group's
                    // type, or the terminator, where this one would have been.
                    Dio.IO<ZP_ElMat>.writeMultipleElRecordIndex(el.Materialen, writer,
                                                                ZP_ElMat.ID, 45);

                    // maximaal 8 punten (Line) per struct
                    Dio.IO<ZP_ElCutout>.writeMultipleElRecordSubIndex(el.Cutouts, writer,
                                                                    ZP_ElCutout.ID, 41, 8);

                    // Tralies and ProdWap use the same one-slot-per-item layout as Materialen.
                    Dio.IO<ZP_ElGirder>.writeMultipleElRecordIndex(el.Tralies, writer,
                                                                   ZP_ElGirder.ID, 45);

                    Dio.IO<ZP_ElRod>.writeMultipleElRecordIndex(el.ProdWap, writer,
                                                                ZP_ElRod.ID, 45);

                    // A zero type word ends the file; getSingleElRecord and skipElRecords report
                    // it as type 0, which ends the type != 0 loops used in this class.
                    writer.Write((UInt16)0);
                }
            }
            catch (Exception ex)
            {
                // On any failure Util.breakPoint is called and nothing reaches the caller; the
                // file keeps the groups written before the error.
                Util.breakPoint("");
                el = null;
            }
        }

        public static ZP_ElUnique readElUnique(ZP_Drawing drawing, string unique, bool addToList)
        {
            // Opens the unique's .unq file in the drawing folder; FileMode.Open throws
            // FileNotFoundException if the file is missing, and this method does not catch it.
            using (System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.FileStream(Dio.getPath(drawing.po, drawing.prj, drawing.drawing) + Dio.getRealNameUnique(unique), System.IO.FileMode.Open)))
            {
                int type;
                ZP_ElUnique eu;
                eu = Dio.IO<ZP_ElUnique>.getSingleDataRecord(reader, ZP_ElUnique.ID, out type, 0);
                // The unique gets a back-link to its drawing and is added to drawing.uniques only
                // when the caller asks, so a caller that already holds it in the list can reread
                // it without a second entry.
                eu.drawing = drawing;
                if (addToList) drawing.uniques.Add(eu);
                // Any record chains after the first are skipped one chain at a time until a zero
                // type is reported.
                while (type != 0)
                {
                    Dio.IO.skipDataRecords(reader, type, out type);
                }
                reader.Close();
                return eu;
            }
        }

        public static void writeElUnique(ZP_Drawing drawing, ZP_ElUnique unique)
        {
            // Writes the unique as one single-block data record, replacing the file that
            // readElUnique opens for the same ElUnique name.
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(new System.IO.FileStream(Dio.getPath(drawing.po, drawing.prj, drawing.drawing) + Dio.getRealNameUnique(unique.data.ElUnique), System.IO.FileMode.Create));
            Dio.IO<ZP_ElUnique>.writeSingleDataRecord(unique, writer, ZP_ElUnique.ID);
            writer.Close();
        }

        /*
         * Section.dat & Section.idx
         */

        public static System.Collections.Generic.List<ZP_Section> readSections(ZP_Drawing drawing)
        {
            // Collects the drawing's sections. A section.dat in the drawing folder is read
            // sequentially and its sections are returned if there are any. Otherwise the project
            // folder's section.dat is read through section.idx, which lists where each section
            // record starts. If neither section.dat exists the list comes back empty.
            System.Collections.Generic.List<ZP_Section> sections = new System.Collections.Generic.List<ZP_Section>();

            string dir = Dio.getPath(drawing.po, drawing.prj, drawing.drawing);

            if (System.IO.File.Exists(dir + "section.dat"))
            {
                System.IO.FileStream fs = new System.IO.FileStream(dir + "section.dat", System.IO.FileMode.Open);
                System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
                int type = 0;
                do
                {
                    // section.dat in the drawing folder is read sequentially: a type 14 section,
                    // optionally followed by its type 15 contour, until the end of the file. The
                    // record reader reports 0 at the end of each record's chain, so the type of
                    // what follows is peeked from the file, -1 at its end.
                    ZP_Section sect = Dio.IO<ZP_Section>.getSingleDataRecord(reader, ZP_Section.ID, out type, 0);
                    sections.Add(sect);
                    type = reader.PeekChar();
                    if (type == ZP_SectC.ID)
                    {
                        sect.contour = Dio.IO<ZP_SectC>.getSingleDataRecord(reader, ZP_SectC.ID, out type, 99999);
                        type = reader.PeekChar();
                    }
                } while (type > 0);
                fs.Close();
                reader.Close();
                if (sections.Count != 0) return sections;
            }

            dir = Dio.getPath(drawing.po, drawing.prj, null);
            if (System.IO.File.Exists(dir + "section.dat"))
            {
                // Once the project-wide section.dat exists, section.idx must exist too;
                // FileMode.Open throws if it is missing.
                System.IO.BinaryReader indexReader = new System.IO.BinaryReader(new System.IO.FileStream(dir + "section.idx", System.IO.FileMode.Open));
                System.IO.FileStream fs = new System.IO.FileStream(dir + "section.dat", System.IO.FileMode.Open);
                System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
                int type = 0;
                // Each index entry is 36 bytes: a 30-byte name, 2 pad bytes and a UInt32 offset
                // into section.dat, the layout writeSections produces.
                while (indexReader.BaseStream.Position < indexReader.BaseStream.Length)
                {
                    // The name is consumed only to move past it; the section is identified by its
                    // own record data.
                    Encoding.Default.GetString(indexReader.ReadBytes(30));
                    indexReader.BaseStream.Position += 2;
                    uint start = indexReader.ReadUInt32();

                    // Jumping to each entry's offset means the list order follows the index, not
                    // the order of records in section.dat.
                    reader.BaseStream.Position = start;
                    type = ZP_Section.ID;
                    ZP_Section sect = null;
                    // Starting with the section ID makes the first pass read the section itself;
                    // after that each read reports the next type, and the switch dispatches on it
                    // until 0 ends this entry.
                    while (type != 0)
                    {
                        switch (type)
                        {
                            case ZP_Section.ID:
                                {
                                    sect = Dio.IO<ZP_Section>.getSingleDataRecord(reader, ZP_Section.ID, out type, 0);
                                    sections.Add(sect);
                                    break;
                                }
                            case ZP_SectC.ID:
                                {
                                    sect.contour = Dio.IO<ZP_SectC>.getSingleDataRecord(reader, ZP_SectC.ID, out type, 9999);
                                    // Collapses a run of repeated points at the contour's end:
                                    // scanning back from the last point, each point within 1e-8 of
                                    // its predecessor is counted and that many are removed.
                                    // Example: A, B, C, C, C gives k = 2 and leaves A, B, C. The
                                    // scan stops at index 2, so the first two points are always
                                    // kept.
                                    int n = sect.contour.data.Point.Count - 1; int k = 0;
                                    for (; n > 1; n--)
                                        if (sect.contour.data.Point[n].almostEqual(sect.contour.data.Point[n - 1], 0.00000001))
                                            k++;
                                        else break;
                                    sect.contour.data.Point.RemoveRange(sect.contour.data.Point.Count - k, k);
                                    break;
                                }
                            default:
                                {
                                    // Any other type inside the entry is skipped as element
                                    // groups, so the loop can reach the next known type or 0.
                                    Dio.IO.skipElRecords(reader, type, out type);
                                    break;
                                }
                        }
                    }
                }
                indexReader.Close();
                reader.Close();
                fs.Close();
                indexReader.Dispose();
                reader.Dispose();
                fs.Dispose();
            }

            return sections;
        }

        public static void writeSections(ZP_Drawing drawing, System.Collections.Generic.List<ZP_Section> sections)
        {
            // Writes the given sections to section.dat and section.idx in the drawing folder named
            // by drawing.data.Drawing, replacing both files. For each section the data file offset
            // is noted, the section record and its contour follow, and one index entry points back
            // at that offset.
            string path = Dio.getPath(drawing.po, drawing.prj, drawing.data.Drawing);
            System.IO.FileStream dataStream = new System.IO.FileStream(path + "section.dat", System.IO.FileMode.Create);
            System.IO.BinaryWriter dataWriter = new System.IO.BinaryWriter(dataStream);
            System.IO.FileStream indexStream = new System.IO.FileStream(path + "section.idx", System.IO.FileMode.Create);
            System.IO.BinaryWriter indexWriter = new System.IO.BinaryWriter(indexStream);

            System.UInt32 index = 0;
            foreach (ZP_Section sect in sections)
            {
                // The offset is taken before the section is written, so the index entry points at
                // the section's header; it is stored as UInt32.
                index = (UInt32)dataWriter.BaseStream.Position;

                Dio.IO<ZP_Section>.writeSingleDataRecord(sect, dataWriter, ZP_Section.ID);
                if (sect.contour != null)
                {
                    // The contour follows its section directly as chained blocks of 4 points each;
                    // a 10-point contour gives 3 blocks.
                    Dio.IO<ZP_SectC>.writeSingleDataRecordIndex(sect.contour, dataWriter, ZP_SectC.ID, sect.contour.data.Point.Count, 4);
                }
                else Log.writeWarningLn("ExportDIO: Section {0} no contour!", sect.data.Section);
                // Entry layout matches the reader: a 30-wide name, two spaces of one byte each
                // under BinaryWriter's default UTF-8 encoding, then the UInt32 offset.
                indexWriter.Write(ToFixedCharArray.toFixedCharArray(sect.data.Section, 30));
                indexWriter.Write(' ');
                indexWriter.Write(' ');
                indexWriter.Write(index);
            }
            dataStream.Close();
            dataWriter.Dispose();
            indexStream.Close();
            indexWriter.Dispose();
        }

        /*
         * vars.dat & vars.idx
         */

        public static System.Collections.Generic.Dictionary<string, ZP_Vars> readVars(ZP_Drawing drawing)
        {
            // Builds a dictionary of vars keyed by SetName from the project folder's vars.dat,
            // locating each record through vars.idx; both files must exist, since FileMode.Open
            // throws otherwise.
            System.Collections.Generic.Dictionary<string, ZP_Vars> vars = new System.Collections.Generic.Dictionary<string, ZP_Vars>();
            string path = Dio.getPath(drawing.po, drawing.prj, null);
            using (System.IO.BinaryReader indexReader = new System.IO.BinaryReader(new System.IO.FileStream(path + "vars.idx", System.IO.FileMode.Open)))
            using (System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.FileStream(path + "vars.dat", System.IO.FileMode.Open)))
            {
                int type = 0;
                // Index entries are 16 bytes: a 10-byte name, 2 pad bytes and the UInt32 start
                // offset, as writeVars lays them out.
                while (indexReader.BaseStream.Position < indexReader.BaseStream.Length)
                {
                    Encoding.Default.GetString(indexReader.ReadBytes(10));
                    indexReader.BaseStream.Position += 2;
                    uint start = indexReader.ReadUInt32();

                    reader.BaseStream.Position = start;
                    type = ZP_Vars.ID;
                    ZP_Vars vs = null;
                    while (type != 0)
                    {
                        if (type == ZP_Vars.ID)
                        {
                            vs = Dio.IO<ZP_Vars>.getSingleDataRecord(reader, ZP_Vars.ID, out type, 0);
                            // A SetName seen twice makes Dictionary.Add throw ArgumentException,
                            // which ends the whole read.
                            vars.Add(vs.data.SetName, vs);
                        }
                        else
                        {
                            // Other types are skipped until a zero type ends this entry.
                            Dio.IO.skipElRecords(reader, type, out type);
                        }
                    }
                }

                indexReader.Close();
                reader.Close();
                indexReader.Dispose();
                reader.Dispose();
            }

            return vars;
        }

        public static void writeVars(ZP_Drawing drawing, System.Collections.Generic.List<ZP_Vars> vars)
        {
            // Writes the list in order to vars.dat and vars.idx in the drawing folder named by
            // drawing.data.Drawing; each vars record is one block, and its index entry holds the
            // offset where that block starts.
            string path = Dio.getPath(drawing.po, drawing.prj, drawing.data.Drawing);
            System.IO.FileStream dataStream = new System.IO.FileStream(path + "vars.dat", System.IO.FileMode.Create);
            System.IO.BinaryWriter dataWriter = new System.IO.BinaryWriter(dataStream);
            System.IO.FileStream indexStream = new System.IO.FileStream(path + "vars.idx", System.IO.FileMode.Create);
            System.IO.BinaryWriter indexWriter = new System.IO.BinaryWriter(indexStream);

            System.UInt32 index = 0;
            foreach (ZP_Vars vs in vars)
            {
                index = (UInt32)dataWriter.BaseStream.Position;

                Dio.IO<ZP_Vars>.writeSingleDataRecord(vs, dataWriter, ZP_Vars.ID);
                // The name field is 10 wide here against 30 for sections; readVars skips exactly
                // 10 name bytes, so both sides must change together.
                indexWriter.Write(ToFixedCharArray.toFixedCharArray(vs.data.SetName, 10));
                indexWriter.Write(' ');
                indexWriter.Write(' ');
                indexWriter.Write(index);
            }
            dataStream.Close();
            dataWriter.Dispose();
            indexStream.Close();
            indexWriter.Dispose();
        }

        /*
         * Interface voor generik IO
         */

        private class IO<T> where T : DIO_Interface, new()
        {
            /// <summary>
            /// Opens the file, reads its first record chain with a point bound of 0 and closes it;
            /// the type reported after the chain is discarded, and a missing file throws from
            /// FileMode.Open.
            /// </summary>
            public static T getSingleDataRecord(string path, int type)
            {
                T record = default(T);
                using (System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.FileStream(path, System.IO.FileMode.Open)))
                {
                    int retType;
                    record = Dio.IO<T>.getSingleDataRecord(reader, type, out retType, 0);
                }
                return record;
            }

            /// <summary>
            /// Writes one single-block record to a new or truncated file. The type is cast to byte
            /// because data records carry a one-byte type, so an ID above 255 would keep only its
            /// low byte.
            /// </summary>
            public static void writeSingleDataRecord(T data, string path, int type)
            {
                using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(new System.IO.FileStream(path, System.IO.FileMode.Create)))
                {
                    Dio.IO<T>.writeSingleDataRecord(data, writer, (byte)type);
                }
            }

            // is gebruikt bij het inlezen van section en vars
            public static T getSingleDataRecord(System.IO.BinaryReader reader,
                                            int type, out int retType,
                                             int totalPoints)
            {
                // Reads one chain of data-record blocks into a single new object. Each block has
                // an 8-byte header (type byte, pad byte, UInt16 payload length, UInt32 absolute
                // offset of the next block or 0xFFFFFFFF) followed by the payload, which goes to
                // readData. All blocks of a chain fill the same object, so a contour split into
                // 4-point blocks accumulates its points. retType is 0 after a complete chain;
                // otherwise it is the first mismatching type, with the stream rewound to that
                // header.
                retType = 0;
                T data = new T();
                while (true)
                {
                    long debugPosStart = reader.BaseStream.Position;
                    if (debugPosStart == 0xFFFFFFFF)
                    {
                        retType = 0;
                        break;
                    }
                    byte readType = reader.ReadByte();
                    if (readType != type)
                    {
                        retType = readType;
                        reader.BaseStream.Position = debugPosStart;
                        break;
                    }
                    // The pad byte after the type is read and ignored.
                    reader.ReadByte();
                    ushort dataLength = reader.ReadUInt16();
                    UInt32 nextStart = reader.ReadUInt32();

                    byte[] buffer = new byte[dataLength];
                    // The payload is copied into its own buffer, so readData works on exactly this
                    // block's bytes; reading past them throws EndOfStreamException, which is
                    // caught below.
                    reader.BaseStream.Read(buffer, 0, dataLength);

                    System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer, false);
                    System.IO.BinaryReader dumpReader = new System.IO.BinaryReader(stream);
                    int size1 = data.getSize();
                    try
                    {
                        // totalPoints passes through as readData's point bound. An
                        // EndOfStreamException ends this block's read and keeps the fields read so
                        // far; any other exception calls Util.breakPoint. In both cases the chain
                        // continues.
                        data.readData(dumpReader, totalPoints);
                    }
                    catch (System.IO.EndOfStreamException ex) { }
                    catch (Exception) { Util.breakPoint(""); }

                    long debugPosEnd = stream.Position;
                    long debugLengthEnd = stream.Length;
                    buffer = null;
                    // 0xFFFFFFFF marks the chain's last block, as the write methods set it.
                    // Otherwise the reader jumps to the absolute offset of the next block, which
                    // may lie anywhere in the file.
                    if (nextStart == 0xFFFFFFFF)
                    {
                        break;
                    }
                    reader.BaseStream.Position = nextStart;
                }
                return data;
            }

            public static T getSingleElRecord(System.IO.BinaryReader reader,
                                            int type, out int retType,
                                            int filledPoints = 0)
            {
                // Reads element groups of the given type. A group header holds an Int16 type, an
                // Int16 length, an Int16 offset and an Int32 slot count, followed by count slots
                // of (length minus offset) bytes each; readData runs once per slot on one object
                // per group. A further group of the same type starts a new object, so the last
                // group's object is returned. With no matching group the result is default(T).
                // retType gets the first other type, with the stream rewound to it.
                retType = 0;
                T data = default(T);
                while (true)
                {
                    long debugPosStart = reader.BaseStream.Position;
                    short readType = reader.ReadInt16();
                    if (readType != type)
                    {
                        retType = readType;
                        reader.BaseStream.Position = debugPosStart;
                        break;
                    }
                    short dataLength = reader.ReadInt16();
                    short dataOffset = reader.ReadInt16();
                    int nMax = reader.ReadInt32();

                    data = new T();
                    // The buffer is one slot: the stored length minus the stored offset.
                    byte[] buffer = new byte[dataLength - dataOffset];
                    for (; nMax > 0; nMax--)
                    {
                        int size1 = data.getSize();
                        // Only the object's own bytes are read; a larger slot's filler is skipped
                        // below.
                        reader.BaseStream.Read(buffer, 0, Math.Min(size1, dataLength - dataOffset));

                        System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer, false);
                        System.IO.BinaryReader dumpReader = new System.IO.BinaryReader(stream);
                        try
                        {
                            data.readData(dumpReader, filledPoints);
                        }
                        catch (System.IO.EndOfStreamException ex) { }
                        catch (Exception) { Util.breakPoint(""); }

                        long debugPosEnd = stream.Position;
                        long debugLengthEnd = stream.Length;
                        dumpReader.Dispose(); stream.Dispose();

                        // The slot holds (length minus offset) bytes but only size1 were read, so
                        // the rest is skipped to reach the next slot. Example: length 100, offset
                        // 28 and getSize 60 leave a 12-byte filler. A negative filler, from an
                        // object larger than the slot, skips nothing.
                        int filler = dataLength - (size1 + dataOffset);
                        if (filler > 0)
                        {
                            reader.BaseStream.Position += filler;
                        }
                    }
                    buffer = null;
                }
                return data;
            }

            public static System.Collections.Generic.List<T> getMultipleElRecords(
                                        System.IO.BinaryReader reader,
                                        int type, out int retType, ref int filledPoints)
            {
                // Reads all groups of the given type into a list. Each whole slot is read, and
                // readData's result decides what comes next: true starts a new object with the
                // next slot, false keeps filling the same one, so an item whose points span
                // several slots becomes one list entry. Example with 8 points per slot and a
                // record point count of 10: the first slot returns false and the second returns
                // true.
                retType = 0;
                System.Collections.Generic.List<T> dataList = new System.Collections.Generic.List<T>();
                while (true)
                {
                    long debugPosStart = reader.BaseStream.Position;
                    short readType = reader.ReadInt16();
                    if (readType != type)
                    {
                        retType = readType;
                        reader.BaseStream.Position = debugPosStart;
                        break;
                    }
                    short dataLength = reader.ReadInt16();
                    short dataOffset = reader.ReadInt16();
                    int nMax = reader.ReadInt32();

                    byte[] buffer = new byte[dataLength - dataOffset];
                    T data = default(T);
                    // Each group starts with a fresh object; the flag only carries over between
                    // slots of the same group.
                    bool bNewSub = true;
                    for (; nMax > 0;)
                    {
                        // Every slot is read in full, (length minus offset) bytes, so no filler
                        // has to be skipped.
                        reader.BaseStream.Read(buffer, 0, dataLength - dataOffset);

                        System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer, false);
                        System.IO.BinaryReader dumpReader = new System.IO.BinaryReader(stream);

                        bool doAddList = false;
                        if (bNewSub)
                        {
                            doAddList = true;
                            data = new T();
                        }
                        int size1 = data.getSize();
                        try
                        {
                            bNewSub = data.readData(dumpReader, filledPoints);
                        }
                        catch (System.IO.EndOfStreamException ex) { }
                        catch (Exception) { Util.breakPoint(""); }

                        long debugPosEnd = stream.Position;
                        long debugLengthEnd = stream.Length;

                        // An object is added when it is created, not when it is finished, so an
                        // entry stays partly filled if the group ends before readData returns
                        // true.
                        if (doAddList)
                        {
                            dataList.Add(data);
                        }
                        nMax--;
                        dumpReader.Dispose(); stream.Dispose();
                    }
                    buffer = null;
                }
                return dataList;
            }

            public static void writeSingleDataRecord(T data, System.IO.BinaryWriter writer, byte type)
            {
                // Writes one block with the same 8-byte header getSingleDataRecord reads: the
                // payload length comes from getSize and the next offset is 0xFFFFFFFF, so the
                // chain ends here. The payload then goes through writeData with every index and
                // point argument 0. On failure Util.breakPoint is called and the bytes written so
                // far stay in the stream.
                try
                {
                    writer.Write(type);
                    byte zero = 0;
                    writer.Write(zero);
                    UInt16 nBytes = (UInt16)data.getSize();
                    writer.Write(nBytes);
                    UInt32 nextBlock = 0xFFFFFFFF;
                    writer.Write(nextBlock);
                    data.writeData(writer, 0, 0, 0, 0);
                }
                catch (Exception ex)
                {
                    Util.breakPoint("");
                }
            }

            public static void writeSingleDataRecordIndex(T data, System.IO.BinaryWriter writer,
                                                      byte type, int nPoint, int pointsPerStructure)
            {
                try
                {
                    // Splits nPoint points into blocks of pointsPerStructure, rounding up: 10
                    // points at 4 per block give 3 blocks starting at points 0, 4 and 8. Zero
                    // points write no block at all.
                    int n = nPoint / pointsPerStructure;
                    if (nPoint % pointsPerStructure > 0) n++;
                    int index = 0;
                    int iPoint = 0;
                    for (; n > 0; n--)
                    {
                        // Each structure is a block of its own whose header covers it alone; its
                        // next-block field chains it to the block that follows, the last one ends
                        // the chain.
                        writer.Write(type);
                        byte zero = 0;
                        writer.Write(zero);
                        UInt16 nBytes = (UInt16)data.getSize();
                        writer.Write(nBytes);
                        // Position is just past the length field, so adding 4 for the next-offset
                        // field and nBytes for the payload gives the start of the following block;
                        // this holds only if writeData writes exactly getSize bytes. The last
                        // block gets 0xFFFFFFFF.
                        UInt32 nextBlock = n > 1 ? (UInt32)(writer.BaseStream.Position + 4 + nBytes) : 0xFFFFFFFF;
                        writer.Write(nextBlock);
                        // index stays 0 for every block; iPoint tells writeData which points this
                        // block carries.
                        data.writeData(writer, index, 0, iPoint, nPoint);
                        iPoint += pointsPerStructure;
                    }
                }
                catch (Exception ex)
                {
                    Util.breakPoint("");
                }
            }

            public static void writeMultipleElRecordIndex(System.Collections.Generic.List<T> dataList,
                                                          System.IO.BinaryWriter writer,
                                                          short type, int dataOffset)
            {
                // An empty list produces no header either; readers then meet the next group's type
                // instead.
                if (dataList.Count == 0) return;
                writer.Write(type);
                // The slot size is taken from the first item's getSize, so every item must have
                // that size; the stored length adds dataOffset, which readers subtract again.
                UInt16 dataBytes = (UInt16)(dataList[0].getSize() + dataOffset);
                writer.Write(dataBytes);
                writer.Write((UInt16)dataOffset);
                int num = dataList.Count;
                writer.Write(num);
                int index = 0;
                try
                {
                    foreach (T item in dataList)
                    {
                        // writeData returns the advanced index, so items numbered through an Index
                        // field count up across the whole list from 0.
                        index = item.writeData(writer, index, 0, 0, item.getNumberOfPoints());
                    }
                }
                catch (Exception ex)
                {
                    Util.breakPoint("");
                }
            }

            public static void writeMultipleElRecordSubIndex(System.Collections.Generic.List<T> dataList,
                                                      System.IO.BinaryWriter writer,
                                                      short type, int dataOffset,
                                                      int pointsPerStructure)
            {
                // Writes a group in which each cutout takes ceil(nPoints / pointsPerStructure)
                // slots, and the header's count is the total number of slots: cutouts of 10 and 3
                // points at 8 per slot give 2 + 1 = 3. Within one item, subIndex counts the slots
                // from 0 and iPoint advances by pointsPerStructure, so each slot carries the next
                // points.
                if (dataList.Count == 0) return;
                writer.Write(type);
                // The slot size comes from the first item's getSize, as in
                // writeMultipleElRecordIndex.
                UInt16 dataBytes = (UInt16)(dataList[0].getSize() + dataOffset);
                writer.Write(dataBytes);
                writer.Write((UInt16)dataOffset);
                int index = 0;
                int nMax = 0;
                foreach (T data in dataList)
                {
                    if (data is ZP_ElCutout)
                    {
                        ZP_ElCutout cu = data as ZP_ElCutout;
                        nMax += cu.data.nPoints / pointsPerStructure;
                        if (cu.data.nPoints % pointsPerStructure > 0) nMax++;
                    }
                }
                if (nMax == 0) nMax = dataList.Count;
                writer.Write(nMax);
                index = 0;
                foreach (T data in dataList)
                {
                    int nPoints = 0;
                    if (data is ZP_ElCutout)
                    {
                        nPoints = (data as ZP_ElCutout).data.nPoints;
                    }
                    // subIndex and iPoint restart at 0 for each item.
                    int subIndex = 0;
                    int iPoint = 0;
                    int n = nPoints / pointsPerStructure;
                    if (nPoints % pointsPerStructure > 0) n++;
                    try
                    {
                        for (; n > 0; n--)
                        {
                            // Every slot of an item gets the same index, which then advances by
                            // one per item; writeData's return value is not used here.
                            data.writeData(writer, index, subIndex, iPoint, nPoints);
                            subIndex++;
                            iPoint += pointsPerStructure;
                        }
                        index++;
                    }
                    catch (Exception ex)
                    {
                        Util.breakPoint("");
                    }
                }
            }

            public static void writeSingleElRecord(T data, System.IO.BinaryWriter writer,
                                                   short type, int dataOffset)
            {
                // Writes a group holding exactly one slot, the layout getSingleElRecord reads:
                // type, slot length plus dataOffset, dataOffset, count 1, then the payload. The
                // length is stored as Int16, so getSize plus dataOffset must stay below 32768.
                writer.Write(type);
                Int16 dataBytes = (Int16)(data.getSize() + dataOffset);
                writer.Write(dataBytes);
                writer.Write((UInt16)dataOffset);
                int num = 1;
                writer.Write(num);
                try
                {
                    data.writeData(writer, 0, 0, 0, 0);
                }
                catch (Exception ex)
                {
                    Util.breakPoint("");
                }
            }

            public static void writeSingleElRecordIndex(T data, System.IO.BinaryWriter writer,
                                                       short type, int dataOffset,
                                                       int nPoint, int pointsPerStructure)
            {
                // Like writeSingleElRecord, but one object's points are spread over ceil(nPoint /
                // pointsPerStructure) equal slots, and iPoint advances by pointsPerStructure for
                // each one. writeEl uses it for the contour: 9 points at 4 per slot give 3 slots
                // holding points 0 to 3, 4 to 7, and 8 plus padding.
                writer.Write(type);
                Int16 dataBytes = (Int16)(data.getSize() + dataOffset);
                writer.Write(dataBytes);
                writer.Write((UInt16)dataOffset);
                int num = nPoint / pointsPerStructure;
                if (nPoint % pointsPerStructure > 0) num++;
                writer.Write(num);
                try
                {
                    int index = 0;
                    int iPoint = 0;
                    for (; num > 0; num--)
                    {
                        // Each writeData call returns the index the next call continues from.
                        index = data.writeData(writer, index, 0, iPoint, nPoint);
                        iPoint += pointsPerStructure;
                    }
                    index++;
                }
                catch (Exception ex)
                {
                    Util.breakPoint(ex);
                }
            }

            public virtual int getPointCount()
            {
                return 0;
            }
        }

        private class IO
        {
            /// <summary>
            /// Follows a chain of byte-typed data records without reading payloads, jumping from
            /// block to block through the next offsets. At the chain's last block retType is 0, not
            /// the type of whatever follows. A different type at the current position is reported
            /// instead, with the stream rewound to it.
            /// </summary>
            public static void skipDataRecords(System.IO.BinaryReader reader, int type, out int retType)
            {
                retType = 0;
                while (true)
                {
                    long debugPosStart = reader.BaseStream.Position;
                    byte readType = reader.ReadByte();
                    if (readType != type)
                    {
                        retType = readType;
                        reader.BaseStream.Position = debugPosStart;
                        break;
                    }
                    reader.ReadByte();
                    Int16 dataLength = reader.ReadInt16();
                    UInt32 offset = reader.ReadUInt32();
                    if (offset == 0xFFFFFFFF)
                    {
                        retType = 0;
                        break;
                    }
                    reader.BaseStream.Position = offset;
                }
            }

            /// <summary>
            /// Skips consecutive element groups of one type by jumping over count × (length −
            /// offset) bytes after each header: count 3, length 100 and offset 28 skip 216 bytes.
            /// retType is the first other type, with the stream rewound to its header, so the
            /// terminator writeEl writes comes back as 0; at the end of the stream ReadInt16
            /// throws.
            /// </summary>
            public static void skipElRecords(System.IO.BinaryReader reader, int type, out int retType)
            {
                retType = 0;
                while (true)
                {
                    long debugPosStart = reader.BaseStream.Position;
                    short readType = reader.ReadInt16();
                    if (readType != type)
                    {
                        retType = readType;
                        reader.BaseStream.Position = debugPosStart;
                        break;
                    }
                    short dataLength = reader.ReadInt16();
                    short dataOffset = reader.ReadInt16();
                    int nMax = reader.ReadInt32();
                    reader.BaseStream.Position += nMax * (dataLength - dataOffset);
                }
            }
        }

        /**********
         * Class writer and parser (generate code:)
         * 
         */
        public static class GenerateDIO_ReadWrite
        {
            /*
             * helper function
             */

            private static bool getAttribute(
                                        System.Reflection.FieldInfo fi,
                                        Type type,
                                        out System.Attribute retAttrib)
            {
                // Finds the first attribute on the field whose runtime type is exactly the given
                // type, so derived attribute types do not match; returns false with a null
                // attribute when there is none.
                object[] f = fi.GetCustomAttributes(false);
                foreach (object o in f)
                {
                    if (o.GetType() == type)
                    {
                        retAttrib = (System.Attribute)o;
                        return true;
                    }
                }
                retAttrib = null;
                return false;
            }

            /*
             * main workers
             */

            private static void processReadArray(System.Reflection.FieldInfo fi,
                                                    System.IO.BinaryWriter writer,
                                                     String typeName)
            {
                // Emits the readData lines for an array field, sized by its ArraySize attribute.
                // Byte and char arrays are read whole, one ReadBytes or ReadChars call per row.
                // Other element types get one Read line per element, and a two-dimensional string
                // array gets one trimmed fixed-width string per row. Example: an Int16[] with len1
                // 3 emits three lines filling elements 0, 1 and 2.
                bool onecharToChar = false;
                string temp;
                if (typeName == "Bytes")
                {
                    onecharToChar = true;
                }
                if (typeName == "Chars")
                {
                    onecharToChar = true;
                }
                System.Attribute attrib;
                if (getAttribute(fi, typeof(ArraySize), out attrib))
                {
                    ArraySize a = (ArraySize)(attrib);
                    if (onecharToChar)
                    {
                        // A len2 of 0 means the array has one dimension.
                        if (a.len2 == 0)
                        {
                            temp = "\t\t\t\tdata." + fi.Name + " = reader.Read" + typeName +
                                    "(" + a.len1 + ");\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        {
                            for (int i = 0; i < a.len1; i++)
                            {
                                temp = "\t\t\t\tdata." + fi.Name + "[" + i + "] = reader.Read" + typeName +
                                        "(" + a.len2 + ");\r\n";
                                writer.Write(temp.ToCharArray());
                            }
                        }
                    }
                    else
                    {
                        if (a.len2 == 0)
                        {
                            for (int i = 0; i < a.len1; i++)
                            {
                                temp = "\t\t\t\tdata." + fi.Name + "[" + i + "] = reader.Read" + typeName +
                                        "();\r\n";
                                writer.Write(temp.ToCharArray());
                            }
                        }
                        else
                        {
                            if (typeName == "String")
                            {
                                for (int i = 0; i < a.len1; i++)
                                {
                                    temp = "\t\t\t\tdata." + fi.Name + "[" + i + "] = " +
                                            "Encoding.Default.GetString(reader.ReadBytes(" +
                                            a.len2 + ")).Trim();\r\n";
                                    writer.Write(temp.ToCharArray());
                                }
                            }
                            else
                            {
                                for (int i = 0; i < a.len1; i++)
                                {
                                    for (int j = 0; j < a.len2; j++)
                                    {
                                        temp = "\t\t\t\tdata." + fi.Name + "[" + i + "," + j + "] = reader.Read" + typeName +
                                        "();\r\n";
                                        writer.Write(temp.ToCharArray());
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without ArraySize no size is known, so a placeholder line marked with ?? is
                    // emitted and a message box names the field.
                    temp = "\t\t\t\tdata." + fi.Name + "[??][??] = ??;";
                    writer.Write(temp.ToCharArray());
                    MessageBox.Show(fi.DeclaringType.Name + "." + fi.Name + " geen ArraySize");
                }
            }

            /// <summary>
            /// Returns the byte width of an array field: len1 × len2 × itemSize, with a len2 of 0
            /// counted as 1. Example: a Double[] with len1 3 and len2 0 gives 3 × 1 × 8 = 24; a
            /// field without ArraySize counts 0.
            /// </summary>
            private static int processCalcArray(System.Reflection.FieldInfo fi, int itemSize)
            {
                System.Attribute attrib;
                if (getAttribute(fi, typeof(ArraySize), out attrib))
                {
                    ArraySize a = (ArraySize)(attrib);
                    if (a.len2 == 0)
                    {
                        a.len2 = 1;
                    }
                    return a.len1 * a.len2 * itemSize;
                }
                return 0;
            }

            private static void processWriteArray(System.Reflection.FieldInfo fi,
                                                 System.IO.BinaryWriter writer,
                                                 String typeName)
            {
                // Emits writeData lines that mirror processReadArray, so the written order matches
                // what the generated readData consumes. Byte and char arrays, or each of their
                // rows, go out in one Write call, which writes the elements with no length prefix.
                bool onecharToChar = false;
                string temp;
                if (typeName == "Bytes")
                {
                    onecharToChar = true;
                }
                if (typeName == "Chars")
                {
                    onecharToChar = true;
                }
                System.Attribute attrib;
                if (getAttribute(fi, typeof(ArraySize), out attrib))
                {
                    ArraySize a = (ArraySize)(attrib);
                    if (onecharToChar)
                    {
                        if (a.len2 == 0)
                        {
                            temp = "\t\t\t\twriter.Write(data." + fi.Name + ");\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        {
                            for (int i = 0; i < a.len1; i++)
                            {
                                temp = "\t\t\t\twriter.Write(data." + fi.Name + "[" + i + "]);\r\n";
                                writer.Write(temp.ToCharArray());
                            }
                        }
                    }
                    else
                    {
                        if (a.len2 == 0)
                        {
                            // One-dimensional arrays of other types get one Write line per
                            // element, in index order.
                            for (int i = 0; i < a.len1; i++)
                            {
                                if (typeName == "String")
                                {
                                    temp = "\t\t\t\twriter.Write(data." + fi.Name + "[???]);\r\n";
                                }
                                else
                                {
                                    temp = "\t\t\t\twriter.Write(data." + fi.Name + "[" + i + "]);\r\n";
                                }
                                writer.Write(temp.ToCharArray());
                            }
                        }
                        else
                        {
                            if (typeName == "String")
                            {
                                for (int i = 0; i < a.len1; i++)
                                {
                                    temp = "\t\t\t\twriter.Write(data." + fi.Name + "[" + i + "].toFixedCharArray(" + a.len2 + "));\r\n";
                                    writer.Write(temp.ToCharArray());
                                }
                            }
                            else
                            {
                                for (int i = 0; i < a.len1; i++)
                                {
                                    for (int j = 0; j < a.len2; j++)
                                    {
                                        temp = "\t\t\t\twriter.Write(data." + fi.Name + "[" + i + "," + j + "]);\r\n";
                                        writer.Write(temp.ToCharArray());
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    temp = "\t\t\t\twriter.Write(data." + fi.Name + "[??][??] = ??;\r\n";
                    writer.Write(temp.ToCharArray());
                    MessageBox.Show(fi.DeclaringType.Name + "." + fi.Name + " geen ArraySize");
                }
            }

            public static void Generate(string className, Type type, bool firstFile, bool lastFile)
            {
                // Appends the generated source for one record class to a fixed output file:
                // overrides of writeData, readData and getSize, each derived from the class's
                // public fields. The calls form a sequence: the one with firstFile creates the
                // file and opens the namespace, later calls append, and the one with lastFile
                // closes the namespace. A message box names each field type it cannot handle.
                FileMode mode = System.IO.FileMode.Append;
                if (firstFile)
                {
                    mode = System.IO.FileMode.Create;
                }
                // FileShare.ReadWrite lets other handles read or write the file while this one
                // appends.
                System.IO.FileStream fs = new System.IO.FileStream("O:\\projects\\revit\\selroFen\\selroFen\\data\\dio_class_def.cs",
                                                                    mode, System.IO.FileAccess.Write,
                                                                    System.IO.FileShare.ReadWrite, 32768);

                // Text goes out through Write(char[]), which writes only the characters;
                // Write(string) would prefix each piece with its length.
                System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs);
                string temp;

                // Only the first call writes the using lines and the namespace opening.
                if (firstFile)
                {
                    temp = "using System;\r\n";
                    writer.Write(temp.ToCharArray());
                    temp = "using System.IO;\r\n";
                    writer.Write(temp.ToCharArray());
                    temp = "using System.Text;\r\n";
                    writer.Write(temp.ToCharArray());

                    temp = "namespace selroFen\r\n";
                    writer.Write(temp.ToCharArray());
                    temp = "{\r\n";
                    writer.Write(temp.ToCharArray());
                }

                // The emitted class is partial and implements DIO_Interface, so it merges with the
                // part that declares the fields.
                temp = "\r\n\t\tpublic partial class " + className + " : DIO_Interface\r\n";
                writer.Write(temp.ToCharArray());
                temp = "\t\t{\r\n";
                writer.Write(temp.ToCharArray());



                // begin write data
                temp = "\t\t\toverride public int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)\r\n";
                writer.Write(temp.ToCharArray());
                temp = "\t\t\t{\r\n";
                writer.Write(temp.ToCharArray());

                // All three emitted methods walk this same GetFields array, so the byte order
                // written, read and sized follows the order of this array.
                System.Reflection.FieldInfo[] fi = type.GetFields();

                foreach (System.Reflection.FieldInfo a in fi)
                {
                    // A field named Index, in any case, is written from the running index and
                    // post-incremented, so the next item gets the next number; this is the value
                    // writeData returns and the list writers pass on.
                    if (a.Name.Equals("Index", StringComparison.InvariantCultureIgnoreCase))
                    {
                        temp = "\t\t\t\twriter.Write(index++);\r\n";
                        writer.Write(temp.ToCharArray());
                    }
                    else
                    if (a.Name.Equals("SubIndex", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // SubIndex comes from the caller, which counts slots within one multi-slot
                        // item.
                        temp = "\t\t\t\twriter.Write(subIndex);\r\n";
                        writer.Write(temp.ToCharArray());
                    }
                    else
                    if (a.FieldType == typeof(string))
                    {
                        // Strings are written as fixed-width char arrays of ArraySize.len1, the
                        // width readData reads back and getSize counts.
                        System.Attribute attrib;
                        if (getAttribute(a, typeof(ArraySize), out attrib))
                        {
                            ArraySize arraySize = (ArraySize)(attrib);
                            temp = "\t\t\t\twriter.Write(data." + a.Name + ".toFixedCharArray(" + arraySize.len1 + "));\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        {
                            temp = "\t\t\t\twriter.Write(data." + a.Name + ".toFixedCharArray(??));\r\n";
                            writer.Write(temp.ToCharArray());
                            MessageBox.Show(className + "." + a.Name + "  Geen CharSize attribuut!");
                        }
                    }
                    else
                    if (a.FieldType == typeof(String[]))
                    {
                        processWriteArray(a, writer, "String");
                    }
                    else
                    if (a.FieldType == typeof(Char[]))
                    {
                        processWriteArray(a, writer, "Chars");
                    }
                    else
                    if (a.FieldType == typeof(Byte[]))
                    {
                        processWriteArray(a, writer, "Bytes");
                    }
                    else
                    if (a.FieldType == typeof(SByte[]))
                    {
                        processWriteArray(a, writer, "SByte");
                    }
                    else
                    if (a.FieldType == typeof(Int16[]))
                    {
                        processWriteArray(a, writer, "Int16");
                    }
                    else
                    if (a.FieldType == typeof(UInt16[]))
                    {
                        processWriteArray(a, writer, "UInt16");
                    }
                    else
                    if (a.FieldType == typeof(UInt16[,]))
                    {
                        processWriteArray(a, writer, "UInt16");
                    }
                    else
                    if (a.FieldType == typeof(Int32[]))
                    {
                        processWriteArray(a, writer, "Int32");
                    }
                    else
                    if (a.FieldType == typeof(UInt32[]))
                    {
                        processWriteArray(a, writer, "UInt32");
                    }
                    else
                    if (a.FieldType == typeof(Int32[,]))
                    {
                        processWriteArray(a, writer, "Int32");
                    }
                    else
                    if (a.FieldType == typeof(Double[]))
                    {
                        processWriteArray(a, writer, "Double");
                    }
                    else
                    if (a.FieldType == typeof(float[]))
                    {
                        processWriteArray(a, writer, "float");
                    }
                    else
                    if (a.FieldType == typeof(ZP_Date))
                    {
                        // A ZP_Date is written as Day, Month and Year in that order, which getSize
                        // counts as 1, 1 and 2 bytes.
                        temp = "\t\t\t\twriter.Write(data." + a.Name + ".Day);\r\n";
                        writer.Write(temp.ToCharArray());
                        temp = "\t\t\t\twriter.Write(data." + a.Name + ".Month);\r\n";
                        writer.Write(temp.ToCharArray());
                        temp = "\t\t\t\twriter.Write(data." + a.Name + ".Year);\r\n";
                        writer.Write(temp.ToCharArray());
                    }
                    else
                    if (a.FieldType == typeof(ZP_Section.ConSectionData[]))
                    {
                        // A ConSectionData array is written as exactly 8 entries, member by
                        // member; the 10-wide ConSection matches the 10 bytes the generated
                        // readData takes.
                        temp = "\t\t\t\tint t;\r\n";
                        writer.Write(temp.ToCharArray());
                        temp = "\t\t\t\tfor (t = 0; t < 8; t++)\r\n";
                        writer.Write(temp.ToCharArray());
                        temp = "\t\t\t\t{";
                        writer.Write(temp.ToCharArray());
                        temp = "\t\t\t\twriter.Write(data." + a.Name + "[t].Side);\r\n";
                        writer.Write(temp.ToCharArray());
                        temp = "\t\t\t\twriter.Write(data." + a.Name + "[t].Layer);\r\n";
                        writer.Write(temp.ToCharArray());
                        temp = "\t\t\t\twriter.Write(data." + a.Name + "[t].ConSection.toFixedCharArray(10));\r\n";
                        writer.Write(temp.ToCharArray());
                        temp = "\t\t\t\twriter.Write(data." + a.Name + "[t].ConLayer);\r\n";
                        writer.Write(temp.ToCharArray());
                        temp = "\t\t\t\twriter.Write(data." + a.Name + "[t].Dist);\r\n";
                        writer.Write(temp.ToCharArray());
                        temp = "\t\t\t\twriter.Write(data." + a.Name + "[t].ConType);\r\n";
                        writer.Write(temp.ToCharArray());
                        temp = "\t\t\t\t}\r\n";
                        writer.Write(temp.ToCharArray());
                    }
                    else
                    if (a.FieldType == typeof(System.Collections.Generic.List<Point2d>) ||
                        a.FieldType == typeof(System.Collections.Generic.List<Point3d>))
                    {
                        // Point lists are written in slots of len1 points: write1 real points from
                        // iPoint, then write2 zero points as padding, so every slot is the same
                        // size. Example: 10 points with len1 4 at iPoint 8 write 2 points and 2
                        // zero points. A point list without ArraySize emits nothing.
                        System.Attribute attrib;
                        if (getAttribute(a, typeof(ArraySize), out attrib))
                        {
                            ArraySize arraySize = (ArraySize)(attrib);

                            temp = "\t\t\t\tint write1 = Math.Min(mPoints - iPoint," + arraySize.len1 + ");\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\tint write2 = " + arraySize.len1 + " - write1;\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t{\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t\tint t;\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t\tfor(t=0;t<write1;t++)\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t\t{\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t\t\twriter.Write(data." + a.Name + "[iPoint][0]);\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t\t\twriter.Write(data." + a.Name + "[iPoint][1]);\r\n";
                            writer.Write(temp.ToCharArray());
                            if (a.FieldType == typeof(System.Collections.Generic.List<Point3d>))
                            {
                                temp = "\t\t\t\t\t\twriter.Write(data." + a.Name + "[iPoint][2]);\r\n";
                                writer.Write(temp.ToCharArray());
                            }
                            temp = "\t\t\t\t\t\tiPoint++;\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t\t}\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t\tfor(t=0;t<write2;t++)\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t\t{\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t\t\twriter.Write(0.0);\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t\t\twriter.Write(0.0);\r\n";
                            writer.Write(temp.ToCharArray());
                            if (a.FieldType == typeof(System.Collections.Generic.List<Point3d>))
                            {
                                temp = "\t\t\t\t\t\twriter.Write(0.0);\r\n";
                                writer.Write(temp.ToCharArray());
                            }
                            temp = "\t\t\t\t\t\tiPoint++;\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t\t}\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t}\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                    }
                    else
                    if (a.FieldType == typeof(char))
                    {
                        // The emitted code casts a char to Byte so it takes one byte, matching
                        // getSize and the (Char)ReadByte read.
                        temp = "\t\t\t\twriter.Write((Byte)data." + a.Name + ");\r\n";
                        writer.Write(temp.ToCharArray());
                    }
                    else
                    {
                        // Any other type relies on a BinaryWriter.Write overload that accepts the
                        // field's type.
                        temp = "\t\t\t\twriter.Write(data." + a.Name + ");\r\n";
                        writer.Write(temp.ToCharArray());
                    }
                }

                // The returned index is what writeSingleElRecordIndex and
                // writeMultipleElRecordIndex pass to the next call.
                temp = "\t\t\treturn(index);\r\n";
                writer.Write(temp.ToCharArray());
                temp = "\t\t\t}\r\n\r\n";
                writer.Write(temp.ToCharArray());
                // end write data



                // begin fillData
                temp = "\t\t\toverride public bool readData(BinaryReader reader, int filledPoints)\r\n";
                writer.Write(temp.ToCharArray());
                // iPoint is set from a list's Count before any point is read. ret stays true for
                // records without point lists, so getMultipleElRecords starts a new object at
                // every slot for those records.
                temp = "\t\t\t{\r\n\t\t\t\tint iPoint = -1;\r\n";
                writer.Write(temp.ToCharArray());
                temp = "\r\n\t\t\t\tbool ret = true;\r\n";
                writer.Write(temp.ToCharArray());
                try
                {
                    foreach (System.Reflection.FieldInfo a in fi)
                    {
                        if (a.FieldType == typeof(string))
                        {
                            object[] attribs = a.GetCustomAttributes(false);
                            bool fixedLen = false;
                            foreach (object o in attribs)
                            {
                                if (o.GetType() == typeof(ArraySize))
                                {
                                    ArraySize len = (ArraySize)(o);
                                    // A fixed string is read as len1 bytes in the system default
                                    // encoding and trimmed of surrounding whitespace.
                                    temp = "\t\t\t\tdata." + a.Name + " = Encoding.Default.GetString(" + "reader.ReadBytes(" + len.len1 + ")).Trim();\r\n";
                                    writer.Write(temp.ToCharArray());
                                    fixedLen = true;
                                }
                            }
                            // A string without ArraySize gets a ?? placeholder line.
                            if (!fixedLen)
                            {
                                temp = "\t\t\t\tdata." + a.Name + " = reader.ReadBytes(??);\r\n";
                                writer.Write(temp.ToCharArray());
                            }
                        }
                        else
                        if (a.FieldType == typeof(String[]))
                        {
                            processReadArray(a, writer, "String");
                        }
                        else
                        if (a.FieldType == typeof(bool))
                        {
                            temp = "\t\t\t\tdata." + a.Name + " = reader.ReadBoolean();\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        if (a.FieldType == typeof(char))
                        {
                            temp = "\t\t\t\tdata." + a.Name + " = (Char)reader.ReadByte();\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        if (a.FieldType == typeof(char[]))
                        {
                            processReadArray(a, writer, "Chars");
                        }
                        else
                        if (a.FieldType == typeof(byte))
                        {
                            temp = "\t\t\t\tdata." + a.Name + " = reader.ReadByte();\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        if (a.FieldType == typeof(byte[]))
                        {
                            processReadArray(a, writer, "Bytes");
                        }
                        else
                        if (a.FieldType == typeof(sbyte))
                        {
                            temp = "\t\t\t\tdata." + a.Name + " = reader.ReadSByte();\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        if (a.FieldType == typeof(sbyte[]))
                        {
                            processReadArray(a, writer, "SByte");
                        }
                        else
                        if (a.FieldType == typeof(Int16))
                        {
                            temp = "\t\t\t\tdata." + a.Name + " = reader.ReadInt16();\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        if (a.FieldType == typeof(Int16[]))
                        {
                            processReadArray(a, writer, "Int16");
                        }
                        else
                        if (a.FieldType == typeof(Int32))
                        {
                            // An Int32 marked PointCountStruct replaces the caller's point bound
                            // with its own value; one marked PointCountCombined sets the bound
                            // only when the caller passed -1. The bound then limits how many
                            // points the list code below reads.
                            temp = "\t\t\t\tdata." + a.Name + " = reader.ReadInt32();\r\n";
                            writer.Write(temp.ToCharArray());
                            System.Attribute attrib;
                            if (getAttribute(a, typeof(PointCountStruct), out attrib))
                            {
                                temp = "\t\t\t\tfilledPoints = data." + a.Name + ";\r\n";
                                writer.Write(temp.ToCharArray());
                            }
                            if (getAttribute(a, typeof(PointCountCombined), out attrib))
                            {
                                temp = "\t\t\t\tif (filledPoints == -1) filledPoints = data." + a.Name + ";\r\n";
                                writer.Write(temp.ToCharArray());
                            }
                        }
                        else
                        if (a.FieldType == typeof(Int32[]))
                        {
                            processReadArray(a, writer, "Int32");
                        }
                        else
                        if (a.FieldType == typeof(UInt16))
                        {
                            temp = "\t\t\t\tdata." + a.Name + " = reader.ReadUInt16();\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        if (a.FieldType == typeof(UInt16[]))
                        {
                            processReadArray(a, writer, "UInt16");
                        }
                        else
                        if (a.FieldType == typeof(UInt16[,]))
                        {
                            processReadArray(a, writer, "UInt16");
                        }

                        else
                        if (a.FieldType == typeof(UInt32))
                        {
                            temp = "\t\t\t\tdata." + a.Name + " = reader.ReadUInt32();\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        if (a.FieldType == typeof(UInt32[]))
                        {
                            processReadArray(a, writer, "UInt32");
                        }
                        else
                        if (a.FieldType == typeof(Int32[,]))
                        {
                            processReadArray(a, writer, "Int32");
                        }
                        else
                        if (a.FieldType == typeof(float))
                        {
                            temp = "\t\t\t\tdata." + a.Name + " = reader.ReadSingle();\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        if (a.FieldType == typeof(float[]))
                        {
                            processReadArray(a, writer, "Single");
                        }
                        else
                        if (a.FieldType == typeof(Double))
                        {
                            temp = "\t\t\t\tdata." + a.Name + " = reader.ReadDouble();\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        if (a.FieldType == typeof(Double[]))
                        {
                            processReadArray(a, writer, "Double");
                        }
                        else
                        if (a.FieldType == typeof(ZP_Date))
                        {
                            // Day and Month are read as chars and Year as Int16, in the order
                            // writeData writes them.
                            temp = "\t\t\t\tdata." + a.Name + ".Day   = reader.ReadChar();\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\tdata." + a.Name + ".Month = reader.ReadChar();\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\tdata." + a.Name + ".Year  = reader.ReadInt16();\r\n";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        if (a.FieldType == typeof(ZP_Section.ConSectionData[]))
                        {
                            // Mirrors the write side: 8 entries, each with Side, Layer, a 10-byte
                            // ConSection, ConLayer, Dist and ConType.
                            temp = "\t\t\t\tint t;\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\tfor (t = 0; t < 8; t++)\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t{";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\tdata." + a.Name + "[t] = new ZP_Section.ConSectionData();\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\tdata." + a.Name + "[t].Side        = reader.ReadChar();\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\tdata." + a.Name + "[t].Layer       = reader.ReadChar();\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\tdata." + a.Name + "[t].ConSection  = Encoding.Default.GetString(reader.ReadBytes(10));\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\tdata." + a.Name + "[t].ConLayer    = reader.ReadChar();\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\tdata." + a.Name + "[t].Dist        = reader.ReadInt32();\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\tdata." + a.Name + "[t].ConType     = reader.ReadChar();\r\n";
                            writer.Write(temp.ToCharArray());
                            temp = "\t\t\t\t}";
                            writer.Write(temp.ToCharArray());
                        }
                        else
                        if (a.FieldType == typeof(System.Collections.Generic.List<Point2d>) ||
                            a.FieldType == typeof(System.Collections.Generic.List<Point3d>))
                        {
                            System.Attribute attrib;
                            if (getAttribute(a, typeof(ArraySize), out attrib))
                            {
                                ArraySize arraySize = (ArraySize)(attrib);
                                // Reading resumes at the list's current Count, so repeated
                                // readData calls on one object append the next slot's points
                                // instead of starting over.
                                temp = "\t\t\t\tiPoint = data." + a.Name + ".Count;\r\n";
                                writer.Write(temp.ToCharArray());
                                // read1 is at most one slot's worth of the points still missing.
                                // Example: filledPoints 10 and len1 8 read 8 points on the first
                                // call (ret false) and 2 on the second (ret true), then skip the 6
                                // padding points.
                                temp = "\t\t\t\tint read1 = Math.Min(filledPoints - iPoint," + arraySize.len1 + ");\r\n";
                                writer.Write(temp.ToCharArray());
                                temp = "\t\t\t\t{\r\n";
                                writer.Write(temp.ToCharArray());
                                temp = "\t\t\t\t\tint t;\r\n";
                                writer.Write(temp.ToCharArray());
                                temp = "\t\t\t\t\tfor (t = 0; t < read1; t++)\r\n";
                                writer.Write(temp.ToCharArray());
                                temp = "\t\t\t\t\t{\r\n";
                                writer.Write(temp.ToCharArray());
                                if (a.FieldType == typeof(System.Collections.Generic.List<Point2d>))
                                {
                                    temp = "\t\t\t\t\t\tdata." + a.Name + ".Add(new Point2d(reader.ReadDouble(), reader.ReadDouble()));\r\n";
                                }
                                else
                                {
                                    temp = "\t\t\t\t\t\tdata." + a.Name + ".Add(new Point3d(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()));\r\n";
                                }
                                writer.Write(temp.ToCharArray());
                                temp = "\t\t\t\t\t}\r\n";
                                writer.Write(temp.ToCharArray());
                                temp = "\t\t\t\tiPoint += read1;\r\n";
                                writer.Write(temp.ToCharArray());
                                temp = "\t\t\t\tret = (iPoint == filledPoints);\r\n";
                                writer.Write(temp.ToCharArray());
                                // Unused point positions in the slot are read and discarded, so
                                // the fields after the list line up.
                                temp = "\t\t\t\t\tfor (t = 0; t < (" + arraySize.len1 + " - read1 ); t++)\r\n";
                                writer.Write(temp.ToCharArray());
                                temp = "\t\t\t\t\t{\r\n";
                                writer.Write(temp.ToCharArray());
                                if (a.FieldType == typeof(System.Collections.Generic.List<Point2d>))
                                {
                                    temp = "\t\t\t\t\t\treader.ReadDouble(); reader.ReadDouble();\r\n";
                                }
                                else
                                {
                                    temp = "\t\t\t\t\t\treader.ReadDouble(); reader.ReadDouble(); reader.ReadDouble();\r\n";
                                }
                                writer.Write(temp.ToCharArray());
                                temp = "\t\t\t\t\t}\r\n";
                                writer.Write(temp.ToCharArray());
                                temp = "\t\t\t\t}\r\n";
                                writer.Write(temp.ToCharArray());
                            }
                        }
                        else
                        {
                            // An unhandled field type emits no read line and shows its type name.
                            MessageBox.Show("Unknown type: " + a.FieldType.Name);
                        }
                    }
                }
                catch (Exception x)
                {
                    Util.breakPoint(x);
                }
                temp = "\r\n\t\t\t\treturn(ret);\r\n\r\n\t\t}\r\n\r\n";
                writer.Write(temp.ToCharArray());
                // end fillData


                temp = "\t\toverride public int getSize()\r\n";
                writer.Write(temp.ToCharArray());
                temp = "\t\t{\r\n";
                writer.Write(temp.ToCharArray());
                // getSize is computed here, at generation time, and emitted as a constant, so any
                // change to the fields needs the code generated again.
                int size = 0;
                try
                {
                    foreach (System.Reflection.FieldInfo a in fi)
                    {
                        if (a.FieldType == typeof(String[]))
                        {
                            object[] attribs = a.GetCustomAttributes(false);
                            foreach (object o in attribs)
                            {
                                if (o.GetType() == typeof(ArraySize))
                                {
                                    ArraySize len = (ArraySize)(o);
                                    size += len.len1 * len.len2;
                                }
                            }
                        }
                        else
                        if (a.FieldType == typeof(String))
                        {
                            object[] attribs = a.GetCustomAttributes(false);
                            foreach (object o in attribs)
                            {
                                if (o.GetType() == typeof(ArraySize))
                                {
                                    ArraySize len = (ArraySize)(o);
                                    // A fixed string counts its len1 bytes.
                                    size += len.len1;
                                }
                            }
                        }
                        else
                        if (a.FieldType == typeof(Boolean))
                        {
                            size++;
                        }
                        else
                        if (a.FieldType == typeof(Char))
                        {
                            size++;
                        }
                        else
                        if (a.FieldType == typeof(Char[]))
                        {
                            size += processCalcArray(a, 1);
                        }
                        else
                        if (a.FieldType == typeof(Byte))
                        {
                            size++;
                        }
                        else
                        if (a.FieldType == typeof(Byte[]))
                        {
                            size += processCalcArray(a, 1);
                        }
                        else
                        if (a.FieldType == typeof(SByte))
                        {
                            size++;
                        }
                        else
                        if (a.FieldType == typeof(SByte[]))
                        {
                            size += processCalcArray(a, 1);
                        }
                        else
                        if (a.FieldType == typeof(Int16))
                        {
                            size += 2;
                        }
                        else
                        if (a.FieldType == typeof(Int16[]))
                        {
                            size += processCalcArray(a, 2);
                        }
                        else
                        if (a.FieldType == typeof(Int32))
                        {
                            size += 4;
                        }
                        else
                        if (a.FieldType == typeof(Int32[]))
                        {
                            size += processCalcArray(a, 4);
                        }
                        else
                        if (a.FieldType == typeof(UInt16))
                        {
                            size += 2;
                        }
                        else
                        if (a.FieldType == typeof(UInt16[]))
                        {
                            size += processCalcArray(a, 2);
                        }
                        else
                        if (a.FieldType == typeof(UInt16[,]))
                        {
                            size += processCalcArray(a, 2);
                        }
                        else
                        if (a.FieldType == typeof(UInt32))
                        {
                            size += 4;
                        }
                        else
                        if (a.FieldType == typeof(UInt32[]))
                        {
                            size += processCalcArray(a, 4);
                        }
                        else
                        if (a.FieldType == typeof(Int32[,]))
                        {
                            size += processCalcArray(a, 4);
                        }
                        else
                        if (a.FieldType == typeof(float))
                        {
                            size += 4;
                        }
                        else
                        if (a.FieldType == typeof(float[]))
                        {
                            size += processCalcArray(a, 4);
                        }
                        else
                        if (a.FieldType == typeof(Double))
                        {
                            size += 8;
                        }
                        else
                        if (a.FieldType == typeof(Double[]))
                        {
                            size += processCalcArray(a, 8);
                        }
                        else
                        if (a.FieldType == typeof(ZP_Date))
                        {
                            // A date counts 1 + 1 + 2 = 4 bytes.
                            size++; size++; size += 2;
                        }
                        else
                        if (a.FieldType == typeof(ZP_Section.ConSectionData[]))
                        {
                            // A ConSectionData array counts 8 entries of 1 + 1 + 10 + 1 + 4 + 1 =
                            // 18 bytes each, added member by member as 8, 8, 80, 8, 32 and 8, 144
                            // in all.
                            size += 8;
                            size += 8;
                            size += 80;
                            size += 8;
                            size += 32;
                            size += 8;
                        }
                        else
                        if (a.FieldType == typeof(System.Collections.Generic.List<Point2d>))
                        {
                            // Point lists count len1 points at 16 bytes for two doubles or 24
                            // bytes for three, matching the fixed slot writeData pads to.
                            size += processCalcArray(a, 16);
                        }
                        else
                        if (a.FieldType == typeof(System.Collections.Generic.List<Point3d>))
                        {
                            size += processCalcArray(a, 24);
                        }
                        else
                        {
                            MessageBox.Show("Unknown type: " + a.FieldType.Name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Util.breakPoint(ex);
                }

                temp = "\r\n\t\t\t\treturn(" + size + ");\r\n\r\n\t\t}\r\n";
                writer.Write(temp.ToCharArray());

                // Closes the class; the namespace stays open until the call with lastFile.
                temp = "\r\n\t}\r\n";
                writer.Write(temp.ToCharArray());

                if (lastFile)
                {
                    temp = "}\r\n";
                    writer.Write(temp.ToCharArray());
                }
                writer.Close();
                writer.Dispose();
                fs.Close();
                fs.Dispose();
            }
        }
    }
}
