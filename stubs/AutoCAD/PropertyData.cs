// Stand-in of the CAD host's property data API: property set definitions kept per drawing, property sets on objects.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Aec.PropertyData
{
    public enum DataType { Text }
}

namespace Autodesk.Aec.PropertyData.DatabaseServices
{
    public class PropertyDefinition
    {
        public string Name { get; set; }
        public DataType DataType { get; set; }
        public void SetToStandard(Database db) { }
        public void SubSetDatabaseDefaults(Database db) { }
    }

    public class PropertySetDefinition : DBObject
    {
        public string Name { get; internal set; }
        public List<PropertyDefinition> Definitions { get; } = new List<PropertyDefinition>();
        public void SubSetDatabaseDefaults(Database db) { }
        /// <summary>
        /// Ignored here, so a set can be attached to any object, unlike the host, where the filter
        /// limits the object classes it applies to.
        /// </summary>
        public void SetAppliesToFilter(StringCollection filter, bool exclude) { }
    }

    public class DictionaryPropertySetDefinitions
    {
        private readonly Dictionary<string, ObjectId> records;

        public DictionaryPropertySetDefinitions(Database db) { records = db.PropertySetDefinitions; }

        public ICollection<ObjectId> Records => records.Values;

        public void AddNewRecord(string name, PropertySetDefinition definition)
        {
            definition.Name = name;
            records.Add(name, definition.MakeResident());
        }

        public ObjectId GetAt(string name) => records[name];
    }

    public class PropertySet : DBObject
    {
        internal readonly PropertySetDefinition Definition;
        private readonly object[] values;

        internal PropertySet(PropertySetDefinition definition)
        {
            Definition = definition;
            values = new object[definition.Definitions.Count];
        }

        public int PropertyNameToId(string name)
        {
            int id = Definition.Definitions.FindIndex(d => d.Name == name);
            if (id < 0)
                throw new ArgumentException("No property " + name + " in " + Definition.Name);
            return id;
        }

        /// <summary>
        /// No write-open check here, unlike the host, which refuses changes to an object opened
        /// only for read.
        /// </summary>
        public void SetAt(int id, object value) => values[id] = value;
        public object GetAt(int id) => values[id];
    }

    public static class PropertyDataServices
    {
        private static IEnumerable<PropertySet> Sets(DBObject obj) => obj.Extensions.OfType<PropertySet>();

        public static List<ObjectId> GetPropertySetDefinitionsUsed(DBObject obj) => Sets(obj).Select(s => s.Definition.ObjectId).ToList();

        public static void AddPropertySet(DBObject obj, ObjectId propertySetDefinitionId)
        {
            var set = new PropertySet((PropertySetDefinition)propertySetDefinitionId.GetObject(OpenMode.ForRead));
            set.MakeResident();
            obj.Extensions.Add(set);
        }

        // Throws where no set of that definition is attached.
        public static ObjectId GetPropertySet(DBObject obj, ObjectId propertySetDefinitionId) =>
            Sets(obj).First(s => s.Definition.ObjectId == propertySetDefinitionId).ObjectId;
    }
}
