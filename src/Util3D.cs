using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Geometry on planar polylines in world coordinates (feet).
    /// </summary>
    public static class Util3D
    {
        public class PointInside
        {
            public enum Location { Error, Outside, Inside, OnBoundary }
            public Location location;
        }

        /// <summary>
        /// Where point lies against the prism over the planar contour: its distance along normal
        /// from the contour's plane must lie between minOffset and maxOffset (millimetres when
        /// offsetInMM, else feet), and its projection inside or on the contour. Error when the
        /// contour has fewer than 3 points or the normal is zero.
        /// </summary>
        public static PointInside pointInside3DBox(XYZ point, List<XYZ> contour, XYZ normal, double minOffset, double maxOffset, bool offsetInMM)
        {
            PointInside result = new PointInside();
            result.location = PointInside.Location.Error;
            if (contour == null || contour.Count < 3 || normal.GetLength() < 1e-9) return result;

            XYZ n = normal.Normalize();
            XYZ o = contour[0];
            double height = n.DotProduct(point - o);
            if (offsetInMM) height *= 304.8;
            result.location = PointInside.Location.Outside;
            if (height < minOffset || height > maxOffset) return result;

            XYZ u = n.CrossProduct(Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX).Normalize();
            XYZ v = n.CrossProduct(u);
            double px = u.DotProduct(point - o), py = v.DotProduct(point - o);
            bool inside = false;
            for (int i = 0, j = contour.Count - 1; i < contour.Count; j = i++)
            {
                double xi = u.DotProduct(contour[i] - o), yi = v.DotProduct(contour[i] - o);
                double xj = u.DotProduct(contour[j] - o), yj = v.DotProduct(contour[j] - o);
                // On the segment from j to i (within 1e-6 ft) counts as the boundary.
                double dx = xi - xj, dy = yi - yj, len2 = dx * dx + dy * dy;
                double t = len2 > 0 ? Math.Max(0, Math.Min(1, ((px - xj) * dx + (py - yj) * dy) / len2)) : 0;
                double ex = xj + t * dx - px, ey = yj + t * dy - py;
                if (ex * ex + ey * ey < 1e-12)
                {
                    result.location = PointInside.Location.OnBoundary;
                    return result;
                }
                if ((yi > py) != (yj > py) && px < xj + (py - yj) * dx / dy)
                    inside = !inside;
            }
            if (inside) result.location = PointInside.Location.Inside;
            return result;
        }

        /// <summary>
        /// The area of the planar closed polyline, positive when it runs counter-clockwise seen
        /// from the tip of normal.
        /// </summary>
        public static double signedAreaPlanarPolyline(List<XYZ> points, XYZ normal)
        {
            XYZ sum = XYZ.Zero;
            for (int i = 1; i + 1 < points.Count; i++)
                sum = sum + (points[i] - points[0]).CrossProduct(points[i + 1] - points[0]);
            return 0.5 * sum.DotProduct(normal.Normalize());
        }
    }
}
