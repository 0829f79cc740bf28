using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Autodesk.Revit.DB;
using Xunit;

namespace PlateDraw_Pxml.Tests
{
    /// <summary>The overlay, driven without Revit's window.</summary>
    public class OverlayTests
    {
        /// <summary>
        /// A timer tick while Revit's view cannot be read (there is none) throws nothing, as a paint.
        /// </summary>
        [Fact]
        public void OverlayTimerTickWithoutRevitViewThrowsNothing()
        {
            TransparentOverlay.RevitData.uiView = null;
            using (TransparentOverlay_Form form = new TransparentOverlay_Form())
            {
                typeof(TransparentOverlay_Form).GetMethod("timer_Tick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { form, EventArgs.Empty });
            }
        }

        /// <summary>
        /// A nested overlay opened while the manual overlay has no shapes yet takes its shapes away
        /// again when it is disposed.
        /// </summary>
        [Fact]
        public void NestedOverlayOnAnEmptyManualOverlayRemovesItsShapes()
        {
            XYZ[] points = { XYZ.Zero, XYZ.BasisX };
            TransparentOverlay.RevitData.manual = true;
            try
            {
                new TransparentOverlay(null, null,
                    new List<TransparentOverlay.ExtraPolygon> { new TransparentOverlay.ExtraPolygon(points, Pens.Red) },
                    new List<TransparentOverlay.ExtraLine> { new TransparentOverlay.ExtraLine(points, Pens.Red) }).Dispose();
                Assert.Empty(TransparentOverlay.ExtraGeometry.polygons);
                Assert.Empty(TransparentOverlay.ExtraGeometry.lines);
            }
            finally
            {
                TransparentOverlay.RevitData.manual = false;
                TransparentOverlay.ExtraGeometry.polygons = null;
                TransparentOverlay.ExtraGeometry.lines = null;
            }
        }
    }
}
