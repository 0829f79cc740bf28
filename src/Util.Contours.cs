/*
 * Geometry helpers for Revit host elements build local frames for floors and walls, measure an
 * element's extent in such a frame, and cut its solids with a plane to recover closed section
 * loops. createBoundaryLineInFeet is the core: it slices triangulated faces into segments, chains
 * segments with touching ends into loops, cleans them, and puts the largest loop first as the
 * contour while the rest become cutouts. The getElementContour methods wrap it. They can delete
 * assembly inserts inside a transaction that is rolled back afterwards, and they split the result
 * into a contour list and cutout lists, in feet or scaled to millimetres. Other helpers read a
 * floor's sketch profile or sketch plane by deleting the host in a rolled-back transaction, and
 * draw model lines or crosses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System.Linq;
using System.Drawing;

namespace PlateDraw_Pxml
{
    public partial class Util
    {
        /// <summary>
        /// Builds a frame whose basis vectors are the columns of the rotation Rz·Ry·Rx for the
        /// given angles in radians, placed at org. With all three angles 0 the bases are the world
        /// axes. With only zAngleRad = π/2, BasisX becomes (0,1,0) and BasisY becomes (-1,0,0).
        /// </summary>
        public static Transform getTransformFromAngles(XYZ org, double zAngleRad, double yAngleRad, double xAngleRad)
        {
            double cosZ = Math.Cos(zAngleRad);
            double sinZ = Math.Sin(zAngleRad);
            double cosY = Math.Cos(yAngleRad);
            double sinY = Math.Sin(yAngleRad);
            double cosX = Math.Cos(xAngleRad);
            double sinX = Math.Sin(xAngleRad);

            Transform t = new Transform(Transform.Identity);
            t.set_Basis(0, new XYZ(cosZ * cosY, sinZ * cosY, -sinY));
            t.set_Basis(1, new XYZ(-sinZ * cosX + cosZ * sinY * sinX, cosZ * cosX + sinZ * sinY * sinX, cosY * sinX));
            t.set_Basis(2, new XYZ(sinZ * sinX + cosZ * sinY * cosX, -cosZ * sinX + sinZ * sinY * cosX, cosY * cosX));
            t.Origin = org;

            return t;
        }

        /// <summary>
        /// Returns a local frame for a floor or wall and reports the element's extent along the
        /// frame axes. The sizes come from getLocalElementOutline, so they are in millimetres. Any
        /// other host type gets the identity frame and zero sizes.
        /// </summary>
        public static Transform getElementTransformAndSize(HostObject element, out double length, out double width, out double thickness)
        {
            length = width = thickness = 0;
            Document document = element.Document;
            Transform transform = null;

            Floor floor = element as Floor;
            if (floor != null)
            {

                List<FamilyInstance> inserts = getInsertedFamilyInstances(element);
                FamilyInstance iMerkbol = null;
                // When several inserted instances have names starting with "merkbol" (case
                // ignored), the last one in the list supplies the frame.
                foreach (FamilyInstance insert in inserts)
                    if (insert.Name.StartsWith("merkbol", StringComparison.InvariantCultureIgnoreCase))
                        iMerkbol = insert;


                // Without such an insert the frame is horizontal: X follows the floor's span
                // direction, Y is X turned 90° counterclockwise, and Z points up. With
                // SpanDirectionAngle = 0 the axes are the world axes.
                if (iMerkbol == null)
                {
                    if (floor == null) return null;
                    transform = Transform.Identity;
                    XYZ XAxis = new XYZ(Math.Cos(floor.SpanDirectionAngle), Math.Sin(floor.SpanDirectionAngle), 0.0);
                    XYZ YAxis = new XYZ(Math.Cos(floor.SpanDirectionAngle + Math.PI / 2), Math.Sin(floor.SpanDirectionAngle + Math.PI / 2), 0.0);
                    XYZ ZAxis = new XYZ(0.0, 0.0, 1.0);
                    transform.set_Basis(0, XAxis);
                    transform.set_Basis(1, YAxis);
                    transform.set_Basis(2, ZAxis);
                    Level level = compatibility.GetLevel(floor);
                    // The origin sits on the world Z axis at the level elevation divided by 304.8;
                    // it is replaced further down by the outline corner.
                    transform.Origin = new XYZ(0.0, 0.0, level.Elevation / 304.8);
                }
                else
                    transform = iMerkbol.GetTransform();

                Plane zPlane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), new XYZ(0, 0, 0));
                // The outline is measured in the frame's local coordinates and returned in
                // millimetres. Length, width and thickness are therefore millimetre extents along
                // local X, Y and Z.
                Outline outline = getLocalElementOutline(element, transform);
                length = outline.MaximumPoint.X - outline.MinimumPoint.X;
                width = outline.MaximumPoint.Y - outline.MinimumPoint.Y;
                thickness = outline.MaximumPoint.Z - outline.MinimumPoint.Z;
                // The local minimum corner is converted back to feet, mapped to world coordinates
                // and made the origin. For floors the returned frame therefore starts at the
                // corner of the element's local box rather than at the level or the insert origin.
                XYZ origin = transform.OfPoint(new XYZ(outline.MinimumPoint.X / 304.8, outline.MinimumPoint.Y / 304.8, outline.MinimumPoint.Z / 304.8));
                transform.Origin = origin;
                return transform;
            }

            Wall wall = element as Wall;
            if (wall != null)
            {
                transform = Transform.Identity;
                // The wall frame runs X along the location curve from its start to its end. Its
                // third axis is orientation × X, which is vertical when the curve and orientation
                // are horizontal.
                XYZ YAxis = wall.Orientation;
                LocationCurve lc = wall.Location as LocationCurve;
                XYZ org = lc.Curve.GetEndPoint(0);
                XYZ XAxis = (lc.Curve.GetEndPoint(1) - lc.Curve.GetEndPoint(0)).Normalize();
                XYZ ZAxis = YAxis.CrossProduct(XAxis);

                // If that vertical axis points down, X and it are both negated and the origin
                // moves to the curve end, which keeps the frame right-handed with up positive. For
                // example, a wall from (0,0,0) to (10,0,0) with orientation (0,1,0) first gives
                // (0,0,-1). The result is then X = (-1,0,0), up = (0,0,1) and origin (10,0,0).
                if (ZAxis.Z < 0)
                {
                    XAxis = XAxis.Negate();
                    ZAxis = ZAxis.Negate();
                    org = lc.Curve.GetEndPoint(1);
                }

                // The variable named ZAxis becomes BasisY and the orientation in YAxis becomes
                // BasisZ, so thickness below is measured along the wall orientation.
                transform.BasisX = XAxis;
                transform.BasisY = ZAxis;
                transform.BasisZ = YAxis;
                transform.Origin = org;

                // Unlike the floor branch, the wall origin stays at the curve end and is not moved
                // to the outline corner.
                Outline outline = getLocalElementOutline(element, transform);
                length = outline.MaximumPoint.X - outline.MinimumPoint.X;
                width = outline.MaximumPoint.Y - outline.MinimumPoint.Y;
                thickness = outline.MaximumPoint.Z - outline.MinimumPoint.Z;

                return transform;
            }

            return Transform.Identity;
        }

        /// <summary>
        /// Computes an axis-aligned box of the element in the frame of transform. Each solid edge
        /// is mapped by the inverse transform and tessellated, and its points fold into running
        /// minima and maxima. The corners are then multiplied by 304.8, turning feet into
        /// millimetres.
        /// </summary>
        public static Outline getLocalElementOutline(Element element, Transform transform)
        {
            // These start values let the first point set every bound. With no solid edges the
            // bounds keep these extremes before scaling.
            double xMin = double.MaxValue;
            double yMin = double.MaxValue;
            double zMin = double.MaxValue;
            double xMax = double.MinValue;
            double yMax = double.MinValue;
            double zMax = double.MinValue;

            Autodesk.Revit.DB.Options geometryOptions = element.Document.Application.Create.NewGeometryOptions();
            GeometryElement geometryElement = element.get_Geometry(geometryOptions);

            Transform tInv = transform.Inverse;

            foreach (var geomObj in geometryElement)
            {
                // Only top-level Solid objects are measured; any other geometry object in the
                // element is skipped.
                Solid solid = geomObj as Solid;
                if (solid == null)
                    continue;

                foreach (var face in solid.Faces)
                    foreach (var edgeList in ((Face)face).EdgeLoops)
                        foreach (var edge in (EdgeArray)edgeList)
                        {
                            Curve c = ((Edge)edge).AsCurve();
                            if (c == null)
                                continue;
                            // Edges are moved into the local frame before tessellating, so the
                            // bounds are local. Curved edges contribute only their tessellation
                            // points.
                            c = c.get_Transformed(tInv);
                            IList<XYZ> pLst = c.Tessellate();
                            foreach (XYZ pt in pLst)
                            {
                                xMin = Math.Min(pt.X, xMin);
                                yMin = Math.Min(pt.Y, yMin);
                                zMin = Math.Min(pt.Z, zMin);
                                xMax = Math.Max(pt.X, xMax);
                                yMax = Math.Max(pt.Y, yMax);
                                zMax = Math.Max(pt.Z, zMax);
                            }
                        }
            }

            return new Outline(new XYZ(xMin * 304.8, yMin * 304.8, zMin * 304.8), new XYZ(xMax * 304.8, yMax * 304.8, zMax * 304.8));
        }

        /// <summary>
        /// Retrieves Boundary Line from element using its gemetry
        /// </summary>
        public static List<BoundaryLine> createBoundaryLineInFeet(HostObject element, double offsetMM, bool relativeToLevel = true)
        {
            List<BoundaryLine> lines;
            lines = new List<BoundaryLine>();
            try
            {
                Document doc = element.Document;
                Autodesk.Revit.DB.Options geometryOptions = element.Document.Application.Create.NewGeometryOptions();
                GeometryElement geometryElement = element.get_Geometry(geometryOptions);

                // Returns null when the element has no geometry, and the catch below also returns
                // null when any step throws.
                if (geometryElement == null) return null;
                BoundingBoxXYZ box = geometryElement.GetBoundingBox();
                // The cut plane is parallel to world XY and keeps the world axes. Its height is
                // the level elevation or the geometry box bottom, plus offsetMM in feet; for
                // example, 304.8 mm raises it 1 ft. The other overload then gets offset 0 because
                // the offset is already in the origin.
                Transform t = new Transform(Transform.Identity);
                Level level = compatibility.GetLevel(element);
                XYZ org = null;
                if (relativeToLevel)
                    org = new XYZ(0.0, 0.0, level.Elevation + offsetMM / 304.8);
                else
                    org = new XYZ(0.0, 0.0, box.Min.Z + offsetMM / 304.8);
                t.Origin = org;
                return createBoundaryLineInFeet(element, t, 0);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieves Boundary Line from element using its gemetry
        /// </summary>
        public static List<BoundaryLine> createBoundaryLineInFeet(HostObject element, Transform transform, double offsetMM)
        {
            // Slices the element's solids with a plane whose normal is transform.BasisZ and
            // returns the section as loops: index 0 holds the largest loop, flagged as contour,
            // and every other loop is a cutout. Returns null for missing geometry. A caught
            // exception goes to showException, and if that call returns, the lines built so far
            // are still cleaned and returned.
            List<BoundaryLine> lines;
            lines = new List<BoundaryLine>();
            try
            {
                Document doc = element.Document;
                Autodesk.Revit.DB.Options geometryOptions = element.Document.Application.Create.NewGeometryOptions();
                GeometryElement geometryElement = element.get_Geometry(geometryOptions);

                if (geometryElement == null) return null;
                BoundingBoxXYZ box = geometryElement.GetBoundingBox();
                List<BoundaryVertex> linesPts = new List<BoundaryVertex>();
                Level level = compatibility.GetLevel(element);
                XYZ pTransformedOrigin = null;

                // offsetMM / 304.8 converts millimetres to feet, so 152.4 mm shifts the plane
                // origin 0.5 ft along BasisZ.
                pTransformedOrigin = transform.Origin + transform.BasisZ * offsetMM / 304.8;
                Plane sectionPlane = Plane.CreateByNormalAndOrigin(transform.BasisZ, pTransformedOrigin);  // plane orientation relative to Revit World

                double zMin = Double.MaxValue;
                double zMax = Double.MinValue;


                foreach (GeometryObject geomObj in geometryElement)
                {
                    Solid solid = geomObj as Solid;
                    if (solid != null)
                        foreach (Face face in solid.Faces)
                        {
                            // Skips a face only when its normal at UV (0,0) gives a dot-product
                            // magnitude with the plane normal of at least 1. That is a face
                            // exactly parallel to the plane at that sample point.
                            if (Math.Abs(face.ComputeNormal(new UV(0, 0)).DotProduct(sectionPlane.Normal)) >= 1)
                                continue;
                            // Each triangle of the face mesh is tested on its own; its vertices
                            // and the plane are both in world coordinates.
                            Mesh mesh = face.Triangulate();
                            for (int i = 0; i < mesh.NumTriangles; i++)
                            {
                                MeshTriangle t = mesh.get_Triangle(i);
                                XYZ pt1 = t.get_Vertex(0);
                                XYZ pt2 = t.get_Vertex(1);
                                XYZ pt3 = t.get_Vertex(2);
                                zMin = Math.Min(zMin, pt1.Z);
                                zMin = Math.Min(zMin, pt2.Z);
                                zMin = Math.Min(zMin, pt3.Z);
                                zMax = Math.Max(zMax, pt1.Z);
                                zMax = Math.Max(zMax, pt2.Z);
                                zMax = Math.Max(zMax, pt3.Z);

                                // Signed distance along the plane normal: positive on the side
                                // BasisZ points to, negative on the other side, zero on the plane.
                                double dist1 = (pt1 - sectionPlane.Origin).DotProduct(sectionPlane.Normal); // должно быть == 0 для вершин треугольника, принадлежащего плоскости
                                double dist2 = (pt2 - sectionPlane.Origin).DotProduct(sectionPlane.Normal); // должно быть == 0 для вершин треугольника, принадлежащего плоскости
                                double dist3 = (pt3 - sectionPlane.Origin).DotProduct(sectionPlane.Normal); // должно быть == 0 для вершин треугольника, принадлежащего плоскости
                                List<XYZ> intersections = new List<XYZ>(); // здесь будут две точки пересечения
                                // An edge counts as crossed unless both ends lie strictly on the
                                // same side. An end with distance 0 therefore makes both edges
                                // that meet there report a point.
                                if (!(dist1 > 0 && dist2 > 0)) // эта грань потенциально может имтереснуть (не целиком вне плоскости)
                                    if (!(dist1 < 0 && dist2 < 0)) // эта грань потенциально может имтереснуть (не целиком в плоскости)
                                    {
                                        XYZ edge12 = pt2 - pt1;
                                        // Linear interpolation at |d1|/(|d1|+|d2|) from pt1. For
                                        // example, d1 = 2 and d2 = -1 place the crossing two
                                        // thirds of the way from pt1 to pt2.
                                        XYZ pt12 = pt1 + edge12 * (Math.Abs(dist1) / (Math.Abs(dist1) + Math.Abs(dist2)));
                                        intersections.Add(pt12);
                                    }
                                if (!(dist2 > 0 && dist3 > 0)) // эта грань потенциально может имтереснуть (не целиком вне плоскости)
                                    if (!(dist2 < 0 && dist3 < 0)) // эта грань потенциально может имтереснуть (не целиком в плоскости)
                                    {
                                        XYZ edge23 = pt3 - pt2;
                                        XYZ pt23 = pt2 + edge23 * (Math.Abs(dist2) / (Math.Abs(dist2) + Math.Abs(dist3)));
                                        intersections.Add(pt23);
                                    }
                                if (!(dist3 > 0 && dist1 > 0)) // эта грань потенциально может имтереснуть (не целиком вне плоскости)
                                    if (!(dist3 < 0 && dist1 < 0)) // эта грань потенциально может имтереснуть (не целиком в плоскости)
                                    {
                                        XYZ edge31 = pt1 - pt3;
                                        XYZ pt31 = pt3 + edge31 * (Math.Abs(dist3) / (Math.Abs(dist3) + Math.Abs(dist1)));
                                        intersections.Add(pt31);
                                    }
                                // A vertex on the plane yields three points, two of which
                                // coincide. The first coinciding pair found within 1e-9 ft loses
                                // one point, so the triangle gives a single segment.
                                if (intersections.Count == 3)
                                {
                                    if (intersections[0].DistanceTo(intersections[1]) < 0.000000001)
                                        intersections.RemoveAt(1);
                                    else if (intersections[0].DistanceTo(intersections[2]) < 0.000000001)
                                        intersections.RemoveAt(2);
                                    else if (intersections[1].DistanceTo(intersections[2]) < 0.000000001)
                                        intersections.RemoveAt(2);
                                }
                                // Each crossing segment is stored as two consecutive entries, so a
                                // segment occupies an even index and the odd index after it.
                                // lineId 0 marks an entry not yet assigned to a loop.
                                if (intersections.Count == 2)
                                {
                                    BoundaryVertex v1 = new BoundaryVertex(); v1.point = intersections[0]; v1.lineId = 0;
                                    linesPts.Add(v1);
                                    v1 = new BoundaryVertex(); v1.point = intersections[1]; v1.lineId = 0;
                                    linesPts.Add(v1);

                                }
                            }

                        }
                }



                // Segments are chained into loops by giving entries ascending ids. Loop n uses ids
                // from 1000·(n+1) upward, so id/1000 - 1 later gives the loop index and the
                // remainder gives the order within the loop. An id of -1 marks an end that was
                // joined to the next segment and will be dropped.
                int currLineId = 1000;
                int nextPtId = -1;
                for (int k = 0; k < linesPts.Count; k++)
                {
                    // A start entry is always at an even index because segments are consumed as
                    // whole pairs. Its partner k + 1 becomes the current open end.
                    if (linesPts[k].lineId == 0)
                    {
                        linesPts[k].lineId = currLineId++;
                        linesPts[k + 1].lineId = -1; // marked as used in the next iteration
                        nextPtId = k + 1;
                        // finding if the next point is one of the other two points coinciding it - at the beginning or the end of the edge
                        int j;
                        // Searches for an unassigned end of another segment within 0.0001 ft of
                        // the open end. On a match, the open end is dropped and the matching end
                        // gets the next id. The match's partner (j-1 for odd j, j+1 for even j)
                        // then becomes the open end.
                        for (j = 0; j < linesPts.Count; j++)
                            if (linesPts[j].lineId == 0)
                                if (j != nextPtId)
                                    if (linesPts[j].point.DistanceTo(linesPts[nextPtId].point) < 0.0001)
                                    {
                                        linesPts[nextPtId].lineId = -1;  // marked as used
                                        if ((j & 1) == 1)
                                        {
                                            linesPts[j].lineId = currLineId++;
                                            nextPtId = j - 1;
                                        }
                                        else
                                        {
                                            linesPts[j].lineId = currLineId++;
                                            nextPtId = j + 1;
                                        }
                                        // Setting j to 0 makes the loop increment restart the scan
                                        // at index 1. Index 0 is already assigned by then, because
                                        // the first outer pass assigns it.
                                        j = 0;  // repeat the search on next line
                                    }
                        // No other segment touches the open end, so it takes the last id and the
                        // counter jumps to the next thousand; for example, 1007 becomes 2000. For
                        // a closed loop this last point repeats the start point, and the cleanup
                        // below removes one of the two.
                        if (j == linesPts.Count)
                        {
                            linesPts[nextPtId].lineId = currLineId++;
                            currLineId = currLineId / 1000 * 1000 + 1000;
                        }
                    }
                }
                // Joined ends are removed; k-- keeps the index on the entry that slid into the
                // removed slot.
                for (int k = 0; k < linesPts.Count; k++)
                {
                    if (linesPts[k].lineId == -1)
                    {
                        linesPts.RemoveAt(k);
                        k--;
                    }
                }
                // The grouping below reads entries in list order after this sort and starts a new
                // loop whenever id/1000 - 1 changes. lines[lineId] expects those loop indices to
                // arrive as 0, 1, 2 in turn.
                linesPts.Sort();
                int lineIdx = -1;  //we begin counting with 0 when we have at least one more shape, so all of them are cutouts
                for (int k = 0; k < linesPts.Count; k++)
                {
                    // For example, ids 1000 to 1999 map to loop 0 and ids 2000 to 2999 map to loop
                    // 1.
                    int lineId = linesPts[k].lineId / 1000 - 1;
                    if (lineId != lineIdx)
                    {
                        lines.Add(new BoundaryLine());
                        lineIdx = lineId;
                    }
                    lines[lineId].vertices.Add(linesPts[k].point);
                }

                double maxArea = double.MinValue;
                int iContourCand = -1;
                for (int i = 0; i < lines.Count; i++)
                {
                    // Every loop starts as a cutout; only the largest is switched to contour after
                    // this pass.
                    lines[i].isCutout = true;

                    // remove same points
                    for (int j = 0; j < lines[i].vertices.Count; j++)
                    {
                        // Merges consecutive points closer than 1e-8 ft, including the
                        // last-to-first pair through the modulo index.
                        int j1 = (j + 1) % lines[i].vertices.Count;
                        XYZ pt1 = lines[i].vertices[j];
                        XYZ pt2 = lines[i].vertices[j1];

                        if (pt1.pointAlmostEqual(pt2, 0.00000001))
                            lines[i].vertices.RemoveAt(j1);
                    }

                    // find degenerated points (points on the same line)
                    for (int j = 0; j < lines[i].vertices.Count; j++)
                    {
                        int j1 = (j + 1) % lines[i].vertices.Count;
                        int j2 = (j + 2) % lines[i].vertices.Count;
                        XYZ v1 = lines[i].vertices[j1] - lines[i].vertices[j];
                        XYZ v2 = lines[i].vertices[j2] - lines[i].vertices[j];
                        // When the cross product of the two offsets from point j is shorter than
                        // 0.0001, the middle point lies on the line and is removed. j is then
                        // stepped back, so the same start is tested against its new neighbours.
                        // For example, (0,0,0), (1,0,0), (2,0,0) drop (1,0,0).
                        if (v1.CrossProduct(v2).GetLength() < 0.0001)
                        {
                            lines[i].vertices.RemoveAt(j1);
                            j--;
                        }
                    }
                    // Loops are ranked by absolute polygon area measured about BasisZ; an empty
                    // loop gets area 0.
                    if (lines[i].vertices.Count > 0)
                        lines[i].area = Math.Abs(Util3D.signedAreaPlanarPolyline(lines[i].vertices, transform.BasisZ));
                    else
                        lines[i].area = 0;

                    // что-бы не вычислять дважды
                    double area = Math.Abs(lines[i].area);

                    // можно считать, что контур самый большой        
                    if (area > maxArea)
                    {
                        iContourCand = i;
                        maxArea = area;
                    }
                }
                if (lines.Count > 0)
                {
                    // The largest loop is moved to index 0 so callers find the outer contour
                    // first; the loop swapped out stays a cutout.
                    if (iContourCand != 0)
                    {
                        BoundaryLine temp = lines[0];
                        lines[0] = lines[iContourCand];
                        lines[iContourCand] = temp;

                        lines[iContourCand].isCutout = true;
                        lines[iContourCand].isContour = false;
                    }
                    // When index 0 is already the largest, no swap happens and that loop is only
                    // flagged as the contour.
                    lines[0].isCutout = false;
                    lines[0].isContour = true;
                }
            }
            catch (Exception e)
            {
                showException(e, "createBoundaryLine", ExceptionType.Abort);
            }

            // A final pass again merges consecutive points within 1e-8 ft in every loop. sz
            // follows the shrinking count so the modulo wraps correctly, and this pass also runs
            // after a caught exception.
            foreach (BoundaryLine line in lines)
            {
                int sz = line.vertices.Count;
                for (int i = 0; i < sz; i++)
                {
                    int i1 = (i + 1) % sz;
                    if (line.vertices[i].pointAlmostEqual(line.vertices[i1], 0.00000001))
                    {
                        line.vertices.RemoveAt(i1);
                        sz--;
                    }
                }
            }
            return lines;
        }
        /// <summary>
        /// Builds the same wall frame as getElementTransformAndSize on a copy of the identity. X
        /// runs along the location curve, Y is up and Z lies along the wall orientation, with the
        /// origin at whichever curve end keeps Y pointing up.
        /// </summary>
        public static Transform GetWallTransform(Wall wall)
        {
            XYZ YAxis = wall.Orientation;
            LocationCurve lc = wall.Location as LocationCurve;
            XYZ org = lc.Curve.GetEndPoint(0);
            XYZ XAxis = (lc.Curve.GetEndPoint(1) - lc.Curve.GetEndPoint(0)).Normalize();
            XYZ ZAxis = YAxis.CrossProduct(XAxis);

            if (ZAxis.Z < 0)
            {
                XAxis = XAxis.Negate();
                ZAxis = ZAxis.Negate();
                org = lc.Curve.GetEndPoint(1);
            }
            Transform tr = new Transform(Transform.Identity);
            tr.BasisX = XAxis;
            tr.BasisY = ZAxis;
            tr.BasisZ = YAxis;
            tr.Origin = org;
            return tr;
        }
        /// <summary>
        /// Get contour world XYZ OF THE BOTTOM (!!!) surface
        /// </summary>
        public static List<XYZ> getElementContourWorldFeet(HostObject hostObject, double offsetMM, List<List<XYZ>> cutouts = null, bool removeInsertsFromContour = false)
        {
            // Returns the contour loop of the section in world feet. When cutouts is given, it is
            // cleared and then filled with one point list per cutout. Walls are cut through their
            // own frame offset along the orientation; other hosts are cut by a horizontal plane
            // offsetMM above their geometry box bottom.
            List<XYZ> globalContour = new List<XYZ>();
            
            int iCutout = 0;
            if (cutouts != null)
                cutouts.Clear();

            Document doc = hostObject.Document;
            Transaction transaction = null;
            List<FamilyInstance> insertsToBeDeleted = new List<FamilyInstance>();
            // Warnings stay suppressed through the deletions, regeneration and sectioning below,
            // and are switched back on afterwards.
            MainApplication.Set_Suppress_Warning(true);

            // Inserts are deleted only inside this transaction. The rollback after sectioning
            // restores them, so the section sees the host without them while the document keeps
            // them.
            if (removeInsertsFromContour)
            {
                transaction = new Transaction(hostObject.Document, "unnamed");
                transaction.Start(true, true, true);  // important that this is transaction - with debug elements 
                                                      //to avoid 'Access violation'
                AssemblyInstance assembly = doc.GetElement(hostObject.AssemblyInstanceId) as AssemblyInstance;
                if (assembly != null)
                {
                    ICollection<ElementId> memberIds = assembly.GetMemberIds();
                    foreach (ElementId memberId in memberIds)
                    {
                        FamilyInstance memberInsert = doc.GetElement(memberId) as FamilyInstance;
                        // Only top-level family instances in the host's assembly are considered.
                        // Each one's family name, with spaces replaced by underscores, is the key
                        // looked up under "MATERIALS" to get an integer.
                        if (memberInsert != null && memberInsert.SuperComponent == null)
                        {
                            string insertKey = memberInsert.Symbol.FamilyName;
                            insertKey = insertKey.Replace(" ", "_");
                            int iTypeOfModeling = GetProfileString("PLATEDRAW_PXML", "MATERIALS", insertKey, "").ToInt32(0);
                            // Members with a non-zero value stay in the host, and for value 2 the
                            // bounding box is queried first. Members with value 0 are collected
                            // for deletion.
                            if (iTypeOfModeling != 0)
                            {
                                if (iTypeOfModeling == 2)
                                    memberInsert.get_BoundingBox(null); // to cache exact bounding box

                                continue;
                            }
                            insertsToBeDeleted.Add(memberInsert);
                        }
                    }
                }
            }


            // The list is filled only in the removeInsertsFromContour branch, so nothing is
            // deleted otherwise.
            foreach (FamilyInstance i in insertsToBeDeleted)
            {
                hostObject.Document.Delete(i.Id);
            }
            // Geometry is regenerated so the section sees the host without the deleted inserts.
            if (removeInsertsFromContour)
                hostObject.Document.Regenerate();  // to update geometry
            List<BoundaryLine> contourLines = null;

            Wall wall = hostObject as Wall;
            if (wall != null)
            {
                // For a wall the plane normal is the wall orientation, so offsetMM moves the
                // section through the wall's thickness.
                Transform transform = GetWallTransform(wall);
                contourLines = createBoundaryLineInFeet(hostObject, transform, offsetMM);
            }
            else
                contourLines = createBoundaryLineInFeet(hostObject, offsetMM, false);

            // The rollback follows the sectioning, so the computed contour reflects the host
            // without its deleted inserts.
            if (removeInsertsFromContour)
                transaction.RollBack();

            MainApplication.Set_Suppress_Warning(false);

            // A null result, from missing geometry or a caught exception, yields an empty contour
            // and leaves cutouts cleared.
            if (contourLines == null)
                return globalContour;

            // Only loops flagged isContour go to the contour list. Cutouts are appended in loop
            // order, with iCutout indexing the list just added.
            foreach (BoundaryLine line in contourLines)
            {
                if (line.isContour)
                {
                    foreach (XYZ pt in line.vertices)
                        globalContour.Add(pt);
                }
                else
                {
                    if (cutouts != null)
                    {
                        cutouts.Add(new List<XYZ>());
                        foreach (XYZ pt in line.vertices)
                            cutouts[iCutout].Add(pt);
                        iCutout++;
                    }
                }
            }

            return globalContour;
        }

        /// <summary>
        /// This variant takes a caller-supplied frame. The cut plane goes through transform.Origin
        /// offset by offsetMM along BasisZ, and only contour points are returned, in world feet;
        /// cutouts are discarded.
        /// </summary>
        public static List<XYZ> getElementContourWorldFeet(HostObject hostObject, Transform transform, double offsetMM)
        {
            List<XYZ> globalContour = new List<XYZ>();

            List<BoundaryLine> contourLines = createBoundaryLineInFeet(hostObject, transform, offsetMM);

            if (contourLines == null)
                return globalContour;

            foreach (BoundaryLine line in contourLines)
                if (line.isContour)
                    foreach (XYZ pt in line.vertices)
                        globalContour.Add(pt);
            return globalContour;
        }
        /// <summary>
        /// Get contour world XYZ OF THE BOTTOM (!!!) surface
        /// </summary>
        public static List<XYZ> getElementContourWorldMM(HostObject hostObject, double offsetMM)
        {
            // Uses the horizontal cut without cutouts or insert removal, then scales every
            // coordinate from feet to millimetres. For example, (1, 2, 0.5) ft becomes (304.8,
            // 609.6, 152.4).
            List<XYZ> globalContour = getElementContourWorldFeet(hostObject, offsetMM);
            for (int i = 0; i < globalContour.Count; i++)
                globalContour[i] = globalContour[i].Multiply(304.8);
            return globalContour;
        }

        /// <summary>
        /// Creates a model curve for the segment from p1 to p2 on the given sketch plane, in that
        /// plane's document.
        /// </summary>
        public static ModelCurve modelLine(XYZ p1, XYZ p2, SketchPlane sketchPlane)
        {
            return sketchPlane.Document.Create.NewModelCurve(compatibility.NewLine(sketchPlane.Document.Application.Create, p1, p2, true), sketchPlane);
        }
        /// <summary>
        /// Reads the floor's sketch profiles by deleting the floor in a transaction and rolling the
        /// deletion back. The ids returned by the deletion include dependent elements such as its
        /// Sketch, which exist again after the rollback and are read from the document. Null curve
        /// arrays are skipped. A new transaction must be startable in the document when this runs.
        /// </summary>
        public static List<CurveArray> getSketchLines(Floor floor)
        {
            List<CurveArray> sketchCurves = new List<CurveArray>();

            Document doc = floor.Document;
            Transaction transaction = new Transaction(doc, "unnamed");
            transaction.Start("getItems");
            ICollection<ElementId> tobedeleted = doc.Delete(floor.Id);
            transaction.RollBack();
            foreach (ElementId e in tobedeleted)
            {
                Sketch s = doc.GetElement(e) as Sketch;
                if (s != null)
                {
                    foreach (CurveArray ca in s.Profile)
                    {
                        if (ca == null)
                            continue;
                        sketchCurves.Add(ca);
                    }
                }

            }
            return sketchCurves;
        }
        /// <summary>
        /// Uses the same delete-and-roll-back probe as getSketchLines. Returns the first
        /// SketchPlane among the elements the deletion reported, or null when there is none.
        /// </summary>
        static public SketchPlane getSketchPlane(HostObject host)
        {
            List<CurveArray> sketchCurves = new List<CurveArray>();

            Document doc = host.Document;
            Transaction transaction = new Transaction(doc, "unnamed");
            transaction.Start("getItems");
            ICollection<ElementId> tobedeleted = doc.Delete(host.Id);
            transaction.RollBack();
            foreach (ElementId e in tobedeleted)
            {
                SketchPlane s = doc.GetElement(e) as SketchPlane;
                if (s != null)
                    return s;
            }
            return null;
        }
        public static ModelCurve debugLine(Document document, XYZ p1, XYZ p2)
        { return null; }

        public static ModelCurve debugLine(Document document, XYZ p1, XYZ p2, System.Drawing.Color color, int lineThickness = -1)
        { return null; }
        /// <summary>
        /// Draws an X centred on p. Corners at ±length along the plane's X and Y vectors are mapped
        /// to world and joined diagonally, p1 to p3 and p2 to p4. So length = 1 gives two lines
        /// across a 2 × 2 square in that plane.
        /// </summary>
        public static void modelCross(Document document, XYZ p, double length, System.Drawing.Color color, int lineThickness = -1)
        {
            Autodesk.Revit.DB.View activeView = document.ActiveView;  //Revit plane
            Transform t = new Transform(Transform.Identity);
            // Builds a frame at p in the active view's plane so the cross is drawn facing the viewer.
            Plane pl = Plane.CreateByThreePoints(activeView.Origin, activeView.Origin + activeView.RightDirection, activeView.Origin + activeView.UpDirection);
            t.BasisX = pl.XVec;
            t.BasisY = pl.YVec;
            t.BasisZ = pl.Normal;
            t.Origin = p;

            XYZ p1 = new XYZ(-length, -length, 0);
            XYZ p2 = new XYZ(length, -length, 0);
            XYZ p3 = new XYZ(length, length, 0);
            XYZ p4 = new XYZ(-length, length, 0);

            p1 = t.OfPoint(p1);
            p2 = t.OfPoint(p2);
            p3 = t.OfPoint(p3);
            p4 = t.OfPoint(p4);

            modelLine(document, p1, p3, color, lineThickness);
            modelLine(document, p2, p4, color, lineThickness);
        }

        /// <summary>
        /// Forwards to the overload that takes a color and a thickness, passing Color.Empty and -1.
        /// </summary>
        public static ModelCurve modelLine(Document document, XYZ p1, XYZ p2)
        {
            return modelLine(document, p1, p2, System.Drawing.Color.Empty, -1);
        }

    }
}
