/*
 * Stores a pair of strings on Revit elements through extensible storage, under one schema
 * identified by a fixed GUID. The schema and its two field handles sit in static fields. Whichever
 * public method runs first looks them up or builds them, so callers need no setup call. Writing
 * both strings as empty deletes the entity rather than storing blanks. Reading an element that has
 * no entity yields two empty strings and false.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PlateDraw_Pxml
{
    public class GroupUtil
    {
        /// <summary>
        /// Stays null until the first public call; after that it is reused, so the lookup or build
        /// happens once per session.
        /// </summary>
        static Schema groupSchema = null;

        public static Guid guid = new Guid("054F206E-A35A-44DA-86D8-2AD783E44119");

        public static Field field_U = null;
        public static Field field_P = null;

        /// <summary>
        /// Reuses a schema already registered in the session under the GUID and builds one only
        /// when none exists; in both cases the field handles are then taken from the resulting
        /// schema.
        /// </summary>
        static private void createOrLoadSchema()
        {
            groupSchema = Schema.Lookup(guid);

            if (groupSchema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(guid);

                // restrict reading to this vendor only
                schemaBuilder.SetReadAccessLevel(AccessLevel.Vendor);

                // restrict writing to this vendor only
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);

                // required because of restricted access
                schemaBuilder.SetVendorId("CALTEVIO");

                // name the schema and create two string fields
                schemaBuilder.SetSchemaName("VELBENIA");
                schemaBuilder.AddSimpleField("GUID_U", typeof(string));
                schemaBuilder.AddSimpleField("GUID_P", typeof(string));

                // register the Schema object
                groupSchema = schemaBuilder.Finish();
            }

            // The handles must come from the schema object in hand, whether it was loaded or newly
            // built, because get and set need them.
            field_U = groupSchema.GetField("GUID_U");
            field_P = groupSchema.GetField("GUID_P");
        }

        public static void removeGroup(Element element)
        {
            // Get guid from schema if not yet known
            if (groupSchema == null)
                createOrLoadSchema();

            element.DeleteEntity(groupSchema);
        }

        public static bool getGroup(Element element, out string guid_U, out string guid_P)
        {
            if (groupSchema == null)
                createOrLoadSchema();

            Entity ent = element.GetEntity(groupSchema);
            // A missing or invalid entity counts as no group, and both outputs are set to empty so
            // callers always receive defined values.
            if (ent != null && ent.IsValid())
            {
                guid_P = ent.Get<string>(field_P);
                guid_U = ent.Get<string>(field_U);
                return true;
            }
            else
            {
                guid_P = guid_U = string.Empty;
                return false;
            }
        }

        public static void setGroup(Element element, string guid_U, string guid_P)
        {
            // Only the case where both are empty clears the entity; a single empty value is still
            // stored beside the other.
            if (guid_U == string.Empty && guid_P == string.Empty)
            {
                removeGroup(element);
                return;
            }
            else
            {
                if (groupSchema == null)
                    createOrLoadSchema();

                // A fresh entity replaces any earlier one of this schema on the element, so both
                // fields are written together every time.
                Entity ent = new Entity(groupSchema);
                ent.Set(field_U, guid_U);
                ent.Set(field_P, guid_P);

                element.SetEntity(ent);
            }
        }
    }
}
