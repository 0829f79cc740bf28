// Stand-in for Revit's API (RevitAPI.dll): parameters, their definitions and the enumerations they use.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum ParameterType
    {
        Text, Number, Length, Area, Volume, Angle, YesNo,
        Weight, ReinforcementArea, SurfaceArea, UnitWeight, WeightPerUnitLength, WeightPerUnitArea
    }

    public enum BuiltInParameter { INVALID = -1, FAMILY_CENTER_HEIGHT_AS_Z = -1002520 }

    public enum BuiltInParameterGroup { INVALID = -1, PG_DATA = -5000100, PG_GENERAL = -5000099, PG_GEOMETRY = -5000101, PG_TEXT = -5000102 }

    public enum BuiltInCategory
    {
        OST_Walls = -2000011,
        OST_Floors = -2000032,
        OST_Doors = -2000023,
        OST_Windows = -2000014,
        OST_Levels = -2000240,
        OST_Lines = -2000051,
        OST_GenericModel = -2000151,
        OST_Rebar = -2009000
    }

    public enum DisplayUnitType { DUT_CUSTOM = -1 }

    public enum UnitType { UT_Custom = -1 }

    public class Definition
    {
        internal Definition(string name, ParameterType parameterType, BuiltInParameterGroup parameterGroup)
        {
            Name = name;
            ParameterType = parameterType;
            ParameterGroup = parameterGroup;
        }
        public string Name { get; }
        public ParameterType ParameterType { get; }
        public BuiltInParameterGroup ParameterGroup { get; }
    }

    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, ParameterType parameterType, BuiltInParameterGroup parameterGroup, BuiltInParameter builtInParameter)
            : base(name, parameterType, parameterGroup)
        {
            BuiltInParameter = builtInParameter;
        }
        public BuiltInParameter BuiltInParameter { get; }
    }

    public class Parameter
    {
        private static int nextId = 1000000;
        private object value;

        internal Parameter(Definition definition, StorageType storageType, object value)
        {
            Definition = definition;
            StorageType = storageType;
            this.value = value;
            Id = new ElementId(nextId++);
        }

        public ElementId Id { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; internal set; }

        public double AsDouble() { return value is double ? (double)value : value is int ? (int)value : 0; }
        public int AsInteger() { return value is int ? (int)value : 0; }
        public string AsString() { return StorageType == StorageType.String ? (string)value : null; }

        public bool Set(string value) { if (IsReadOnly || StorageType != StorageType.String) return false; this.value = value; return true; }
        public bool Set(int value) { if (IsReadOnly || StorageType != StorageType.Integer) return false; this.value = value; return true; }
        public bool Set(double value) { if (IsReadOnly || StorageType != StorageType.Double) return false; this.value = value; return true; }
    }

    public class ParameterMap
    {
        private Dictionary<string, Parameter> map = new Dictionary<string, Parameter>();
        public bool Contains(string key) { return map.ContainsKey(key); }
        public Parameter this[string key] { get { return map[key]; } }
        internal void Insert(string key, Parameter parameter) { map[key] = parameter; }
        internal IEnumerable<Parameter> Values { get { return map.Values; } }
    }
}
