// Stand-in for Revit's API (RevitAPI.dll): reads and writes the stand-in's plain text model file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The model file: plain text, one element per line, written by hand or by Document.SaveAs.
    /// Empty lines and lines starting with '#' are skipped. A line is a record kind, the element's id
    /// (a whole number, unique in the file) and key=value fields; a value holding spaces is put in
    /// double quotes. Lengths are in feet (Revit's internal unit), points are x,y,z, angles are in
    /// degrees. Fields in [ ] may be left out. Records may come in any order.
    ///
    ///   level       ID name=TEXT elevation=FT
    ///   walltype    ID name=TEXT layers=FT,FT,...          (widths of the compound structure's layers)
    ///   wall        ID type=WALLTYPE level=LEVEL from=X,Y,Z to=X,Y,Z height=FT
    ///                  (the location line is the wall's centre line and its base; the wall's
    ///                   Orientation is the line's horizontal normal, to the left of from->to)
    ///   symbol      ID family=TEXT name=TEXT [category=Windows|Doors|GenericModel|...]
    ///   instance    ID symbol=SYMBOL at=X,Y,Z [rotation=DEG] [host=ELEMENT] [level=LEVEL]
    ///                  [supercomponent=INSTANCE] [width=FT height=FT sill=FT]
    ///                  (width/height/sill: the through-opening an insert cuts in its host wall,
    ///                   centred on the point's place along the wall, sill above the wall's base)
    ///   rebarbartype ID name=TEXT diameter=FT
    ///   rebarshape  ID name=TEXT
    ///   rebar       ID host=ELEMENT type=REBARBARTYPE shape=REBARSHAPE points=X,Y,Z;X,Y,Z;...
    ///                  (the centre line through the points)
    ///   assembly    ID name=TEXT members=ID,ID,...
    ///   sketchplane ID origin=X,Y,Z normal=X,Y,Z
    ///   view        ID name=TEXT [level=LEVEL] [sketchplane=SKETCHPLANE] [active=true]
    ///
    /// Families are made from the symbols' family names. Elements of other kinds (made while the
    /// model was open) are not written.
    /// </summary>
    internal static class ModelFile
    {
        private static readonly CultureInfo C = CultureInfo.InvariantCulture;

        internal static Document Read(Application application, string path)
        {
            // Revit's model files are binary .rvt files; here the document is built from the plain
            // text format described above instead.
            Document d = new Document(application, false);
            Dictionary<string, Family> families = new Dictionary<string, Family>();
            List<Action> links = new List<Action>();
            int lineNo = 0;
            foreach (string raw in File.ReadAllLines(path))
            {
                lineNo++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                List<string> tokens = Tokens(line);
                if (tokens.Count < 2)
                    throw Error(path, lineNo, "a record needs a kind and an id");
                Dictionary<string, string> f = new Dictionary<string, string>();
                foreach (string t in tokens.Skip(2))
                {
                    int eq = t.IndexOf('=');
                    if (eq < 1)
                        throw Error(path, lineNo, "'" + t + "' is not key=value");
                    f[t.Substring(0, eq)] = t.Substring(eq + 1);
                }
                int id;
                if (!int.TryParse(tokens[1], NumberStyles.Integer, C, out id))
                    throw Error(path, lineNo, "'" + tokens[1] + "' is not an id");
                try
                {
                    Element e = Make(d, tokens[0], f, families, links);
                    if (e == null)
                        throw Error(path, lineNo, "unknown record kind '" + tokens[0] + "'");
                    if (d.GetElement(new ElementId(id)) != null)
                        throw Error(path, lineNo, "id " + id + " is used twice");
                    // The element takes its id from the file, whereas in Revit the program assigns
                    // element ids itself.
                    e.Id = new ElementId(id);
                    d.AddElement(e);
                }
                catch (KeyNotFoundException)
                {
                    throw Error(path, lineNo, "a field is missing");
                }
                catch (FormatException)
                {
                    throw Error(path, lineNo, "a number is malformed");
                }
            }
            foreach (Family family in families.Values)
                d.AddElement(family);
            foreach (Action link in links)
                link();
            d.SetPath(path);
            d.IsModified = false;
            return d;
        }

        private static Element Make(Document d, string kind, Dictionary<string, string> f, Dictionary<string, Family> families, List<Action> links)
        {
            switch (kind)
            {
                case "level":
                    return new Level(d) { Name = f["name"], Elevation = Num(f["elevation"]) };
                case "walltype":
                    WallType wt = new WallType(d) { Name = f["name"] };
                    wt.compoundStructure = new CompoundStructure(f["layers"].Split(',').Select(Num));
                    return wt;
                case "wall":
                    Wall w = new Wall(d);
                    w.typeId = Id(f["type"]);
                    w.LevelId = Id(f["level"]);
                    w.Location = new LocationCurve(Line.CreateBound(Point(f["from"]), Point(f["to"])));
                    w.Height = Num(f["height"]);
                    return w;
                case "symbol":
                    FamilySymbol s = new FamilySymbol(d) { Name = f["name"] };
                    string familyName = f["family"];
                    if (!families.ContainsKey(familyName))
                    {
                        families[familyName] = new Family(d) { Name = familyName };
                        families[familyName].FamilyCategoryId = new ElementId((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), "OST_" + Opt(f, "category", "GenericModel")));
                    }
                    s.Family = families[familyName];
                    return s;
                case "instance":
                    FamilyInstance fi = new FamilyInstance(d);
                    fi.typeId = Id(f["symbol"]);
                    fi.Location = new LocationPoint(Point(f["at"]), Num(Opt(f, "rotation", "0")) * Math.PI / 180.0);
                    fi.hostId = Id(Opt(f, "host", "-1"));
                    fi.LevelId = Id(Opt(f, "level", "-1"));
                    fi.superComponentId = Id(Opt(f, "supercomponent", "-1"));
                    if (f.ContainsKey("width"))
                    {
                        fi.openingWidth = Num(f["width"]);
                        fi.openingHeight = Num(f["height"]);
                        fi.openingSill = Num(f["sill"]);
                    }
                    if (!f.ContainsKey("level"))
                        links.Add(() => { if (fi.Host != null) fi.LevelId = fi.Host.LevelId; });
                    return fi;
                case "rebarbartype":
                    return new RebarBarType(d) { Name = f["name"], BarDiameter = Num(f["diameter"]) };
                case "rebarshape":
                    return new RebarShape(d) { Name = f["name"] };
                case "rebar":
                    Rebar r = new Rebar(d);
                    r.hostId = Id(f["host"]);
                    r.typeId = Id(f["type"]);
                    r.shapeId = Id(f["shape"]);
                    r.points = f["points"].Split(';').Select(Point).ToList();
                    links.Add(() => { Element host = d.GetElement(r.hostId); if (host != null) r.LevelId = host.LevelId; });
                    return r;
                case "assembly":
                    AssemblyInstance a = new AssemblyInstance(d) { Name = f["name"] };
                    a.memberIds = f["members"].Split(',').Select(Id).ToList();
                    return a;
                case "sketchplane":
                    return new SketchPlane(d, Plane.CreateByNormalAndOrigin(Point(f["normal"]), Point(f["origin"])));
                case "view":
                    View v = new View(d) { Name = f["name"] };
                    v.genLevelId = Id(Opt(f, "level", "-1"));
                    v.sketchPlaneId = Id(Opt(f, "sketchplane", "-1"));
                    if (Opt(f, "active", "false") == "true")
                        links.Add(() => d.activeViewId = v.Id);
                    return v;
            }
            return null;
        }

        internal static void Write(Document d, string path)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("# Model file of the Revit API stand-in (lengths in feet, angles in degrees).");
            foreach (Element e in d.elements.Values)
            {
                string id = e.Id.IntegerValue.ToString(C);
                if (e is Level)
                    sb.AppendLine("level " + id + " name=" + Text(e.Name) + " elevation=" + Num(((Level)e).Elevation));
                else if (e is WallType)
                    sb.AppendLine("walltype " + id + " name=" + Text(e.Name) + " layers=" + string.Join(",", ((WallType)e).compoundStructure.GetLayers().Select(l => Num(l.Width))));
                else if (e is Wall)
                {
                    Wall w = (Wall)e;
                    Curve c = ((LocationCurve)w.Location).Curve;
                    sb.AppendLine("wall " + id + " type=" + w.typeId + " level=" + w.LevelId + " from=" + Point(c.GetEndPoint(0)) + " to=" + Point(c.GetEndPoint(1)) + " height=" + Num(w.Height));
                }
                else if (e is FamilySymbol)
                {
                    FamilySymbol s = (FamilySymbol)e;
                    sb.AppendLine("symbol " + id + " family=" + Text(s.FamilyName) + " name=" + Text(s.Name) + " category=" + ((BuiltInCategory)s.Family.FamilyCategoryId.IntegerValue).ToString().Substring(4));
                }
                else if (e is FamilyInstance)
                {
                    FamilyInstance fi = (FamilyInstance)e;
                    LocationPoint lp = (LocationPoint)fi.Location;
                    string line = "instance " + id + " symbol=" + fi.typeId + " at=" + Point(lp.Point) + " rotation=" + Num(lp.Rotation * 180.0 / Math.PI);
                    if (fi.hostId.IntegerValue != -1) line += " host=" + fi.hostId;
                    if (fi.LevelId.IntegerValue != -1) line += " level=" + fi.LevelId;
                    if (fi.superComponentId.IntegerValue != -1) line += " supercomponent=" + fi.superComponentId;
                    if (fi.openingWidth > 0) line += " width=" + Num(fi.openingWidth) + " height=" + Num(fi.openingHeight) + " sill=" + Num(fi.openingSill);
                    sb.AppendLine(line);
                }
                else if (e is RebarBarType)
                    sb.AppendLine("rebarbartype " + id + " name=" + Text(e.Name) + " diameter=" + Num(((RebarBarType)e).BarDiameter));
                else if (e is RebarShape)
                    sb.AppendLine("rebarshape " + id + " name=" + Text(e.Name));
                else if (e is Rebar)
                {
                    Rebar r = (Rebar)e;
                    sb.AppendLine("rebar " + id + " host=" + r.hostId + " type=" + r.typeId + " shape=" + r.shapeId + " points=" + string.Join(";", r.points.Select(Point)));
                }
                else if (e is AssemblyInstance)
                    sb.AppendLine("assembly " + id + " name=" + Text(e.Name) + " members=" + string.Join(",", ((AssemblyInstance)e).GetMemberIds()));
                else if (e is SketchPlane)
                {
                    Plane p = ((SketchPlane)e).plane;
                    sb.AppendLine("sketchplane " + id + " origin=" + Point(p.Origin) + " normal=" + Point(p.Normal));
                }
                else if (e.GetType() == typeof(View))
                {
                    View v = (View)e;
                    string line = "view " + id + " name=" + Text(v.Name);
                    if (v.genLevelId.IntegerValue != -1) line += " level=" + v.genLevelId;
                    if (v.sketchPlaneId.IntegerValue != -1) line += " sketchplane=" + v.sketchPlaneId;
                    if (v.Id == d.activeViewId) line += " active=true";
                    sb.AppendLine(line);
                }
            }
            File.WriteAllText(path, sb.ToString());
        }

        private static List<string> Tokens(string line)
        {
            List<string> tokens = new List<string>();
            StringBuilder t = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line)
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) tokens.Add(t.ToString());
                    t.Clear();
                    any = false;
                }
                else { t.Append(ch); any = true; }
            }
            if (any) tokens.Add(t.ToString());
            return tokens;
        }

        private static Exception Error(string path, int lineNo, string message)
        {
            return new Autodesk.Revit.Exceptions.InvalidOperationException(path + "(" + lineNo + "): " + message);
        }

        private static string Opt(Dictionary<string, string> f, string key, string otherwise) { string v; return f.TryGetValue(key, out v) ? v : otherwise; }
        private static double Num(string s) { return double.Parse(s, NumberStyles.Float, C); }
        private static ElementId Id(string s) { return new ElementId(int.Parse(s, NumberStyles.Integer, C)); }
        private static XYZ Point(string s)
        {
            double[] v = s.Split(',').Select(Num).ToArray();
            if (v.Length != 3) throw new FormatException();
            return new XYZ(v[0], v[1], v[2]);
        }
        private static string Num(double v) { return v.ToString("R", C); }
        private static string Point(XYZ p) { return Num(p.X) + "," + Num(p.Y) + "," + Num(p.Z); }
        private static string Text(string s) { return s.Contains(" ") || s.Length == 0 ? "\"" + s + "\"" : s; }
    }
}
