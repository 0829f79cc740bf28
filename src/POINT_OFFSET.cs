using System;
using Autodesk.Revit.DB;

namespace PlateDraw_Pxml
{
    /// <summary>A polyline point with its side of a plane and its offset, ordered by offset.</summary>
    public class POINT_OFFSET : IComparable<POINT_OFFSET>
    {
        public XYZ p;
        public Util.PlanePointType pointType;
        public double offset;

        public int CompareTo(POINT_OFFSET other)
        {
            return offset.CompareTo(other.offset);
        }
    }
}
