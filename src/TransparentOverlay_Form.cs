/*
 * Keeps a borderless, click-through, topmost window laid over the Revit window and paints
 * mouse-tracking and extra geometry on it. The 33 ms designer timer drives everything: each tick
 * reads fresh Revit data, moves and resizes the form to match Revit's window rectangle, and hides
 * the form while Revit's main window is not in the foreground. While the form is visible, each
 * tick also recalculates the geometry and the mouse line, and repaints only when one of them
 * changed. Painting reads the static state in TransparentOverlay (RevitData, MouseData,
 * ExtraGeometry, Pens). Unpainted Linen background matches the TransparencyKey, so those areas
 * show Revit through the form. The constructor shows the form, Shown starts the timer and
 * FormClosing stops it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PlateDraw_Pxml
{
    public partial class TransparentOverlay_Form : Form
    {
        // Get a Key State
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto,
        ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
        private static extern short GetKeyState(int keyCode);
        #region Usefull functions
        /// <summary>
        /// Bit-flag values, so Down and Toggled can be combined into one value.
        /// </summary>
        [Flags]
        private enum KeyStates
        {
            None = 0,
            Down = 1,
            Toggled = 2
        }

        #endregion

        #region Overrides
        [DllImport("user32.dll")]
        static extern System.IntPtr WindowFromPoint(Point loc);
        
        [DllImport("user32.dll")]
        static extern System.IntPtr GetForegroundWindow();

        protected override CreateParams CreateParams
        {
            get
            {
                // The extra styles are OR'd onto the base parameters so the styles WinForms
                // already set are kept.
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= 0x00080020; // WS_EX_LAYERED & WS_EX_TRANSPARENT for click through
                createParams.ExStyle |= 0x0800000C; // WS_EX_NOACTIVATE, WS_EX_TOPMOST, WS_EX_NOPARENTNOTIFY;
                return createParams;
            }
        }

        /// <summary>
        /// Returning true lets Show put the overlay up without taking focus from Revit, which
        /// matters because the tick hides the overlay whenever Revit is not the foreground window.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }
        #endregion

        #region Controls/Timer Setup
        /// <summary>
        /// Class for displaying Transparent overlay on Revit window
        /// </summary>
        public TransparentOverlay_Form()
        {
            InitializeComponent();
            // Showing here raises Shown, which is what enables the timer.
            Show();
        }
        #endregion

        #region Drawing
        private void TransparentOverlay_Paint(object sender, PaintEventArgs e)
        {

            try
            {
                // If Revit data cannot be read, nothing is painted, not even the clip setup.
                TransparentOverlay.updateRevitData();
            }
            catch (Exception)
            {
                // Revit's been closed or something..
                return;
            }

            // windowRectangle holds screen edges, so width and height are differences; for
            // example, Left 100 and Right 900 give a width of 800.
            Rectangle clip = new Rectangle(
                TransparentOverlay.RevitData.windowRectangle.Left,
                TransparentOverlay.RevitData.windowRectangle.Top,
                TransparentOverlay.RevitData.windowRectangle.Right - TransparentOverlay.RevitData.windowRectangle.Left,
                TransparentOverlay.RevitData.windowRectangle.Bottom - TransparentOverlay.RevitData.windowRectangle.Top
                );
            e.Graphics.SetClip(this.RectangleToClient(clip));

            // Kept so the translation below can be undone after drawing.
            System.Drawing.Drawing2D.Matrix prevTransform = e.Graphics.Transform;

            // The screen origin expressed in client coordinates; a form at screen (100,50) gives
            // (-100,-50), so translating by it lets every later draw call use screen-coordinate
            // points directly.
            Point clientZeroZero = this.PointToClient(new Point(0, 0));
            e.Graphics.TranslateTransform(clientZeroZero.X, clientZeroZero.Y);

            try
            {
                // The tracking line needs a base point and a cursor away from it; otherwise it
                // would have zero length.
                if (TransparentOverlay.MouseData.basePointMouse_XYZ != null && !TransparentOverlay.MouseData.basePointMouse_Point.Equals(TransparentOverlay.MouseData.currentPointMouse_Point))
                {
                    Point p1 = TransparentOverlay.MouseData.basePointMouse_Point;
                    Point p2 = TransparentOverlay.MouseData.currentPointMouse_Point;

                    // When ortho is locked, the line ends at the calculated ortho point, and a
                    // second line joins the real cursor to that point.
                    if (TransparentOverlay.MouseData.calculatedMouseOrthoPosMode != (int)TransparentOverlay.MouseData.OrthoPosMode.Unlocked)
                    {
                        p2 = TransparentOverlay.MouseData.calculatedMouseTrackingOrtho_Point;
                        e.Graphics.DrawLine(TransparentOverlay.Pens.extension, TransparentOverlay.MouseData.currentPointMouse_Point, p2);
                    }

                    if (TransparentOverlay.perpendicularBaseAsExtensionLine)
                    {
                        e.Graphics.DrawLine(TransparentOverlay.Pens.extension, p1.X, p1.Y, p2.X, p2.Y);
                    }
                    else
                    {
                        e.Graphics.DrawLine(TransparentOverlay.Pens.pointTracking, p1.X, p1.Y, p2.X, p2.Y);
                    }
                }

                // A null list is skipped, and so is any item whose draw flag is false.
                if (TransparentOverlay.ExtraGeometry.polygons != null)
                {
                    foreach (TransparentOverlay.ExtraPolygon p in TransparentOverlay.ExtraGeometry.polygons)
                    {
                        if (p.draw)
                            e.Graphics.DrawPolygon(p.pen, p.screenPoints);
                    }
                }

                if (TransparentOverlay.ExtraGeometry.lines != null)
                {
                    foreach (TransparentOverlay.ExtraLine l in TransparentOverlay.ExtraGeometry.lines)
                    {
                        if (l.draw)
                        {
                            // A two-point line uses DrawLine, and any other count goes to
                            // DrawLines; if a call throws, the catch below ends the rest of this
                            // drawing, but the clip and transform are still reset.
                            if (l.screenPoints.Length == 2)
                            {
                                e.Graphics.DrawLine(l.pen, l.screenPoints[0], l.screenPoints[1]);
                            }
                            else
                            {
                                e.Graphics.DrawLines(l.pen, l.screenPoints);
                            }
                        }
                    }
                }

                // The base line and its extension are drawn only once the first perpendicular base
                // point has been set.
                if (TransparentOverlay.perpendicularBasePoint1 != null)
                {
                    e.Graphics.DrawLine(TransparentOverlay.Pens.perpendicularBase, TransparentOverlay.MouseData.baseLineP1_Point, TransparentOverlay.MouseData.baseLineP2_Point);
                    if (TransparentOverlay.MouseData.extensionLineValid)
                        e.Graphics.DrawLine(TransparentOverlay.Pens.extension, TransparentOverlay.MouseData.extensionLineP1_Point, TransparentOverlay.MouseData.extensionLineP2_Point);
                }
            } 
            catch(Exception) { }

            // Restoring the clip and transform leaves the Graphics as it was received.
            e.Graphics.ResetClip();
            e.Graphics.Transform = prevTransform;
        }
        #endregion

        #region Event Handlers
        
        private void TransparentOverlay_Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stopping the timer keeps ticks from touching the form while it closes.
            timer1.Enabled = false;
        }

        private void TransparentOverlay_Form_Load(object sender, EventArgs e)
        {

        }

        

        private void TransparentOverlay_Form_Shown(object sender, EventArgs e)
        {
            // Ticks start only after the form is on screen.
            timer1.Enabled = true;
        }


        /// <summary>
        /// Runs about 30 times a second, given the 33 ms interval.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // If Revit data cannot be read, nothing is updated this tick.
                TransparentOverlay.updateRevitData();
            }
            catch (Exception)
            {
                // Revit's been closed or something..
                return;
            }

            // With no border, the client rectangle in screen coordinates is the form's visible
            // area, so it is compared edge by edge with Revit's rectangle, and the form is moved
            // only when an edge differs.
            Rectangle screenRectangle = RectangleToScreen(this.ClientRectangle);
            if (TransparentOverlay.RevitData.windowRectangle.Left != screenRectangle.Left ||
                TransparentOverlay.RevitData.windowRectangle.Top != screenRectangle.Top ||
                TransparentOverlay.RevitData.windowRectangle.Right != screenRectangle.Right ||
                TransparentOverlay.RevitData.windowRectangle.Bottom != screenRectangle.Bottom)
            {
                this.Left = TransparentOverlay.RevitData.windowRectangle.Left;
                this.Width = TransparentOverlay.RevitData.windowRectangle.Right - TransparentOverlay.RevitData.windowRectangle.Left;
                this.Top = TransparentOverlay.RevitData.windowRectangle.Top;
                this.Height = TransparentOverlay.RevitData.windowRectangle.Bottom - TransparentOverlay.RevitData.windowRectangle.Top;
            }

            if (Visible)
            {
                // Check if foreground window has changed, if so hide overlay window:
                if (GetForegroundWindow() != RevitMainWindow.getHandle())
                {
                    Hide();
                    return;
                }

                // Both results are computed before the check, so geometry and mouse state are
                // refreshed every tick even when only one of them changed.
                bool changedExtraGeometry = TransparentOverlay.calculateExtra();
                bool movedMouse = TransparentOverlay.calculateMouseLine(Cursor.Position);
                if (changedExtraGeometry || movedMouse)
                {
                    // Update after Invalidate forces the paint to run now rather than waiting for
                    // the message queue.
                    Invalidate();
                    Update();
                }
            } 
            else
            {
                // Check if Revit is the foreground window again, if so show overlay window:
                if (GetForegroundWindow() == RevitMainWindow.getHandle())
                {
                    // Invalidate makes the reshown overlay repaint with current data.
                    this.Show();
                    this.Invalidate();
                }
            }
        }
        #endregion
    }
}
