/*
 * Adds Revit external commands for a license dialog, an about box, a floor export and a wall
 * export to a zipped PXML package. Each export checks its own static secure flag and returns
 * Failed with "No license" until that flag has been set to true. The wall export first saves the
 * model. It then builds one project, one drawing and one "<3D>" section, with an element and a
 * unique for each enabled wall found in an assembly. It writes these as DIO files under a temp
 * folder, runs an external converter on an encrypted parameter file, zips the CSV summary, the
 * PXML and the model, and offers the zip to the user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Microsoft.Win32;
using ComApi = MxProtCSrv110Lib;
using System.Runtime.InteropServices;
using System.IO.Compression;
using System.Windows.Forms;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using CompressionLevel = System.IO.Compression.CompressionLevel;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Holds the commands as nested classes so that each can be registered as its own Revit
    /// command.
    /// </summary>
    public class ExportDIO_ExternalCommand
    {
        /// <summary>
        /// Turns off the active view, sketch plane and project structure checks so the dialog opens
        /// from any context, and always returns Succeeded.
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class License: SingleStageCommand<License>
        {
            public License()
            {
                settings.checkActiveView = false;
                settings.checkActiveSketchPlane = false;
                settings.inProjectStructureRequired = false;
            }

            public override Result onExecute(ExternalCommandData commandData, out string message, ElementSet _elements, ref TransactionGroup transactionGroup)
            {
                message = "";
                Secure.showLicenseDialog();
                return Result.Succeeded;
            }
        }

        /// <summary>
        /// Uses the same relaxed checks as License, shows AboutForm modally and returns Succeeded
        /// after it closes.
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class About : SingleStageCommand<License>
        {
            public About()
            {
                settings.checkActiveView = false;
                settings.checkActiveSketchPlane = false;
                settings.inProjectStructureRequired = false;
            }

            public override Result onExecute(ExternalCommandData commandData, out string message, ElementSet _elements, ref TransactionGroup transactionGroup)
            {
                message = "";
                AboutForm form = new AboutForm();
                form.ShowDialog();
                return Result.Succeeded;
            }
        }

        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class ExportPXML_Vloer : SingleStageCommand<ExportPXML_Vloer>
        {
            /// <summary>
            /// Shared by every run of this command and false until set outside this class. While
            /// false the command returns Failed with "No license".
            /// </summary>
            public static bool secure = false;
            public override Result onExecute(ExternalCommandData commandData, out string message, ElementSet _elements, ref TransactionGroup transactionGroup)
            {
                if (!secure)
                {
                    message = "No license";
                    return Result.Failed;
                }

                // A licensed run also ends here: the message is "N/A" and the result is Failed, so
                // this command exports nothing.
                message = "N/A";
                return Result.Failed;
            }
        }

        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class ExportPXML_Wand:SingleStageCommand<ExportPXML_Wand>
        {
            /// <summary>
            /// License gate for the wall export. It is static, so setting it once enables every
            /// later run of this command in the session.
            /// </summary>
            public static bool secure = false;
            public ExportPXML_Wand()
            {
                // No transaction group is opened around this command. DoExport saves the document
                // but does not edit model elements.
                settings.createTransactionGroup = false;
            }

            public override Result onExecute(ExternalCommandData commandData, out string message, ElementSet _elements, ref TransactionGroup transactionGroup)
            {
                Document document = commandData.Application.ActiveUIDocument.Document;
                message = "";
                if (!secure)
                {
                    message = "No license";
                    return Result.Failed;
                }

                return DoExport(commandData.Application.ActiveUIDocument, document);
            }

            /// <summary>
            /// Runs the whole wall export in sequence: save, collect, build the DIO object tree,
            /// write files, convert, zip and offer a save location. It returns Failed only when
            /// more than one titleblock is found. Cancelling on a duplicate name or a missing PXML
            /// returns Succeeded without a package.
            /// </summary>
            private Result DoExport(UIDocument uiDocument, Document document)
            {
                // Saves the model over its own path with one backup, so the model copy placed in
                // the zip later matches the current state.
                SaveAsOptions options = new SaveAsOptions();
                int maxB = options.MaximumBackups;
                options.MaximumBackups = 1;
                options.OverwriteExistingFile = true;
                document.SaveAs(document.PathName, options);
                string modelPath = document.PathName;
                string modelName = Path.GetFileNameWithoutExtension(modelPath);
                // The assembly count sizes the progress dialog: one step for the initial filtering
                // and one step for each assembly.
                List<AssemblyInstance> assemblies = Filter.classType<AssemblyInstance>(document).getList();
                ShowLogo dlg = new ShowLogo();
                dlg.setDesc("Filter elementen");
                dlg.start(assemblies.Count + 1);
                dlg.step(1);
                System.Threading.Thread.Sleep(2000);
                Filter.Result<Rebar> rebars = Filter.classType<Rebar>(document);
                Filter.Result<FamilyInstance> familyInstances = Filter.classType<FamilyInstance>(document);
                bool hasMulti;
                // Only hasMulti is used here. If more than one family instance matches
                // "titleblock", the dialog is closed and the export stops before any file is
                // written.
                familyInstances.getFirst(i => (i.Name.equalI("titleblock")), out hasMulti);
                if (hasMulti)
                {
                    Log.writeErrorLn("Meerdere stempels! Filter afgebroken!");
                    dlg.close();
                    return Result.Failed;
                }
                // Fixed identifiers. Every DIO path and the parm file lines are built from po and
                // prj, so all exports share the same folders.
                string po = "X";
                string prj = "12345";
                int nvloer = 0;


                ZP_Project project = new ZP_Project();
                ZP_Drawing drawing = Common.get_ZP_Drawing(document);
                string prjDev = drawing.data.Drawing;
                int nDev = Math.Min(prjDev.Length, 8);
                prjDev.Substring(prjDev.Length - nDev, nDev);

                // The drawing name is forced to the same fixed value, so data.Drawing and drawing
                // agree before the directories are created.
                drawing.data.Drawing = "12345";
                drawing.drawing = "12345";

                project.po = po;
                project.prj = prj;
                // Resolves the DIO base path under the temp folder. With a temp path of "C:\T\" it
                // becomes "C:\T\ITC_TMP\X12345\DIO". That whole tmp root is deleted at the end.
                string path = "$PRJDIR\\X12345\\DIO";
                string tmp = Path.GetTempPath() + "ITC_TMP";
                path = path.Replace("$PRJDIR", tmp);
                Dio.setBasePath(path);
                project.po = po;
                project.prj = prj;
                drawing.project = project;
                drawing.po = project.po;
                drawing.prj = project.prj;
                drawing.drawing = drawing.data.Drawing;
                project.drawings.Add(drawing);
                // Creates the project folder and the drawing folder before any Dio.write call
                // needs them.
                Directory.CreateDirectory(Dio.getPath(drawing.po, drawing.prj));
                Directory.CreateDirectory(Dio.getPath(drawing.po, drawing.prj, drawing.drawing));
                // Selects how long names are cut to 8 characters: 1 keeps the last 8, any other
                // value keeps the first 8.
                int posSetRight = Util.GetProfileInteger("PLATEDRAW_PXML", "WALLS", "ID_8RIGHT", 0);
                int ncount = 0;
                int ncountEnabled = 0;
                // A single section holds every exported wall. Its limits start inverted (minimum
                // at MaxValue, maximum at MinValue), so the first wall's bounds replace them.
                ZP_Section section = new ZP_Section();
                section.data.Section = "<3D>";
                drawing.sections.Add(section);
                section.project = project;
                section.drawing = drawing;

                section.data.SetName = "";
                section.data.DrawingName = drawing.data.Drawing;
                section.data.AbsPos = new double[2];
                section.data.Scale = 1.0;
                section.data.Platform = (char)2;
                // Packs the version into two chars, for example 2023 gives 20 and 23. The elements
                // and uniques copy these same values.
                section.data.AppVersion = new char[] { (char)(MainApplication.versionNumber / 100), (char)(MainApplication.versionNumber % 100) };

                section.data.Limits[0] = section.data.Limits[1] = double.MaxValue;
                section.data.Limits[2] = section.data.Limits[3] = double.MinValue;

                string naam = "";
                string wallName = "";
                int warnTruncation = 1;
                // Records each accepted short name for the duplicate check. At most one name is
                // added per assembly, so the array cannot overflow.
                string[] setNames = new string[assemblies.Count];
                int setCount = 0;


                foreach (AssemblyInstance ent in assemblies)
                {
                    // Cancelling stops the collection only. The walls gathered so far are still
                    // written, converted and zipped.
                    if (dlg.isCanceled())
                        break;
                    System.Threading.Thread.Sleep(500);
                    naam = "?";
                    dlg.step(1);
                    dlg.setDesc("Filter elementen " + (++nvloer) + " van " + (assemblies.Count));
                    naam = ent.Name;
                    Wall entWall = null;

                    // Only the first Wall among the assembly members is exported. An assembly
                    // without a wall is skipped and counted nowhere.
                    foreach (ElementId id in ent.GetMemberIds())
                    {
                        entWall = document.GetElement(id) as Wall;
                        if (entWall != null)
                            break;
                    }

                    if (entWall == null) continue;
                    wallName = entWall.Name;
                    wallName = wallName.Replace(" ", "_");
                    // The wall name, with spaces turned into underscores, must map to a non-zero
                    // integer in the WALLS profile section. For example "Basic Wall" is looked up
                    // as "Basic_Wall". A missing key reads as 0 and skips the wall.
                    if (Util.GetProfileInteger("PLATEDRAW_PXML", "WALLS", wallName,0) == 0) continue;

                    XYZ o = entWall.Orientation;
                    LocationCurve locCurve = entWall.Location as LocationCurve;
                    XYZ start = locCurve.Curve.GetEndPoint(0);
                    XYZ end = locCurve.Curve.GetEndPoint(1);
                    // ncountEnabled counts every wall whose type is enabled in the profile, and
                    // ncount counts the ones actually exported. The difference reported later is
                    // the number skipped after that point.
                    ++ncountEnabled;
                    // Every wall gets this product group. It does not start with "M", so the
                    // distance fallback further down always applies.
                    string pg = "V171";
                    {
                        string profName = wallName;
                        string shortName = naam;
                        // Names longer than 8 characters lose their dashes first and are cut only
                        // if still too long. For example "WAND-01-A-123" becomes "WAND01A123",
                        // then "ND01A123" with posSetRight 1 or "WAND01A1" otherwise.
                        if (shortName.Length > 8)
                        {
                            shortName = shortName.Replace("-", "");
                            if (shortName.Length > 8)
                            {
                                if (posSetRight == 1)
                                    shortName = shortName.Substring(shortName.Length - 8, 8);
                                else
                                    shortName = shortName.Substring(0, 8);
                            }
                        }
                        // The truncation warning is shown until the user cancels once. After that
                        // warnTruncation stays 0 and later truncations pass silently.
                        if (shortName.Length != naam.Length && warnTruncation == 1)
                        {
                            if (Util.showMessage("Element naam langer dan 8 tekens : " + naam + " wordt : " + shortName, "Error", Util.ButtonType.OKCancel, Util.IconType.Error) == Util.SelectedButton.Cancel)
                                warnTruncation = 0;
                        }

                        naam = shortName;
                        // On OK the duplicate is still exported under the same name but not
                        // recorded again. On Cancel the export ends with Succeeded and nothing is
                        // written.
                        if (setNames.Contains(naam))
                        {
                            if (Util.showMessage("Element naam " + naam + " komt vaker als 1x voor in het model!", "Error", Util.ButtonType.OKCancel, Util.IconType.Error) == Util.SelectedButton.Cancel)
                            {
                                dlg.close();
                                return Result.Succeeded;
                            }
                        }
                        else
                        {
                            setNames[setCount++] = naam;
                        }
                        // A name containing '?' is recorded and counted as enabled but produces no
                        // element. It shows up in the skipped total.
                        if (shortName.IndexOf('?') != -1)
                            continue;
                        // Counted before the contour check. The else branch below undoes the count
                        // when no contour is found.
                        ++ncount;
                        ZP_El el = new ZP_El();
                        el.data.ElmDef = shortName;
                        el.data.Pg = pg;
                        el.data.Layer = 'A';
                        el.drawing = drawing;
                        el.data.DwgName = drawing.drawing;
                        el.data.SetName = profName;
                        // The unique is the placed instance of the element definition. el[0] links
                        // back to it, and the CSV and parm loops read from el[0].
                        ZP_ElUnique unique = new ZP_ElUnique();
                        unique.data.ElUnique = shortName;
                        unique.data.ElmDef = el.data.ElmDef;
                        unique.data.Pg = el.data.Pg;
                        unique.el[0] = el;
                        unique.drawing = drawing;
                        el.data.Platform = unique.data.Platform = section.data.Platform;
                        el.data.AppVersion = unique.data.AppVersion = section.data.AppVersion;
                        el.data.ModuleVersion = unique.data.ModuleVersion = section.data.ModuleVersion;

                        double l, w, h;
                        // tr maps between world and wall-local coordinates. The contour, cutouts,
                        // materials and rebar all pass through it.
                        Transform tr = Util.getElementTransformAndSize(entWall, out l, out w, out h);
                        List<List<XYZ>> cutouts = new List<List<XYZ>>();

                        // Returns the outline in world feet and fills cutouts with the opening
                        // outlines as a side effect.
                        List<XYZ> pnts = Util.getElementContourWorldFeet(entWall, 0.0, cutouts, true);
                        if (pnts.Count > 0)
                        {
                            el.contour = new ZP_ElC();
                            el.contour.data.Point = new List<Point2d>(pnts.Count);

                            List<XYZ> plocal_mm = new List<XYZ>(pnts.Count);
                            double xmin = double.MaxValue;
                            double ymin = double.MaxValue;
                            // Converts each point to local millimetres (304.8 mm per foot) and
                            // tracks the smallest local x and y, still in feet.
                            foreach (XYZ p in pnts)
                            {
                                XYZ p2 = tr.pointWorldToLocal(p);
                                plocal_mm.Add(new XYZ(p2.X * 304.8, p2.Y * 304.8, 0));
                                el.contour.data.Point.Add(new Point2d(p2.X * 304.8, p2.Y * 304.8));
                                xmin = Math.Min(xmin, p2.X);
                                ymin = Math.Min(ymin, p2.Y);
                            }
                            // Moves the transform origin to the lower-left corner of the contour
                            // and shifts the stored points to match. For example local x from 1.0
                            // to 3.0 ft (304.8 to 914.4 mm) becomes 0 to 609.6 mm. Cutouts,
                            // materials and rebar use this moved tr, so they are relative to the
                            // same corner.
                            XYZ o2 = new XYZ(xmin, ymin, 0);
                            tr.Origin = tr.pointLocalToWorld(o2);
                            for (int i = 0; i < el.contour.data.Point.Count; ++i)
                            {
                                el.contour.data.Point[i].x -= xmin * 304.8;
                                el.contour.data.Point[i].y -= ymin * 304.8;
                            }
                            // Area in mm² divided by 1,000,000 gives m², for example 3000 × 2500
                            // mm gives 7.5. plocal_mm is not shifted, but the area does not depend
                            // on the shift.
                            el.data.LayArea = el.data.ElArea = Polygon2D.getArea(plocal_mm) / (1000.0 * 1000.0);
                            el.data.nPoint = el.contour.data.Point.Count;
                        }
                        else
                        {
                            // The wall is dropped before it is added to the drawing. Its short
                            // name stays in setNames, so a later wall with that name is reported
                            // as a duplicate.
                            Log.writeErrorLn("Element {0} geen contour!", shortName);
                            --ncount;
                            continue;
                        }
                        ZP_Vars _vars = new ZP_Vars();
                        if (_vars == null)
                        {
                            Log.writeErrorLn("Element {0} geen variabele '{1}'", shortName, profName);
                        }
                        else
                        {
                            _vars.data.Pg = el.data.Pg;
                            _vars.data.SetName = profName;
                            int change = 0;
                            // Fills the variables from the INI entry for this product group and
                            // wall name.
                            change = VarUtils.ReadVarFromIni(_vars, el.data.Pg, profName, change);
                            _vars.data.Thickness[0] = Convert.ToInt32(h);
                            el.vars = _vars;
                            // Convert.ToInt32 rounds to the nearest whole number, with halves
                            // going to the even neighbour.
                            el.data.LayLength = el.data.ELLength = Convert.ToInt32(l);
                            el.data.LayWidth = el.data.ELWidth = Convert.ToInt32(w);
                            el.vars.data.Thickness[0] = el.data.LayThickness;
                            el.vars.data.Distance[0] = 0;
                            //Dikte
                            CompoundStructure compStructure = entWall.WallType.GetCompoundStructure();
                            if (compStructure != null)
                            {
                                // The first layer's width becomes the thickness and the remaining
                                // layers are summed into the distance, each rounded separately.
                                // For example layers of 0.5, 0.25 and 0.1 ft give thickness 152
                                // and distance 76 + 30 = 106.
                                IList<CompoundStructureLayer> layers = compStructure.GetLayers();
                                if (layers.Count > 0)
                                {
                                    el.vars.data.Thickness[0] = Convert.ToInt32((layers[0].Width) * 304.8);
                                }
                                for (int j = 1; j < layers.Count; j++)
                                {
                                    el.vars.data.Distance[0] += Convert.ToInt32(layers[j].Width * 304.8);

                                }
                            }
                            // LayThickness takes the final thickness, whether it came from the
                            // compound structure or not.
                            el.data.LayThickness = el.vars.data.Thickness[0];
                            BoundingBoxXYZ oBoundingBox = entWall.get_Geometry(new Options()).GetBoundingBox();

                            double oBottomLevel = oBoundingBox.Min.Z;
                            // When the wall has no extra layers (distance below 1), the distance
                            // becomes the level elevation minus the top of the wall's bounding
                            // box, in mm. It is negative when the top lies above the level.
                            if (el.vars.data.Pg.Substring(0, 1) != "M") // bij M's geen distance
                            {
                                if (el.vars.data.Distance[0] < 1)
                                {
                                    el.vars.data.Distance[0] = Convert.ToInt32((compatibility.GetLevel(entWall).Elevation - oBoundingBox.Max.Z) * 304.8);
                                }
                            }

                            double za, ya, xa;
                            // The rotation angles and the position (in mm) come from the moved
                            // transform, so Pos is the world position of the contour's corner.
                            Util.getAngleFromTransformation(tr, out za, out ya, out xa);
                            unique.data.Rot[2] = za;
                            unique.data.Rot[1] = ya;
                            unique.data.Rot[0] = xa;
                            unique.data.Pos[0] = tr.Origin.X * 304.8;
                            unique.data.Pos[1] = tr.Origin.Y * 304.8;
                            unique.data.Pos[2] = tr.Origin.Z * 304.8;
                            // ee and ff span from zero to (l, w, ElThickness) and set the pick box
                            // in x and y. Its z height is thickness plus distance. c and d are the
                            // same two corners passed through world-to-local and only widen the
                            // section limits.
                            XYZ c = XYZ.Zero;
                            XYZ d = new XYZ(l, w, el.data.ElThickness) / 304.8;

                            XYZ ee = c.Multiply(304.8);
                            XYZ ff = d.Multiply(304.8);

                            c = tr.pointWorldToLocal(c).Multiply(304.8);
                            d = tr.pointWorldToLocal(d).Multiply(304.8);
                            unique.section = section;
                            unique.data.PickCube[0] = Math.Min(ee.X, ff.X);
                            unique.data.PickCube[1] = Math.Min(ee.Y, ff.Y);
                            unique.data.PickCube[2] = 0;
                            unique.data.PickCube[3] = Math.Max(ee.X, ff.X);
                            unique.data.PickCube[4] = Math.Max(ee.Y, ff.Y);
                            unique.data.PickCube[5] = el.vars.data.Thickness[0] + el.vars.data.Distance[0];

                            unique.section.data.Limits[0] = Math.Min(unique.section.data.Limits[0], c.X);
                            unique.section.data.Limits[0] = Math.Min(unique.section.data.Limits[0], d.X);
                            unique.section.data.Limits[1] = Math.Min(unique.section.data.Limits[1], c.Y);
                            unique.section.data.Limits[1] = Math.Min(unique.section.data.Limits[1], d.Y);

                            unique.section.data.Limits[2] = Math.Max(unique.section.data.Limits[2], c.X);
                            unique.section.data.Limits[2] = Math.Max(unique.section.data.Limits[2], d.X);
                            unique.section.data.Limits[3] = Math.Max(unique.section.data.Limits[3], c.Y);
                            unique.section.data.Limits[3] = Math.Max(unique.section.data.Limits[3], d.Y);
                            // The element and unique are registered before cutouts, materials and
                            // rebar are attached. These are added to el by reference, so they
                            // still end up in the written files.
                            drawing.elmdefs.Add(el);
                            drawing.uniques.Add(unique);

                            //cutouts
                            for (int i = 0; i < cutouts.Count; ++i)
                            {
                                // Openings with fewer than 3 points are ignored. The others are
                                // stored in local mm with their Z value kept.
                                if (cutouts[i].Count > 2)
                                {
                                    ZP_ElCutout cutout = new ZP_ElCutout();
                                    el.Cutouts.Add(cutout);
                                    List<XYZ> lp = new List<XYZ>(cutouts[i].Count);
                                    for (int j = 0; j < cutouts[i].Count; ++j)
                                    {
                                        XYZ p2 = tr.pointWorldToLocal(cutouts[i][j]);
                                        lp.Add(new XYZ(p2.X * 304.8, p2.Y * 304.8, 0));
                                        cutout.data.Points.Add(new Point3d(p2.X * 304.8, p2.Y * 304.8, p2.Z * 304.8));

                                    }
                                    cutout.data.nPoints = cutouts[i].Count;
                                }
                            }

                            //Locaties
                            foreach (FamilyInstance famInst in familyInstances.getList(ins => ins.Host != null && ins.Host.Id == entWall.Id))
                            {
                                Util.ParameterHandler famInstance = new Util.ParameterHandler(famInst);
                                Util.ParameterHandler famElem = new Util.ParameterHandler(famInst.Symbol);
                                string materiaal = "";
                                string matCode = "";
                                materiaal = famInst.Symbol.FamilyName;
                                materiaal = materiaal.Replace(" ", "_");
                                // The family name, with underscores, looks up a material code in
                                // the MATERIALS profile section. A code shorter than 2 characters,
                                // including a missing one, skips the instance.
                                matCode = Util.GetProfileString("PLATEDRAW_PXML", "MATERIALS", materiaal, "");
                                if (matCode.Length < 2 || matCode.Length <= 1) continue;
                                ZP_ElMat mat = new ZP_ElMat();
                                el.Materialen.Add(mat);
                                Transform tr2 = famInst.GetTransform();
                                // The location point is used when there is one. Otherwise the
                                // origin of the instance transform is used.
                                LocationPoint loc = famInst.Location as LocationPoint;
                                XYZ orgPoint = tr2.Origin;
                                if (loc != null)
                                    orgPoint = loc.Point;
                                mat.data.Xlength = 1;
                                mat.data.Ylength = 1;
                                mat.data.Zlength = 1;
                                // Maps a point one unit along the instance's X axis into
                                // wall-local space. Its offset from orgLocal gives the in-plane
                                // angle, for example an offset of (0, 1) gives 90 degrees.
                                XYZ direction = tr.pointWorldToLocal(tr2.BasisX + orgPoint);
                                XYZ orgLocal = tr.pointWorldToLocal(orgPoint);

                                mat.data.Pos[0] = orgLocal.X* 304.8;
                                mat.data.Pos[1] = orgLocal.Y* 304.8;
                                
                                
                                //Hoogte
                                XYZ origin = new XYZ(mat.data.Pos[0], mat.data.Pos[1],
                                    0);
                                double hoogte = 0;
                                // hoogte is 0, so the height is the instance's local Z in mm.
                                mat.data.Pos[2] = (hoogte + orgLocal.Z) * 304.8;
                                double za2 = Math.Atan2(direction.Y - orgLocal.Y, direction.X - orgLocal.X) / Math.PI * 180.0;
                                Transform t = Util.getTransformFromAngles(origin, za2, 0, 0);
                                origin = t.pointWorldToLocal(origin);
                                origin = t.pointLocalToWorld(origin);
                                mat.data.Pos[0] = origin.X;
                                mat.data.Pos[1] = origin.Y;


                                mat.data.Angle = za2;
                                mat.data.MatDef = matCode;
                            }

                            //Wapening
                            foreach (Rebar elem in rebars.getList(i => i.GetHostId() == entWall.Id))
                            {
                                // Rebar whose shape is not a RebarShape is skipped before its bar
                                // type is read.
                                IList<Curve> curvs = elem.GetCenterlineCurves(true, false, true, MultiplanarOption.IncludeAllMultiplanarCurves, 0);
                                Element shape = document.GetElement(elem.GetShapeId());
                                if (!(shape is RebarShape)) continue;
                                RebarBarType barType = document.GetElement(elem.GetTypeId()) as RebarBarType;
                                string barTypeName = barType.Name;
                                // The bar type name must start with the 9-character prefix and be
                                // at least 13 characters long. The character at index 9 is the
                                // type code, and the level is read after the first '_' from index
                                // 9 on. Only levels 0 to 6 are kept.
                                if (!(barTypeName.StartsWith("ITC_ELWP_"))) continue;
                                if (barTypeName.Length < 13) continue;
                                char typeCode = barTypeName[9]; // 10th character
                                int positionOfSeparator = barTypeName.IndexOf('_', 9);
                                if (positionOfSeparator == -1) continue;
                                int level = barTypeName.ToInt32(positionOfSeparator + 1);
                                if (level < 0) continue;
                                if (level > 6) continue;
                                ZP_ElRod rod = new ZP_ElRod();
                                el.ProdWap.Add(rod);
                                RebarBendData bendData = elem.GetBendData();
                                rod.data.ProgUser = typeCode;
                                rod.data.Level = level;
                                // The bar diameter is converted from feet to whole millimetres.
                                rod.data.Dia = Convert.ToInt32(bendData.BarDiameter * 304.8);
                                bool ffirst = true;
                                // Builds one polyline per bar: the start of the first curve, then
                                // the end of every curve. So n centerline curves give n + 1 points
                                // in local mm.
                                foreach (Curve curve in curvs)
                                {
                                    if (ffirst)
                                    {
                                        XYZ v = curve.get_EndPoint(0);
                                        v = tr.pointWorldToLocal(v).Multiply(304.8);
                                        rod.data.Point.Add(new Point3d(v.X, v.Y,v.Z));
                                        rod.data.nPoint += 1;
                                        ffirst = false;
                                    }

                                    XYZ v2 = curve.get_EndPoint(1);
                                    v2 = tr.pointWorldToLocal(v2).Multiply(304.8);
                                    rod.data.Point.Add(new Point3d(v2.X, v2.Y,v2.Z));
                                    rod.data.nPoint += 1;

                                }
                            }
                            // Links the unique and every non-null element in it to the single
                            // section. writeSections and writeElUnique run after this.
                            unique.section = section;
                            unique.data.Section = section.data.Section;
                            foreach (ZP_El layerEl in unique.el)
                            {
                                if (layerEl != null)
                                {
                                    layerEl.section = section;
                                    layerEl.data.Section = section.data.Section;
                                }

                            }
                        }
                    }
                }

                dlg.setDesc("Updating common");
                // Progress counts one step for each unique, one for each element definition, and
                // three for the project, drawing and section writes.
                dlg.start(drawing.uniques.Count+drawing.elmdefs.Count + 3);
                dlg.step(1);
                Dio.writeProject(project);
                dlg.step(1);
                Dio.writeDrawing(project, drawing);
                dlg.step(1);
                Dio.writeSections(drawing, drawing.sections);
                // The CSV has one line per unique: short name;wall name;length;width;thickness.
                string pdFile = Dio.getPath(project.po, project.prj) + modelName + ".csv";
                string exportFile = Dio.getPath(project.po, project.prj) + modelName + ".PXML";
                StreamWriter sw = new StreamWriter(pdFile);
                foreach (ZP_ElUnique u in drawing.uniques)
                {
                    sw.WriteLine(string.Format("{0};{1};{2};{3};{4}", u.data.ElUnique, u.el[0].data.SetName, u.el[0].data.LayLength, u.el[0].data.LayWidth, u.el[0].data.LayThickness));
                }
                sw.Close();

                // The parameter file tells the converter to open the DIO path, lists each unique,
                // names the PXML target and ends with QUIT. Each unique's DIO file is written
                // inside the same loop.
                string dioparm = Dio.getPath(project.po, project.prj) + "parm.dba";
                StreamWriter sw2 = new StreamWriter(dioparm);
                sw2.WriteLine("[OPEN_DIO]");
                sw2.WriteLine("PATH=" + path);
                foreach (ZP_ElUnique u in drawing.uniques)
                {
                    sw2.WriteLine(string.Format("{0};{1};{2};{3}", project.po, project.prj, u.drawing.data.Drawing, u.data.ElmDef));
                    dlg.step(1);

                    Dio.writeElUnique(drawing, u);
                }
                sw2.WriteLine("[EXPORT_PXML]");
                sw2.WriteLine("PATH="+exportFile);
                sw2.WriteLine("[QUIT]");
                sw2.Close();
                // The file is encrypted in place only after it is closed. The converter receives
                // this file through /X.
                Util.EncryptFile(dioparm, dioparm, 1480040931u);
                // All element definitions are written before the converter starts, so it can read
                // every file it needs.
                foreach (ZP_El u in drawing.elmdefs)
                {
                    dlg.step(1);
                    Dio.writeEl(drawing, u);
                }
                dlg.close();
                // Skipped means walls that were enabled but not exported: names with '?' and walls
                // without a contour.
                string summary = string.Format("DIO export complete {0} element(s) exported, {1} element(s) skipped", ncount, ncountEnabled - ncount);
                if (ncountEnabled - ncount < 0)
                    Log.writeWarningLn(summary);
                else
                    Log.writeInfoLn(summary);

                // Blocks until the converter exits. If no PXML appears, the user is told and the
                // method returns Succeeded, and the temp folder is not deleted.
                Process.Start(Util.GetProgDir("", 1) + "ICELMS\\icelms.exe", "/X \"" + dioparm + "\"").WaitForExit();
                if (File.Exists(exportFile)==false)
                {
                    Util.showMessage(@"Pxml bestand kon niet gemaakt worden!", @"Error", Util.ButtonType.OK,
                        Util.IconType.Error);
                    return Result.Succeeded;
                }
                string zipFile = Dio.getPath(project.po, project.prj) + modelName + ".zip";
                // ZipArchiveMode.Create cannot open an existing file, so any zip left from an
                // earlier run is removed first.
                if (File.Exists(zipFile)) File.Delete(zipFile);
                // The PXML is encrypted only for the zipped copy. It is decrypted back in place
                // after the archive is closed.
                Util.EncryptFile(exportFile, exportFile, 4151517576u);

                ZipArchive archive = ZipFile.Open(zipFile, ZipArchiveMode.Create);
                archive.CreateEntryFromFile(pdFile, Path.GetFileName(pdFile), CompressionLevel.Optimal);
                archive.CreateEntryFromFile(exportFile, Path.GetFileName(exportFile), CompressionLevel.Optimal);
                // The model is opened read-only, with sharing that allows other read, write and
                // delete handles on the same file, and its bytes are streamed into the zip.
                FileStream fs = new FileStream(modelPath,
                    FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                Stream stream =  archive.CreateEntry( Path.GetFileName(modelPath),  CompressionLevel.Optimal).Open();

                fs.CopyTo( stream);
                fs.Close();
                // Disposing the archive writes its central directory. Without it the zip would not
                // be readable.
                archive.Dispose(); // don't forget this

                Util.DecryptFile(exportFile, exportFile);

                // The dialog starts in the model's folder with the model's name. On OK the temp
                // zip is copied there, replacing any existing file. On Cancel the package is lost
                // when the temp folder is deleted.
                SaveFileDialog saveDialog = new SaveFileDialog();
                saveDialog.AddExtension = true;
                saveDialog.CheckPathExists = true;
                saveDialog.DefaultExt = "zip";
                saveDialog.Filter = "Zip file(*.zip)|*.zip";
                saveDialog.FilterIndex = 0;
                saveDialog.InitialDirectory = Path.GetDirectoryName(modelPath);
                saveDialog.FileName = Path.GetFileNameWithoutExtension(modelPath);

                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    string fn2 = saveDialog.FileName;
                    if (File.Exists(fn2))
                        File.Delete(fn2);
                    File.Copy(zipFile, fn2);
                }
                // Removes the whole temp root recursively, including the DIO files, CSV, parameter
                // file, PXML and zip.
                Directory.Delete(tmp, true);

                return Result.Succeeded;
            }
        }
    }
}
