// Stand-in for Revit's API (RevitAPI.dll): document events (Autodesk.Revit.DB.Events).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentChangedEventArgs : EventArgs
    {
        private Document document;
        private List<ElementId> added, deleted, modified;

        internal DocumentChangedEventArgs(Document document, List<ElementId> added, List<ElementId> deleted, List<ElementId> modified)
        {
            this.document = document;
            this.added = added;
            this.deleted = deleted;
            this.modified = modified;
        }

        public Document GetDocument() { return document; }
        /// <summary>
        /// Revit declares these getters as returning ICollection; here they are typed IList and
        /// hand back the very lists given to the constructor.
        /// </summary>
        public IList<ElementId> GetAddedElementIds() { return added; }
        public IList<ElementId> GetDeletedElementIds() { return deleted; }
        public IList<ElementId> GetModifiedElementIds() { return modified; }
    }
}
