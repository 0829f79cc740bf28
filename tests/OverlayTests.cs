using System;
using System.Reflection;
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
    }
}
