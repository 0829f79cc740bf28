// Stand-in for Revit's API (RevitAPI.dll): walls and their solid geometry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Wall : HostObject
    {
        internal Wall(Document document) : base(document) { }

        public WallType WallType { get { return Document.GetElement(typeId) as WallType; } }
        /// <summary>As in Revit, a wall is named after its type.</summary>
        public override string Name { get { return WallType == null ? base.Name : WallType.Name; } set { } }
        internal double Width { get { return WallType == null ? 0 : WallType.Width; } }
        internal double Height { get; set; }
        public override Category Category { get { return Document.Settings.Categories.get_Item(BuiltInCategory.OST_Walls); } }

        /// <summary>The horizontal normal of the location line: its direction turned a quarter to the left (the exterior side of a wall drawn clockwise).</summary>
        public XYZ Orientation
        {
            get
            {
                Curve c = ((LocationCurve)Location).Curve;
                XYZ d = c.GetEndPoint(1) - c.GetEndPoint(0);
                return new XYZ(-d.Y, d.X, 0).Normalize();
            }
        }

        public override GeometryElement get_Geometry(Options options)
        {
            return new GeometryElement(new GeometryObject[] { WallSolid.Build(this) });
        }
    }
}
