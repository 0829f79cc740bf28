using Autodesk.Revit.DB;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// One line of a family parameter file: the parameter to add to a family, and the family
    /// parameter it became.
    /// </summary>
    public class ParameterDefinition
    {
        public string name;
        public BuiltInParameterGroup parameterGroup;
        public ParameterType parameterType;
        public bool instance;
        public string formula;
        public string defaultValue;
        public FamilyParameter curFamilyParameter;

        public ParameterDefinition(string name, BuiltInParameterGroup parameterGroup, ParameterType parameterType, bool instance, string formula, string defaultValue)
        {
            this.name = name;
            this.parameterGroup = parameterGroup;
            this.parameterType = parameterType;
            this.instance = instance;
            this.formula = formula;
            this.defaultValue = defaultValue;
        }
    }
}
