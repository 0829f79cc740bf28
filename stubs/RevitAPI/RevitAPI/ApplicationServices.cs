// Stand-in for Revit's API (RevitAPI.dll): the application objects (Autodesk.Revit.ApplicationServices).
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>The application as the add-in sees it at start-up.</summary>
    public class ControlledApplication
    {
        public ControlledApplication(string versionNumber) { VersionNumber = versionNumber; }
        public string VersionNumber { get; }
    }

    public class Application
    {
        internal List<Document> documents = new List<Document>();

        public Application(string versionNumber)
        {
            VersionNumber = versionNumber;
            Create = new Autodesk.Revit.Creation.Application();
        }

        public string VersionNumber { get; }
        public Autodesk.Revit.Creation.Application Create { get; }

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        internal void RaiseDocumentChanged(DocumentChangedEventArgs e)
        {
            if (DocumentChanged != null)
                DocumentChanged(this, e);
        }

        /// <summary>Reads a model file (see ModelFile for its format).</summary>
        public Document OpenDocumentFile(string modelPath)
        {
            Document d = ModelFile.Read(this, modelPath);
            documents.Add(d);
            return d;
        }
    }
}
