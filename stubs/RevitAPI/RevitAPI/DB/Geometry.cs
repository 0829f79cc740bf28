// Stand-in for Revit's API (RevitAPI.dll): geometry objects (curves, faces, edges, solids, meshes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class GeometryObject
    {
        internal GeometryObject() { }
    }

    public class Options
    {
        public Options() { }
    }

    public abstract class Curve : GeometryObject
    {
        internal Curve() { }
        public abstract XYZ GetEndPoint(int index);
        public abstract Curve CreateTransformed(Transform transform);
        public abstract IList<XYZ> Tessellate();
    }

    public class Line : Curve
    {
        private XYZ p0, p1;

        private Line(XYZ p0, XYZ p1) { this.p0 = p0; this.p1 = p1; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) { return new Line(endpoint1, endpoint2); }
        /// <summary>An unbound line through origin along direction; its end points are origin and origin + direction.</summary>
        public static Line CreateUnbound(XYZ origin, XYZ direction) { return new Line(origin, origin + direction); }

        internal XYZ Origin { get { return p0; } }
        internal XYZ Direction { get { return (p1 - p0).Normalize(); } }
        public override XYZ GetEndPoint(int index) { return index == 0 ? p0 : p1; }
        public override Curve CreateTransformed(Transform transform) { return new Line(transform.OfPoint(p0), transform.OfPoint(p1)); }
        public override IList<XYZ> Tessellate() { return new List<XYZ> { p0, p1 }; }
    }

    public class CurveArray : IEnumerable<Curve>
    {
        private List<Curve> items = new List<Curve>();
        public CurveArray() { }
        public IEnumerator<Curve> GetEnumerator() { return items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class CurveArrArray : IEnumerable<CurveArray>
    {
        private List<CurveArray> items = new List<CurveArray>();
        public CurveArrArray() { }
        public IEnumerator<CurveArray> GetEnumerator() { return items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Edge : GeometryObject
    {
        private Curve curve;
        internal Edge(Curve curve) { this.curve = curve; }
        public Curve AsCurve() { return curve; }
        internal IList<XYZ> Tessellate() { return curve.Tessellate(); }
    }

    public class EdgeArray : IEnumerable<Edge>
    {
        internal List<Edge> items = new List<Edge>();
        internal EdgeArray() { }
        internal void Append(Edge edge) { items.Add(edge); }
        public IEnumerator<Edge> GetEnumerator() { return items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class EdgeArrayArray : IEnumerable<EdgeArray>
    {
        internal List<EdgeArray> items = new List<EdgeArray>();
        internal EdgeArrayArray() { }
        internal void Append(EdgeArray edges) { items.Add(edges); }
        public IEnumerator<EdgeArray> GetEnumerator() { return items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class MeshTriangle
    {
        private XYZ[] vertices;
        internal MeshTriangle(XYZ a, XYZ b, XYZ c) { vertices = new XYZ[] { a, b, c }; }
        public XYZ get_Vertex(int index) { return vertices[index]; }
    }

    public class Mesh : GeometryObject
    {
        internal List<MeshTriangle> triangles = new List<MeshTriangle>();
        internal Mesh() { }
        public int NumTriangles { get { return triangles.Count; } }
        public MeshTriangle get_Triangle(int index) { return triangles[index]; }
    }

    public abstract class Face : GeometryObject
    {
        internal Face() { }
        public abstract EdgeArrayArray EdgeLoops { get; }
        public abstract XYZ ComputeNormal(UV point);
        public abstract Mesh Triangulate();
    }

    /// <summary>
    /// A planar face whose loops are polygons (outer loop first, then holes) and whose triangles are
    /// given when it is made.
    /// </summary>
    public class PlanarFace : Face
    {
        private EdgeArrayArray loops = new EdgeArrayArray();
        private List<XYZ[]> triangles;

        internal PlanarFace(XYZ normal, IEnumerable<IList<XYZ>> polygons, List<XYZ[]> triangles)
        {
            FaceNormal = normal;
            foreach (IList<XYZ> polygon in polygons)
            {
                EdgeArray loop = new EdgeArray();
                for (int i = 0; i < polygon.Count; i++)
                    loop.Append(new Edge(Line.CreateBound(polygon[i], polygon[(i + 1) % polygon.Count])));
                loops.Append(loop);
            }
            this.triangles = triangles;
        }

        private XYZ FaceNormal { get; }
        public override EdgeArrayArray EdgeLoops { get { return loops; } }
        public override XYZ ComputeNormal(UV point) { return FaceNormal; }

        public override Mesh Triangulate()
        {
            Mesh m = new Mesh();
            foreach (XYZ[] t in triangles)
                m.triangles.Add(new MeshTriangle(t[0], t[1], t[2]));
            return m;
        }
    }

    public class FaceArray : IEnumerable<Face>
    {
        internal List<Face> items = new List<Face>();
        internal FaceArray() { }
        internal void Append(Face face) { items.Add(face); }
        public IEnumerator<Face> GetEnumerator() { return items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Solid : GeometryObject
    {
        internal Solid(FaceArray faces) { Faces = faces; }
        public FaceArray Faces { get; }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private List<GeometryObject> items;
        internal GeometryElement(IEnumerable<GeometryObject> items) { this.items = items.ToList(); }

        /// <summary>The axis-aligned box around every edge point of every solid.</summary>
        public BoundingBoxXYZ GetBoundingBox()
        {
            List<XYZ> points = new List<XYZ>();
            foreach (Solid s in items.OfType<Solid>())
                foreach (Face f in s.Faces)
                    foreach (EdgeArray loop in f.EdgeLoops)
                        foreach (Edge e in loop)
                            points.AddRange(e.Tessellate());
            if (points.Count == 0)
                return null;
            BoundingBoxXYZ box = new BoundingBoxXYZ();
            box.Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z));
            box.Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z));
            return box;
        }

        public IEnumerator<GeometryObject> GetEnumerator() { return items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Reference
    {
        internal Reference() { }
    }

    public class ReferenceWithContext
    {
        private Reference reference;
        internal ReferenceWithContext() { }
        public Reference GetReference() { return reference; }
    }

    public enum FindReferenceTarget { Element, Face }

    /// <summary>The stand-in casts no rays: nothing is found.</summary>
    public class ReferenceIntersector
    {
        public ReferenceIntersector(ElementId targetElementId, FindReferenceTarget targetType, View3D view3d) { }
        public ReferenceIntersector(ICollection<ElementId> targetElementIds, FindReferenceTarget targetType, View3D view3d) { }

        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) { return null; }
    }
}
