// Stand-in for Revit's API (RevitAPIUI.dll): the user's selection (Autodesk.Revit.UI.Selection).
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>
    /// Nothing is selected, and with no user to pick, every pick is cancelled, as when the user
    /// presses Escape.
    /// </summary>
    public class Selection
    {
        internal Selection() { }

        public IList<ElementId> GetElementIds() { return new List<ElementId>(); }

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
        }

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
        }

        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter)
        {
            throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
        }
    }
}
