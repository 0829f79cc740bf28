using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Finds, creates and removes the named DataStorage elements of a model.
    /// </summary>
    public static class DataStorageManager
    {
        /// <summary>Every storage whose name starts with prefix, keyed by its name.</summary>
        public static Dictionary<string, DataStorage> getDataStorageWithPrefix(Document document, string prefix)
        {
            Dictionary<string, DataStorage> result = new Dictionary<string, DataStorage>();
            foreach (DataStorage storage in Filter.classType<DataStorage>(document).getList(i => i.Name.StartsWith(prefix)))
                result[storage.Name] = storage;
            return result;
        }

        /// <summary>The first storage named name, or null.</summary>
        public static DataStorage getDataStorage(Document document, string name)
        {
            return Filter.classType<DataStorage>(document).getFirst(i => i.Name == name);
        }

        public static Entity getEntity(DataStorage storage, Schema schema)
        {
            return storage.GetEntity(schema);
        }

        /// <summary>A new storage named name holding an empty entity of schema.</summary>
        public static DataStorage createDataStorage(Document document, string name, Schema schema)
        {
            DataStorage storage = DataStorage.Create(document);
            storage.Name = name;
            storage.SetEntity(new Entity(schema));
            return storage;
        }

        public static void removeListFromModel(Document document, Dictionary<string, DataStorage> storages)
        {
            foreach (DataStorage storage in storages.Values)
                document.Delete(storage.Id);
        }
    }
}
