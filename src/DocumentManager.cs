/*
 * Keeps a static reference to the document of the most recently activated view, refreshed by the
 * ViewActivated handler that Init registers; getActive returns null until that has happened once.
 */
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace PlateDraw_Pxml
{
    public class DocumentManager
    {
        private static Document activeDocument;

        public static Document getActive()
        {
            return activeDocument;
        }

        public static void Init(UIControlledApplication app)
        {
            app.ViewActivated += OnViewActivated;
        }

        private static void OnViewActivated(object sender, ViewActivatedEventArgs e)
        {
            activeDocument = e.CurrentActiveView.Document;
        }
    }
}
