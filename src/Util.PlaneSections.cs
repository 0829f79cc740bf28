/*
 * Utility members of the shared Util class for Revit model work: drawing coloured model lines,
 * building flat outlines by slicing a host element's solid at a height, reading and writing
 * parameters with feet/millimetre conversion, and showing messages, exceptions and formatted text.
 * modelLine picks a sketch plane that contains the segment and applies a line style from
 * getOrCreateLineType. createBoundaryLines cuts each non-horizontal face loop with
 * intersectPolyPlane, chains the resulting segment pairs into closed outlines, and puts the
 * largest outline first as the contour. Several members keep their own Revit transaction open only
 * for the duration of one call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Controls;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Color = System.Drawing.Color;
using Element = Autodesk.Revit.DB.Element;
using MessageBox = System.Windows.Forms.MessageBox;
using Point = System.Windows.Point;
using Timer = System.Windows.Forms.Timer;

namespace PlateDraw_Pxml
{
    public partial class Util
    {
        public static int    SIZE = 512;

        private static bool   gridUpdate            = false;
        /// <summary>
        /// When this stays false, showException passes the collected stack text through
        /// encodeMIME(true) before showing it.
        /// </summary>
        private static bool  scrambleStackTrace= false;
        /// <summary>
        /// Process-wide value written only through setExceptionMarker.
        /// </summary>
        private static string exceptionMarker = "";

        /// <summary>
        /// Creates a model curve from p1 to p2 and returns it, or returns null when the points are
        /// closer than 0.001 feet. The curve is drawn on a new sketch plane through p1 whose normal
        /// is perpendicular to the segment, so the segment lies in that plane. When color is not
        /// Color.Empty, a line style is looked up or created for it. Any exception goes to
        /// breakPoint, and whatever line was made before the failure, possibly null, is returned.
        /// </summary>
        public static ModelCurve modelLine(Document document, XYZ p1, XYZ p2, Color color, int lineThickness = -1)
        {
            ModelCurve line = null;
            try
            {
                if (p1.DistanceTo(p2) < 0.001)
                { // if line is only a point, return
                    return null;
                }

                XYZ v = p2 - p1; // Vector from first point to the second point
                XYZ normal      = null;

                // Fast cases: when the direction has no Z part, the segment is horizontal and the
                // world Z axis is already perpendicular to it. The same holds for the X and Y axes
                // when those parts are near zero.
                if (Math.Abs(v.Z) < 1e-8)
                    normal = XYZ.BasisZ;
                else if (Math.Abs(v.X) < 1e-8)
                    normal = XYZ.BasisX;
                else if (Math.Abs(v.Y) < 1e-8)
                    normal = XYZ.BasisY;
                else // find axis we want to eliminate
                {
                    // Each sum measures the direction in one coordinate plane: n1 in the XY plane,
                    // n2 in XZ and n3 in YZ. The axis left out of the largest sum becomes the
                    // starting normal, so the direction is furthest from parallel to it. Ties keep
                    // the lower index because only strictly larger sums replace max.
                    double n1 = Math.Abs(v.X) + Math.Abs(v.Y);
                    double n2 = Math.Abs(v.X) + Math.Abs(v.Z);
                    double n3 = Math.Abs(v.Y) + Math.Abs(v.Z);

                    int index = 0;
                    double max = n1;
                    if (n2 > max)
                    {
                        max = n2;
                        index = 1;
                    }

                    if (n3 > max)
                    {
                        max = n3;
                        index = 2;
                    }

                    // Index 0 (XY largest) gives Z, index 1 (XZ largest) gives Y, index 2 (YZ
                    // largest) gives X.
                    switch (index)
                    {
                        case 0: normal = XYZ.BasisZ;
                            break;
                        case 1: normal = XYZ.BasisY;
                            break;
                        case 2: normal = XYZ.BasisX;
                            break;
                    }
                    // Using the normal as the axis, project v onto a plane normal to the axis
                    // http://en.wikipedia.org/wiki/Vector_projection

                    double x = v.DotProduct(normal) / Extended.lengthSquare(v);
                    // This subtracts the part of the axis that lies along v, which leaves a normal
                    // perpendicular to v. Example: v = (1,1,1) ties, so Z is kept. Then x = 1/3
                    // and v*x - Z = (1/3, 1/3, -2/3), and its dot product with v is 0.
                    normal = (v * x - normal).Normalize();
                }

                // The plane passes through p1 and its normal is perpendicular to v, so p2 lies in
                // it as well. The sketch plane built from it therefore holds the whole segment.
                Plane plane = Plane.CreateByNormalAndOrigin(normal, p1);

                // The frame uses the plane's own X and Y vectors with the computed normal as Z, so
                // tf_inv maps world points into plane-local coordinates.
                Transform tf = Transform.Identity;
                tf.BasisX = plane.XVec;
                tf.BasisY = plane.YVec;
                tf.BasisZ = normal;
                tf.Origin = plane.Origin;

                Transform tf_inv = tf.Inverse; // Reverse of TF
                XYZ localP1 = tf_inv.OfPoint(p1);
                XYZ localP2 = tf_inv.OfPoint(p2);

                // The points are checked again in plane-local coordinates. Such a rigid mapping
                // keeps distances, so this uses the same 0.001 foot threshold as the first check.
                if (localP1.DistanceTo(localP2) < 0.001)
                { // if line is only a point, return
                    return null;
                }

                // The sketch plane, the curve and any line style are created between Start and
                // Commit.
                Transaction trans = new Transaction(document, "unnamed");
                trans.Start(true, true, true);

                // Project documents create the sketch plane through the compatibility helper and
                // the curve through document.Create. Family documents use SketchPlane.Create and
                // FamilyCreate. Both paths give the plane the same fixed name.
                if (!document.IsFamilyDocument)
                {
                    Autodesk.Revit.Creation.Document DocCreate = document.Create;
                    SketchPlane skPlane = compatibility.NewSketchPlane(DocCreate, plane);
                    skPlane.Name = "**itc**curve**";
                    line = DocCreate.NewModelCurve(Line.CreateBound(p1, p2), skPlane);
                }
                else
                {
                    SketchPlane skPlane = SketchPlane.Create(document, plane);
                    skPlane.Name = "**itc**curve**";
                    line = document.FamilyCreate.NewModelCurve(Line.CreateBound(p1, p2), skPlane);
                }

                if (color != Color.Empty)
                {
                    GraphicsStyle lineType = null;
                    string colorName = color.Name.ToUpper();
                    // The colour name, and a thickness when one is given, become part of the line
                    // style name. Upper-casing it and replacing spaces with underscores gives one
                    // stable name per colour and thickness, so that style is reused instead of
                    // duplicated.
                    colorName = colorName.Replace(" ", "_"); // not good chars for console param
                    // The default thickness of -1 leaves the number out of the style name, so a
                    // given colour keeps one style. An explicit thickness gets its own style for
                    // each colour.
                    if (lineThickness == -1)
                        lineType = getOrCreateLineType(document, "ITC_DEBUG_CURVE_" + colorName,
                            new Autodesk.Revit.DB.Color(color.R, color.G, color.B), lineThickness);
                    else
                        lineType = getOrCreateLineType(document, "ITC_DEBUG_CURVE_" + lineThickness + "_" + colorName,
                            new Autodesk.Revit.DB.Color(color.R, color.G, color.B), lineThickness);

                    // Assigning GraphicsStyle to LineStyle only changes how the curve is
                    // displayed; the geometry stays as created.
                    line.LineStyle = lineType;
                }
                // The commit is skipped when an earlier step throws, because control jumps to the
                // catch block.
                trans.Commit();
            }
            catch (Exception e)
            {
                // Errors are not rethrown. The caller gets null, or the curve as far as it was
                // made, and must check the result.
                breakPoint(e);
            }

            return line;
        }

        /// <summary>Display dialog with 'OK' button</summary>
        public static void showMessage(string content)
        { // ok button
            System.Windows.Forms.MessageBox.Show(content);
        }

        /// <summary>Display dialog with 'OK' button</summary>
        public static void showMessage(string content, string caption)
        { // ok button
            System.Windows.Forms.MessageBox.Show(content, caption);
        }

        /// <summary>Display dialog (display buttons as in Util.ButtonType)</summary>
        public static SelectedButton showMessage(string content, string caption, ButtonType button)
        {
            // Both casts rely on ButtonType and SelectedButton having the same numeric values as
            // MessageBoxButtons and DialogResult.
            return (SelectedButton)System.Windows.Forms.MessageBox.Show(content, caption, (MessageBoxButtons)button);
        }

        /// <summary>Display dialog (display buttons as in Util.ButtonType) and icons (Util.IconType)</summary>
        public static SelectedButton showMessage(string content, string caption, ButtonType button, IconType icon)
        {
            // IconType is likewise cast by value onto MessageBoxIcon, so its members must line up
            // with that enum.
            return (SelectedButton)System.Windows.Forms.MessageBox.Show(content, caption, (MessageBoxButtons)button, (MessageBoxIcon)icon);
        }

        /// <summary>Display dialog icons (Util.IconType)</summary>
        public static void showMessage(string content, string caption, IconType icon)
        {
            System.Windows.Forms.MessageBox.Show(content, caption, MessageBoxButtons.OK, (MessageBoxIcon)icon);
        }

        /// <summary>Display window with text content</summary>
        public static void showText(string caption, string content)
        {
            // Only the TextView_Form constructor is called here; whether and how the window
            // appears is left to that form.
            new TextView_Form(caption,content);
        }

        /// <summary>
        /// Sets the shared exceptionMarker field, which keeps its value for every later call in the
        /// process.
        /// </summary>
        public static void setExceptionMarker(string marker)
        {
            exceptionMarker = marker;
        }

        /// <summary>Post exceptions to the Exception_Form dialog
        /// <param name="e">Exception</param>
        /// <param name="caption">Dialog box title</param>
        /// <parem name="exceptionType">Abort - adds 'Abort' button to the MessageBox
        /// </param>
        /// </summary>
        public static void showException(Exception e, string caption="Exception", ExceptionType exceptionType=ExceptionType.Abort)
        {
            // Each stack frame becomes one line holding the file name, the line number in
            // parentheses and the method, ended by CR LF. File names and line numbers come through
            // only when symbol files are available, because the StackTrace is built with
            // fNeedFileInfo true.
            string message = ExceptionMessageStack.getMessage();

            string stack = "";
            StackTrace trace = new StackTrace(e, true); 
            int frameCount = trace.FrameCount;
            for (int i = 0; i < frameCount; i++)
            {
                StackFrame frame = trace.GetFrame(i);
                stack += frame.GetFileName() + "("+frame.GetFileLineNumber()+"):  "+ frame.GetMethod() +"\r\n";
            }
            
            // The text is encoded only while scrambleStackTrace is false, so by default the dialog
            // receives the encoded form.
            if(!scrambleStackTrace)
                stack = stack.encodeMIME(true);

            string debug = e.Message + "\r\n\r\n" + ExceptionMessageStack.getMessage();  // only used for file output

            bool ok = false;
            // Only ExceptionType.Abort sets the flag passed to Exception_Form; any other type
            // passes false.
            if (exceptionType == ExceptionType.Abort)
                ok = true;

            Exception_Form excForm = new Exception_Form(e.Message, stack, ok);

            // ShowDialog blocks the caller until the dialog closes. The form is then disposed at
            // once, so it is not reused.
            excForm.ShowDialog();
            excForm.Dispose();

        }

        /// <summary>
        /// Returns the first custom attribute on the field whose runtime type is exactly T, or
        /// null. Subclasses of T do not match because types are compared with ==, and inherited
        /// attributes are not searched because the argument is false.
        /// </summary>
        public static T getAttribute<T>(System.Reflection.FieldInfo fi) where T : class
        {
            Type attrType = typeof(T);
            foreach (var attr in fi.GetCustomAttributes(false))
            {
                if (attr.GetType() == attrType)
                    return attr as T;
            }
            return null;
        }

        /// <summary>
        /// Get parameter value as string. If not found then return defaultValue
        /// </summary>
        /// <param name="parameterMap"></param>
        /// <param name="tag"></param>
        /// <param name="defaultValue">Convert to string and retun value if not found</param>
        /// <returns></returns>
        public static string getParameterAsString(ParameterMap parameterMap, string tag, string defaultValue = null)
        {
            // A missing tag gives defaultValue unchanged, and that is null when none is passed. A
            // present tag is always converted, even when its value is empty.
            if (parameterMap.Contains(tag))
            {
                return parameterMap[tag].convertToString(false);
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns a new array of the requested size holding the overlapping top-left block of the
        /// original. Cells outside that block keep default(T). Example: a 3x4 array resized to 2x6
        /// copies rows 0 and 1, 4 elements each, from flat offsets 0 and 4 to 0 and 6.
        /// </summary>
        public static T[,] ResizeArray<T>(T[,] original, int newLen0, int newLen1)
        {
            var arr = new T[newLen0, newLen1];
            int width = original.GetLength(0);
            int height = original.GetLength(1);

            int minX = Math.Min(width, newLen0);
            int minY = Math.Min(height, newLen1);

            // Array.Copy treats both arrays as flat row-major storage, so each row starts at i
            // times its row length. Rows are copied one at a time because the row lengths may
            // differ.
            for (int i = 0; i < minX; ++i)
                Array.Copy(original, i * height, arr, i * newLen1, minY);

            return arr;
        }

        // Find intersection as two points (horizontal)
        private static List<XYZ> intersectPolyPlane(List<XYZ> points, Plane plane)
        {
            // Cuts a closed polygon, given as its corner points in order, with a plane and returns
            // the crossing points in pairs. Each pair is the start and end of one run of the
            // polygon's outline where it lies in the plane. An empty list means nothing crosses,
            // or every point lies on the plane.
            int pointCount = points.Count;    // input points of polyline
            List<POINT_OFFSET> pointOffset = new List<POINT_OFFSET>(pointCount);
            List<POINT_OFFSET> intersections = new List<POINT_OFFSET>(pointCount);
            // The indexing below, up to pointCount - 1, requires InitClass to have filled the list
            // with that many entries.
            pointOffset.InitClass();
            XYZ pO = plane.Origin;
            XYZ pN = plane.Normal;

            // calculate offset from plane for points

            for (int i = 0; i < pointCount; i++)
            {
                // Signed distance along the plane normal. Only its sign sets the point type, and
                // its size is kept for interpolation.
                double offset = pN.DotProduct(points[i] - pO);
                pointOffset[i].p = points[i];

                if (offset > 0.0)
                    pointOffset[i].pointType = PlanePointType.AbovePlane;
                else if (offset < 0.0)
                    pointOffset[i].pointType = PlanePointType.BelowPlane;
                else
                    pointOffset[i].pointType = PlanePointType.OnPlane;

                pointOffset[i].offset = offset;
            }

            int opStart;
            // Find the first point not on the plane, for use as a marker
            for (opStart = 0; opStart < pointCount; opStart++)
            {
                if (pointOffset[opStart].pointType != PlanePointType.OnPlane)
                    break;
            }

            List<XYZ> results = new List<XYZ>();

            // Also covers an empty point list: there is no side to start from, so no segment can
            // be formed.
            if (opStart == pointCount)
            {
                return results;
            }
            // The side of the first point that is off the plane becomes the reference side. A run
            // begins when the walk leaves this side and ends when it returns to it.
            PlanePointType lastType = pointOffset[opStart].pointType;
            PlanePointType onPlaneMarker = pointOffset[opStart].pointType;

            // The walk starts one point past the reference point and wraps with modulo, so the
            // runs are found in polygon order from there.
            opStart++;

            // Stacks that work together with overlapCount: the index where each open run starts,
            // and whether that run has reached the opposite side. They are indexed directly, so
            // InitValues must leave at least as many entries as there can be nested open runs.
            List<int> onPlaneStart = new List<int>(32);
            List<bool> containsBoundary = new List<bool>(32);
            int overlapCount = 0;
            onPlaneStart.InitValues();
            containsBoundary.InitValues();

            // The inner scan advances this same loop counter. The walk therefore covers roughly
            // one turn around the polygon, not pointCount turns.
            for (int loop = 0; loop < pointCount; loop++)
            {
                // Search for a change in point type - including wrap-around extra points

                int opStart2 = (loop + opStart) % pointCount;
                // Skips points whose type equals the current one, stopping at the first change or
                // after the counter passes pointCount.
                for (; loop <= pointCount; loop++)
                {
                    if (pointOffset[opStart2].pointType != lastType)
                        break;
                    opStart2 = (opStart2 + 1) % pointCount;
                }

                PlanePointType lastType2 = lastType;
                lastType = pointOffset[opStart2].pointType;

                bool onPlaneStartSegment = false;
                bool onPlaneEndSegment = false;

                // Moving off the reference side opens a run, and moving back onto it closes one.
                // Changes between the plane and the opposite side do neither.
                if (lastType2 == onPlaneMarker && lastType != onPlaneMarker)
                {
                    onPlaneStartSegment = true;
                }
                else if (lastType2 != onPlaneMarker && lastType == onPlaneMarker)
                {
                    onPlaneEndSegment = true;
                }

                // Segment start is at the bottom, segment end is at the top
                if (onPlaneStartSegment)
                {

                    // check last point to see if it is onPlane
                    if (lastType == PlanePointType.OnPlane)
                        containsBoundary[overlapCount] = false; // new segment, new boundary(s)
                    else
                        containsBoundary[overlapCount] = true; // we will add extra boundary - set flag

                    // Records where the run begins. Its flag says whether the run has already
                    // reached the opposite side, which is true unless the first point leaving the
                    // reference side lies exactly on the plane.
                    onPlaneStart[overlapCount++] = opStart2;

                }

                // mark last as having boundary
                if (overlapCount > 0 && lastType != onPlaneMarker && lastType != PlanePointType.OnPlane)
                    containsBoundary[overlapCount - 1] = true;

                // Segment end, capture both points (and split them)
                if (onPlaneEndSegment)
                {
                    // Pops the innermost open run; its start and the current point bound the run's
                    // segment.
                    overlapCount--;
                    // below or on plane, input order
                    int opIndex = onPlaneStart[overlapCount];
                    // A start point lying exactly on the plane is used directly. Otherwise the
                    // crossing is interpolated on the edge that enters the point. A run that
                    // reached the opposite side is a real crossing, and one that only met the
                    // plane is a Touch.
                    if (pointOffset[opIndex].pointType == PlanePointType.OnPlane)
                    {
                        intersections.Add(pointOffset[opIndex]);
                        if (containsBoundary[overlapCount])
                            intersections[intersections.Count - 1].pointType = PlanePointType.IntersectInsideOut;
                        else
                            intersections[intersections.Count - 1].pointType = PlanePointType.Touch;
                    }
                    else
                    {
                        int previousIndex = (opIndex - 1 + pointCount) % pointCount;
                        int currentIndex = opIndex;

                        POINT_OFFSET result = new POINT_OFFSET();
                        // Linear interpolation by offset size: t = |prev| / (|prev| + |cur|).
                        // Example: offsets -2 and +1 give t = 2/3, a point two thirds of the way
                        // from the previous point to the current one.
                        double offset = Math.Abs(pointOffset[previousIndex].offset) / (Math.Abs(pointOffset[previousIndex].offset) + Math.Abs(pointOffset[currentIndex].offset));
                        result.p = (pointOffset[currentIndex].p - pointOffset[previousIndex].p) * offset + pointOffset[previousIndex].p;
                        result.offset = offset;
                        if (containsBoundary[overlapCount])
                            result.pointType = PlanePointType.IntersectInsideOut;
                        else
                            result.pointType = PlanePointType.Touch;

                        intersections.Add(result);
                    }

                    // above or on plane, input order

                    if (lastType == PlanePointType.OnPlane)
                    {
                        intersections.Add(pointOffset[opStart2]);
                        if (containsBoundary[overlapCount])
                            intersections[intersections.Count - 1].pointType = PlanePointType.IntersectOutInside;
                        else
                            intersections[intersections.Count - 1].pointType = PlanePointType.Touch;
                    }
                    else
                    {
                        // Same interpolation for the end of the run, on the edge that enters the
                        // point where the walk returned to the reference side.
                        int previousIndex = (opStart2 - 1 + pointCount) % pointCount;
                        int currentIndex = opStart2;

                        POINT_OFFSET result = new POINT_OFFSET();
                        double offset = Math.Abs(pointOffset[previousIndex].offset) / (Math.Abs(pointOffset[previousIndex].offset) + Math.Abs(pointOffset[currentIndex].offset));
                        result.p = (pointOffset[currentIndex].p - pointOffset[previousIndex].p) * offset + pointOffset[previousIndex].p;
                        result.offset = offset;
                        if (containsBoundary[overlapCount])
                            result.pointType = PlanePointType.IntersectOutInside;
                        else
                            result.pointType = PlanePointType.Touch;
                        intersections.Add(result);
                    }

                }

            }

            // With two or more crossings, each one is placed along the line from the first
            // crossing to the farthest one. The offset field is overwritten with that position, so
            // it no longer holds a distance from the plane.
            if (intersections.Count >= 2)
            {
                double maxDistance = 0;
                int opIndex = -1;
                for (int i = 0; i < intersections.Count; i++)
                {
                    double distance = Math.Abs(intersections[i].p.DistanceTo(intersections[0].p));
                    if (distance > maxDistance)
                    {
                        maxDistance = distance;
                        opIndex = i;
                    }
                }

                // The direction runs from intersections[0] to the farthest crossing, so every
                // projected position is measured from the first crossing.
                XVector3D dir = new XVector3D(intersections[0].p, intersections[opIndex].p);
                dir.normalize();
                for (int i = 0; i < intersections.Count; i++)
                {
                    intersections[i].offset = dir.dot(intersections[i].p - dir.p1);
                }

                // Sorting uses the default ordering of POINT_OFFSET. Consecutive entries are then
                // paired as segment start and end.
                intersections.Sort();

                // The loop reads i + 1 for each even i, so it expects an even number of crossings.
                for (int i = 0; i < intersections.Count; i += 2)
                {
                    results.Add(intersections[i].p);
                    results.Add(intersections[i + 1].p);
                }

            }

            return results;
        }

        /// <summary>
        /// Cuts the host's solid geometry with a horizontal plane and returns the closed outlines
        /// found. The first entry is the largest outline, marked as the contour, and all the others
        /// are marked as cutouts. Returns null when the element has no geometry. Errors are
        /// reported through showException, and the lines built so far are still cleaned up and
        /// returned.
        /// </summary>
        public static List<BoundaryLine> createBoundaryLines(HostObject element, double offsetMM, bool relativeToLevel = true)
        {
            List<BoundaryLine> boundaryLines = new List<BoundaryLine>();
            try
            {
                Document doc = element.Document;

                Autodesk.Revit.DB.Options opts = element.Document.Application.Create.NewGeometryOptions();
                GeometryElement geoElem = element.get_Geometry(opts);
                if (geoElem == null)
                    return null;
                BoundingBoxXYZ bb = geoElem.GetBoundingBox();

                List<BoundaryVertex> verticies = new List<BoundaryVertex>();

                int i;
                // The level is needed only when relativeToLevel is true; otherwise the bottom of
                // the geometry's bounding box is the reference height.
                Level level = compatibility.GetLevel(element);

                XYZ planeOrigin = null;
                // The offset is given in millimetres and divided by 304.8, the number of
                // millimetres in a foot, because Revit coordinates are in feet. Example: level
                // elevation 10 ft and offsetMM 152.4 give a cut height of 10.5 ft.
                if (relativeToLevel)
                    planeOrigin = new XYZ(0, 0, level.Elevation + offsetMM / 304.8);
                else
                    planeOrigin = new XYZ(0, 0, bb.Min.Z + offsetMM / 304.8);

                int vertexCount = 0;

                Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, planeOrigin);

                foreach (GeometryObject go in geoElem)
                {
                    Solid s = go as Solid;
                    if (s != null)
                    {
                        foreach (Face f in s.Faces)
                        {
                            // Faces whose normal at UV (0,0) is exactly parallel to Z, such as
                            // flat tops and bottoms, are skipped. Their edges would only lie on
                            // the cut plane or miss it. Sloped and vertical faces are cut.
                            if (Math.Abs(f.ComputeNormal(new UV(0, 0)).DotProduct(plane.Normal)) < 1)
                            {
                                foreach (EdgeArray a in f.EdgeLoops)
                                {
                                    // Each edge loop becomes a polygon made of the start points of
                                    // its edges in loop order. That is enough because every edge's
                                    // end is the next edge's start.
                                    List<XYZ> points = new List<XYZ>(32);
                                    foreach (Edge ed in a)
                                    {
                                        XYZ edgeStart = ed.AsCurve().GetEndPoint(0);
                                        if (edgeStart != null)
                                            points.Add(edgeStart);
                                    }

                                    // Each loop of the face, such as a hole, is intersected on
                                    // its own.
                                    List<XYZ> intersection = intersectPolyPlane(points, plane);

                                    // The crossings come back in start/end pairs, so vertices 2k
                                    // and 2k+1 always form one segment. A lineId of 0 marks a
                                    // vertex as not yet chained.
                                    foreach (XYZ ins in intersection)
                                    {
                                        verticies.Add(new BoundaryVertex());
                                        verticies[vertexCount].point = ins;
                                        verticies[vertexCount].lineId = 0;
                                        vertexCount++;

                                    }

                                }
                            }
                        }
                    }
                }
                // Chaining gives increasing ids to vertices along each joined outline. Each
                // outline gets its own block of 1000, so id / 1000 - 1 is the outline's index
                // later on.
                int lineId = 1000;
                int count = verticies.Count;
                int last = -1; // if not assigned to prev point

                for (i = 0; i < verticies.Count; i++)
                {
                    if (verticies[i].lineId == 0)
                    {
                        // This vertex starts a new outline. Its partner, the segment end, is
                        // marked -1 for now and becomes the point from which the next segment is
                        // sought.
                        verticies[i].lineId = lineId++;

                        // avoid linking to previous boundary that could result an 8 or 0, or loop of radii
                        // Mark it for deletion, for now
                        verticies[i + 1].lineId = -1;
                        last = i + 1;
                        int j;
                        for (j = 0; j < verticies.Count; j++)
                        {
                            // Looks for an unchained segment end within 0.1 feet of the current
                            // end. The matched vertex continues the outline, and the current end
                            // is dropped as a duplicate of it.
                            if (verticies[j].lineId == 0 && j != last && verticies[j].point.DistanceTo(verticies[last].point) < 0.1)
                            {
                                verticies[last].lineId = -1; // add bogus vertex to eliminate
                                // The partner is the other member of the matched vertex's even/odd
                                // pair, and that partner becomes the new open end.
                                if ((j & 1) == 1)
                                {
                                    verticies[j].lineId = lineId++;
                                    last = j - 1;
                                }
                                else
                                {
                                    verticies[j].lineId = lineId++;
                                    last = j + 1;
                                }
                                // The search restarts after each match so that segments earlier in
                                // the list can join the growing outline.
                                j = 0;
                            }
                        }

                        // No further segment matched, so the outline is complete. Its last end
                        // keeps an id, and the counter moves to the next thousand. Example: 1004
                        // becomes (1 + 1) * 1000 = 2000.
                        if (j == verticies.Count) // not found
                        {
                            verticies[last].lineId = lineId++;
                            lineId = (lineId / 1000 + 1) * 1000; // new 1000ths, requried to distingush closed polygon
                        }
                    }
                }

                // remove -1 marker used in last step
                for (i = 0; i < verticies.Count; i++)
                {
                    // Removes the segment ends marked as duplicates; i is stepped back so the
                    // element that slides into place is checked too.
                    if (verticies[i].lineId == -1)
                    {
                        verticies.RemoveAt(i);
                        i--;
                    }
                }


                // Sorting uses the default ordering of BoundaryVertex. The grouping below assumes
                // this puts each outline's vertices together, in increasing block order.
                verticies.Sort();

                int prevId = -1;
                for (i = 0; i < verticies.Count; i++)
                {
                    // A new BoundaryLine is added whenever the block changes. Because id also
                    // indexes boundaryLines, the blocks must come in the order 0, 1, 2 without
                    // gaps.
                    int id = verticies[i].lineId / 1000 - 1;
                    if (id != prevId)
                    {
                        boundaryLines.Add(new BoundaryLine());
                        prevId = id;
                    }

                    boundaryLines[id].vertices.Add(verticies[i].point);
                }


                // find Max area
                double maxArea = Double.MinValue;
                int maxIndex = -1;
                for (int loop = 0; loop < boundaryLines.Count; loop++)
                {
                    // Every outline starts as a cutout; the largest one is changed to the contour
                    // after the loop.
                    boundaryLines[loop].isCutout = true;
                    // Check for null cutout
                    for (i = 0; i < boundaryLines[loop].vertices.Count; i++)
                    {
                        // Drops the next vertex when it lies within 1e-8 of the current one,
                        // wrapping from the last vertex to the first.
                        int index = (i + 1) % boundaryLines[loop].vertices.Count;
                        XYZ p1 = boundaryLines[loop].vertices[i];
                        XYZ p2 = boundaryLines[loop].vertices[index];
                        if (p1.pointAlmostEqual(p2, 1e-08))
                        {
                            boundaryLines[loop].vertices.RemoveAt(index);
                        }
                    }
                    for (i = 0; i < boundaryLines[loop].vertices.Count; i++)
                    {
                        int index = (i + 1) % boundaryLines[loop].vertices.Count;
                        int index2 = (i + 2) % boundaryLines[loop].vertices.Count;
                        XYZ p1 = boundaryLines[loop].vertices[index] - boundaryLines[loop].vertices[i];
                        XYZ p2 = boundaryLines[loop].vertices[index2] - boundaryLines[loop].vertices[i];
                        // A near-zero cross product means three consecutive vertices lie on one
                        // line. The middle one is removed and i is stepped back so the new triple
                        // is tested. Example: (0,0), (1,0), (2,0) gives a cross product length of
                        // 0, so (1,0) goes.
                        if (p1.CrossProduct(p2).GetLength() < 0.0001) // 0.01" of offset creates suposed area, no seg
                        {
                            boundaryLines[loop].vertices.RemoveAt(index);
                            i--;
                        }
                    }
                    // Area is compared by absolute value, so the winding direction of the outline
                    // does not affect which one is largest.
                    if (boundaryLines[loop].vertices.Count > 0)
                        boundaryLines[loop].area = Polygon2D.getArea(boundaryLines[loop].vertices);
                    else
                        boundaryLines[loop].area = 0;


                    // Find largest, not necessarily on cut
                    double area = Math.Abs(boundaryLines[loop].area);
                    if (area > maxArea)
                    {
                        maxIndex = loop;
                        maxArea = area;
                    }
                }

                if (boundaryLines.Count > 0)
                {
                    // Swaps the largest outline into slot 0. The outline it displaces is marked as
                    // a cutout that is not a contour.
                    if (maxIndex != 0)
                    {
                        // move to first position if cutout
                        BoundaryLine temp = boundaryLines[0];
                        boundaryLines[0] = boundaryLines[maxIndex];
                        boundaryLines[maxIndex] = temp;
                        boundaryLines[maxIndex].isCutout = true;
                        boundaryLines[maxIndex].isContour = false;
                    }
                    // Done even when the largest outline is already first, so slot 0 is always the
                    // single contour.
                    boundaryLines[0].isCutout = false;
                    boundaryLines[0].isContour = true;
                }

            }
            catch (Exception e)
            {
                // Reports the error in a modal dialog and carries on. The caller still receives
                // the outlines built so far, after the cleanup below.
                showException(e, "Exception", ExceptionType.Abort);
            }

            // get rid of any null interection
            foreach (BoundaryLine bl in boundaryLines)
            {
                // A final pass removes neighbouring duplicate points, including any left by the
                // collinear step. count is lowered on each removal so the wrapping index stays
                // within the shortened list.
                int count = bl.vertices.Count;
                for (int i = 0; i < count; i++)
                {
                    int index = (i + 1) % count;

                    XYZ p1 = bl.vertices[i];
                    XYZ p2 = bl.vertices[index];
                    if (p1.pointAlmostEqual(p2, 1e-08))
                    {
                        bl.vertices.RemoveAt(index);
                        count--;
                    }

                }

            }

            return boundaryLines;
        }

        /// <summary>
        /// Returns the projection style of a subcategory of the Lines category with the given name,
        /// creating it if missing. Each call sets the colour and sets the weight to lineWeight, or
        /// to 1 when -1 is passed. The changes are made inside its own transaction.
        /// </summary>
        public static GraphicsStyle getOrCreateLineType(Document document, string lineStyleName, Autodesk.Revit.DB.Color color, int lineWeight = -1)
        {
            Transaction trans = new Transaction(document, "unnamed");
            trans.Start(true, true, true);

            Autodesk.Revit.DB.Category lines = document.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
            Autodesk.Revit.DB.Category lineType = null;

            // A new subcategory is created and the document regenerated, so that its graphics
            // style can be read afterwards.
            if (!lines.SubCategories.Contains(lineStyleName))
            {
                lineType = document.Settings.Categories.NewSubcategory(lines, lineStyleName);
                document.Regenerate();
            }
            else
            {
                lineType = lines.SubCategories.get_Item(lineStyleName);
                lineType.LineColor = lineType.LineColor;
            }
            lineType.LineColor = color;
            if (lineWeight != -1)
                lineType.SetLineWeight(lineWeight, GraphicsStyleType.Projection);
            else
                lineType.SetLineWeight(1, GraphicsStyleType.Projection);
            trans.Commit();

            // Projection style, which is the kind of style a model curve's LineStyle accepts.
            return lineType.GetGraphicsStyle(GraphicsStyleType.Projection);
        }

        /// <summary>
        /// Read-only lookup that does not start a transaction. Returns null when no subcategory of
        /// Lines has this name.
        /// </summary>
        public static GraphicsStyle getLineType(Document document, string lineStyleName)
        {
            Autodesk.Revit.DB.Category lines = document.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);

            if (!lines.SubCategories.Contains(lineStyleName))
                return null;

            Autodesk.Revit.DB.Category lineType = lines.SubCategories.get_Item(lineStyleName);
            return lineType.GetGraphicsStyle(GraphicsStyleType.Projection);
        }

        /// <summary>Get a parameter's value as string in native (feet) representation rounded</summary>
        /// <param name="parameter"></param>
        /// <param name="convertFeetToMM">Convert to millimeters</param>
        public static string getParameterAsString(Parameter parameter, bool convertFeetToMM = false)
        {
            // Double parameters are optionally converted to millimetres and formatted by type; all
            // other storage types go through convertToString. Any exception is logged with the
            // parameter name and gives an empty string.
            try
            {
                string value = "";
                if (parameter.StorageType==StorageType.Double)
                {
                    double dValue = parameter.convertToDouble(false);
                    if(convertFeetToMM)
                        dValue = feetToMM(parameter.Definition.ParameterType,dValue);

                    // Formatting depends on the type: one decimal place for angles, lengths and
                    // weights, two for areas and volumes, and the default neutral format for the
                    // rest.
                    switch (parameter.Definition.ParameterType)
                    {
                        case ParameterType.Angle:
                        case ParameterType.Length:
                        case ParameterType.UnitWeight:
                        case ParameterType.WeightPerUnitLength:
                        case ParameterType.WeightPerUnitArea:
                            value = dValue.toStringNeutral("0.#"); break;


                        case ParameterType.Area:
                        case ParameterType.Volume:
                        case ParameterType.SurfaceArea:
                            value = dValue.toStringNeutral("0.##");break;

                        default:
                            value = dValue.toStringNeutral();
                            break;
                    }
                }
                else 
                {
                    value = parameter.convertToString(false);
                }
                return value;
            }
            catch (Exception e)
            {
                // The name is read only when Definition is not null, so the log message can still
                // be written when the definition is missing.
                Log.writeErrorLn("getParameterAsString(): '" + ((parameter.Definition != null) ? parameter.Definition.Name : " ???") + "' exception");
                Log.writeErrorLn("> " + e.Message);
            }
            return "";
        }

        /// <summary>
        /// Scales values from feet-based units to millimetre-based ones. Only Length, Area, Volume
        /// and SurfaceArea change; every other type, angle included, is returned as it is. Factors:
        /// 12 × 25.4 = 304.8 mm per foot, 144 × 645.16 = 92903.04 mm² per ft², and 1728 × 645.16 ×
        /// 25.4 mm³ per ft³.
        /// </summary>
        public static double feetToMM(ParameterType type, double value)
        {
            switch(type)
            {
                // Example: 2 ft gives 609.6 mm.
                case ParameterType.Length: value *= 12.0 * 25.4; break;
                case ParameterType.Area: value *= 144.0 * 645.16; break;
                case ParameterType.Volume: value *= 1728.0 * 645.16 * 25.4; break;
                case ParameterType.SurfaceArea: value *= 144.0 * 645.16; break;
            }
            return value;
        }

        /// <summary>
        /// Inverse of feetToMM, using the same factors and the same four types. Example: 609.6 mm
        /// of Length gives 2 ft.
        /// </summary>
        public static double MMToFeet(ParameterType type, double value)
        {
            switch(type)
            {
                case ParameterType.Length: value /= (12.0 * 25.4); break;
                case ParameterType.Area: value /= (144.0 * 645.16); break;
                case ParameterType.Volume: value /= (1728.0 * 645.16 * 25.4); break;
                case ParameterType.SurfaceArea: value /= (144.0 * 645.16); break;
            }
            return value;
        }
        /// <summary>Get a parameter's value as int (convert from feet)</summary>
        /// <param name="parameter"></param>
        /// <param name="convertFeetToMM">Convert to millimeters</param>
        public static int getParameterAsInt(Parameter parameter, bool convertFeetToMM = false)
        {
            try
            {
                // The conversion applies only to double storage. Integer parameters, or calls
                // without the flag, return convertToInt directly.
                if (convertFeetToMM && parameter.StorageType==StorageType.Double)
                {
                    return feetToMM(parameter.Definition.ParameterType, parameter.convertToDouble(false)).ToInt32();
                }
            
                return parameter.convertToInt(false);
            }
            catch (Exception e)
            {
                Log.writeErrorLn("getParameterAsInt(): '" + ((parameter.Definition != null) ? parameter.Definition.Name : " ???") + "' exception");
                Log.writeErrorLn("> " + e.Message);
            }
            // Also returned after a logged exception, so a real 0 and a failure look the same to
            // the caller.
            return 0;
        }

        /// <summary>Get a parameter's value as double (convert from feet)</summary>
        /// <param name="parameter"></param>
        /// <param name="convertFeetToMM">Convert to millimeters</param>
        public static double getParameterAsDouble(Parameter parameter, bool convertFeetToMM = false)
        {
            try
            {
                double value = parameter.convertToDouble(false);
                // The value is converted only when it is stored as a double, even when the flag is
                // set.
                if (convertFeetToMM && parameter.StorageType==StorageType.Double)
                {
                    return Util.feetToMM(parameter.Definition.ParameterType, value);
                }
                return value;
            }
            catch (Exception e)
            {
                Log.writeErrorLn("getParameterAsDouble(): '" + ((parameter.Definition != null) ? parameter.Definition.Name : " ???") + "' exception");
                Log.writeErrorLn("> " + e.Message);
            }
            return 0;
        }

        /// <summary>Set parameter value. Assumes data is in units for in-world, converts mm to feet</summary>
        /// <param name="convertMMToFeet">Convert from millimeters</param>
        public static bool updateParameter(Parameter parameter, double value, bool convertMMToFeet = false)
        {
            try
            {
                // Read-only parameters are refused before any conversion, and the refusal is
                // logged.
                if (parameter.IsReadOnly)
                {
                    Log.writeDebugLn("'" + parameter.Definition.Name + "' is readonly!");
                    return false;
                }
                
                if (convertMMToFeet && parameter.StorageType==StorageType.Double)
                {
                    value = Util.MMToFeet(parameter.Definition.ParameterType, value);
                }
                parameter.setDouble(value);
                return true;
            }
            catch (Exception)
            {
                // Errors here only return false, with no log and no dialog, unlike the int and
                // string overloads.
                return false;
            }
            
        }

        /// <summary>Set parameter value. Assumes data is is for in-world</summary>
        public static bool updateParameter(Parameter parameter, int value)
        {
            try
            {
                if (parameter.IsReadOnly)
                {
                    Log.writeDebugLn("'" + parameter.Definition.Name + "' is readonly!");
                    return false;
                }
                parameter.setInt(value);
                return true;
            }
            catch (Exception e)
            {
                Log.writeDebugLn("updateParameter '" + parameter.Definition.Name +"' error:" + e.Message);

                // Besides returning false, the error is also shown in a modal dialog, which blocks
                // until it is closed.
                Util.showException(e, "Exception", ExceptionType.Abort);
                return false;
            }
            
        }

        /// <summary>Set parameter value. Assumes data is is for in-world</summary>
        public static bool updateParameter(Parameter parameter, string value)
        {
            try
            {
                if (parameter.IsReadOnly)
                {
                    Log.writeDebugLn("'" + parameter.Definition.Name + "' is readonly!");
                    return false;
                }
                // The string is stored as given, with no unit conversion.
                parameter.setString(value);
                return true;
            }
            catch (Exception e)
            {
                Log.writeDebugLn("updateParameter '" + parameter.Definition.Name + "' error:" + e.Message);
                Util.showException(e, "Exception", ExceptionType.Abort);
                return false;
            }
        }

        /// <summary>
        /// Holds a set of public fields that are filled and read by other code; this class has no
        /// behaviour of its own.
        /// </summary>
        public class FILTER_CONTOUR
        {
            public HostObject host;
            public Transform bottomFaceTransformLW;
            public Transform bottomFaceTransformWL;
            public FamilyInstance merkBol;
            public FamilyInstance sectDir;
            public List<FamilyInstance> macbase;
            public List<FamilyInstance> materials;
            public List<FamilyInstance> girders;
            public List<XYZ> contourFeet;
            public bool local;
            public XYZ normal;
            public string pg;
            public string setName;
            public string elmdef;
        }

        /// <summary>Simple conversion of basic formatting markup to RichTextFormat. Limited to 7/8/12x24 font simulation. baseFontSize 8*1.5=12, 8*1.5*1.5 = 18 font size.</summary>
        public static string simpleFormatToRTF(string text, float baseFontSize)
        {
            // RTF font sizes are in half-points. Example: baseFontSize 8 gives boldFontSize 12,
            // normalFont "36" (12 × 2 × 1.5) and headFont "24" (12 × 2). The opening heading tag
            // switches to normalFont and the closing tag switches to headFont.
            float boldFontSize = baseFontSize * 1.5f;

            // The normal font size - twice the given size and reduced one size
            string normalFont = Convert.ToInt32(boldFontSize * 2 * 1.5).ToString();

            // The heading font size - twice the size of the normal font (reduced one size)
            string headFont = Convert.ToInt32(boldFontSize * 2).ToString();

            StringBuilder builder = new StringBuilder();
            // Document header. The closing brace is added only after all replacements, once the
            // text is appended.
            builder.Append(@"{\rtf1\ansi\deff0");
            // Colour table used by the \cf codes below: 1 dark grey, the default set here; 2 black
            // for emphasis and bold; 3 the blue-grey used for headings; 4 red; 5 light grey.
            builder.Append(@"{\colortbl;\red64\green64\blue64;\red0\green0\blue0;\red112\green146\blue190;\red200\green50\blue50;\red192\green192\blue192;}\cf1");

            // Convert CrLf to rtf carriage return (note gets worked out by later replacements)
            text = text.Replace("\r\n", @"\par ");
            // CR LF is replaced before a lone LF, so a Windows line break becomes one \par rather
            // than two. Any CR left over is then dropped.
            text = text.Replace("\n", @"\par ");
            text = text.Replace("\r", @"");
            // Emphasis
            text = text.Replace("<E>", @"\cf2"); text = text.Replace("</E>", @"\cf1");
            text = text.Replace("<e>", @"\cf2"); text = text.Replace("</e>", @"\cf1");
            // Bold
            text = text.Replace("<B>", @"\b \cf2"); text = text.Replace("</B>", @"\b0\cf1");
            text = text.Replace("<b>", @"\b \cf2"); text = text.Replace("</b>", @"\b0\cf1");
            // Italic
            text = text.Replace("<I>", @"\i "); text = text.Replace("</I>", @"\i0");
            text = text.Replace("<i>", @"\i "); text = text.Replace("</i>", @"\i0");
            // Underscore
            text = text.Replace("<U>", @"\ul "); text = text.Replace("</U>", @"\ul0");
            text = text.Replace("<u>", @"\ul "); text = text.Replace("</u>", @"\ul0");
            // Paragraph
            text = text.Replace("<P>", @"\par\par "); text = text.Replace("<p>", @"\par\par ");
            // Line break
            text = text.Replace("<BR>", @"\par "); text = text.Replace("<br>", @"\par ");
            // Heading
            text = text.Replace("<H>", @"\cf3\fs" + normalFont + " ");
            // Only all-upper-case and all-lower-case tags are converted; mixed-case tags such as
            // <Br> stay as literal text. Braces and backslashes in the input are not escaped, so
            // they are read as RTF syntax.
            text = text.Replace("</H>", @"\cf1\fs" + headFont + " ");
            text = text.Replace("<h>", @"\cf3\fs" + normalFont + " ");
            text = text.Replace("</h>", @"\cf1\fs" + headFont + " ");
            // Red
            text = text.Replace("<RED>", @"\cf4 "); text = text.Replace("</RED>", @"\cf1 ");
            text = text.Replace("<red>", @"\cf4 "); text = text.Replace("</red>", @"\cf1 ");
            // Gray
            text = text.Replace("<GRAY>", @"\cf5 "); text = text.Replace("</GRAY>", @"\cf1 ");
            text = text.Replace("<gray>", @"\cf5 "); text = text.Replace("</gray>", @"\cf1 ");
            // All closing tags switch back to colour 1, so the tags do not nest: a closing tag
            // always returns to the default colour.
            builder.Append(text);
            builder.Append("}");
            return builder.ToString();
        }
    }
}
