/*
 * Builds Revit element queries as chains of filters on a single FilteredElementCollector. Static
 * entry points start a collector restricted by document, class, category or an explicit id list
 * and wrap it in Result<T>, which offers QuickFilter and SlowFilter helpers plus methods that read
 * the matches. Each helper adds one Revit filter with WherePasses, which narrows the collector
 * itself, so later filters narrow earlier ones. clone copies the current matches into an
 * independent collector, and Dispose releases the collector, after which the Result can no longer
 * be read.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PlateDraw_Pxml
{
    public class Filter
    {
        /// <summary>
        /// Wraps a collector whose elements are treated as T. The reading methods cast every
        /// element to T, so the collector must yield only T or its subclasses; the static factories
        /// ensure this with OfClass, or by using Element as T.
        /// </summary>
        public class Result<T> : IDisposable where T : Element
        {
            /// <summary>
            /// Adds quick filters, which Revit evaluates from element records without opening full
            /// elements. Each method applies one filter to the held collector and wraps it in a new
            /// Result&lt;T&gt; whose helpers work on that same collector.
            /// </summary>
            public class QuickFilters : IDisposable
            {
                private FilteredElementCollector collector;

                /// <summary>
                /// Only the reference is dropped here; the collector itself is disposed through
                /// Result.Dispose.
                /// </summary>
                public void Dispose()
                {
                    collector = null;
                }

                public QuickFilters(FilteredElementCollector collector)
                {
                    this.collector = collector;
                }

                public Result<T> element_boundingbox_inside_intersect(Outline outline)
                {
                    // An element passes only if its bounding box both intersects the outline and
                    // lies inside it, the two filters being joined with a logical AND.
                    BoundingBoxIntersectsFilter intersectsFilter = new BoundingBoxIntersectsFilter(outline);
                    BoundingBoxIsInsideFilter insideFilter = new BoundingBoxIsInsideFilter(outline);
                    LogicalAndFilter bothFilter = new LogicalAndFilter(intersectsFilter, insideFilter);
                    collector = collector.WherePasses(bothFilter);
                    return new Result<T>(collector);
                }

                public Result<T> element_boundingbox_intersect(Outline outline)
                {
                    BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(outline);
                    collector = collector.WherePasses(filter);
                    return new Result<T>(collector);
                }

                public Result<T> element_boundingbox_inside(Outline outline)
                {
                    BoundingBoxIsInsideFilter filter = new BoundingBoxIsInsideFilter(outline);
                    collector = collector.WherePasses(filter);
                    return new Result<T>(collector);
                }

                /// <summary>
                /// tolerance is given in millimetres and converted to feet, Revit's internal length
                /// unit, so the default 0.1 becomes about 0.000328 ft. The final false leaves the
                /// filter uninverted, so only boxes containing the point pass.
                /// </summary>
                public Result<T> element_boundingbox_point_inside(XYZ point, double tolerance = 0.1)
                {
                    BoundingBoxContainsPointFilter filter = new BoundingBoxContainsPointFilter(point, tolerance / 304.8, false);
                    collector = collector.WherePasses(filter);
                    return new Result<T>(collector);
                }

                public Result<T> element_owner_view(View view)
                {
                    // Keeps only view-specific elements owned by the given view.
                    ElementOwnerViewFilter filter = new ElementOwnerViewFilter(view.Id);
                    collector = collector.WherePasses(filter);
                    return new Result<T>(collector);
                }

                public Result<T> element_exclude_elementids(List<ElementId> excludeList)
                {
                    ExclusionFilter filter = new ExclusionFilter(excludeList);
                    collector = collector.WherePasses(filter);
                    return new Result<T>(collector);
                }

                public Result<T> extensiblestorage_schema(Guid schema)
                {
                    // Keeps elements that carry extensible storage data of the schema with this
                    // GUID.
                    ExtensibleStorageFilter filter = new ExtensibleStorageFilter(schema);
                    collector = collector.WherePasses(filter);
                    return new Result<T>(collector);
                }
            }

            /// <summary>
            /// Adds slow filters, which Revit applies by opening each candidate element. Unlike
            /// QuickFilters, every method returns the Result passed to the constructor, so calls
            /// chain back to that same Result instead of making a new one.
            /// </summary>
            public class SlowFilters<S> : IDisposable where S : Element
            {
                private FilteredElementCollector collector;

                private Result<S> result;

                public void Dispose()
                {
                    collector = null;
                }

                /// <summary>
                /// result is the owning Result and collector the one it wraps; matches are read
                /// through result, so the narrowing done here shows there because both refer to one
                /// collector object.
                /// </summary>
                public SlowFilters(Result<S> result, FilteredElementCollector collector)
                {
                    this.result = result;
                    this.collector = collector;
                }

                public Result<S> element_level(Level level)
                {
                    ElementLevelFilter filter = new ElementLevelFilter(level.Id);
                    collector = collector.WherePasses(filter);
                    return result;
                }

                public Result<S> family(Document document, FamilySymbol symbol)
                {
                    // Keeps instances of the given family type in document.
                    FamilyInstanceFilter filter = new FamilyInstanceFilter(document, symbol.Id);
                    collector = collector.WherePasses(filter);
                    return result;
                }

                public Result<S> familysymbol(Family family)
                {
                    // Keeps family types that belong to the given family.
                    FamilySymbolFilter filter = new FamilySymbolFilter(family.Id);
                    collector = collector.WherePasses(filter);
                    return result;
                }

                public Result<S> intersect_element(Element element, bool invert = false)
                {
                    // With invert true, elements that do not intersect the given element are kept
                    // instead of those that do.
                    ElementIntersectsElementFilter filter = new ElementIntersectsElementFilter(element, invert);
                    collector = collector.WherePasses(filter);
                    return result;
                }

                public Result<S> intersect_solid(Solid solid, bool invert = false)
                {
                    ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(solid, invert);
                    collector = collector.WherePasses(filter);
                    return result;
                }

                /// <summary>
                /// Adds a string rule keyed on the parameter's id. A parameter not stored as a
                /// string returns result unchanged, and any exception thrown while building or
                /// applying the filter is discarded, leaving the collector without this filter.
                /// </summary>
                public Result<S> parameter_rule_evaluator(Parameter parameter, FilterStringRuleEvaluator evaluator, string value, bool caseSensitive)
                {
                    try
                    {
                        if (parameter.StorageType != StorageType.String)
                        {
                            return result;
                        }
                        ParameterValueProvider valueProvider = new ParameterValueProvider(parameter.Id);
                        FilterStringRule rule = new FilterStringRule(valueProvider, evaluator, value, caseSensitive);
                        ElementParameterFilter filter = new ElementParameterFilter(rule);
                        collector = collector.WherePasses(filter);
                    }
                    catch (Exception)
                    {
                    }
                    return result;
                }

                /// <summary>
                /// Adds a numeric rule that compares the parameter's value as a double within a
                /// tolerance of 1E-06. A parameter stored as neither double nor integer returns
                /// result unchanged, and any exception is discarded, leaving the collector without
                /// this filter.
                /// </summary>
                public Result<S> parameter_rule_evaluator(Parameter parameter, FilterNumericRuleEvaluator evaluator, double value)
                {
                    try
                    {
                        if (parameter.StorageType != StorageType.Double && parameter.StorageType != StorageType.Integer)
                        {
                            return result;
                        }
                        // A length is given in millimetres, for example 304.8 becomes 1.0 ft; every
                        // other type is compared in Revit's internal units.
                        if (parameter.Definition.ParameterType == ParameterType.Length)
                        {
                            value /= 304.8;
                        }
                        ParameterValueProvider valueProvider = new ParameterValueProvider(parameter.Id);
                        FilterDoubleRule rule = new FilterDoubleRule(valueProvider, evaluator, value, 1E-06);
                        ElementParameterFilter filter = new ElementParameterFilter(rule);

                        collector = collector.WherePasses(filter);
                    }
                    catch (Exception)
                    {
                    }
                    return result;
                }

                /// <summary>
                /// These wrappers only pick the evaluator and forward to parameter_rule_evaluator;
                /// its return value is the same result object, so it is ignored and result is
                /// returned directly.
                /// </summary>
                public Result<S> parameter_greater(Parameter parameter, double value)
                {
                    parameter_rule_evaluator(parameter, new FilterNumericGreater(), value);
                    return result;
                }

                public Result<S> parameter_greater_equal(Parameter parameter, double value)
                {
                    parameter_rule_evaluator(parameter, new FilterNumericGreaterOrEqual(), value);
                    return result;
                }

                public Result<S> parameter_equal(Parameter parameter, double value)
                {
                    parameter_rule_evaluator(parameter, new FilterNumericEquals(), value);
                    return result;
                }

                public Result<S> parameter_less(Parameter parameter, double value)
                {
                    parameter_rule_evaluator(parameter, new FilterNumericLess(), value);
                    return result;
                }

                public Result<S> parameter_less_equal(Parameter parameter, double value)
                {
                    parameter_rule_evaluator(parameter, new FilterNumericLessOrEqual(), value);
                    return result;
                }

                /// <summary>
                /// String comparisons default to case-insensitive, and the rule is skipped for
                /// parameters not stored as strings.
                /// </summary>
                public Result<S> parameter_contains(Parameter parameter, string value, bool caseSensitive = false)
                {
                    parameter_rule_evaluator(parameter, new FilterStringContains(), value, caseSensitive);
                    return result;
                }

                public Result<S> parameter_begins_with(Parameter parameter, string value, bool caseSensitive = false)
                {
                    parameter_rule_evaluator(parameter, new FilterStringBeginsWith(), value, caseSensitive);
                    return result;
                }

                public Result<S> parameter_ends_with(Parameter parameter, string value, bool caseSensitive = false)
                {
                    parameter_rule_evaluator(parameter, new FilterStringEndsWith(), value, caseSensitive);
                    return result;
                }

                /// <summary>
                /// The argument type chooses the overload: a string value gives a string rule here,
                /// while a double value goes to the numeric equality above.
                /// </summary>
                public Result<S> parameter_equal(Parameter parameter, string value, bool caseSensitive = false)
                {
                    parameter_rule_evaluator(parameter, new FilterStringEquals(), value, caseSensitive);
                    return result;
                }
            }

            /// <summary>
            /// Hidden from debugger variable windows; the collector is reached through
            /// getInternalCollector.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private FilteredElementCollector collector;

            /// <summary>
            /// Both helpers are created in the constructor over this same collector, so a filter
            /// applied through either one narrows what this Result returns.
            /// </summary>
            public SlowFilters<T> SlowFilter;

            public QuickFilters QuickFilter;

            public FilteredElementCollector getInternalCollector()
            {
                return collector;
            }

            public Result(FilteredElementCollector collector)
            {
                this.collector = collector;
                SlowFilter = new SlowFilters<T>(this, collector);
                QuickFilter = new QuickFilters(collector);
            }

            /// <summary>
            /// Snapshots the current matches into an id list and builds a new collector from it,
            /// restricted to class T, so filters later added to the copy leave this Result
            /// untouched. The list starts at capacity and gains grow slots once, when the count
            /// reaches capacity; past that, List&lt;T&gt; grows by itself. With the defaults, the
            /// 256th id raises the capacity to 512.
            /// </summary>
            public Result<T> clone(Document document, int capacity = 256, int grow = 256)
            {
                List<ElementId> list = new List<ElementId>(capacity);
                list.Capacity = capacity;
                FilteredElementIdIterator elementIdIterator = collector.GetElementIdIterator();
                elementIdIterator.Reset();
                int count = 0;
                while (elementIdIterator.MoveNext())
                {
                    count++;
                    if (count == capacity)
                    {
                        list.Capacity = list.Capacity + grow;
                    }
                    list.Add(elementIdIterator.Current);
                }
                // Revit rejects a collector built from an empty id list, so no matches give a
                // collector of T that passes nothing.
                if (list.Count == 0) return new Result<T>(new FilteredElementCollector(document).OfClass(typeof(T)).WherePasses(new ElementClassFilter(typeof(T), true)));
                return new Result<T>(new FilteredElementCollector(document, list).OfClass(typeof(T)));
            }

            /// <summary>
            /// Disposes the shared collector, so this Result, its helpers and any Result made by
            /// QuickFilter from the same collector can no longer be read.
            /// </summary>
            public void Dispose()
            {
                collector.Dispose();
                collector = null;
            }

            /// <summary>
            /// Asks for the first match only, so no list of elements is built.
            /// </summary>
            public bool isEmpty()
            {
                return collector.FirstElement() == null;
            }

            public T getFirst(Func<T, bool> predicate) { return getFirst(predicate, out bool multipleFound); }

            /// <summary>
            /// Returns the first element that satisfies predicate, or null when none does, and
            /// stops at the second match. With matches A and B it returns A and sets multipleFound
            /// to true; a single match leaves multipleFound false.
            /// </summary>
            public T getFirst(Func<T, bool> predicate, out bool multipleFound)
            {
                T val = default(T);
                multipleFound = false;
                IEnumerator<Element> enumerator = collector.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Element current = enumerator.Current;
                    // Each element is cast to T before the predicate sees it, so an element of
                    // another class throws InvalidCastException.
                    if (predicate((T)current))
                    {
                        if (val != null)
                        {
                            multipleFound = true;
                            return val;
                        }
                        val = (T)current;
                    }
                }
                return val;
            }

            /// <summary>
            /// Materialises every match into a new list; an empty collector gives an empty list,
            /// not null.
            /// </summary>
            public List<T> getList()
            {
                List<T> list = new List<T>();
                IEnumerator<Element> enumerator = collector.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Element current = enumerator.Current;
                    list.Add((T)current);
                }
                return list;
            }

            public List<T> getList(Func<T, bool> predicate)
            {
                List<T> list = new List<T>();
                IEnumerator<Element> enumerator = collector.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Element current = enumerator.Current;
                    if (predicate((T)current))
                    {
                        list.Add((T)current);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Starts from an explicit id set in document and keeps those of class T; ids of other
        /// classes are dropped.
        /// </summary>
        public static Result<T> fillWithList<T>(Document document, List<ElementId> items) where T : Element
        {
            return new Result<T>(new FilteredElementCollector(document, items).OfClass(typeof(T)));
        }

        /// <summary>
        /// The elements are reduced to their ids, so the result reads them again from document
        /// rather than holding the given objects.
        /// </summary>
        public static Result<T> fillWithList<T>(Document document, List<T> items) where T : Element
        {
            List<ElementId> list = new List<ElementId>(items.Count);
            foreach (T item in items)
            {
                list.Add(item.Id);
            }
            return new Result<T>(new FilteredElementCollector(document, list).OfClass(typeof(T)));
        }

        /// <summary>
        /// Combines a category restriction with a class restriction, keeping only elements matching
        /// both.
        /// </summary>
        public static Result<T> builtInCategory<T>(Document document, BuiltInCategory category) where T : Element
        {
            return new Result<T>(new FilteredElementCollector(document).OfCategory(category).OfClass(typeof(T)));
        }

        /// <summary>
        /// Only the category restricts this collector, so T is Element and every cast succeeds.
        /// </summary>
        public static Result<Element> builtInCategoryElement(Document document, BuiltInCategory category)
        {
            return new Result<Element>(new FilteredElementCollector(document).OfCategory(category));
        }

        public static Result<T> classType<T>(Document document) where T : Element
        {
            return new Result<T>(new FilteredElementCollector(document).OfClass(typeof(T)));
        }
    }
}
