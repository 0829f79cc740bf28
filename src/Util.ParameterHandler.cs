/*
 * Wraps one Revit element so its parameters can be read and written by name. A name that is not
 * found gives a null Parameter. Each getter then returns the caller's default and each updater
 * returns false, so a missing parameter does not throw here. Reading, converting and writing are
 * handed to the static Util.getParameterAsDouble, Util.getParameterAsString and
 * Util.updateParameter.
 */
using Autodesk.Revit.DB;

namespace PlateDraw_Pxml
{
    public partial class Util
    {
        /// <summary>
        /// Reads and writes the parameters of one element by name. The plain methods go through the
        /// element's ParametersMap; the ByDefinition methods look the parameter up by its
        /// definition name (Element.LookupParameter).
        /// </summary>
        public class ParameterHandler
        {
            /// <summary>
            /// Every method dereferences this field, so the handler needs a non-null element.
            /// </summary>
            Element element;

            public ParameterHandler(Element element)
            {
                this.element = element;
            }

            public bool contains(string name)
            {
                return element.ParametersMap.Contains(name);
            }

            /// <summary>Null when the element has no parameter of that name.</summary>
            public Parameter getParameter(string name)
            {
                // Checking Contains first makes a missing name return null instead of indexing the
                // map with it.
                return contains(name) ? element.ParametersMap[name] : null;
            }

            Parameter getParameterByDefinition(string name)
            {
                // Revit's LookupParameter returns the first parameter with that name, or null when
                // there is none.
                return element.LookupParameter(name);
            }

            public double getParameterAsDouble(string name, double defaultValue)
            {
                Parameter p = getParameter(name);
                // The default is used only when the parameter is missing, not when its value is
                // empty.
                return p == null ? defaultValue : Util.getParameterAsDouble(p);
            }

            public string getParameterAsString(string name, string defaultValue)
            {
                Parameter p = getParameter(name);
                return p == null ? defaultValue : Util.getParameterAsString(p);
            }

            public double getParameterByDefinitionAsDouble(string name, double defaultValue)
            {
                Parameter p = getParameterByDefinition(name);
                return p == null ? defaultValue : Util.getParameterAsDouble(p);
            }

            public string getParameterByDefinitionAsString(string name, string defaultValue, bool convertFeetToMM = false)
            {
                Parameter p = getParameterByDefinition(name);
                // The unit flag is passed on unchanged to Util.getParameterAsString.
                return p == null ? defaultValue : Util.getParameterAsString(p, convertFeetToMM);
            }

            /// <summary>The handler of the element's type: the symbol of a family instance.</summary>
            public ParameterHandler getSymbolParameterHandler()
            {
                // A family instance uses its Symbol directly; any other element uses the element
                // found by its type id.
                FamilyInstance instance = element as FamilyInstance;
                if (instance != null) return new ParameterHandler(instance.Symbol);
                return new ParameterHandler(element.Document.GetElement(element.GetTypeId()));
            }

            public bool updateParameter(string name, string value)
            {
                Parameter p = getParameter(name);
                // Short-circuiting keeps Util.updateParameter from being called when the parameter
                // is missing.
                return p != null && Util.updateParameter(p, value);
            }

            public bool updateParameter(string name, double value, bool convertMMToFeet)
            {
                Parameter p = getParameter(name);
                return p != null && Util.updateParameter(p, value, convertMMToFeet);
            }

            public bool updateParameterByDefinition(string name, double value, bool convertMMToFeet)
            {
                Parameter p = getParameterByDefinition(name);
                return p != null && Util.updateParameter(p, value, convertMMToFeet);
            }

            public bool updateParameterByDefinition(string name, int value, bool convertMMToFeet)
            {
                // With conversion, the int goes through the double overload because the result is
                // fractional. For example, 1000 mm becomes about 3.2808 ft, which an int cannot
                // hold.
                if (convertMMToFeet) return updateParameterByDefinition(name, (double)value, true);
                Parameter p = getParameterByDefinition(name);
                // Without conversion, the int overload of Util.updateParameter writes the value as
                // an integer.
                return p != null && Util.updateParameter(p, value);
            }

            public bool updateParameterByDefinition(string name, string value)
            {
                Parameter p = getParameterByDefinition(name);
                // A missing definition returns false without any write.
                return p != null && Util.updateParameter(p, value);
            }
        }
    }
}
