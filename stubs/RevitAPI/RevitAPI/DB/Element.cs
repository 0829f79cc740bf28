// Stand-in for Revit's API (RevitAPI.dll): element ids, elements and the element kinds the add-in reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public class ElementId : IComparable<ElementId>
    {
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) { IntegerValue = (int)category; }
        public int IntegerValue { get; }
        public static ElementId InvalidElementId { get { return new ElementId(-1); } }

        public int CompareTo(ElementId other) { return IntegerValue.CompareTo(other.IntegerValue); }
        public override bool Equals(object obj) { ElementId o = obj as ElementId; return o != null && o.IntegerValue == IntegerValue; }
        public override int GetHashCode() { return IntegerValue; }
        public override string ToString() { return IntegerValue.ToString(); }

        public static bool operator ==(ElementId a, ElementId b)
        {
            if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);
            return a.Equals(b);
        }
        public static bool operator !=(ElementId a, ElementId b) { return !(a == b); }
    }

    public class Element
    {
        private string name = "";
        internal Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        internal ParameterMap parameters = new ParameterMap();

        internal Element(Document document) { Document = document; }

        public ElementId Id { get; internal set; }
        public Document Document { get; internal set; }
        /// <summary>False once the element is deleted (true again when the deletion is rolled back).</summary>
        public bool IsValidObject { get { return Document.GetElement(Id) == this; } }
        public virtual string Name { get { return name; } set { name = value; } }
        /// <summary>
        /// Kinds that do not override this have no category here, whereas in Revit walls, views and
        /// most other elements have one.
        /// </summary>
        public virtual Category Category { get { return null; } }
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        public Location Location { get; internal set; }
        internal ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;
        public ParameterMap ParametersMap { get { return parameters; } }

        /// <summary>The assembly that lists this element among its members.</summary>
        public ElementId AssemblyInstanceId
        {
            get
            {
                foreach (Element e in Document.elements.Values)
                {
                    AssemblyInstance a = e as AssemblyInstance;
                    if (a != null && a.memberIds.Contains(Id))
                        return a.Id;
                }
                return ElementId.InvalidElementId;
            }
        }

        internal ElementId typeId = ElementId.InvalidElementId;
        public virtual ElementId GetTypeId() { return typeId; }

        /// <summary>
        /// Null unless a subclass overrides it, whereas Revit gives the geometry of any element
        /// that has some.
        /// </summary>
        public virtual GeometryElement get_Geometry(Options options) { return null; }

        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            // The view argument is ignored and the box comes from the geometry alone, whereas
            // Revit can give a box for a view.
            GeometryElement g = get_Geometry(new Options());
            return g == null ? null : g.GetBoundingBox();
        }

        public Parameter get_Parameter(BuiltInParameter parameter)
        {
            return parameters.Values.FirstOrDefault(p => p.Definition is InternalDefinition && ((InternalDefinition)p.Definition).BuiltInParameter == parameter && parameter != BuiltInParameter.INVALID);
        }

        /// <summary>The first parameter whose definition has this name.</summary>
        public Parameter LookupParameter(string name) { return parameters.Values.FirstOrDefault(p => p.Definition.Name == name); }

        /// <summary>
        /// Always null here, while Revit gives the geometry object the reference points to.
        /// </summary>
        public GeometryObject GetGeometryObjectFromReference(Reference reference) { return null; }

        public Entity GetEntity(Schema schema)
        {
            Entity e;
            return entities.TryGetValue(schema.GUID, out e) ? e.Copy() : new Entity();
        }
        public void SetEntity(Entity entity) { entities[entity.Schema.GUID] = entity.Copy(); }
        public bool DeleteEntity(Schema schema) { return entities.Remove(schema.GUID); }
    }

    public class ElementType : Element
    {
        internal ElementType(Document document) : base(document) { }
    }

    public class ElementSet : IEnumerable<Element>
    {
        /// <summary>
        /// No Insert is offered here, so a set stays empty, unlike Revit's ElementSet.
        /// </summary>
        private List<Element> items = new List<Element>();
        public ElementSet() { }
        public IEnumerator<Element> GetEnumerator() { return items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Color
    {
        /// <summary>
        /// The channel values are dropped, unlike Revit's Color, which keeps Red, Green and Blue.
        /// </summary>
        public Color(byte red, byte green, byte blue) { }
    }

    public enum GraphicsStyleType { Projection, Cut }

    public class GraphicsStyle : Element
    {
        internal GraphicsStyle(Document document) : base(document) { }
    }

    public class Category
    {
        private Dictionary<GraphicsStyleType, GraphicsStyle> styles = new Dictionary<GraphicsStyleType, GraphicsStyle>();
        private Document document;

        internal Category(Document document, string name, ElementId id)
        {
            this.document = document;
            Name = name;
            Id = id;
            SubCategories = new CategoryNameMap();
            LineColor = new Color(0, 0, 0);
        }

        public string Name { get; }
        public ElementId Id { get; }
        public CategoryNameMap SubCategories { get; }
        public Color LineColor { get; set; }
        internal int lineWeight = 1;
        /// <summary>
        /// One weight serves both style types here, whereas Revit keeps separate projection and cut
        /// weights.
        /// </summary>
        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType) { this.lineWeight = lineWeight; }

        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType)
        {
            GraphicsStyle s;
            if (!styles.TryGetValue(graphicsStyleType, out s))
            {
                s = new GraphicsStyle(document);
                s.Name = Name;
                document.AddElement(s);
                styles[graphicsStyleType] = s;
            }
            return s;
        }
    }

    public class CategoryNameMap
    {
        private Dictionary<string, Category> map = new Dictionary<string, Category>();
        public bool Contains(string key) { return map.ContainsKey(key); }
        public Category get_Item(string key) { return map[key]; }
        internal void Insert(Category category) { map[category.Name] = category; }
    }

    public class Categories
    {
        private Document document;
        private Dictionary<BuiltInCategory, Category> map = new Dictionary<BuiltInCategory, Category>();
        private int nextSubId = -3000000;

        internal Categories(Document document) { this.document = document; }

        public Category get_Item(BuiltInCategory category)
        {
            Category c;
            if (!map.TryGetValue(category, out c))
            {
                // The name is the enum name after its four-character prefix, so OST_Floors gives
                // "Floors", while Revit names a category as its interface shows it.
                c = new Category(document, category.ToString().Substring(4), new ElementId(category));
                map[category] = c;
            }
            return c;
        }

        public Category NewSubcategory(Category parentCategory, string name)
        {
            // A name already used replaces the earlier subcategory here, where Revit throws.
            Category c = new Category(document, name, new ElementId(nextSubId--));
            parentCategory.SubCategories.Insert(c);
            return c;
        }
    }

    public class Settings
    {
        internal Settings(Document document) { Categories = new Categories(document); }
        public Categories Categories { get; }
    }

    public class Location
    {
        internal Location() { }
        public virtual bool Rotate(Line axis, double angle) { return false; }
    }

    public class LocationCurve : Location
    {
        internal LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; set; }

        public override bool Rotate(Line axis, double angle)
        {
            Curve = Curve.CreateTransformed(RotationAbout(axis, angle));
            return true;
        }

        internal static Transform RotationAbout(Line axis, double angle)
        {
            XYZ p = axis.Origin;
            Transform r = Transform.CreateRotation(axis.Direction, angle);
            r.Origin = p - r.OfPoint(p);
            return r;
        }
    }

    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point, double rotation) { Point = point; Rotation = rotation; }
        public XYZ Point { get; set; }
        internal double Rotation { get; set; }

        public override bool Rotate(Line axis, double angle)
        {
            Point = LocationCurve.RotationAbout(axis, angle).OfPoint(Point);
            Rotation += angle;
            return true;
        }
    }

    public class Level : Element
    {
        internal Level(Document document) : base(document) { }
        public double Elevation { get; set; }
        /// <summary>
        /// Same as Elevation here, while in Revit it is measured from the project base point and
        /// can differ.
        /// </summary>
        public double ProjectElevation { get { return Elevation; } }
        public override Category Category { get { return Document.Settings.Categories.get_Item(BuiltInCategory.OST_Levels); } }
    }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width) { Width = width; }
        public double Width { get; set; }
    }

    public class CompoundStructure
    {
        private List<CompoundStructureLayer> layers;
        internal CompoundStructure(IEnumerable<double> widths) { layers = widths.Select(w => new CompoundStructureLayer(w)).ToList(); }
        public IList<CompoundStructureLayer> GetLayers() { return layers.ToList(); }
        internal double GetWidth() { return layers.Sum(l => l.Width); }
    }

    public class HostObjAttributes : ElementType
    {
        internal CompoundStructure compoundStructure;
        internal HostObjAttributes(Document document) : base(document) { }
        public CompoundStructure GetCompoundStructure() { return compoundStructure; }
    }

    public class WallType : HostObjAttributes
    {
        internal WallType(Document document) : base(document) { }
        internal double Width { get { return compoundStructure == null ? 0 : compoundStructure.GetWidth(); } }
    }

    public class HostObject : Element
    {
        internal HostObject(Document document) : base(document) { }
    }

    public class Floor : HostObject
    {
        internal Floor(Document document) : base(document) { }
        public double SpanDirectionAngle { get; internal set; }
        public override Category Category { get { return Document.Settings.Categories.get_Item(BuiltInCategory.OST_Floors); } }
    }

    public class AssemblyInstance : Element
    {
        internal List<ElementId> memberIds = new List<ElementId>();
        internal AssemblyInstance(Document document) : base(document) { }

        /// <summary>Members still in the document.</summary>
        public ICollection<ElementId> GetMemberIds()
        {
            return memberIds.Where(id => Document.GetElement(id) != null).ToList();
        }
    }

    public class Family : Element
    {
        internal Family(Document document) : base(document) { }
        public ElementId FamilyCategoryId { get; internal set; } = ElementId.InvalidElementId;
        public ISet<ElementId> GetFamilySymbolIds()
        {
            return new HashSet<ElementId>(Document.elements.Values.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
        }
    }

    public class FamilySymbol : ElementType
    {
        internal FamilySymbol(Document document) : base(document) { }
        public Family Family { get; internal set; }
        public string FamilyName { get { return Family == null ? "" : Family.Name; } }
        /// <summary>
        /// Every symbol starts active here, so Activate changes nothing, while in Revit a loaded
        /// symbol can be inactive and must be activated before an instance is placed.
        /// </summary>
        public bool IsActive { get; private set; } = true;
        public void Activate() { IsActive = true; }
        public override Category Category { get { return Family == null ? null : Document.Settings.Categories.get_Item((BuiltInCategory)Family.FamilyCategoryId.IntegerValue); } }
    }

    public class FamilyInstance : Element
    {
        internal FamilyInstance(Document document) : base(document) { }
        internal ElementId hostId = ElementId.InvalidElementId;
        internal ElementId superComponentId = ElementId.InvalidElementId;
        /// <summary>The through-opening an insert cuts in its host wall: width, height and sill above the wall's base (0 when none).</summary>
        internal double openingWidth, openingHeight, openingSill;

        public FamilySymbol Symbol
        {
            get { return Document.GetElement(typeId) as FamilySymbol; }
            set { typeId = value.Id; }
        }
        public override string Name { get { return Symbol != null ? Symbol.Name : base.Name; } set { base.Name = value; } }
        public Element Host { get { return Document.GetElement(hostId); } }
        public Element SuperComponent { get { return Document.GetElement(superComponentId); } }
        public override Category Category { get { return Symbol == null ? null : Symbol.Category; } }

        /// <summary>The placement: origin at the location point, X axis turned by its rotation about Z.</summary>
        public Transform GetTransform()
        {
            // Only the location point and its turn about Z shape the transform, and flips,
            // mirroring and tilted host faces, which Revit includes, play no part.
            LocationPoint lp = Location as LocationPoint;
            Transform t = Transform.CreateRotation(XYZ.BasisZ, lp == null ? 0 : lp.Rotation);
            t.Origin = lp == null ? XYZ.Zero : lp.Point;
            return t;
        }
    }

    public class SketchPlane : Element
    {
        internal SketchPlane(Document document, Plane plane) : base(document) { this.plane = plane; }
        internal Plane plane;

        public static SketchPlane Create(Document document, Plane plane)
        {
            SketchPlane s = new SketchPlane(document, plane);
            document.AddElement(s);
            return s;
        }
    }

    public class Sketch : Element
    {
        internal Sketch(Document document) : base(document) { Profile = new CurveArrArray(); }
        public CurveArrArray Profile { get; }
    }

    public class CurveElement : Element
    {
        internal CurveElement(Document document) : base(document) { }
        internal Curve GeometryCurve { get; set; }
        public Element LineStyle { get; set; }
    }

    public class ModelCurve : CurveElement
    {
        internal ModelCurve(Document document) : base(document) { }
        public override Category Category { get { return Document.Settings.Categories.get_Item(BuiltInCategory.OST_Lines); } }
    }

    public enum ViewFamily { Invalid, ThreeDimensional }

    public class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(Document document) : base(document) { }
        public ViewFamily ViewFamily { get; internal set; }
    }

    public class View : Element
    {
        internal View(Document document) : base(document) { }
        public XYZ ViewDirection { get; internal set; } = XYZ.BasisZ;
        public XYZ RightDirection { get; internal set; } = XYZ.BasisX;
        public XYZ UpDirection { get; internal set; } = XYZ.BasisY;
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public bool IsTemplate { get; internal set; }
        internal ElementId genLevelId = ElementId.InvalidElementId;
        public Level GenLevel { get { return Document.GetElement(genLevelId) as Level; } }
        internal ElementId sketchPlaneId = ElementId.InvalidElementId;
        public SketchPlane SketchPlane
        {
            get { return Document.GetElement(sketchPlaneId) as SketchPlane; }
            set { sketchPlaneId = value == null ? ElementId.InvalidElementId : value.Id; }
        }
        internal bool workPlaneVisible;
        public void ShowActiveWorkPlane() { workPlaneVisible = true; }
        public void HideActiveWorkPlane() { workPlaneVisible = false; }
    }

    public class View3D : View
    {
        internal View3D(Document document) : base(document) { }

        public static View3D CreatePerspective(Document document, ElementId viewFamilyTypeId)
        {
            // The view family type is not checked and no camera is set, whereas Revit throws for a
            // type that is not three-dimensional.
            View3D v = new View3D(document);
            v.typeId = viewFamilyTypeId;
            v.Name = "{3D}";
            document.AddElement(v);
            return v;
        }
    }
}
