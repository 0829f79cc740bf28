/*
 * Extension methods on Revit XYZ points that build points from arrays, test direction, place
 * points by polar offset and map points between a local frame and world space through a Matrix
 * whose columns 0 to 2 hold the axes and column 3 the origin; transformWL undoes transformLW when
 * those axes are orthonormal.
 */
using System;

using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Microsoft.Win32;

namespace PlateDraw_Pxml
{
    static class Extended
    {
        /// <summary>
        /// An XYZ cannot be changed, so the point made from the two or three values is returned.
        /// </summary>
        public static XYZ set(this XYZ xyz, double[] point)
        {
            // An array of any other length leaves the passed point unchanged, e.g. {1, 2} gives
            // (1, 2, 0).
            if (point.Length == 2)
            {
                xyz = new XYZ(point[0],point[1], 0);
            }
            if (point.Length == 3)
            {
                xyz = new XYZ(point[0], point[1], point[2]);
            }
            return xyz;
        }
        public static double lengthSquare(this XYZ xyz)
        {
            return xyz.X * xyz.X + xyz.Y * xyz.Y + xyz.Z * xyz.Z;
        }

        public static bool sameDirection(this XYZ xyz, XYZ secondVector, double eps = 0.00001)
        {
            // Compares the cosine of the angle between the two vectors with 1, so their lengths do
            // not count.
            return Math.Abs(xyz.Normalize().DotProduct(secondVector.Normalize()) - 1) < eps;
        }

        public static XYZ polar2d(this XYZ xyz, XYZ origin, double angleRad, double len)
        {
            // The point itself is ignored; e.g. origin (1, 1), angle π/2, len 2 gives (1, 3, 0),
            // always with Z 0.
            return new XYZ(origin.X + Math.Cos(angleRad) * len, origin.Y + Math.Sin(angleRad) * len, 0);
        }

        public static XYZ transformLW(this XYZ xyz, Matrix matrix)
        {
            var x = xyz.X;
            var y = xyz.Y;
            var z = xyz.Z;
            // Local to world: each axis column is scaled by the matching coordinate, then the
            // origin column is added.
            return new XYZ(matrix.m[0, 0] * x + matrix.m[0, 1] * y + matrix.m[0, 2] * z + matrix.m[0, 3],
                matrix.m[1, 0] * x + matrix.m[1, 1] * y + matrix.m[1, 2] * z + matrix.m[1, 3],
                matrix.m[2, 0] * x + matrix.m[2, 1] * y + matrix.m[2, 2] * z + matrix.m[2, 3]);
        }

        // Transponierte Matrix im Zusammenspiel mit einem Punktabstand macht es einfacher zu einem Ausgabeformat zu konvertieren. 
        public static XYZ transformWL(this XYZ xyz, Matrix matrix)
        {
            var x = xyz.X;
            var y = xyz.Y;
            var z = xyz.Z;
            // The origin is removed before rotating, because the transpose only reverses the axis
            // part.
            x -= matrix.m[0, 3];
            y -= matrix.m[1, 3];
            z -= matrix.m[2, 3];
            return new XYZ(matrix.m[0, 0] * x + matrix.m[1, 0] * y + matrix.m[2, 0] * z, matrix.m[0, 1] * x + matrix.m[1, 1] * y + matrix.m[2, 1] * z, matrix.m[0, 2] * x + matrix.m[1, 2] * y + matrix.m[2, 2] * z);
        }

        public static double distToPlane(this XYZ point,XYZ planeOrg,XYZ planePx,XYZ planePy)
        {
            XVector3D xAxis = new XVector3D(XYZ.Zero, planePx);
            XVector3D yAxis = new XVector3D(XYZ.Zero, planePy);
            XVector3D axis;
            // The normal is scaled to length 1 so the dot product is the signed distance, its sign
            // set by the order of the two axes.
            xAxis.cross(yAxis, out axis);
            axis.setLength(1);
            XVector3D vec = new XVector3D(XYZ.Zero, point - planeOrg);
            return vec.dot(axis);
        }

    }
}
