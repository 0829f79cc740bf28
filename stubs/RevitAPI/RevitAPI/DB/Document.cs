// Stand-in for Revit's API (RevitAPI.dll): the document, holding the elements of one model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class SaveAsOptions
    {
        public SaveAsOptions() { }
        public int MaximumBackups { get; set; } = 20;
        public bool OverwriteExistingFile { get; set; }
    }

    public class Document
    {
        internal SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        internal int nextId = 1;
        internal ElementId activeViewId = ElementId.InvalidElementId;
        internal Transaction openTransaction;
        /// <summary>Deleted since the last regeneration: as in Revit, walls keep their openings until then.</summary>
        internal List<Element> unregenerated = new List<Element>();

        internal Document(Application application, bool isFamilyDocument)
        {
            Application = application;
            IsFamilyDocument = isFamilyDocument;
            Settings = new Settings(this);
            Create = new Autodesk.Revit.Creation.Document(this);
            FamilyCreate = new FamilyItemFactory(this);
            if (isFamilyDocument)
                FamilyManager = new FamilyManager();
            PathName = "";
            Title = "Project1";
        }

        public Application Application { get; }
        public string PathName { get; internal set; }
        public string Title { get; internal set; }
        public bool IsFamilyDocument { get; }
        internal bool IsModified { get; set; }
        public View ActiveView { get { return GetElement(activeViewId) as View; } }
        public Settings Settings { get; }
        public Autodesk.Revit.Creation.Document Create { get; }
        public FamilyItemFactory FamilyCreate { get; }
        public FamilyManager FamilyManager { get; }
        public Family OwnerFamily { get; internal set; }

        internal T AddElement<T>(T element) where T : Element
        {
            if (element.Id == null)
                element.Id = new ElementId(nextId);
            nextId = Math.Max(nextId, element.Id.IntegerValue + 1);
            element.Document = this;
            elements[element.Id.IntegerValue] = element;
            IsModified = true;
            return element;
        }

        public Element GetElement(ElementId id)
        {
            Element e;
            return id != null && elements.TryGetValue(id.IntegerValue, out e) ? e : null;
        }

        /// <summary>The stand-in hands out no references (nothing is picked or hit).</summary>
        public Element GetElement(Reference reference) { return null; }

        /// <summary>Deletes the element and, in turn, every element hosted by it; returns all their ids.</summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            // Nothing here asks for an open transaction, unlike Revit, which throws when a
            // document is changed outside one.
            List<ElementId> deleted = new List<ElementId>();
            DeleteWithDependents(elementId, deleted);
            if (deleted.Count > 0)
                IsModified = true;
            return deleted;
        }

        private void DeleteWithDependents(ElementId id, List<ElementId> deleted)
        {
            Element gone;
            if (!elements.TryGetValue(id.IntegerValue, out gone))
                return;
            elements.Remove(id.IntegerValue);
            unregenerated.Add(gone);
            deleted.Add(id);
            foreach (Element e in elements.Values.ToList())
            {
                FamilyInstance fi = e as FamilyInstance;
                Rebar rebar = e as Rebar;
                if ((fi != null && (fi.hostId == id || fi.superComponentId == id)) || (rebar != null && rebar.GetHostId() == id))
                    DeleteWithDependents(e.Id, deleted);
            }
        }

        public void Regenerate() { unregenerated.Clear(); }

        public void SaveAs(string filepath, SaveAsOptions options)
        {
            ModelFile.Write(this, filepath);
            SetPath(filepath);
            IsModified = false;
        }

        public void Save()
        {
            if (PathName == "")
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has never been saved.");
            ModelFile.Write(this, PathName);
            IsModified = false;
        }

        internal void SetPath(string filepath)
        {
            PathName = filepath;
            Title = Path.GetFileNameWithoutExtension(filepath);
        }

        /// <summary>Saves a changed document that has a file, as Revit does.</summary>
        public bool Close()
        {
            // This stub never refuses, while Revit throws when asked to close the active document.
            if (IsModified && PathName != "")
                Save();
            if (Application != null)
                Application.documents.Remove(this);
            return true;
        }

        /// <summary>Loads a family from a file: the family takes the file's name and gets one type of that name.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            if (!File.Exists(filename))
                return false;
            string name = Path.GetFileNameWithoutExtension(filename);
            if (elements.Values.OfType<Family>().Any(f => f.Name == name))
                return false;
            family = AddElement(new Family(this) { Name = name });
            // Every family loaded from a file gets the Generic Model category and one type, unlike
            // Revit, which takes category and types from the file.
            family.FamilyCategoryId = new ElementId(BuiltInCategory.OST_GenericModel);
            AddElement(new FamilySymbol(this) { Name = name, Family = family });
            return true;
        }

        /// <summary>Loads the family edited in familyDocument into this document (replacing one of the same name).</summary>
        public Family LoadFamily(Document familyDocument, IFamilyLoadOptions familyLoadOptions)
        {
            // The load options are never consulted, unlike Revit, which calls them when a family
            // of that name is already in the document.
            Family source = familyDocument.OwnerFamily;
            Family family = elements.Values.OfType<Family>().FirstOrDefault(f => f.Name == source.Name);
            if (family == null)
            {
                family = AddElement(new Family(this) { Name = source.Name });
                family.FamilyCategoryId = source.FamilyCategoryId;
            }
            foreach (FamilyType t in familyDocument.FamilyManager.Types.items)
                if (!elements.Values.OfType<FamilySymbol>().Any(s => s.Family == family && s.Name == t.Name))
                    AddElement(new FamilySymbol(this) { Name = t.Name, Family = family });
            return family;
        }

        /// <summary>Opens a family document for the family; its types are the family's symbols.</summary>
        public Document EditFamily(Family family)
        {
            // The new family document holds only the family and its type names, without geometry
            // or parameters, unlike the full family Revit opens.
            Document d = new Document(Application, true);
            d.OwnerFamily = d.AddElement(new Family(d) { Name = family.Name });
            d.OwnerFamily.FamilyCategoryId = family.FamilyCategoryId;
            d.SetPath(family.Name + ".rfa");
            foreach (ElementId id in family.GetFamilySymbolIds())
                d.FamilyManager.NewType(GetElement(id).Name);
            if (Application != null)
                Application.documents.Add(d);
            return d;
        }

        internal Dictionary<int, Element> Snapshot() { return new Dictionary<int, Element>(elements); }

        internal void Restore(Dictionary<int, Element> snapshot)
        {
            elements = new SortedDictionary<int, Element>(snapshot);
            Regenerate();
        }
    }
}
