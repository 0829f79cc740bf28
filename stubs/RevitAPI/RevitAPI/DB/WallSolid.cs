// Stand-in for Revit's API (RevitAPI.dll): builds a wall's solid, a box with a through-opening per insert.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The wall's profile lies in the plane of its location line: u along the line (0..length), z up
    /// from the line (0..height). Each insert hosted in the wall and still in the document, or deleted
    /// since the last regeneration, takes its opening out of the profile (centred on the insert's
    /// point projected on the line, from its sill up). The profile is cut into grid cells at every opening edge; the cells left make the two
    /// sides of the wall (at +/- half the type's width along the Orientation), and every boundary
    /// segment of the cells makes one face across the wall.
    /// </summary>
    internal static class WallSolid
    {
        private class Segment
        {
            public int[] a, b;
            public bool used;
        }

        internal static Solid Build(Wall wall)
        {
            Curve c = ((LocationCurve)wall.Location).Curve;
            XYZ p0 = c.GetEndPoint(0);
            XYZ along = c.GetEndPoint(1) - p0;
            along = new XYZ(along.X, along.Y, 0);
            double length = along.GetLength();
            XYZ dir = along.Normalize();
            XYZ n = wall.Orientation;
            double half = wall.Width / 2, height = wall.Height;

            List<double[]> openings = new List<double[]>();
            foreach (FamilyInstance fi in wall.Document.elements.Values.Concat(wall.Document.unregenerated).OfType<FamilyInstance>())
            {
                if (fi.hostId != wall.Id || fi.openingWidth <= 0 || fi.openingHeight <= 0)
                    continue;
                double u = (((LocationPoint)fi.Location).Point - p0).DotProduct(dir);
                double u0 = Math.Max(0, u - fi.openingWidth / 2), u1 = Math.Min(length, u + fi.openingWidth / 2);
                double z0 = Math.Max(0, fi.openingSill), z1 = Math.Min(height, fi.openingSill + fi.openingHeight);
                if (u1 > u0 && z1 > z0)
                    openings.Add(new double[] { u0, u1, z0, z1 });
            }

            double[] us = openings.SelectMany(o => new[] { o[0], o[1] }).Concat(new[] { 0.0, length }).Distinct().OrderBy(v => v).ToArray();
            double[] zs = openings.SelectMany(o => new[] { o[2], o[3] }).Concat(new[] { 0.0, height }).Distinct().OrderBy(v => v).ToArray();
            int nu = us.Length - 1, nz = zs.Length - 1;
            bool[,] filled = new bool[nu, nz];
            for (int i = 0; i < nu; i++)
                for (int j = 0; j < nz; j++)
                {
                    double cu = (us[i] + us[i + 1]) / 2, cz = (zs[j] + zs[j + 1]) / 2;
                    filled[i, j] = !openings.Any(o => cu > o[0] && cu < o[1] && cz > o[2] && cz < o[3]);
                }
            Func<int, int, bool> isFilled = (i, j) => i >= 0 && j >= 0 && i < nu && j < nz && filled[i, j];

            // Boundary segments of the filled cells, counter-clockwise in (u, z): the material is on the left.
            List<Segment> segments = new List<Segment>();
            Action<int, int, int, int> add = (ia, ja, ib, jb) => segments.Add(new Segment { a = new[] { ia, ja }, b = new[] { ib, jb } });
            for (int i = 0; i < nu; i++)
                for (int j = 0; j < nz; j++)
                {
                    if (!filled[i, j]) continue;
                    if (!isFilled(i, j - 1)) add(i, j, i + 1, j);
                    if (!isFilled(i + 1, j)) add(i + 1, j, i + 1, j + 1);
                    if (!isFilled(i, j + 1)) add(i + 1, j + 1, i, j + 1);
                    if (!isFilled(i - 1, j)) add(i, j + 1, i, j);
                }

            // Chain the segments into loops and keep only the corners.
            List<List<double[]>> loops = new List<List<double[]>>();
            foreach (Segment first in segments)
            {
                if (first.used) continue;
                List<int[]> loop = new List<int[]>();
                Segment s = first;
                while (s != null && !s.used)
                {
                    s.used = true;
                    loop.Add(s.a);
                    s = segments.FirstOrDefault(x => !x.used && x.a[0] == s.b[0] && x.a[1] == s.b[1]);
                }
                List<double[]> corners = new List<double[]>();
                for (int k = 0; k < loop.Count; k++)
                {
                    int[] prev = loop[(k + loop.Count - 1) % loop.Count], cur = loop[k], next = loop[(k + 1) % loop.Count];
                    bool straight = Math.Sign(cur[0] - prev[0]) == Math.Sign(next[0] - cur[0]) && Math.Sign(cur[1] - prev[1]) == Math.Sign(next[1] - cur[1]);
                    if (!straight)
                        corners.Add(new[] { us[cur[0]], zs[cur[1]] });
                }
                loops.Add(corners);
            }

            Func<double, double, double, XYZ> world = (u, z, v) => p0 + dir * u + n * v + XYZ.BasisZ * z;
            FaceArray faces = new FaceArray();

            // The two sides: one face per outer loop (counter-clockwise), with the holes inside it.
            List<List<double[]>> outers = loops.Where(l => Area(l) > 0).ToList();
            List<List<double[]>> holes = loops.Where(l => Area(l) < 0).ToList();
            foreach (List<double[]> outer in outers)
            {
                List<List<double[]>> polygons = new List<List<double[]>> { outer };
                polygons.AddRange(holes.Where(h => Inside(outer, h[0][0], h[0][1], true)));
                List<double[][]> cells = new List<double[][]>();
                for (int i = 0; i < nu; i++)
                    for (int j = 0; j < nz; j++)
                        if (filled[i, j] && Inside(outer, (us[i] + us[i + 1]) / 2, (zs[j] + zs[j + 1]) / 2, false))
                            cells.Add(new[] { new[] { us[i], zs[j] }, new[] { us[i + 1], zs[j] }, new[] { us[i + 1], zs[j + 1] }, new[] { us[i], zs[j + 1] } });
                foreach (double v in new[] { half, -half })
                {
                    // Seen from the side's normal, its outer loop runs counter-clockwise.
                    bool reverse = v > 0 ? dir.CrossProduct(XYZ.BasisZ).DotProduct(n) < 0 : dir.CrossProduct(XYZ.BasisZ).DotProduct(n) > 0;
                    List<IList<XYZ>> polys = polygons.Select(p => (IList<XYZ>)Ordered(p, reverse).Select(q => world(q[0], q[1], v)).ToList()).ToList();
                    List<XYZ[]> triangles = new List<XYZ[]>();
                    foreach (double[][] cell in cells)
                    {
                        XYZ[] q = Ordered(cell.ToList(), reverse).Select(x => world(x[0], x[1], v)).ToArray();
                        triangles.Add(new[] { q[0], q[1], q[2] });
                        triangles.Add(new[] { q[0], q[2], q[3] });
                    }
                    faces.Append(new PlanarFace(v > 0 ? n : n.Negate(), polys, triangles));
                }
            }

            // One face across the wall per boundary edge of the profile, facing out of the material.
            foreach (List<double[]> loop in loops)
                for (int k = 0; k < loop.Count; k++)
                {
                    double[] a = loop[k], b = loop[(k + 1) % loop.Count];
                    XYZ outward = (dir * (b[1] - a[1]) + XYZ.BasisZ * (a[0] - b[0])).Normalize();
                    XYZ a0 = world(a[0], a[1], -half), b0 = world(b[0], b[1], -half), b1 = world(b[0], b[1], half), a1 = world(a[0], a[1], half);
                    bool ccw = (b0 - a0).CrossProduct(a1 - a0).DotProduct(outward) > 0;
                    List<XYZ> quad = ccw ? new List<XYZ> { a0, b0, b1, a1 } : new List<XYZ> { a0, a1, b1, b0 };
                    faces.Append(new PlanarFace(outward, new List<IList<XYZ>> { quad },
                        new List<XYZ[]> { new[] { quad[0], quad[1], quad[2] }, new[] { quad[0], quad[2], quad[3] } }));
                }
            return new Solid(faces);
        }

        private static IEnumerable<double[]> Ordered(List<double[]> polygon, bool reverse)
        {
            if (!reverse) return polygon;
            List<double[]> r = polygon.ToList();
            r.Reverse();
            return r;
        }

        private static double Area(List<double[]> polygon)
        {
            double a = 0;
            for (int k = 0; k < polygon.Count; k++)
            {
                double[] p = polygon[k], q = polygon[(k + 1) % polygon.Count];
                a += p[0] * q[1] - q[0] * p[1];
            }
            return a / 2;
        }

        /// <summary>Even-odd test; a point on the boundary counts as inside when onBoundary says so.</summary>
        private static bool Inside(List<double[]> polygon, double u, double z, bool onBoundary)
        {
            bool inside = false;
            for (int k = 0, m = polygon.Count - 1; k < polygon.Count; m = k++)
            {
                double[] p = polygon[k], q = polygon[m];
                double cross = (q[0] - p[0]) * (z - p[1]) - (q[1] - p[1]) * (u - p[0]);
                if (Math.Abs(cross) < 1e-12 && u >= Math.Min(p[0], q[0]) - 1e-12 && u <= Math.Max(p[0], q[0]) + 1e-12 && z >= Math.Min(p[1], q[1]) - 1e-12 && z <= Math.Max(p[1], q[1]) + 1e-12)
                    return onBoundary;
                if ((p[1] > z) != (q[1] > z) && u < (q[0] - p[0]) * (z - p[1]) / (q[1] - p[1]) + p[0])
                    inside = !inside;
            }
            return inside;
        }
    }
}
