// Stand-in for Revit's API (RevitAPI.dll): extensible storage (Autodesk.Revit.DB.ExtensibleStorage).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public = 1, Vendor = 2 }

    public class DataStorage : Element
    {
        internal DataStorage(Document document) : base(document) { }
        public static DataStorage Create(Document document) { return document.AddElement(new DataStorage(document)); }
    }

    public class Field
    {
        internal Field(string name) { FieldName = name; }
        internal string FieldName { get; }
    }

    public class FieldBuilder
    {
        internal FieldBuilder() { }
        /// <summary>
        /// The unit type is dropped. Revit records it on the field, and its Get and Set overloads
        /// that take a DisplayUnitType then convert the value.
        /// </summary>
        public FieldBuilder SetUnitType(UnitType unitType) { return this; }
    }

    /// <summary>Schemas live for the session, as in Revit.</summary>
    public class Schema
    {
        private static Dictionary<Guid, Schema> schemas = new Dictionary<Guid, Schema>();
        internal Dictionary<string, Field> fields = new Dictionary<string, Field>();

        internal Schema(Guid guid) { GUID = guid; }

        public Guid GUID { get; }

        public static Schema Lookup(Guid guid)
        {
            Schema s;
            return schemas.TryGetValue(guid, out s) ? s : null;
        }

        internal static void Register(Schema schema) { schemas[schema.GUID] = schema; }

        public Field GetField(string fieldName)
        {
            Field f;
            return fields.TryGetValue(fieldName, out f) ? f : null;
        }
    }

    public class SchemaBuilder
    {
        private Schema schema;

        public SchemaBuilder(Guid guid) { schema = new Schema(guid); }

        /// <summary>
        /// Access levels, vendor id and schema name are neither kept nor checked here. Revit stores
        /// them and enforces the access levels on reads and writes.
        /// </summary>
        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel) { return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel) { return this; }
        public SchemaBuilder SetVendorId(string vendorId) { return this; }
        public SchemaBuilder SetSchemaName(string schemaName) { return this; }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            // The field type is not kept, so Get and Set accept any type argument here, where
            // Revit checks it against the field's type.
            schema.fields[fieldName] = new Field(fieldName);
            return new FieldBuilder();
        }

        public Schema Finish()
        {
            Schema.Register(schema);
            return schema;
        }
    }

    /// <summary>The values one element keeps for one schema; an entity made with no schema is not valid.
    /// As in Revit, an element hands out and keeps copies, so a value set reaches it only through SetEntity.</summary>
    public class Entity
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }

        public Schema Schema { get; }
        public bool IsValid() { return Schema != null; }
        internal Entity Copy() { Entity c = new Entity(Schema); c.values = new Dictionary<string, object>(values); return c; }

        private string Check(string fieldName)
        {
            if (Schema == null || Schema.GetField(fieldName) == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The field '" + fieldName + "' is not in the schema.");
            return fieldName;
        }

        public T Get<T>(string fieldName)
        {
            object v;
            if (values.TryGetValue(Check(fieldName), out v))
                return (T)v;
            return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
        }
        /// <summary>
        /// The unit is ignored, so the stored value comes back unconverted; Revit converts it to
        /// the given display unit.
        /// </summary>
        public T Get<T>(string fieldName, DisplayUnitType unitType) { return Get<T>(fieldName); }
        public T Get<T>(Field field) { return Get<T>(field.FieldName); }
        public T Get<T>(Field field, DisplayUnitType unitType) { return Get<T>(field.FieldName); }

        public void Set<T>(string fieldName, T value) { values[Check(fieldName)] = value; }
        public void Set<T>(string fieldName, T value, DisplayUnitType unitType) { Set(fieldName, value); }
        public void Set<T>(Field field, T value) { Set(field.FieldName, value); }
        public void Set<T>(Field field, T value, DisplayUnitType unitType) { Set(field.FieldName, value); }
    }
}
