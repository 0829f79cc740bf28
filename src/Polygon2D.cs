using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlateDraw_Pxml
{
    public static class Polygon2D
    {
        /// <summary>The area enclosed by the closed polyline's X and Y (Z is ignored).</summary>
        public static double getArea(List<XYZ> points)
        {
            double area = 0;
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
                area += points[j].X * points[i].Y - points[i].X * points[j].Y;
            return Math.Abs(area / 2.0);
        }
    }
}
