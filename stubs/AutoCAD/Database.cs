// Stand-in of the CAD host's drawing database (Autodesk.AutoCAD.DatabaseServices): objects, handles,
// ids, symbol tables and transactions, held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }

    public struct Handle
    {
        public long Value { get; }
        public Handle(long value) { Value = value; }
        public override string ToString() => Value.ToString("X");
        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;
        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;
        public override bool Equals(object o) => o is Handle h && h.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
    }

    public struct ObjectId : IComparable<ObjectId>
    {
        internal readonly Database Db;
        internal readonly long H;
        internal ObjectId(Database db, long h) { Db = db; H = h; }
        public static ObjectId Null => new ObjectId();
        public bool IsNull => Db == null;
        internal DBObject Object => Db != null && Db.Objects.TryGetValue(H, out var o) ? o : null;
        public bool IsErased => Object == null || Object.IsErased;
        public Handle Handle => new Handle(H);
        public Database Database => Db;
        /// <summary>
        /// Opens the object directly, with no transaction needed, where the host's GetObject works
        /// through the top transaction and fails when none is open.
        /// </summary>
        public DBObject GetObject(OpenMode mode) => Db.Open(this, mode, false);
        public DBObject Open(OpenMode mode) => GetObject(mode);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Db == b.Db && a.H == b.H;
        public static bool operator !=(ObjectId a, ObjectId b) => !(a == b);
        public override bool Equals(object o) => o is ObjectId i && i == this;
        public override int GetHashCode() => H.GetHashCode();
        public int CompareTo(ObjectId other) => H.CompareTo(other.H);
        public override string ToString() => "(" + H + ")";
    }

    public class ObjectIdCollection : List<ObjectId>, IDisposable
    {
        public void Dispose() { }
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) : base(ids) { }
    }

    public class DBObjectCollection : List<DBObject>, IDisposable
    {
        public void Dispose() { }
    }

    public abstract class DBObject : IDisposable
    {
        internal long H;
        internal Database Db;
        public ObjectId ObjectId => Db == null ? ObjectId.Null : new ObjectId(Db, H);
        public ObjectId Id => ObjectId;
        public Handle Handle => new Handle(H);
        public Database Database => Db;
        public ObjectId OwnerId { get; internal set; }
        public bool IsErased { get; internal set; }

        public void Erase() => Erase(true);
        public void Erase(bool erasing)
        {
            if (erasing && Db != null) Db.Snapshot(this);
            IsErased = erasing;
        }
        public void UpgradeOpen() { if (Db != null) Db.Snapshot(this); }
        public void Dispose() { }

        /// <summary>A copy that is not in any database.</summary>
        public virtual object Clone()
        {
            var c = Copy();
            c.Db = null; c.H = 0; c.OwnerId = ObjectId.Null; c.IsErased = false;
            return c;
        }

        /// <summary>A field-by-field copy with its own lists, for clones and for undo.</summary>
        internal DBObject Copy()
        {
            var c = (DBObject)MemberwiseClone();
            for (Type t = GetType(); t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(this);
                    if (v is IList && f.FieldType.IsGenericType) f.SetValue(c, Activator.CreateInstance(f.FieldType, v));
                    else if (v is Array a) f.SetValue(c, a.Clone());
                }
            return c;
        }

        internal void RestoreFrom(DBObject saved)
        {
            var s = saved.Copy();
            for (Type t = GetType(); t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    f.SetValue(this, f.GetValue(s));
        }
    }

    /// <summary>The stand-in's undo: what each open transaction saw before it changed anything.</summary>
    public class Transaction : IDisposable
    {
        readonly TransactionManager manager;
        internal readonly Dictionary<DBObject, DBObject> Saved = new Dictionary<DBObject, DBObject>();
        internal readonly List<DBObject> Added = new List<DBObject>();
        bool done;
        internal Transaction(TransactionManager m) { manager = m; }
        public TransactionManager TransactionManager => manager;

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (id.IsNull) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
            // The mode and forceOpenOnLockedLayer are ignored, so an object opened for read can
            // still be changed and one on a locked layer opens for write, both of which the host
            // refuses.
            return id.Db.Open(id, mode, openErased);
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) Added.Add(obj);
        }

        public void Commit()
        {
            if (done) return;
            done = true;
            manager.Finish(this, true);
        }

        public void Abort()
        {
            if (done) return;
            done = true;
            manager.Finish(this, false);
        }

        public void Dispose() { if (!done) Abort(); }
    }

    public class TransactionManager
    {
        readonly Database db;
        internal readonly List<Transaction> Open = new List<Transaction>();
        internal TransactionManager(Database d) { db = d; }
        public Transaction TopTransaction => Open.Count == 0 ? null : Open[Open.Count - 1];
        public Transaction StartTransaction() { var t = new Transaction(this); Open.Add(t); return t; }
        /// <summary>
        /// With no open transaction the object is silently left untracked, where the host reports
        /// that no transaction is active.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => TopTransaction?.AddNewlyCreatedDBObject(obj, add);
        public DBObject GetObject(ObjectId id, OpenMode mode) => db.Open(id, mode, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => db.Open(id, mode, openErased);

        internal void Finish(Transaction t, bool commit)
        {
            int i = Open.IndexOf(t);
            if (i < 0) return;
            // Transactions end innermost first; one ended out of order ends those inside it too.
            for (int j = Open.Count - 1; j > i; j--) Finish(Open[j], commit);
            Open.RemoveAt(i);
            var outer = TopTransaction;
            if (commit)
            {
                if (outer == null) return;
                foreach (var kv in t.Saved) if (!outer.Saved.ContainsKey(kv.Key)) outer.Saved[kv.Key] = kv.Value;
                outer.Added.AddRange(t.Added);
                return;
            }
            foreach (var kv in t.Saved) kv.Key.RestoreFrom(kv.Value);
            foreach (var o in t.Added) db.Remove(o);
        }
    }

    public class Database : IDisposable
    {
        internal readonly Dictionary<long, DBObject> Objects = new Dictionary<long, DBObject>();
        long next = 1;
        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId LinetypeTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId ViewTableId { get; private set; }
        public ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        public ObjectId Celtype { get; set; }
        public double Ltscale { get; set; } = 1;
        public double Celtscale { get; set; } = 1;
        public string Filename { get; internal set; } = "";
        public ObjectId CurrentSpaceId => ModelSpaceId;
        internal ObjectId ModelSpaceId;

        public Database() : this(true, false) { }
        /// <summary>
        /// The default tables and records are built whatever buildDefaultDrawing says, while the
        /// host leaves a database made with false without them, ready for ReadDwgFile.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            var bt = new BlockTable(); Add(bt, ObjectId.Null); BlockTableId = bt.ObjectId;
            var lt = new LayerTable(); Add(lt, ObjectId.Null); LayerTableId = lt.ObjectId;
            var ltt = new LinetypeTable(); Add(ltt, ObjectId.Null); LinetypeTableId = ltt.ObjectId;
            var tst = new TextStyleTable(); Add(tst, ObjectId.Null); TextStyleTableId = tst.ObjectId;
            var vt = new ViewTable(); Add(vt, ObjectId.Null); ViewTableId = vt.ObjectId;
            ModelSpaceId = bt.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            bt.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            foreach (var n in new[] { "ByBlock", "ByLayer", "Continuous" }) ltt.Add(new LinetypeTableRecord { Name = n });
            Celtype = ltt["ByLayer"];
            Clayer = lt.Add(new LayerTableRecord { Name = "0" });
            Textstyle = tst.Add(new TextStyleTableRecord { Name = "Standard", FileName = "txt" });
        }

        internal void Add(DBObject o, ObjectId owner)
        {
            o.Db = this;
            o.H = next++;
            o.OwnerId = owner;
            Objects[o.H] = o;
            TransactionManager.TopTransaction?.Added.Add(o);
        }

        internal void Remove(DBObject o)
        {
            if (o.Db != this) return;
            Objects.Remove(o.H);
            if (o.OwnerId.Object is BlockTableRecord btr) btr.Entities.Remove(o.H);
            if (o.OwnerId.Object is SymbolTable st) st.Records.Remove(o.H);
            o.Db = null;
        }

        /// <summary>Saves the object's state in the innermost open transaction, once.</summary>
        internal void Snapshot(DBObject o)
        {
            var t = TransactionManager.TopTransaction;
            if (t != null && !t.Saved.ContainsKey(o) && !t.Added.Contains(o)) t.Saved[o] = o.Copy();
        }

        internal DBObject Open(ObjectId id, OpenMode mode, bool openErased)
        {
            var o = id.Object;
            if (o == null || (o.IsErased && !openErased)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.WasErased);
            Snapshot(o);
            return o;
        }

        /// <summary>
        /// createIfNotFound and identifier are ignored, so an unknown handle always throws here,
        /// whereas the host can create an id for it when asked.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (Objects.ContainsKey(objHandle.Value)) return new ObjectId(this, objHandle.Value);
            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidKey, "no object with handle " + objHandle);
        }

        internal BlockTableRecord ModelSpace => (BlockTableRecord)ModelSpaceId.Object;
        internal LayerTable Layers => (LayerTable)LayerTableId.Object;
        internal LinetypeTable Linetypes => (LinetypeTable)LinetypeTableId.Object;
        internal TextStyleTable TextStyles => (TextStyleTable)TextStyleTableId.Object;
        internal BlockTable Blocks => (BlockTable)BlockTableId.Object;

        Extents3d ModelExtents()
        {
            var e = new Extents3d();
            bool any = false;
            foreach (var ent in ModelSpace.Live())
            {
                var b = ent.Bounds;
                if (b == null) continue;
                if (!any) { e = b.Value; any = true; } else e.AddExtents(b.Value);
            }
            // An empty model space reports 0,0 to 12,9 here, while the host gives an empty drawing
            // inverted, very large extents that mark that there are none.
            return any ? e : new Extents3d(new Point3d(0, 0, 0), new Point3d(12, 9, 0));
        }
        /// <summary>
        /// The extents are worked out again from the live model space on every read, where the host
        /// keeps them as stored values that are updated only when the drawing is refreshed.
        /// </summary>
        public Point3d Extmin => ModelExtents().MinPoint;
        public Point3d Extmax => ModelExtents().MaxPoint;

        /// <summary>Reads the linetype's name and description from a .lin file (`*NAME,description`).</summary>
        public void LoadLineTypeFile(string ltypeName, string filename)
        {
            if (!File.Exists(filename)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.FileNotFound, filename);
            var lines = File.ReadAllLines(filename);
            var table = Linetypes;
            for (int i = 0; i < lines.Length; i++)
            {
                string l = lines[i].Trim();
                if (!l.StartsWith("*")) continue;
                int comma = l.IndexOf(',');
                string name = comma < 0 ? l.Substring(1) : l.Substring(1, comma - 1);
                if (!Wildcard.Match(name, ltypeName)) continue;
                if (table.Has(name)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateRecordName, name);
                var rec = new LinetypeTableRecord { Name = name, AsciiDescription = comma < 0 ? "" : l.Substring(comma + 1) };
                if (i + 1 < lines.Length) rec.Pattern = lines[i + 1].Trim();
                table.Add(rec);
            }
        }

        /// <summary>
        /// The share mode, code-page flag and password are ignored.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare mode, bool allowCPConversion, string password)
        {
            DrawingFile.Read(this, fileName);
            Filename = fileName;
        }
        /// <summary>
        /// The version argument is ignored.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version) { DrawingFile.Write(this, fileName); Filename = fileName; }

        /// <summary>Copies the source drawing's model space into a new block definition, with the
        /// layers, linetypes and text styles it uses, as the host does.</summary>
        public ObjectId Insert(string blockName, Database source, bool preserveSourceDatabase)
        {
            var bt = Blocks;
            foreach (LayerTableRecord l in source.Layers.Live().Cast<LayerTableRecord>())
                if (!Layers.Has(l.Name)) Layers.Add((LayerTableRecord)l.Clone());
            foreach (LinetypeTableRecord l in source.Linetypes.Live().Cast<LinetypeTableRecord>())
                if (!Linetypes.Has(l.Name)) Linetypes.Add((LinetypeTableRecord)l.Clone());
            foreach (TextStyleTableRecord l in source.TextStyles.Live().Cast<TextStyleTableRecord>())
                if (!TextStyles.Has(l.Name)) TextStyles.Add((TextStyleTableRecord)l.Clone());
            foreach (BlockTableRecord b in source.Blocks.Live().Cast<BlockTableRecord>())
                if (!b.IsLayout && !bt.Has(b.Name)) CopyBlock(b, b.Name);
            if (bt.Has(blockName))
            {
                var old = (BlockTableRecord)bt[blockName].Object;
                foreach (var e in old.Live().ToList()) Remove(e);
                foreach (var e in source.ModelSpace.Live()) old.AppendEntity(CloneInto((Entity)e));
                return old.ObjectId;
            }
            return CopyBlock(source.ModelSpace, blockName);
        }

        ObjectId CopyBlock(BlockTableRecord src, string name)
        {
            var rec = new BlockTableRecord { Name = name, Origin = src.IsLayout ? Point3d.Origin : src.Origin };
            var id = Blocks.Add(rec);
            foreach (var e in src.Live()) rec.AppendEntity(CloneInto((Entity)e));
            return id;
        }

        Entity CloneInto(Entity e)
        {
            var c = (Entity)e.Clone();
            if (c is BlockReference br && br.BlockName != null && Blocks.Has(br.BlockName)) br.BlockTableRecord = Blocks[br.BlockName];
            return c;
        }

        /// <summary>Reads the drawing into a block definition of that name, as an attached reference.</summary>
        public ObjectId AttachXref(string fileName, string blockName)
        {
            using (var source = new Database(false, true))
            {
                source.ReadDwgFile(fileName, FileShare.Read, true, "");
                return Insert(blockName, source, true);
            }
        }

        /// <summary>The references are already copied in; binding leaves them as ordinary blocks.</summary>
        public void BindXrefs(ObjectIdCollection xrefIds, bool insertBind) { }

        public void Dispose() { }
    }

    public struct TypedValue
    {
        public short TypeCode { get; }
        public object Value { get; }
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public enum DxfCode
    {
        Operator = -4, Start = 0, Text = 1, BlockName = 2, LinetypeName = 6, TextStyleName = 7, LayerName = 8,
        Color = 62, Int16 = 70, PolylineFlag = 70, LayerFlags = 70, ViewportVisibility = 67, LayoutName = 410
    }

    public enum DwgVersion { Current = 0, AC1032 }

    /// <summary>The host's wildcard match (wcmatch): `*`, `?`, `#`, `@`, `,` between patterns and a
    /// leading `~` for "not", case-insensitive.</summary>
    public static class Wildcard
    {
        public static bool Match(string text, string pattern)
        {
            if (pattern == null) return false;
            foreach (var alt in pattern.Split(','))
            {
                bool not = alt.StartsWith("~") && alt.Length > 1;
                string p = not ? alt.Substring(1) : alt;
                // Only `*`, `?`, `#` and `@` are special here: `.`, brackets and backquotes are
                // escaped as literal text, while the host's wcmatch makes `.` match any
                // non-alphanumeric character, `[...]` match any one of the enclosed characters,
                // and a backquote escape the next character.
                var rx = "^" + System.Text.RegularExpressions.Regex.Escape(p).Replace("\\*", ".*").Replace("\\?", ".").Replace("\\#", "\\d").Replace("@", "[A-Za-z]") + "$";
                bool m = System.Text.RegularExpressions.Regex.IsMatch(text ?? "", rx, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (m != not) return true;
            }
            return false;
        }
    }
}
