// Stand-in for Revit's API (RevitAPI.dll): the creation factories (Autodesk.Revit.Creation).
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        internal Application() { }
        public Options NewGeometryOptions() { return new Options(); }
    }

    public class Document
    {
        private Autodesk.Revit.DB.Document document;
        internal Document(Autodesk.Revit.DB.Document document) { this.document = document; }

        private FamilyInstance Place(XYZ location, FamilySymbol symbol, Element host, Level level, double rotation)
        {
            FamilyInstance fi = new FamilyInstance(document);
            fi.Symbol = symbol;
            fi.Location = new LocationPoint(location, rotation);
            if (host != null)
            {
                fi.hostId = host.Id;
                fi.LevelId = host.LevelId;
            }
            if (level != null)
                fi.LevelId = level.Id;
            return document.AddElement(fi);
        }

        /// <summary>
        /// The face is ignored and nothing is hosted, unlike Revit, which hosts the instance on the
        /// face.
        /// </summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            return Place(location, symbol, null, null, System.Math.Atan2(referenceDirection.Y, referenceDirection.X));
        }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            return Place(location, symbol, host, level, 0);
        }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            return Place(location, symbol, null, level, 0);
        }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            return Place(location, symbol, null, null, 0);
        }
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType)
        {
            return Place(location, symbol, host, null, System.Math.Atan2(referenceDirection.Y, referenceDirection.X));
        }

        /// <summary>
        /// The sketch plane is ignored, unlike Revit, which throws when the curve does not lie in
        /// it.
        /// </summary>
        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            ModelCurve mc = new ModelCurve(document);
            mc.GeometryCurve = geometryCurve;
            mc.Location = new LocationCurve(geometryCurve);
            return document.AddElement(mc);
        }
    }
}
