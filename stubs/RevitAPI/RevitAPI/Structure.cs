// Stand-in for Revit's API (RevitAPI.dll): reinforcement (Autodesk.Revit.DB.Structure).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>
    /// Revit's StructuralType also has Beam, Column, Footing and other members; only NonStructural
    /// exists here.
    /// </summary>
    public enum StructuralType { NonStructural }

    public enum MultiplanarOption { IncludeAllMultiplanarCurves }

    public class RebarBarType : ElementType
    {
        internal RebarBarType(Document document) : base(document) { }
        public double BarDiameter { get; set; }
    }

    public class RebarShape : ElementType
    {
        internal RebarShape(Document document) : base(document) { }
    }

    public class RebarBendData
    {
        internal RebarBendData(double barDiameter) { BarDiameter = barDiameter; }
        public double BarDiameter { get; }
    }

    public class Rebar : Element
    {
        internal ElementId hostId = ElementId.InvalidElementId;
        internal ElementId shapeId = ElementId.InvalidElementId;
        internal List<XYZ> points = new List<XYZ>();

        internal Rebar(Document document) : base(document) { }

        public ElementId GetHostId() { return hostId; }
        public ElementId GetShapeId() { return shapeId; }
        public override Category Category { get { return Document.Settings.Categories.get_Item(BuiltInCategory.OST_Rebar); } }

        /// <summary>The centre line as lines between consecutive points.</summary>
        public IList<Curve> GetCenterlineCurves(bool adjustForSelfIntersection, bool suppressHooks, bool suppressBendRadius, MultiplanarOption multiplanarOption, int barPositionIndex)
        {
            // Every argument is ignored. Revit honours them, adding hook curves and bend arcs
            // unless these are suppressed.
            List<Curve> curves = new List<Curve>();
            for (int i = 0; i + 1 < points.Count; i++)
                curves.Add(Line.CreateBound(points[i], points[i + 1]));
            return curves;
        }

        /// <summary>The bar diameter comes from the bar type.</summary>
        public RebarBendData GetBendData()
        {
            RebarBarType barType = Document.GetElement(GetTypeId()) as RebarBarType;
            return new RebarBendData(barType == null ? 0 : barType.BarDiameter);
        }
    }
}
