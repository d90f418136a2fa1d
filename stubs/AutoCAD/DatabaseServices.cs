// Stand-in of the CAD host's API: an in-memory drawing database whose objects are reached by ObjectId.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }

    public struct ObjectId
    {
        internal readonly DBObject Object;
        internal ObjectId(DBObject obj) { Object = obj; }
        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Object == null;
        /// <summary>
        /// Needs no transaction here, unlike the host, which opens the object through its top
        /// transaction.
        /// </summary>
        public DBObject GetObject(OpenMode mode) => Object;
        public static bool operator ==(ObjectId a, ObjectId b) => a.Object == b.Object;
        public static bool operator !=(ObjectId a, ObjectId b) => a.Object != b.Object;
        public override bool Equals(object obj) => obj is ObjectId id && id == this;
        public override int GetHashCode() => Object?.GetHashCode() ?? 0;
    }

    public class DBObject
    {
        // Objects attached to this one, such as its property sets.
        internal readonly List<DBObject> Extensions = new List<DBObject>();
        public ObjectId ObjectId { get; private set; }
        internal ObjectId MakeResident() => ObjectId = new ObjectId(this);
        public void UpgradeOpen() { }
    }

    public class Database
    {
        internal readonly Dictionary<string, ObjectId> PropertySetDefinitions = new Dictionary<string, ObjectId>();
        public TransactionManager TransactionManager { get; } = new TransactionManager();
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    public class Transaction : System.IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.Object;
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) => id.Object;
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        /// <summary>
        /// Uncommitted changes stay here, whereas the host aborts a transaction disposed without
        /// Commit.
        /// </summary>
        public void Dispose() { }
    }
}
