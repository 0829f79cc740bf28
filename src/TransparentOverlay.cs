/*
 * Shows a transparent overlay form on its own UI thread over the active Revit view, and converts
 * model points to screen pixels for mouse tracking lines and extra geometry. All state is static
 * and shared: RevitData holds the view and a window and zoom snapshot, MouseData the computed
 * pixel points, and ExtraGeometry the extra lines and polygons. Constructing a TransparentOverlay
 * either opens the form, or, inside an open manual overlay, appends its extra geometry and records
 * where the additions start so Dispose can remove them. updateRevitData must run before
 * screenFromRevit, calculateMouseLine or calculateExtra, which read the snapshot it captures. A
 * perpendicular base line must be set after construction, because the constructor resets it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlateDraw_Pxml
{
    public class TransparentOverlay : IDisposable
    {

        /// <summary>
        /// The single overlay form. It is assigned on the dialog thread and polled by the
        /// constructor; null means no overlay is open.
        /// </summary>
        private static System.Windows.Forms.Form activeForm = null;
        /// <summary>
        /// Kept so Dispose knows whether this instance only added geometry to a manual overlay or
        /// owns the form.
        /// </summary>
        private bool instanceManual;

        /// <summary>
        /// Snapshots the view's window rectangle and zoom corners into RevitData. Every screen
        /// conversion uses this snapshot, so it has to be taken again once the view is panned,
        /// zoomed or moved.
        /// </summary>
        public static void updateRevitData()
        {
            RevitData.windowRectangle = RevitData.uiView.GetWindowRectangle();
            RevitData.zoomCorners = RevitData.uiView.GetZoomCorners();
        }

        private static Thread dialogThread;

        /// <summary>
        /// Runs on dialogThread: it creates the form there and blocks in Application.Run, giving
        /// the form its own message loop until it is closed. Assigning activeForm is what releases
        /// the constructor's wait loop.
        /// </summary>
        private static void dialogThreadProc()
        {
#pragma warning disable CA2000 // Dispose objects before losing scope
            activeForm = new TransparentOverlay_Form();
#pragma warning restore CA2000 // Dispose objects before losing scope
            System.Windows.Forms.Application.Run(activeForm);
        }

        /// <summary>
        /// Base line endpoints in model coordinates for the perpendicular modes, set together
        /// through setPerpendicularBaseLine.
        /// </summary>
        public static XYZ perpendicularBasePoint1 = null;
        public static XYZ perpendicularBasePoint2 = null;
        public static bool perpendicularBaseAsExtensionLine = false;
        private static PerpendicularMode perpendicularMode = PerpendicularMode.None;

        /// <summary>
        /// Mode, base points and extension flag are replaced together; calculateMouseLine reads the
        /// mode and the points on the next cursor update.
        /// </summary>
        public static void setPerpendicularBaseLine(PerpendicularMode mode, XYZ p1, XYZ p2, bool perpAsExtensionLine = false)
        {
            perpendicularMode = mode;
            perpendicularBasePoint1 = p1;
            perpendicularBasePoint2 = p2;
            perpendicularBaseAsExtensionLine = perpAsExtensionLine;
        }

        public TransparentOverlay(UIApplication uiApplication, XYZ prevPoint = null, List<ExtraPolygon> extraPolygons = null, List<ExtraLine> extraLines = null, bool manual = false)
        {
            instanceManual = manual;

            // Every new overlay, nested or not, starts with no perpendicular base line and with
            // prevPoint as the model-space base point.
            perpendicularMode = PerpendicularMode.None;

            perpendicularBasePoint2 = null;
            perpendicularBasePoint1 = null;

            MouseData.basePointMouse_XYZ = prevPoint;

#pragma warning disable CA1062 // Validate arguments of public methods
            // A non-manual overlay opened inside a manual one leaves the form and the view alone.
            // It records the current list counts as offsets, appends its own geometry and returns.
            // For example, with 3 polygons already present the offset is 3, and Dispose later
            // removes everything from index 3 on.
            if (RevitData.manual && !manual)
            {
                if (ExtraGeometry.polygons != null)
                {
                    RevitData.manualPolygonOffset = ExtraGeometry.polygons.Count;
                }

                if (ExtraGeometry.lines != null)
                {
                    RevitData.manualLineOffset = ExtraGeometry.lines.Count;
                }

                if (extraLines != null)
                {
                    if (ExtraGeometry.lines == null)
                    {
                        // The count above was skipped for a missing list, so the offset would keep
                        // its previous value (-1 after a Dispose). Setting 0 marks every appended
                        // line for removal.
                        ExtraGeometry.lines = new List<ExtraLine>(extraLines.Count);
                        RevitData.manualLineOffset = 0;
                    }
                    ExtraGeometry.lines.AddRange(extraLines);
                }

                if (extraPolygons != null)
                {
                    if (ExtraGeometry.polygons == null)
                    {
                        // As for lines: Dispose will remove all of a freshly created polygon list.
                        ExtraGeometry.polygons = new List<TransparentOverlay.ExtraPolygon>(extraPolygons.Count);
                        RevitData.manualPolygonOffset = 0;
                    }
                    ExtraGeometry.polygons.AddRange(extraPolygons);
                }

                return;
            }
#pragma warning restore CA1062 // Validate arguments of public methods

            if (manual)
            {
                // A manual overlay stays flagged until its Dispose. That flag is what routes later
                // non-manual overlays into the branch above.
                RevitData.manual = true;
            }

            RevitData.uiApplication = uiApplication;
            RevitData.view = uiApplication.ActiveUIDocument.Document.ActiveView;
            // Picks the open UI view that shows the active view; its window rectangle and zoom
            // corners drive every screen conversion.
            RevitData.uiView = uiApplication.ActiveUIDocument.GetOpenUIViews().First(i => i.ViewId == RevitData.view.Id);

            if (RevitData.uiView == null)
            {
                return;
            }

            // A top-level overlay replaces the shared lists with its own, which may be null. The
            // caller's list objects are stored directly rather than copied.
            ExtraGeometry.polygons = extraPolygons;
            ExtraGeometry.lines = extraLines;

            // Only one form exists at a time. The constructor sleeps in 10 ms steps until
            // dialogThreadProc has stored the new form, so activeForm is set once construction
            // returns.
            if (activeForm == null)
            {
                dialogThread = new Thread(dialogThreadProc);
                dialogThread.Start();
                while (activeForm == null)
                {
                    Thread.Sleep(10);
                }
            }

            return;
        }

        public static bool isManualTransparentOverlay()
        {
            // True only while a manual overlay is flagged and its form is open.
            return RevitData.manual && activeForm != null;
        }

        /// <summary>
        /// Appends to the shared polygon list, creating it when needed. These additions do not
        /// change the manual offsets.
        /// </summary>
        public static void addManualExtraPolygon(List<ExtraPolygon> extraPolygons)
        {
            if (extraPolygons != null)
            {
                if (ExtraGeometry.polygons == null)
                {
                    ExtraGeometry.polygons = new List<TransparentOverlay.ExtraPolygon>(extraPolygons.Count);
                }

                ExtraGeometry.polygons.AddRange(extraPolygons);
            }
        }

        /// <summary>
        /// Appends to the shared line list in the same way, without touching the manual offsets.
        /// </summary>
        public static void addManualExtraLines(List<ExtraLine> extraLines)
        {
            if (extraLines != null)
            {
                if (ExtraGeometry.lines == null)
                {
                    ExtraGeometry.lines = new List<ExtraLine>(extraLines.Count);
                }

                ExtraGeometry.lines.AddRange(extraLines);
            }
        }

        /// <summary>
        /// A null argument empties the current list in place and keeps it. Otherwise the caller's
        /// list object becomes the shared list, so later appends and Clear calls act on that same
        /// object.
        /// </summary>
        public static void setManualExtraPolygon(List<ExtraPolygon> extraPolygons)
        {
            if (extraPolygons == null)
            {
                if (ExtraGeometry.polygons != null)
                {
                    ExtraGeometry.polygons.Clear();
                }

                return;
            }

            if (ExtraGeometry.polygons == null)
            {
                ExtraGeometry.polygons = new List<TransparentOverlay.ExtraPolygon>(extraPolygons.Count);
            }
            else
            {
                ExtraGeometry.polygons.Clear();
            }

            if (extraPolygons != null)
            {
                ExtraGeometry.polygons = extraPolygons;
            }
        }

        /// <summary>
        /// Same rules as setManualExtraPolygon, applied to lines.
        /// </summary>
        public static void setManualExtraLines(List<ExtraLine> extraLines)
        {
            if (extraLines == null)
            {
                if (ExtraGeometry.lines != null)
                {
                    ExtraGeometry.lines.Clear();
                }

                return;
            }

            if (ExtraGeometry.lines == null)
            {
                ExtraGeometry.lines = new List<ExtraLine>(extraLines.Count);
            }
            else
            {
                ExtraGeometry.lines.Clear();
            }

            if (extraLines != null)
            {
                ExtraGeometry.lines = extraLines;
            }
        }

        public void Dispose()
        {
            // The model-space base point is cleared in every case.
            MouseData.basePointMouse_XYZ = null;

            // A non-manual overlay nested in a manual one trims the shared lists back to the
            // counts recorded at construction and resets each offset to -1, meaning none recorded.
            // The form stays open for the manual overlay. With a polygon offset of 3 and 5
            // polygons, RemoveRange(3, 2) leaves the original 3.
            if (RevitData.manual && !instanceManual)
            {
                if (RevitData.manualPolygonOffset != -1)
                {
                    if (ExtraGeometry.polygons.Count > RevitData.manualPolygonOffset)
                    {
                        ExtraGeometry.polygons.RemoveRange(RevitData.manualPolygonOffset, ExtraGeometry.polygons.Count - RevitData.manualPolygonOffset);
                    }

                    RevitData.manualPolygonOffset = -1;
                }

                if (RevitData.manualLineOffset != -1)
                {
                    if (ExtraGeometry.lines.Count > RevitData.manualLineOffset)
                    {
                        ExtraGeometry.lines.RemoveRange(RevitData.manualLineOffset, ExtraGeometry.lines.Count - RevitData.manualLineOffset);
                    }

                    RevitData.manualLineOffset = -1;
                }

                return;
            }

            if (activeForm != null)
            {
                // The close action is passed to extensionCommon.invoke together with the form,
                // which lives on dialogThread. The field is then cleared, so the next top-level
                // overlay starts a new thread and form.
                extensionCommon.invoke(activeForm, new MethodInvoker(() => { activeForm.Close(); }));
                activeForm = null;
            }

            // Clearing the flag ends manual mode, so the next non-manual overlay opens its own
            // form.
            RevitData.manual = false;
        }

        public static class Pens
        {
            public static Pen extension;
            public static Pen perpendicularBase;
            public static Pen existing;
            public static Pen pointTracking;

            /// <summary>
            /// Only extension is a new pen, dashed and light steel blue. The other three refer to
            /// the framework's shared stock pens, which must not be disposed.
            /// </summary>
            static Pens()
            {
                extension = new Pen(System.Drawing.Color.LightSteelBlue);
                extension.DashStyle = DashStyle.Dash;
                perpendicularBase = System.Drawing.Pens.DarkMagenta;
                existing = System.Drawing.Pens.Blue;
                pointTracking = System.Drawing.Pens.Magenta;
            }
        }
        public static class ExtraGeometry
        {
            /// <summary>
            /// Shared by every overlay instance; null means no extra geometry of that kind.
            /// </summary>
            public static List<ExtraPolygon> polygons = null;
            public static List<ExtraLine> lines = null;

            static ExtraGeometry()
            {
            }
        }
        /// <summary>
        /// points holds model coordinates. screenPoints gets the same length so the length check in
        /// screenFromRevit passes, and draw stays false until calculateExtra converts the points
        /// successfully. points must not be null.
        /// </summary>
        public class ExtraPolygon
        {
            public Pen pen;
            public XYZ[] points;
            public System.Drawing.Point[] screenPoints;
            public bool draw;

            public ExtraPolygon(XYZ[] points, Pen pen)
            {
                this.points = points;
                screenPoints = new System.Drawing.Point[points.Length];
                this.pen = pen;
                draw = false;
            }
        }
        /// <summary>
        /// Same layout and rules as ExtraPolygon, kept in a separate shared list.
        /// </summary>
        public class ExtraLine
        {
            public Pen pen;
            public XYZ[] points;
            public System.Drawing.Point[] screenPoints;
            public bool draw;

            public ExtraLine(XYZ[] points, Pen pen)
            {
                this.points = points;
                screenPoints = new System.Drawing.Point[points.Length];
                this.pen = pen;
                draw = false;
            }
        }

        /// <summary>
        /// Line that gives the Shift ortho lock its direction, by default the model X axis. Both
        /// ends are converted and subtracted, so only its direction on screen matters.
        /// </summary>
        public static XYZ orthoLineP1 = XYZ.Zero;
        public static XYZ orthoLineP2 = XYZ.BasisX;

        public static class RevitData
        {
            public static UIApplication uiApplication;
#pragma warning disable CA2211 // Non-constant fields should not be visible
            public static Autodesk.Revit.DB.View view = null;
            public static UIView uiView = null;
#pragma warning restore CA2211 // Non-constant fields should not be visible
            /// <summary>
            /// Snapshot from updateRevitData: the window rectangle in screen pixels, and the view's
            /// lower-left and upper-right zoom corners at index 0 and 1.
            /// </summary>
            public static Autodesk.Revit.DB.Rectangle windowRectangle;
            public static IList<XYZ> zoomCorners;
            public static bool manual = false;
            /// <summary>
            /// -1 means no nested overlay has recorded a starting count; otherwise the value is the
            /// index from which Dispose removes entries.
            /// </summary>
            public static int manualLineOffset = -1;
            public static int manualPolygonOffset = -1;
            private static object synchronizeObject = new object();
        }
        public static class MouseData
        {
            /// <summary>
            /// Model-space base point from the constructor's prevPoint; the remaining fields are
            /// calculateMouseLine's results in screen pixels.
            /// </summary>
            public static XYZ basePointMouse_XYZ;
            public static System.Drawing.Point currentPointMouse_Point;
            public static System.Drawing.Point basePointMouse_Point;
            public static System.Drawing.Point baseLineP1_Point;
            public static System.Drawing.Point baseLineP2_Point;

            public static bool extensionLineValid;
            public static System.Drawing.Point extensionLineP1_Point;
            public static System.Drawing.Point extensionLineP2_Point;

            public static System.Drawing.Point calculatedMouseTrackingOrtho_Point;
            /// <summary>
            /// Holds an OrthoPosMode value stored as an int.
            /// </summary>
            public static int calculatedMouseOrthoPosMode;
            public enum OrthoPosMode { Unlocked = 0, Along = 1, Perpendicular = 2 }

            static MouseData()
            {
            }
        }

        /// <summary>
        /// Values are 0, 1 and 2, so calculateMouseLine's bit tests on Project and Extent match
        /// only those exact modes.
        /// </summary>
        public enum PerpendicularMode
        {
            None,
            Project,
            Extent
        }

        /// <summary>
        /// Builds a frame in the view plane with x along the zoom-corner diagonal, z along the view
        /// direction and y = z × x. It rotates the frame by the window diagonal's angle so that x
        /// follows the screen horizontal, and sets the origin at the lower-left corner. The inverse
        /// gives a point's offsets from that corner, scaled by the upper-right corner's offsets to
        /// the window size, with y flipped because screen y grows downward. For a window spanning
        /// 100..900 by 50..650, the lower-left corner maps to (100,650) and a point halfway both
        /// ways maps to (500,350).
        /// </summary>
        public static System.Drawing.Point screenFromRevit(XYZ point)
        {
            XYZ normal = RevitData.view.ViewDirection;
            XYZ xAxis = (RevitData.zoomCorners[1] - RevitData.zoomCorners[0]).Normalize();
            XYZ yAxis = normal.CrossProduct(xAxis);
            Transform transform = new Transform(Transform.Identity);
            transform.BasisX = xAxis;
            transform.BasisY = yAxis;
            transform.BasisZ = normal;
            transform.Origin = XYZ.Zero;

            double angle = Math.Atan2(RevitData.windowRectangle.Bottom - RevitData.windowRectangle.Top, RevitData.windowRectangle.Right - RevitData.windowRectangle.Left);

            Transform rotation = Transform.CreateRotation(XYZ.BasisZ, -angle);
            Transform xform = transform.Multiply(rotation);
            xform.Origin = RevitData.zoomCorners[0];
            Transform inverse = xform.Inverse;
            XYZ screenCorner = inverse.OfPoint(RevitData.zoomCorners[1]);

            XYZ point1 = inverse.OfPoint(point);
            double x_val = point1.X;
            double y_val = point1.Y;

            int x = Convert.ToInt32(x_val / screenCorner.X * (RevitData.windowRectangle.Right - RevitData.windowRectangle.Left) + RevitData.windowRectangle.Left);
            int y = Convert.ToInt32(RevitData.windowRectangle.Bottom - y_val / screenCorner.Y * (RevitData.windowRectangle.Bottom - RevitData.windowRectangle.Top));
            return new System.Drawing.Point(x, y);
        }

        /// <summary>
        /// Same mapping for many points, with the frame built once. Returns false for null points,
        /// for an output array shorter than the input, or when anything throws, in which case
        /// outPoints may be partly filled.
        /// </summary>
        public static bool screenFromRevit(XYZ[] points, System.Drawing.Point[] outPoints)
        {
            if (points == null)
            {
                return false;
            }

            if (outPoints.Length < points.Length)
            {
                return false;
            }

            try
            {
                XYZ normal = RevitData.view.ViewDirection;
                XYZ xAxis = (RevitData.zoomCorners[1] - RevitData.zoomCorners[0]).Normalize();
                XYZ yAxis = normal.CrossProduct(xAxis);
                Transform transform = new Transform(Transform.Identity);
                transform.BasisX = xAxis;
                transform.BasisY = yAxis;
                transform.BasisZ = normal;
                transform.Origin = XYZ.Zero;

                double angle = Math.Atan2(RevitData.windowRectangle.Bottom - RevitData.windowRectangle.Top, RevitData.windowRectangle.Right - RevitData.windowRectangle.Left);

                Transform rotation = Transform.CreateRotation(XYZ.BasisZ, -angle);
                transform = transform.Multiply(rotation);
                transform.Origin = RevitData.zoomCorners[0];
                transform = transform.Inverse;
                XYZ screenCorner = transform.OfPoint(RevitData.zoomCorners[1]);

                for (int ii = 0, ll = points.Length; ii < ll; ++ii)
                {
                    XYZ point1 = transform.OfPoint(points[ii]);
                    double x_val = point1.X;
                    double y_val = point1.Y;

                    int x = Convert.ToInt32(x_val / screenCorner.X * (RevitData.windowRectangle.Right - RevitData.windowRectangle.Left) + RevitData.windowRectangle.Left);
                    int y = Convert.ToInt32(RevitData.windowRectangle.Bottom - y_val / screenCorner.Y * (RevitData.windowRectangle.Bottom - RevitData.windowRectangle.Top));
                    
                    outPoints[ii].X = x;
                    outPoints[ii].Y = y;
                }

                return true;
            }
            catch (Exception e)
            {
                Util.breakPoint(e);
            }

            return false;
        }

        /// <summary>
        /// Returns false, changing nothing, when there is neither a base point nor a perpendicular
        /// mode. Otherwise it stores the cursor and fills MouseData for one of three cases:
        /// project, extent, or a plain base point with an optional ortho lock.
        /// </summary>
        public static bool calculateMouseLine(System.Drawing.Point cursor)
        {
            if ((MouseData.basePointMouse_XYZ == null) && perpendicularMode == PerpendicularMode.None)
            {
                return false;
            }

            MouseData.currentPointMouse_Point = cursor;
            System.Drawing.Point currentMouse = MouseData.currentPointMouse_Point;

            if ((perpendicularMode & PerpendicularMode.Project) == PerpendicularMode.Project)
            {
                // We might be "beyond" the perpendicular line.
                // If so, we have to calculate a new basePoint and also
                // find an extension line to it.

                MouseData.baseLineP1_Point = screenFromRevit(perpendicularBasePoint1);
                MouseData.baseLineP2_Point = screenFromRevit(perpendicularBasePoint2);

                double dx = MouseData.baseLineP2_Point.X - MouseData.baseLineP1_Point.X;
                double dy = MouseData.baseLineP2_Point.Y - MouseData.baseLineP1_Point.Y;

                double ix = currentMouse.X - MouseData.baseLineP1_Point.X;
                double iy = currentMouse.Y - MouseData.baseLineP1_Point.Y;

                double lengthSquared = dx * dx + dy * dy;

                // t is the cursor's projection parameter along P1→P2. For t < 0 or t > 1 the foot
                // lies beyond the segment, and an extension line is drawn to it. If the two points
                // land on the same pixel, the denominator is zero and the foot is P1.
                double t = lengthSquared == 0 ? 0 : (dx * ix + dy * iy) / lengthSquared;

                // Cleared first, so an extension line from a previous update is not kept when the
                // foot lies on the segment.
                MouseData.extensionLineValid = false;

                // Example: P1 (0,0), P2 (10,0) and cursor (15,5) give t = 150/100 = 1.5. The
                // second branch then draws an extension from P2 to the foot (15,0), and that foot
                // becomes the base point.
                if (t < 0)
                {
                    MouseData.extensionLineP1_Point.X = (int)(MouseData.baseLineP1_Point.X + dx * t);
                    MouseData.extensionLineP1_Point.Y = (int)(MouseData.baseLineP1_Point.Y + dy * t);
                    MouseData.extensionLineP2_Point = MouseData.baseLineP1_Point;
                    MouseData.extensionLineValid = true;
                    MouseData.basePointMouse_Point = MouseData.extensionLineP1_Point;
                }
                else if (t > 1.0)
                {
                    MouseData.extensionLineP1_Point = MouseData.baseLineP2_Point;
                    MouseData.extensionLineP2_Point.X = (int)(MouseData.baseLineP1_Point.X + dx * t);
                    MouseData.extensionLineP2_Point.Y = (int)(MouseData.baseLineP1_Point.Y + dy * t);
                    MouseData.extensionLineValid = true;
                    MouseData.basePointMouse_Point = MouseData.extensionLineP2_Point;
                }
                else
                {
                    MouseData.basePointMouse_Point.X = (int)(MouseData.baseLineP1_Point.X + dx * t);
                    MouseData.basePointMouse_Point.Y = (int)(MouseData.baseLineP1_Point.Y + dy * t);
                }
            }
            else if ((perpendicularMode & PerpendicularMode.Extent) == PerpendicularMode.Extent)
            {
                // Extent mode drops a perpendicular from the cursor onto the base line. The foot
                // replaces baseLineP2_Point, the extension runs from the cursor to the foot and is
                // always valid, and basePointMouse_Point is left unchanged.
                MouseData.baseLineP1_Point = screenFromRevit(perpendicularBasePoint1);
                MouseData.baseLineP2_Point = screenFromRevit(perpendicularBasePoint2);

                double dx = MouseData.baseLineP2_Point.X - MouseData.baseLineP1_Point.X;
                double dy = MouseData.baseLineP2_Point.Y - MouseData.baseLineP1_Point.Y;

                double qx = currentMouse.X - MouseData.baseLineP1_Point.X;
                double qy = currentMouse.Y - MouseData.baseLineP1_Point.Y;

                double lengthSquared = dx * dx + dy * dy;

                double t = lengthSquared == 0 ? 0 : (dx * qx + dy * qy) / lengthSquared;

                MouseData.extensionLineValid = true;

                System.Drawing.Point baseLineP2_Point = new System.Drawing.Point((int)(MouseData.baseLineP1_Point.X + dx * t), (int)(MouseData.baseLineP1_Point.Y + dy * t));
                MouseData.baseLineP2_Point = baseLineP2_Point;
                MouseData.extensionLineP1_Point = currentMouse;
                MouseData.extensionLineP2_Point = baseLineP2_Point;
            }
            else
            {
                // Reached only with mode None, so the guard at the top ensures basePointMouse_XYZ
                // is set.
                MouseData.basePointMouse_Point = screenFromRevit(MouseData.basePointMouse_XYZ);
                System.Drawing.Point basePoint = MouseData.basePointMouse_Point;
                System.Drawing.Point currentPoint = MouseData.currentPointMouse_Point;

                // Shift locks the rubber band. Without Control the cursor offset is projected onto
                // the ortho direction, and with Control onto its perpendicular; without Shift the
                // mode is Unlocked.
                if ((Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift)
                {
                    System.Drawing.Point orthoP1 = screenFromRevit(orthoLineP1);
                    System.Drawing.Point orthoP2 = screenFromRevit(orthoLineP2);

                    // An ortho line along the view direction has no direction on screen to lock to.
                    if (orthoP1 == orthoP2)
                    {
                        MouseData.calculatedMouseOrthoPosMode = (int)MouseData.OrthoPosMode.Unlocked;
                    }
                    else if ((Control.ModifierKeys & System.Windows.Forms.Keys.Control) != System.Windows.Forms.Keys.Control)
                    {
                        // Example: ortho (0,0)→(10,0), base (100,100) and cursor (130,120) give t
                        // = 300/100 = 3 and the locked point (130,100).
                        double dx = orthoP2.X - orthoP1.X;
                        double dy = orthoP2.Y - orthoP1.Y;

                        double qx = currentPoint.X - basePoint.X;
                        double qy = currentPoint.Y - basePoint.Y;

                        double t = (dx * qx + dy * qy) / (dx * dx + dy * dy);

                        MouseData.calculatedMouseTrackingOrtho_Point.X = (int)(basePoint.X + t * dx);
                        MouseData.calculatedMouseTrackingOrtho_Point.Y = (int)(basePoint.Y + t * dy);
                        MouseData.calculatedMouseOrthoPosMode = (int)MouseData.OrthoPosMode.Along;
                    }
                    else
                    {
                        // (dx, dy) is the ortho direction turned 90 degrees. With the same example
                        // it is (0,-10), so t = -200/100 = -2 and the locked point is (100,120).
                        double dx = -(orthoP1.Y - orthoP2.Y);
                        double dy = -(orthoP2.X - orthoP1.X);
                        double qx = currentPoint.X - basePoint.X;
                        double qy = currentPoint.Y - basePoint.Y;

                        double t = (dx * qx + dy * qy) / (dx * dx + dy * dy);

                        MouseData.calculatedMouseTrackingOrtho_Point.X = (int)(basePoint.X + t * dx);
                        MouseData.calculatedMouseTrackingOrtho_Point.Y = (int)(basePoint.Y + t * dy);
                        MouseData.calculatedMouseOrthoPosMode = (int)MouseData.OrthoPosMode.Perpendicular;
                    }
                }
                else
                {
                    MouseData.calculatedMouseOrthoPosMode = (int)MouseData.OrthoPosMode.Unlocked;
                }
            }

            return true;
        }

        /// <summary>
        /// Converts every extra polygon and line to screen points and sets each draw flag from the
        /// conversion result, so an item that fails is marked not to draw while the rest still
        /// convert. Returns false only if something in the loops throws.
        /// </summary>
        public static bool calculateExtra()
        {
            try
            {
                if (ExtraGeometry.polygons != null)
                {
                    foreach (var polygon in ExtraGeometry.polygons)
                    {
                        polygon.draw = screenFromRevit(polygon.points, polygon.screenPoints);
                    }
                }

                if (ExtraGeometry.lines != null)
                {
                    foreach (var line in ExtraGeometry.lines)
                    {
                        line.draw = screenFromRevit(line.points, line.screenPoints);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Util.breakPoint(e);
            }

            return false;
        }
    }
}
