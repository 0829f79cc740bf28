// Stand-in for Revit's API (RevitAPI.dll): element filters and the filtered element collector.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter : IDisposable
    {
        private bool inverted;
        internal ElementFilter(bool inverted) { this.inverted = inverted; }
        internal abstract bool Test(Element element);
        internal bool Passes(Element element) { return Test(element) != inverted; }
        public void Dispose() { }

        internal static BoundingBoxXYZ Box(Element e) { return e.get_BoundingBox(null); }
    }

    public abstract class ElementQuickFilter : ElementFilter
    {
        internal ElementQuickFilter(bool inverted) : base(inverted) { }
    }

    public abstract class ElementSlowFilter : ElementFilter
    {
        internal ElementSlowFilter(bool inverted) : base(inverted) { }
    }

    public class ElementClassFilter : ElementQuickFilter
    {
        private Type type;
        public ElementClassFilter(Type type) : this(type, false) { }
        public ElementClassFilter(Type type, bool inverted) : base(inverted) { this.type = type; }
        internal override bool Test(Element e) { return type.IsInstanceOfType(e); }
    }

    public class ElementCategoryFilter : ElementQuickFilter
    {
        private ElementId categoryId;
        public ElementCategoryFilter(BuiltInCategory category) : this(category, false) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) : base(inverted) { categoryId = new ElementId(category); }
        internal override bool Test(Element e) { return e.Category != null && e.Category.Id == categoryId; }
    }

    public class BoundingBoxContainsPointFilter : ElementQuickFilter
    {
        private XYZ point;
        private double tolerance;
        public BoundingBoxContainsPointFilter(XYZ point, double tolerance, bool inverted) : base(inverted) { this.point = point; this.tolerance = tolerance; }
        internal override bool Test(Element e)
        {
            BoundingBoxXYZ b = Box(e);
            return b != null && point.X >= b.Min.X - tolerance && point.Y >= b.Min.Y - tolerance && point.Z >= b.Min.Z - tolerance
                && point.X <= b.Max.X + tolerance && point.Y <= b.Max.Y + tolerance && point.Z <= b.Max.Z + tolerance;
        }
    }

    public class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        private Outline outline;
        public BoundingBoxIntersectsFilter(Outline outline) : this(outline, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, bool inverted) : base(inverted) { this.outline = outline; }
        internal override bool Test(Element e)
        {
            BoundingBoxXYZ b = Box(e);
            return b != null && b.Min.X <= outline.MaximumPoint.X && outline.MinimumPoint.X <= b.Max.X
                && b.Min.Y <= outline.MaximumPoint.Y && outline.MinimumPoint.Y <= b.Max.Y
                && b.Min.Z <= outline.MaximumPoint.Z && outline.MinimumPoint.Z <= b.Max.Z;
        }
    }

    public class BoundingBoxIsInsideFilter : ElementQuickFilter
    {
        private Outline outline;
        public BoundingBoxIsInsideFilter(Outline outline) : this(outline, false) { }
        public BoundingBoxIsInsideFilter(Outline outline, bool inverted) : base(inverted) { this.outline = outline; }
        internal override bool Test(Element e)
        {
            BoundingBoxXYZ b = Box(e);
            return b != null && b.Min.X >= outline.MinimumPoint.X && b.Min.Y >= outline.MinimumPoint.Y && b.Min.Z >= outline.MinimumPoint.Z
                && b.Max.X <= outline.MaximumPoint.X && b.Max.Y <= outline.MaximumPoint.Y && b.Max.Z <= outline.MaximumPoint.Z;
        }
    }

    public class ElementOwnerViewFilter : ElementQuickFilter
    {
        private ElementId viewId;
        public ElementOwnerViewFilter(ElementId viewId) : this(viewId, false) { }
        public ElementOwnerViewFilter(ElementId viewId, bool inverted) : base(inverted) { this.viewId = viewId; }
        internal override bool Test(Element e) { return e.OwnerViewId == viewId; }
    }

    public class ExclusionFilter : ElementQuickFilter
    {
        private HashSet<ElementId> ids;
        public ExclusionFilter(ICollection<ElementId> idsToExclude) : base(false) { ids = new HashSet<ElementId>(idsToExclude); }
        internal override bool Test(Element e) { return !ids.Contains(e.Id); }
    }

    public class ExtensibleStorageFilter : ElementQuickFilter
    {
        private Guid schemaGuid;
        public ExtensibleStorageFilter(Guid schemaGuid) : base(false) { this.schemaGuid = schemaGuid; }
        internal override bool Test(Element e) { return e.entities.ContainsKey(schemaGuid); }
    }

    public class ElementLevelFilter : ElementQuickFilter
    {
        private ElementId levelId;
        public ElementLevelFilter(ElementId levelId) : this(levelId, false) { }
        public ElementLevelFilter(ElementId levelId, bool inverted) : base(inverted) { this.levelId = levelId; }
        internal override bool Test(Element e) { return e.LevelId == levelId; }
    }

    public class FamilyInstanceFilter : ElementSlowFilter
    {
        private ElementId symbolId;
        public FamilyInstanceFilter(Document document, ElementId familySymbolId) : base(false) { symbolId = familySymbolId; }
        internal override bool Test(Element e) { return e is FamilyInstance && e.GetTypeId() == symbolId; }
    }

    public class FamilySymbolFilter : ElementQuickFilter
    {
        private ElementId familyId;
        public FamilySymbolFilter(ElementId familyId) : base(false) { this.familyId = familyId; }
        internal override bool Test(Element e) { FamilySymbol s = e as FamilySymbol; return s != null && s.Family != null && s.Family.Id == familyId; }
    }

    /// <summary>Intersection by bounding boxes: the stand-in has no exact solid-solid test.</summary>
    public class ElementIntersectsElementFilter : ElementSlowFilter
    {
        private Element element;
        public ElementIntersectsElementFilter(Element element, bool inverted) : base(inverted) { this.element = element; }
        public ElementIntersectsElementFilter(Element element) : this(element, false) { }
        internal override bool Test(Element e)
        {
            BoundingBoxXYZ b = Box(element);
            return e.Id != element.Id && b != null && new BoundingBoxIntersectsFilter(new Outline(b.Min, b.Max)).Passes(e);
        }
    }

    /// <summary>Intersection by bounding boxes: the stand-in has no exact solid-solid test.</summary>
    public class ElementIntersectsSolidFilter : ElementSlowFilter
    {
        private Solid solid;
        public ElementIntersectsSolidFilter(Solid solid, bool inverted) : base(inverted) { this.solid = solid; }
        public ElementIntersectsSolidFilter(Solid solid) : this(solid, false) { }
        internal override bool Test(Element e)
        {
            BoundingBoxXYZ b = new GeometryElement(new GeometryObject[] { solid }).GetBoundingBox();
            return b != null && new BoundingBoxIntersectsFilter(new Outline(b.Min, b.Max)).Passes(e);
        }
    }

    public class ElementParameterFilter : ElementSlowFilter
    {
        private FilterRule rule;
        public ElementParameterFilter(FilterRule rule) : this(rule, false) { }
        public ElementParameterFilter(FilterRule rule, bool inverted) : base(inverted) { this.rule = rule; }
        internal override bool Test(Element e) { return rule.Test(e); }
    }

    public class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) : base(filter1, filter2) { }
        internal override bool Test(Element e) { return filters.All(f => f.Passes(e)); }
    }

    public class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) : base(filter1, filter2) { }
        internal override bool Test(Element e) { return filters.Any(f => f.Passes(e)); }
    }

    public abstract class ElementLogicalFilter : ElementFilter
    {
        internal List<ElementFilter> filters;
        internal ElementLogicalFilter(ElementFilter filter1, ElementFilter filter2) : base(false) { filters = new List<ElementFilter> { filter1, filter2 }; }
    }

    public class ParameterValueProvider
    {
        private ElementId parameterId;
        public ParameterValueProvider(ElementId parameter) { parameterId = parameter; }
        internal Parameter Find(Element e) { return e.parameters.Values.FirstOrDefault(p => p.Id == parameterId); }
    }

    public abstract class FilterRule
    {
        internal FilterRule() { }
        internal abstract bool Test(Element e);
    }

    public abstract class FilterNumericRuleEvaluator
    {
        internal FilterNumericRuleEvaluator() { }
        internal abstract bool Evaluate(double value, double rule, double epsilon);
    }
    public class FilterNumericGreater : FilterNumericRuleEvaluator { internal override bool Evaluate(double v, double r, double eps) { return v > r + eps; } }
    public class FilterNumericGreaterOrEqual : FilterNumericRuleEvaluator { internal override bool Evaluate(double v, double r, double eps) { return v >= r - eps; } }
    public class FilterNumericEquals : FilterNumericRuleEvaluator { internal override bool Evaluate(double v, double r, double eps) { return Math.Abs(v - r) <= eps; } }
    public class FilterNumericLess : FilterNumericRuleEvaluator { internal override bool Evaluate(double v, double r, double eps) { return v < r - eps; } }
    public class FilterNumericLessOrEqual : FilterNumericRuleEvaluator { internal override bool Evaluate(double v, double r, double eps) { return v <= r + eps; } }

    public abstract class FilterStringRuleEvaluator
    {
        internal FilterStringRuleEvaluator() { }
        internal abstract bool Evaluate(string value, string rule);
    }
    public class FilterStringContains : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r) { return v.Contains(r); } }
    public class FilterStringBeginsWith : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r) { return v.StartsWith(r, StringComparison.Ordinal); } }
    public class FilterStringEndsWith : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r) { return v.EndsWith(r, StringComparison.Ordinal); } }
    public class FilterStringEquals : FilterStringRuleEvaluator { internal override bool Evaluate(string v, string r) { return v == r; } }

    public class FilterDoubleRule : FilterRule
    {
        private ParameterValueProvider provider;
        private FilterNumericRuleEvaluator evaluator;
        private double ruleValue, epsilon;
        public FilterDoubleRule(ParameterValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, double ruleValue, double epsilon)
        {
            provider = valueProvider;
            this.evaluator = evaluator;
            this.ruleValue = ruleValue;
            this.epsilon = epsilon;
        }
        internal override bool Test(Element e)
        {
            Parameter p = provider.Find(e);
            return p != null && (p.StorageType == StorageType.Double || p.StorageType == StorageType.Integer) && evaluator.Evaluate(p.AsDouble(), ruleValue, epsilon);
        }
    }

    public class FilterStringRule : FilterRule
    {
        private ParameterValueProvider provider;
        private FilterStringRuleEvaluator evaluator;
        private string ruleString;
        private bool caseSensitive;
        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString, bool caseSensitive)
        {
            provider = valueProvider;
            this.evaluator = evaluator;
            this.ruleString = ruleString;
            this.caseSensitive = caseSensitive;
        }
        internal override bool Test(Element e)
        {
            Parameter p = provider.Find(e);
            if (p == null || p.StorageType != StorageType.String || p.AsString() == null) return false;
            return caseSensitive ? evaluator.Evaluate(p.AsString(), ruleString) : evaluator.Evaluate(p.AsString().ToUpperInvariant(), ruleString.ToUpperInvariant());
        }
    }

    public class FilteredElementIdIterator : IEnumerator<ElementId>
    {
        private List<ElementId> ids;
        private int index = -1;
        internal FilteredElementIdIterator(List<ElementId> ids) { this.ids = ids; }
        public ElementId Current { get { return ids[index]; } }
        object System.Collections.IEnumerator.Current { get { return Current; } }
        public bool MoveNext() { return ++index < ids.Count; }
        public void Reset() { index = -1; }
        public void Dispose() { }
    }

    /// <summary>
    /// Holds the filters passed so far; every query walks the document's elements (or the given ids) anew.
    /// Like Revit's, each filter call narrows this collector and returns it.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private Document document;
        private ICollection<ElementId> ids;
        private List<ElementFilter> filters = new List<ElementFilter>();

        public FilteredElementCollector(Document document) { this.document = document; }
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            if (elementIds.Count == 0)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The input elementIds is empty.");
            this.document = document;
            ids = elementIds.ToList();
        }

        public FilteredElementCollector OfClass(Type type) { return WherePasses(new ElementClassFilter(type)); }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { return WherePasses(new ElementCategoryFilter(category)); }
        public FilteredElementCollector WherePasses(ElementFilter filter) { filters.Add(filter); return this; }

        private IEnumerable<Element> Query()
        {
            IEnumerable<Element> source = ids == null ? document.elements.Values.ToList() : ids.Select(id => document.GetElement(id)).Where(e => e != null).ToList();
            return source.Where(e => filters.All(f => f.Passes(e)));
        }

        public Element FirstElement() { return Query().FirstOrDefault(); }
        public FilteredElementIdIterator GetElementIdIterator() { return new FilteredElementIdIterator(Query().Select(e => e.Id).ToList()); }
        public IEnumerator<Element> GetEnumerator() { return Query().GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public void Dispose() { }
    }
}
