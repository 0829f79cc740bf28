/*
 * Collects floors and walls as HostObject in four ways: one pick, several picks, a rectangle drawn
 * in the view, or every matching element of the model. Each method appends to the list it is
 * given, creates one when that list is null, and returns it. Calls can therefore be chained to
 * build one combined selection.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace PlateDraw_Pxml
{
    public partial class Util
    {
        public static partial class HostSelector
        {
            public enum Mode { Single, Model, Multiple, Window, Level, Selection }

            /// <summary>
            /// Elements that are not HostObject are skipped without notice. Duplicates are kept:
            /// adding the whole model and then picking a wall puts that wall in the list twice.
            /// </summary>
            static List<HostObject> addHost(List<HostObject> selectedElements, Element element)
            {
                if (selectedElements == null) selectedElements = new List<HostObject>(256);
                HostObject host = element as HostObject;
                if (host != null) selectedElements.Add(host);
                return selectedElements;
            }

            /// <summary>Lets the user pick one floor or wall.</summary>
            public static List<HostObject> selectObject(UIDocument uiDocument, string prompt, bool includeFloors, bool includeWalls, List<HostObject> selectedElements)
            {
                // PickObject blocks until the user picks. If the user presses Escape, Revit throws
                // OperationCanceledException, which this method does not catch.
                Reference reference = uiDocument.Selection.PickObject(ObjectType.Element, new PickFilter(includeFloors, includeWalls, false), prompt);
                return addHost(selectedElements, uiDocument.Document.GetElement(reference));
            }

            /// <summary>All floors and/or walls of the model.</summary>
            public static List<HostObject> selectModel(Document document, bool includeFloors, bool includeWalls, List<HostObject> selectedElements)
            {
                if (selectedElements == null) selectedElements = new List<HostObject>(256);
                // The predicate keeps a Floor only when includeFloors is set and a Wall only when
                // includeWalls is set. Other host types, such as roofs, never pass, and with both
                // flags false nothing is added.
                selectedElements.AddRange(Filter.classType<HostObject>(document).getList(
                    (i) => (includeFloors && i is Floor) || (includeWalls && i is Wall)));
                return selectedElements;
            }

            /// <summary>Lets the user pick several floors or walls.</summary>
            public static List<HostObject> selectMultipleObjects(UIDocument uiDocument, string prompt, bool includeFloors, bool includeWalls, List<HostObject> selectedElements)
            {
                if (selectedElements == null) selectedElements = new List<HostObject>(256);
                foreach (Reference reference in uiDocument.Selection.PickObjects(ObjectType.Element, new PickFilter(includeFloors, includeWalls, false), prompt))
                    addHost(selectedElements, uiDocument.Document.GetElement(reference));
                return selectedElements;
            }

            /// <summary>Lets the user draw a window; the floors or walls in it are taken.</summary>
            public static List<HostObject> selectWindow(UIDocument uiDocument, bool includeFloors, bool includeWalls, List<HostObject> selectedElements)
            {
                if (selectedElements == null) selectedElements = new List<HostObject>(256);
                // The rectangle pick returns elements directly, so no GetElement lookup is needed.
                foreach (Element element in uiDocument.Selection.PickElementsByRectangle(new PickFilter(includeFloors, includeWalls, false)))
                    addHost(selectedElements, element);
                return selectedElements;
            }
        }
    }
}
