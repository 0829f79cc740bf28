// Stand-in for Revit's API (RevitAPIUI.dll): user interface events (Autodesk.Revit.UI.Events).
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : EventArgs
    {
        internal ViewActivatedEventArgs() { }
        public View CurrentActiveView { get; }
    }
}
