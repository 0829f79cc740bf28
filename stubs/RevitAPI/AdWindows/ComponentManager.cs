// Stand-in for Revit's AdWindows.dll: the handle of the main window (no window here).
using System;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static IntPtr ApplicationWindow { get { return IntPtr.Zero; } }
    }
}
