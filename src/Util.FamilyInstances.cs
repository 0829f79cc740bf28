/*
 * Helpers for a Revit add-in: storing one string per element in extensible storage, loading
 * Generic Model families and placing and parameterizing their instances, picking floors and walls,
 * and building indented text from nested exception messages. FamilyInstanceModelManager keeps a
 * cache of family names keyed in upper case; its load methods fill the cache, and deleteFamily
 * empties it again. A symbol returned by a load method is already activated and can go straight
 * into one of the insertFamilyInstance overloads, whose instance is then passed to the
 * set…Parameters methods. Loading, deleting, placing and writing entities change the document, so
 * they need an open Revit transaction.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using System.IO.Compression;
using System.Resources;

namespace PlateDraw_Pxml {
    public partial class Util {
        /// <summary>
        /// Keeps one string per element in an extensible-storage entity with a single "DATA" field;
        /// every method goes through getSchema, so the schema exists before any read or write.
        /// </summary>
        public static class EntityData {
            /// <summary>
            /// Revit lets a schema with a given GUID be defined only once, so changing the field
            /// list here needs a new GUID.
            /// </summary>
            public static    Guid  ITC_DATA_GUID = new Guid("F7A3AA23-EB44-4EB9-BBFB-70CAA015EDFE");
            /// <summary>
            /// Cached for the life of the process after the first getSchema call.
            /// </summary>
            static   Schema      schema           = null;

            /// <summary>
            /// Returns the cached schema, or the one the document already knows under the GUID, and
            /// builds it only when both are missing. The lookup after Finish also fills the cache
            /// for later calls.
            /// </summary>
            static Schema getSchema() {
                if (schema == null) {
                    schema = Schema.Lookup(ITC_DATA_GUID);
                    if (schema == null) {
                        SchemaBuilder schemaBuilder = new SchemaBuilder(ITC_DATA_GUID);
                        // With Vendor access, only add-ins that declare the same vendor id can
                        // read or write the entity.
                        schemaBuilder.SetReadAccessLevel(AccessLevel.Vendor);
                        schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
                        schemaBuilder.SetVendorId("CALTEVIO");
                        schemaBuilder.SetSchemaName("ITC_DATA");
                        schemaBuilder.AddSimpleField("DATA", typeof(string));
                        schemaBuilder.Finish();
                        schema = Schema.Lookup(ITC_DATA_GUID);
                    }
                }
                return schema;
            }

            /// <summary>
            /// Removes the element's DATA entity; any exception, for example one raised outside a
            /// transaction, is swallowed, so the call never fails.
            /// </summary>
            public static void  clearData(Element element) {
                Schema schema = getSchema();
                try {
                    element.DeleteEntity(schema);
                } catch (Exception e) { }
            }

            public static void  setData(Element element, string data) {
                Schema schema = getSchema();
                Entity entity = element.GetEntity(schema);
                // GetEntity hands out a copy, so the value reaches the element only through the
                // SetEntity after Set; a new entity is made when the element has none yet.
                if (entity == null || !entity.IsValid()) {
                    entity = new Entity(schema);
                }
                entity.Set<string>("DATA", data);
                element.SetEntity(entity);
            }

            /// <summary>
            /// Returns null when the element has no valid entity of this schema, so callers can
            /// tell "never set" apart from a stored empty string.
            /// </summary>
            public static string getData(Element element) {
                Schema schema = getSchema();

                Entity entity = element.GetEntity(schema);
                if (entity == null || !entity.IsValid()) {
                    return null;
                }
                return entity.Get<string>("DATA");
            }
        }

        /// <summary>
        /// Holds a host object together with a family instance; it only carries the two references
        /// and has no behavior.
        /// </summary>
        public class SelectedHostObject {
            public HostObject       hostObject;
            public FamilyInstance   merkbol;
            public SelectedHostObject(HostObject hostObject, FamilyInstance merkbol) {
                this.hostObject = hostObject;
                this.merkbol    = merkbol;
            }
        }

        /// <summary>
        /// A closed or open polyline given as a vertex list, with flags for contour or cutout and
        /// an area that this code does not compute.
        /// </summary>
        public class BoundaryLine {
            public bool isContour;
            public bool isCutout;
            public List<XYZ> vertices;
            public double area;

            public BoundaryLine() {
                vertices = new List<XYZ>();
                isContour = false;
                isCutout = false;
            }

            /// <summary>
            /// Replaces each vertex in place with its image under the transform, so the list keeps
            /// its order and count.
            /// </summary>
            public void transform(Transform transform) {
                for (int i = 0; i < vertices.Count; i++) {
                    vertices[i] = transform.OfPoint(vertices[i]);
                }
            }

            /// <summary>
            /// Multiplies each coordinate, scaling about the origin; for example a factor of 2 maps
            /// (1, 3, 0) to (2, 6, 0).
            /// </summary>
            public void scale(double scale) {
                for (int i = 0; i < vertices.Count; i++) {
                    vertices[i] = vertices[i].Multiply(scale);
                }
            }
        }

        /// <summary>
        /// A point tagged with the id of the line it belongs to; sorting a list of these groups
        /// vertices by ascending lineId.
        /// </summary>
        private class BoundaryVertex : IComparable<BoundaryVertex> {
            public XYZ  point;
            public int  lineId;
            public int CompareTo(BoundaryVertex value) {
                return this.lineId - value.lineId;
            }
        }

        /// <summary>
        /// Loads Generic Model families into the document and places and parameterizes their
        /// instances. The dictionary maps upper-cased family names to loaded families, so lookups
        /// ignore case.
        /// </summary>
        public class FamilyInstanceModelManager {
            Document       doc;
            Dictionary<string, Family> loadedFamilies = new Dictionary<string, Family>(256);

            /// <summary>
            /// Seeds the cache with each Generic Model family already in the document; families of
            /// other categories are not cached and are not seen by familyExists.
            /// </summary>
            public FamilyInstanceModelManager(Document doc) {
                this.doc = doc;

                FilteredElementCollector collector = new FilteredElementCollector(doc).OfClass(typeof(Family));
                ElementId               id = doc.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel).Id;
                foreach (Family family in collector) {
                    if (family.FamilyCategoryId == id) {
                        loadedFamilies.Add(family.Name.ToUpper(), family);
                    }
                }
            }

            /// <summary>
            /// When the name is cached, the cached Family object is the one deleted and the cache
            /// entry is dropped first. A family that was never cached is still deleted through the
            /// passed object.
            /// </summary>
            public void  deleteFamily(Family family) {
                string name = family.Name.ToUpper();
                if (loadedFamilies.ContainsKey(name)) {
                    family = loadedFamilies[name];
                    loadedFamilies.Remove(name);
                }
                if (family != null) {
                    ElementId id = family.Id;
                    doc.Delete(id);
                }
            }

            /// <summary>
            /// Loads an .rfa template under a new family name and returns its matching symbol,
            /// renamed to the lower-cased family name. It returns null without loading when that
            /// name is already cached, and also when no symbol matches newSymbolName.
            /// </summary>
            public FamilySymbol loadFamilySymbolFromTemplate(string rfaPath, string newFamilyName, string newSymbolName = "") {
                if (rfaPath == null) {
                    Log.writeDebugLn("loadFamilySymbolFromTemplate rfa path empty, name = {0}", newFamilyName);
                    throw new Exception("RFA path empty  (" + newFamilyName + ")");
                }
                FamilySymbol result = null;

                string rfaName = Path.GetFileNameWithoutExtension(rfaPath);
                rfaName = rfaName.ToUpper();
                newFamilyName = newFamilyName.ToUpper();

                // Callers get null here, the same result as "no matching symbol", so they need
                // familyExists if they have to tell the two apart.
                if (loadedFamilies.ContainsKey(newFamilyName.ToUpper())) {
                    return null;
                }
                Family family = null;


                try {
                    // A file that is missing or already loaded leaves family null and is reported
                    // below as "not found"; a load that throws is reported with its own error.
                    doc.LoadFamily(rfaPath, out family);
                } catch (Exception e) {
                    throw new Exception("Template '" + rfaName + "' could not be loaded: " + e.Message, e);
                }

                if (family == null) {
                    Log.writeError("Family {0} not found!", rfaName);
                    throw new Exception("Template '" + rfaName + "' not found!");
                }
                // The family gets the lower-case name and the cache key is the upper-case one;
                // familyExists and loadFamilySymbol both upper-case their input, so either
                // spelling finds it.
                family.Name = newFamilyName.ToLower();

                loadedFamilies.Add(newFamilyName, family);


                try {
                    // An empty newSymbolName takes the first symbol returned; otherwise the first
                    // whose name passes equalI. Exceptions during the scan are swallowed and leave
                    // result as it was.
                    foreach (ElementId id in family.GetFamilySymbolIds()) {
                        FamilySymbol elem = doc.GetElement(id) as FamilySymbol;
                        if (elem != null) {
                            if (newSymbolName.Length == 0 || elem.Name.equalI(newSymbolName)) {
                                result = elem;
                                result.Name = newFamilyName.ToLower();
                                break;
                            }
                        }
                    }
                } catch (Exception e) { }

                // Revit needs a symbol activated before instances of it can be placed, so callers
                // get it ready to use.
                if (result != null && !result.IsActive) {
                    result.Activate();
                }
                return result;
            }



            /// <summary>
            /// Returns a symbol of the named family, loading the family only the first time the
            /// name is seen. rfaFolder is either a full path ending in ".rfa" or a prefix to which
            /// the upper-cased name and ".rfa" are appended with no separator, so a folder must end
            /// with one; for example the prefix "lib\" with "sectdir" loads "lib\SECTDIR.rfa".
            /// </summary>
            public FamilySymbol loadFamilySymbol(string rfaFolder, string familyName, string symbolName = "") {
                FamilySymbol result = null;

                familyName = familyName.ToUpper();

                Family family = null;
                if (!loadedFamilies.ContainsKey(familyName)) {

                    try {
                        // A full .rfa path is loaded only when the file exists; when it does not,
                        // family stays null and the copy below throws.
                        if (rfaFolder.endsWithI(".rfa")) {
                            if (System.IO.File.Exists(rfaFolder)) {
                                doc.LoadFamily(rfaFolder, out family);
                            }
                        } else {
                            doc.LoadFamily(rfaFolder + familyName + ".rfa", out family);
                        }
                        if (family == null) {
                            // If the first load produced no family, the same file is copied to a
                            // fixed temp name and loaded again.
                            string tmpStubFile = System.IO.Path.GetTempPath() + "_insert_stub.rfa";
                            try {
                                System.IO.File.Copy(rfaFolder.endsWithI(".rfa") ? rfaFolder : rfaFolder + familyName + ".rfa", tmpStubFile, true);
                                doc.LoadFamily(tmpStubFile, out family);
                            } catch (Exception e) {
                                // This throw is caught by the outer catch, so it reaches
                                // Util.breakPoint and the method then ends with null and an error
                                // log rather than an exception.
                                throw new Exception("Could not create stub for conflicting family name!");
                            }
                        }
                        if (family != null) {
                            family.Name = familyName.ToLower();
                        }
                    } catch (Exception e) {
                        Util.breakPoint(e);
                    }
                    loadedFamilies.Add(familyName, family);
                } else {
                    family = loadedFamilies[familyName];
                }

                if (family == null) {
                    Log.writeError("Family {0} not found!", familyName);
                    return null;
                }
                try {
                    foreach (ElementId id in family.GetFamilySymbolIds()) {
                        FamilySymbol elem = doc.GetElement(id) as FamilySymbol;
                        if (elem != null) {
                            // An empty symbolName takes the first symbol of the family; otherwise
                            // the first one whose name passes equalI.
                            if (symbolName.Length == 0 || elem.Name.equalI(symbolName)) {
                                result = elem;
                                break;
                            }
                        }
                    }
                } catch (Exception e) { }

                if (result != null && !result.IsActive) {
                    result.Activate();
                }
                return result;
            }

            /// <summary>
            /// The name is upper-cased to match the cache keys, so "Sectdir" and "SECTDIR" give the
            /// same answer.
            /// </summary>
            public bool familyExists(string familyName) {
                return loadedFamilies.ContainsKey(familyName.ToUpper());
            }


            /// <summary>
            /// Writes the default family name for the type through name, with subType appended; for
            /// example Sectdir with subType "_2" gives "sectdir_2". For OtherMaterialTemplate and
            /// for any type not listed, name keeps the value the caller passed in.
            /// </summary>
            public void  getDefaultRFAName(RFAType type, ref string name, string subType = "") {
                switch (type) {
                case RFAType.Stempel:             name = "titleblock" + subType; break;
                case RFAType.InsertScalableStub:  name = "insert_scalable_stub" + subType; break;


                case RFAType.MacBase:             name = "macbase" + subType; break;
                case RFAType.Sectdir:             name = "sectdir" + subType; break;
                case RFAType.Merkbol:
                    name = "merkbol" + subType;
                    break;
                case RFAType.OtherMaterialTemplate:
                    break;
                }
            }


            /// <summary>
            /// Places the symbol at transformFeet.Origin and then turns the instance by the angles
            /// that getAngleFromTransformation reads from the transform. The family's
            /// FAMILY_CENTER_HEIGHT_AS_Z value chooses between a host-based placement and a
            /// level-based one. Angles of 0.0001 radians or less are skipped.
            /// </summary>
            public FamilyInstance insertFamilyInstance(HostObject host, Transform transformFeet, FamilySymbol familySymbol) {
                int         heigthAsZInfo = 0;
                Parameter   info   = familySymbol.Family.get_Parameter(BuiltInParameter.FAMILY_CENTER_HEIGHT_AS_Z);
                if (info != null) {
                    heigthAsZInfo = info.convertToInt();
                }
                FamilyInstance newInstance;
                if (heigthAsZInfo != 0) {
                    if (familySymbol.Name.startsWithI("merkbol")) {
                        // This moves Origin on the caller's Transform object, not on a copy, so
                        // the 10 mm lift in feet (about 0.0328) stays in the transform after the
                        // call, and the rotation axes below pass through the lifted point.
                        transformFeet.Origin += new XYZ(0, 0, 10 / 304.8);
                    }
                    // In this branch the instance is bound to the host and only the angles about Y
                    // and X are applied; the angle about Z is read but not used.
                    newInstance = doc.Create.NewFamilyInstance(transformFeet.Origin, familySymbol, host, compatibility.GetLevel(host), StructuralType.NonStructural);
                    double rotationAngleW;
                    double rotationAngleH;
                    double rotationAngleD;
                    getAngleFromTransformation(transformFeet, out rotationAngleW, out rotationAngleH, out rotationAngleD);

                    if (Math.Abs(rotationAngleH) > 0.0001) {
                        newInstance.Location.Rotate(Line.CreateBound(transformFeet.Origin, transformFeet.Origin + XYZ.BasisY), rotationAngleH);
                    }
                    if (Math.Abs(rotationAngleD) > 0.0001) {
                        newInstance.Location.Rotate(Line.CreateBound(transformFeet.Origin, transformFeet.Origin + XYZ.BasisX), rotationAngleD);
                    }
                } else {
                    Level hostLevel = null;
                    if (host != null) {
                        hostLevel = host.Document.GetElement(host.LevelId) as Level;
                    }
                    if (hostLevel != null) {
                        // The level-based overload takes Z relative to the level, so the level's
                        // elevation is subtracted; for example Z 12 ft on a level at 10 ft gives 2
                        // ft.
                        XYZ origin = new XYZ(transformFeet.Origin.X, transformFeet.Origin.Y, transformFeet.Origin.Z - hostLevel.ProjectElevation);

                        newInstance = doc.Create.NewFamilyInstance(origin, familySymbol, hostLevel, StructuralType.NonStructural);
                    } else {
                        newInstance = doc.Create.NewFamilyInstance(transformFeet.Origin, familySymbol, StructuralType.NonStructural);
                    }

                    double rotationAngleW;
                    double rotationAngleH;
                    double rotationAngleD;
                    getAngleFromTransformation(transformFeet, out rotationAngleW, out rotationAngleH, out rotationAngleD);

                    // The three rotations about Z, then Y, then X are applied in that order
                    // through the same origin. Rotations do not commute, so reordering them gives
                    // a different final orientation.
                    if (Math.Abs(rotationAngleW) > 0.0001) {
                        newInstance.Location.Rotate(Line.CreateBound(transformFeet.Origin, transformFeet.Origin + XYZ.BasisZ), rotationAngleW);
                    }
                    if (Math.Abs(rotationAngleH) > 0.0001) {
                        newInstance.Location.Rotate(Line.CreateBound(transformFeet.Origin, transformFeet.Origin + XYZ.BasisY), rotationAngleH);
                    }
                    if (Math.Abs(rotationAngleD) > 0.0001) {
                        newInstance.Location.Rotate(Line.CreateBound(transformFeet.Origin, transformFeet.Origin + XYZ.BasisX), rotationAngleD);
                    }
                }
                return newInstance;
            }

            /// <summary>
            /// A non-empty layerName gets a "|" appended and is stored Base64-encoded in
            /// ITC_CONST_GENERIC_DATA. For example "A" becomes "A|" and is stored as "QXw=";
            /// characters outside ASCII turn into "?" before encoding. A null or empty name clears
            /// the parameter.
            /// </summary>
            public void setOtherMaterialInstanceParameters(FamilyInstance instance, double elevationMM, string layerName, List<string> tags = null, List<string> attributes = null) {
                ParameterHandler pHandler = new ParameterHandler(instance);
                if (layerName != null && layerName.Length > 0) {
                    layerName += "|";
                    layerName = Convert.ToBase64String(Encoding.ASCII.GetBytes(layerName));
                    pHandler.updateParameter("ITC_CONST_GENERIC_DATA", layerName);
                } else {
                    pHandler.updateParameter("ITC_CONST_GENERIC_DATA", "");
                }
                // Elevations above -0.1 mm, zero included, are converted to feet and written; a
                // negative value such as -1 leaves the parameter untouched. For example 3048 mm
                // becomes 10 ft.
                if (elevationMM > - 0.1) {
                    pHandler.updateParameterByDefinition("ITC_PARM_ELEVATION", elevationMM / (304.8), false);
                }
                add_ITC_Attribs(pHandler, tags, attributes);
            }

            /// <summary>
            /// Writes the elevation and sets the USERDRAWN and PRODUCTION flags to 1 or 0 depending
            /// on whether progUser contains "U" or "P", as tested by containsI. For example "UP"
            /// sets both flags and "" clears both.
            /// </summary>
            public void setFixedMaterialInstanceParameters(FamilyInstance instance, double elevationMM, string progUser, List<string> tags = null, List<string> attributes = null) {
                ParameterHandler pHandler = new ParameterHandler(instance);

                if (elevationMM > -0.1) {
                    pHandler.updateParameterByDefinition("ITC_PARM_ELEVATION", elevationMM / (304.8), false);
                }

                if (progUser.containsI("U")) {
                    pHandler.updateParameterByDefinition("ITC_PARM_USERDRAWN", 1, false);
                } else {
                    pHandler.updateParameterByDefinition("ITC_PARM_USERDRAWN", 0, false);
                }
                if (progUser.containsI("P")) {
                    pHandler.updateParameterByDefinition("ITC_PARM_PRODUCTION", 1, false);
                } else {
                    pHandler.updateParameterByDefinition("ITC_PARM_PRODUCTION", 0, false);
                }
                add_ITC_Attribs(pHandler, tags, attributes);
            }

            /// <summary>
            /// Same elevation and flag logic as setFixedMaterialInstanceParameters, plus length,
            /// width and thickness, which are converted from mm to feet and always written, so a 0
            /// here sets 0.
            /// </summary>
            public void setRescaleMaterialInstanceParameters(FamilyInstance instance, double elevationMM, double lengthMM, double widthMM, double thicknessMM, string progUser, List<string> tags = null, List<string> attributes = null) {
                ParameterHandler pHandler = new ParameterHandler(instance);
                if (elevationMM > -0.1) {
                    pHandler.updateParameterByDefinition("ITC_PARM_ELEVATION", elevationMM / (304.8), false);
                }

                if (progUser.containsI("U")) {
                    pHandler.updateParameterByDefinition("ITC_PARM_USERDRAWN", 1, false);
                } else {
                    pHandler.updateParameterByDefinition("ITC_PARM_USERDRAWN", 0, false);
                }
                if (progUser.containsI("P")) {
                    pHandler.updateParameterByDefinition("ITC_PARM_PRODUCTION", 1, false);
                } else {
                    pHandler.updateParameterByDefinition("ITC_PARM_PRODUCTION", 0, false);
                }

                pHandler.updateParameterByDefinition("ITC_PARM_LENGTH", lengthMM / (304.8), false);
                pHandler.updateParameterByDefinition("ITC_PARM_WIDTH", widthMM / (304.8), false);
                pHandler.updateParameterByDefinition("ITC_PARM_THICKNESS", thicknessMM / (304.8), false);

                add_ITC_Attribs(pHandler, tags, attributes);
            }

            /// <summary>
            /// Uses string.Contains here, which is case-sensitive, so only an upper-case "U" or "P"
            /// sets a flag. girderProp is not read by this method.
            /// </summary>
            public void setGirderInstanceParameters(FamilyInstance instance, ZP_Girder girderProp, double elevationMM, double lengthMM, string progUser) {
                ParameterHandler pHandler = new ParameterHandler(instance);
                if (progUser.Contains("U")) {
                    pHandler.updateParameterByDefinition("ITC_PARM_USERDRAWN", 1, false);
                } else {
                    pHandler.updateParameterByDefinition("ITC_PARM_USERDRAWN", 0, false);
                }
                if (progUser.Contains("P")) {
                    pHandler.updateParameterByDefinition("ITC_PARM_PRODUCTION", 1, false);
                } else {
                    pHandler.updateParameterByDefinition("ITC_PARM_PRODUCTION", 0, false);
                }
                if (elevationMM > -0.1) {
                    pHandler.updateParameterByDefinition("ITC_PARM_ELEVATION", elevationMM / (304.8), false);
                }
                pHandler.updateParameterByDefinition("ITC_PARM_LENGTH", lengthMM / (304.8), false);
            }

            /// <summary>
            /// Places the symbol on the host at posMM. The point is converted from mm to feet and
            /// then mapped through transform; for example 3048 mm becomes 10 ft before the
            /// transform is applied.
            /// </summary>
            public FamilyInstance insertFamilyInstance(HostObject host, Transform transform, XYZ posMM, double angleRad, FamilySymbol familySymbol) {
                XYZ originFeet = transform.OfPoint(posMM.Divide(304.8));
                double cosine = Math.Cos(angleRad);
                double sine = Math.Sin(angleRad);
                // Builds a pure rotation about Z by angleRad with no translation, so composing it
                // with transform turns directions without moving anything.
                Transform rotation = new Transform(Transform.Identity);
                rotation.set_Basis(0, new XYZ(cosine,  sine, 0));
                rotation.set_Basis(1, new XYZ(-sine, cosine, 0));
                rotation.set_Basis(2, new XYZ(0, 0, 1));
                rotation.Origin = new XYZ(0, 0, 0);

                // The reference direction is transform's X axis turned by angleRad about Z; for
                // example with an identity transform and angleRad of π/2 it is (0, 1, 0).
                XYZ refDir = rotation.Multiply(transform).BasisX;
                FamilyInstance newInstance = host.Document.Create.NewFamilyInstance(originFeet, familySymbol, refDir, host, StructuralType.NonStructural);

                return newInstance;
            }

            /// <summary>
            /// Places a face-based instance on the face at transform.Origin and uses the
            /// transform's X axis as the reference direction.
            /// </summary>
            public FamilyInstance insertFamilyInstance(Document document, Face face, Transform transform, FamilySymbol familySymbol) {
                FamilyInstance newInstance = document.Create.NewFamilyInstance(face, transform.Origin, transform.BasisX, familySymbol);
                return newInstance;
            }

            /// <summary>
            /// Writes type parameters through the symbol's handler, so the values apply to every
            /// instance of that symbol, not only to the one passed in. props must be ZP_Mat for the
            /// two material types and ZP_Girder for Girder.
            /// </summary>
            public void setParameters(FamilyInstance instance, MatType type, object props) {
                ParameterHandler pInstanceHandler = new ParameterHandler(instance);
                ParameterHandler pSymbolHandler = pInstanceHandler.getSymbolParameterHandler();

                switch (type) {
                    case MatType.Material_Fixed:
                        ZP_Mat matProps = props as ZP_Mat;
                        // MinX, MinY and MinZ and PosX, PosY and PosZ are in mm and stored in
                        // feet; for example 304.8 becomes 1.0.
                        pSymbolHandler.updateParameter("ITC_CONST_MIN_X", matProps.data.MinX / (304.8), false);
                        pSymbolHandler.updateParameter("ITC_CONST_POS_X", matProps.data.PosX / (304.8), false);

                        pSymbolHandler.updateParameter("ITC_CONST_MIN_Y", matProps.data.MinY / (304.8), false);
                        pSymbolHandler.updateParameter("ITC_CONST_POS_Y", matProps.data.PosY / (304.8), false);

                        pSymbolHandler.updateParameter("ITC_CONST_MIN_Z", matProps.data.MinZ / (304.8), false);
                        pSymbolHandler.updateParameter("ITC_CONST_POS_Z", matProps.data.PosZ / (304.8), false);
                    break;
                    case MatType.Material_Rescale:
                        ZP_Mat matProps2 = props as ZP_Mat;
                        // Each factor is the Min share of Min plus Pos; for example MinX 100 and
                        // PosX 300 give 0.25. If both values are 0 the division gives NaN, which
                        // is then written as is.
                        double factorX = (double)matProps2.data.MinX / (matProps2.data.MinX + matProps2.data.PosX);
                        double factorY = (double)matProps2.data.MinY / (matProps2.data.MinY + matProps2.data.PosY);
                        double factorZ = (double)matProps2.data.MinZ / (matProps2.data.MinZ + matProps2.data.PosZ);

                        pSymbolHandler.updateParameter("ITC_CONST_FACTOR_X", factorX, false);
                        pSymbolHandler.updateParameter("ITC_CONST_FACTOR_Y", factorY, false);
                        pSymbolHandler.updateParameter("ITC_CONST_FACTOR_Z", factorZ, false);
                    break;
                    case MatType.Girder:
                        ZP_Girder girderProps  = props as ZP_Girder;
                        pSymbolHandler.updateParameter("ITC_CONST_HEIGHT", girderProps.data.Height / 304.8, false);
                        pSymbolHandler.updateParameter("ITC_CONST_UPPER_DIA", girderProps.data.UppDia / 304.8, false);
                        pSymbolHandler.updateParameter("ITC_CONST_LOWER_DIA", girderProps.data.LowDia / 304.8, false);
                        pSymbolHandler.updateParameter("ITC_CONST_DIAG_DIA", girderProps.data.DiaDia / 304.8, false);
                    break;
                }
            }
        }


        /// <summary>
        /// A process-wide stack of the live ExceptionMessage objects, which add themselves when
        /// created and remove themselves when disposed or finalized.
        /// </summary>
        static class ExceptionMessageStack {
            static List<ExceptionMessage> stack = new List<ExceptionMessage>(16);
            /// <summary>
            /// Holds 18 dots, and getMessage never takes more than 16 of them.
            /// </summary>
            static string                 space = "..................";
    
            public static void add(ExceptionMessage message) {
                stack.Add(message);
            }
    
            public static void remove(ExceptionMessage message) {
                stack.Remove(message);
            }

            /// <summary>
            /// Walks the messages from newest to oldest and each message's lines from last to
            /// first, so the innermost context is printed first. After each non-empty line it adds
            /// a line break and then one more dot than last time, up to 16, as the prefix of the
            /// next line. Lines one and two therefore start with no dots, line three with ".", and
            /// line four with "..". Empty and null lines are skipped and do not increase the
            /// indent.
            /// </summary>
            public static string getMessage() {
                string  result   = "";
                int     count    = stack.Count;
                int     tabs     = 0;
                for (int i = count - 1; i >= 0; i--) {
                    for (int j = stack[i].getLineCount() - 1; j >=0; j--) {
                        string line = stack[i].getText(j);
                        if (line != null && line.Length > 0) {
                            result += line;
                            result += "\r\n";
                            result += space.Substring(0, tabs);
                            tabs++;
                            tabs = Math.Min(tabs, 16);
                        }
                    }
                }
                return result;
            }

        }

        /// <summary>
        /// Collects formatted lines of context and registers itself on ExceptionMessageStack when
        /// it is created. Used with using, Dispose takes it off the stack; otherwise the finalizer
        /// does so later.
        /// </summary>
        public class ExceptionMessage : IDisposable {
            List<string> txt;
            /// <summary>
            /// Counts the lines that were added minus those that were removed, and is what
            /// getLineCount reports.
            /// </summary>
            int          maxIndex;

            ~ExceptionMessage() {
                txt.Clear();
                ExceptionMessageStack.remove(this);
            }

            public ExceptionMessage(int initLines) {
                txt = new List<string>(initLines);
                ExceptionMessageStack.add(this);
            }

            public int getLineCount() {
                return maxIndex;
            }

            public string getText(int index) {
                if (index <= maxIndex) {
                    return txt[index];
                }
                return null;
            }

            public void set(string format, object arg0) {
                txt.Add(string.Format(format, arg0));
                maxIndex++;
            }
            public void set(string format, params object[] args) {
                txt.Add(string.Format(format, args));
                maxIndex++;
            }
            public void set(string format, object arg0, object arg1) {
                txt.Add(string.Format(format, arg0, arg1));
                maxIndex++;
            }
            /// <summary>
            /// index is not used; the line is appended like the other set overloads.
            /// </summary>
            public void set(int index, string format, object arg0, object arg1, object arg2) {
                txt.Add(string.Format(format, arg0, arg1, arg2));
                maxIndex++;
            }
            /// <summary>
            /// Drops the most recently added line, so set and remove can be paired around a step
            /// that adds context.
            /// </summary>
            public void remove() {
                txt.RemoveAt(txt.Count - 1);
                maxIndex--;
            }

            public void Dispose() {
                txt.Clear();
                ExceptionMessageStack.remove(this);
            }
        }

        /// <summary>
        /// Selection filter that accepts family instances, floors and walls as chosen by the three
        /// flags. Note that the constructor takes floors first, then walls, then family.
        /// </summary>
        public class PickFilter : ISelectionFilter {
            bool includeWalls;
            bool includeFloors;
            bool includeFamily;

            public PickFilter(bool includeFloors, bool includeWalls, bool includeFamily) {
                this.includeFloors = includeFloors;
                this.includeWalls = includeWalls;
                this.includeFamily = includeFamily;
            }

            public bool AllowElement(Element elem) {
                if (includeFamily && elem as FamilyInstance != null) {
                    return true;
                }
                if (includeFloors && elem as Floor != null) {
                    return true;
                }
                if (includeWalls && elem as Wall != null) {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Returning false rejects every sub-element reference, so only whole elements can be
            /// picked.
            /// </summary>
            public bool AllowReference(Reference reference, XYZ xyz) {
                return false;
            }
        }

        public static partial class HostSelector {

            /// <summary>
            /// Collects floors and walls into selectedElements, or into a new list when it is null,
            /// by the chosen mode. Single, Multiple and Window prompt the user; Model and Level
            /// search the document; Selection uses what is already selected. Any exception is
            /// swallowed and the list as it stands is returned; after a cancelled prompt that is
            /// the incoming list, or null.
            /// </summary>
            public static List<HostObject> selectElements(UIDocument uiDocument, string prompt, Mode mode, bool includeFloors, bool includeWalls, List<HostObject> selectedElements = null ) {
                try {
                    switch (mode) {
                    case Mode.Single:   selectedElements = selectObject(uiDocument, prompt, includeFloors, includeWalls, selectedElements); break;
                    case Mode.Model:    selectedElements = selectModel(uiDocument.Document, includeFloors, includeWalls, selectedElements); break;
                    case Mode.Multiple: selectedElements = selectMultipleObjects(uiDocument, prompt, includeFloors, includeWalls, selectedElements); break;
                    case Mode.Window:   selectedElements = selectWindow(uiDocument, includeFloors, includeWalls, selectedElements); break;
                    case Mode.Level:
                        // Returns null, not the incoming list, when the active view has no level.
                        if (uiDocument.ActiveView.GenLevel == null) {
                            MessageBox.Show("View has no associated level!");
                            return null;
                        } else {
                            if (selectedElements == null) {
                                selectedElements = new List<HostObject>(256);
                            }
                            // Takes host objects on the view's level and adds the floors first,
                            // then the walls, after whatever the caller's list already holds.
                            // Elements already in that list are added again.
                            List<HostObject> tmpList = Filter.classType<HostObject>(uiDocument.Document).getList((i) => {
                                return i.LevelId == uiDocument.ActiveView.GenLevel.Id;
                            }
                            );

                            if (includeFloors) {
                                foreach (HostObject elem in tmpList) {
                                    if (elem is Floor) {
                                        selectedElements.Add(elem);
                                    }
                                }
                            }

                            if (includeWalls) {
                                foreach (HostObject elem in tmpList) {
                                    if (elem is Wall) {
                                        selectedElements.Add(elem);
                                    }
                                }
                            }
                        }
                    break;

                    case Mode.Selection:
                        if (selectedElements == null) {
                            selectedElements = new List<HostObject>(256);
                        }
                        // Each selected id is tested as a floor and as a wall; anything else in
                        // the selection is ignored.
                        foreach (ElementId id in uiDocument.Selection.GetElementIds()) {
                            if (includeFloors) {
                                Floor floor = uiDocument.Document.GetElement(id) as Floor;
                                if (floor != null) {
                                    selectedElements.Add(floor);
                                }
                            }
                            if (includeWalls) {
                                Wall wall = uiDocument.Document.GetElement(id) as Wall;
                                if (wall != null) {
                                    selectedElements.Add(wall);
                                }
                            }
                        }
                    break;
                    }
                } catch (Exception e) {
                    return selectedElements;
                }
                return selectedElements;
            }

            /// <summary>
            /// Appends floors and walls whose bounding box lies inside or crosses a box of
            /// half-sizes dist_x, dist_y and dist_z around origin. For example origin (10, 10, 0)
            /// with 2, 2, 1 gives a box from (8, 8, -1) to (12, 12, 1). Floors are added before
            /// walls, and the caller's list is extended in place.
            /// </summary>
            public static List<HostObject> selectAround(Document document, XYZ origin, double dist_x, double dist_y, double dist_z, bool includeFloor, bool includeWall, List<HostObject> selectedElements = null) {
                if (selectedElements == null) {
                    selectedElements = new List<HostObject>();
                }
                XYZ  p_min   = origin - new XYZ(dist_x, dist_y, dist_z);
                XYZ  p_max   = origin + new XYZ(dist_x, dist_y, dist_z);
                Outline outline = new Outline(p_min, p_max);

                if (includeFloor) {
                    List<HostObject> tmpList = Filter.builtInCategory<HostObject>(document, BuiltInCategory.OST_Floors).QuickFilter.element_boundingbox_inside_intersect(outline).getList();
                    selectedElements.AddRange(tmpList);
                }

                if (includeWall) {
                    List<HostObject> tmpList = Filter.builtInCategory<HostObject>(document, BuiltInCategory.OST_Walls).QuickFilter.element_boundingbox_inside_intersect(outline).getList();
                    selectedElements.AddRange(tmpList);
                }
                return selectedElements;
            }

            /// <summary>
            /// Appends floors and walls on the given level to the list, floors first. It uses a
            /// slow level filter, which checks each element of those categories.
            /// </summary>
            public static List<HostObject> selectLevel(Document document, Level level, bool includeFloor, bool includeWall, List<HostObject> selectedElements = null) {
                if (selectedElements == null) {
                    selectedElements = new List<HostObject>();
                }

                if (includeFloor) {
                    List<HostObject> tmpList = Filter.builtInCategory<HostObject>(document, BuiltInCategory.OST_Floors).SlowFilter.element_level(level).getList();
                    selectedElements.AddRange(tmpList);
                }

                if (includeWall) {
                    List<HostObject> tmpList = Filter.builtInCategory<HostObject>(document, BuiltInCategory.OST_Walls).SlowFilter.element_level(level).getList();
                    selectedElements.AddRange(tmpList);
                }
                return selectedElements;
            }
        }
    }
}
