// Stand-in for the outside converter icelms.exe, which turns the DIO files of an export into a PXML
// production exchange file. Called as `icelms.exe /X "<parm.dba>"`, it decrypts the parameter file
// (the scheme of Util.DecryptFile), reads [OPEN_DIO] PATH and the element lines
// `po;prj;drawing;elmdef`, reads each element's .unq and .el file (layer A) under PATH and writes
// at [EXPORT_PXML] PATH a plain XML file with one element per listed unique: name, position and
// rotation, contour points, cut-outs, materials and rods. [QUIT] ends it. A missing or unreadable
// element file ends it with exit code 1 and nothing written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using PlateDraw_Pxml;

namespace icelms
{
    public static class Converter
    {
        public static int Main(string[] args)
        {
            // Started through a path with backslashes, Mono takes the folder above as the
            // program's folder: the add-in beside this program is looked up here.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveBesideProgram;
            return Convert(args);
        }

        static Assembly ResolveBesideProgram(object sender, ResolveEventArgs e)
        {
            string file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location.Replace('\\', '/')), new AssemblyName(e.Name).Name + ".dll");
            return File.Exists(file) ? Assembly.LoadFrom(file) : null;
        }

        static int Convert(string[] args)
        {
            if (args.Length != 2 || args[0] != "/X")
            {
                Console.Error.WriteLine("usage: icelms.exe /X <parameter file>");
                return 2;
            }
            string plain = Path.GetTempFileName();
            try
            {
                Util.DecryptFile(args[1], plain);
                return Run(File.ReadAllLines(plain));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("icelms: " + ex.Message);
                return 1;
            }
            finally
            {
                File.Delete(plain);
            }
        }

        static int Run(string[] lines)
        {
            string section = "";
            XElement pxml = new XElement("PXML");
            foreach (string line in lines.Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                if (line.StartsWith("["))
                {
                    section = line;
                    if (section == "[QUIT]") break;
                }
                else if (line.StartsWith("PATH="))
                {
                    if (section == "[OPEN_DIO]")
                        Dio.setBasePath(line.Substring(5));
                    else if (section == "[EXPORT_PXML]")
                        pxml.Save(line.Substring(5));
                }
                else if (section == "[OPEN_DIO]")
                {
                    string[] item = line.Split(';');
                    pxml.Add(ReadElement(item[0], item[1], item[2], item[3]));
                }
            }
            return 0;
        }

        static XElement ReadElement(string po, string prj, string drawingName, string elmDef)
        {
            ZP_Drawing drawing = new ZP_Drawing();
            drawing.po = po;
            drawing.prj = prj;
            drawing.drawing = drawingName;
            ZP_ElUnique unique = Dio.readElUnique(drawing, elmDef, false);
            ZP_El el = ReadEl(Dio.getPath(po, prj, drawingName) + Dio.getRealNameEl(unique.data.ElmDef, 'A'));
            return new XElement("Element",
                new XAttribute("Name", unique.data.ElUnique),
                new XAttribute("ElmDef", el.data.ElmDef),
                new XAttribute("Type", el.data.SetName),
                new XAttribute("Length", el.data.LayLength),
                new XAttribute("Width", el.data.LayWidth),
                new XAttribute("Thickness", el.data.LayThickness),
                Xyz("Position", unique.data.Pos[0], unique.data.Pos[1], unique.data.Pos[2]),
                Xyz("Rotation", unique.data.Rot[0], unique.data.Rot[1], unique.data.Rot[2]),
                new XElement("Contour", el.contour.data.Point.Select(p => Xyz("Point", p.x, p.y, 0))),
                el.Cutouts.Select(c => new XElement("Cutout", c.data.Points.Select(p => Xyz("Point", p.x, p.y, p.z)))),
                el.Materialen.Select(m => new XElement("Material",
                    new XAttribute("Code", m.data.MatDef), new XAttribute("Angle", m.data.Angle),
                    Xyz("Position", m.data.Pos[0], m.data.Pos[1], m.data.Pos[2]))),
                el.ProdWap.Select(r => new XElement("Rod",
                    new XAttribute("Type", r.data.ProgUser), new XAttribute("Level", r.data.Level), new XAttribute("Diameter", r.data.Dia),
                    r.data.Point.Select(p => Xyz("Point", p.x, p.y, p.z)))));
        }

        static XElement Xyz(string name, double x, double y, double z)
        {
            return new XElement(name, new XAttribute("X", x), new XAttribute("Y", y), new XAttribute("Z", z));
        }

        /// <summary>
        /// Reads the blocks of an element file as Dio.writeEl writes them: type, slot length,
        /// offset and slot count, then the slots, up to a type 0. Vars and girders are passed over.
        /// </summary>
        static ZP_El ReadEl(string file)
        {
            ZP_El el = new ZP_El();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                for (short type = reader.ReadInt16(); type != 0; type = reader.ReadInt16())
                {
                    short length = reader.ReadInt16();
                    short offset = reader.ReadInt16();
                    int count = reader.ReadInt32();
                    bool complete = true;
                    for (; count > 0; count--)
                    {
                        byte[] bytes = reader.ReadBytes(length - offset);
                        if (bytes.Length != length - offset) throw new EndOfStreamException(file + " is cut short");
                        BinaryReader slot = new BinaryReader(new MemoryStream(bytes));
                        switch (type)
                        {
                            case ZP_El.ID:
                                el.readData(slot, 0);
                                break;
                            case ZP_ElC.ID:
                                if (el.contour == null) el.contour = new ZP_ElC();
                                el.contour.readData(slot, el.data.nPoint);
                                break;
                            case ZP_ElMat.ID:
                                el.Materialen.Add(new ZP_ElMat());
                                el.Materialen.Last().readData(slot, 0);
                                break;
                            case ZP_ElCutout.ID:
                                if (complete) el.Cutouts.Add(new ZP_ElCutout());
                                complete = el.Cutouts.Last().readData(slot, -1);
                                break;
                            case ZP_ElRod.ID:
                                if (complete) el.ProdWap.Add(new ZP_ElRod());
                                complete = el.ProdWap.Last().readData(slot, 0);
                                break;
                        }
                    }
                }
            }
            return el;
        }
    }
}
