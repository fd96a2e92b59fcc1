// Stand-in of the CAD host's symbol tables (blocks, layers, linetypes, text styles, views).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        internal readonly List<long> Records = new List<long>();
        internal IEnumerable<SymbolTableRecord> Live() =>
            Records.Select(h => Db.Objects.TryGetValue(h, out var o) ? o : null).Where(o => o != null && !o.IsErased).Cast<SymbolTableRecord>();
        public bool Has(string name) => Live().Any(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public bool Has(ObjectId id) => Records.Contains(id.H) && !id.IsErased;
        public ObjectId this[string name]
        {
            get
            {
                var r = Live().FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (r == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, name);
                return r.ObjectId;
            }
        }
        public ObjectId Add(SymbolTableRecord rec)
        {
            if (string.IsNullOrEmpty(rec.Name) || Has(rec.Name)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateRecordName, rec.Name);
            Db.Snapshot(this);
            // As in the host, a layer given no linetype is Continuous.
            if (rec is LayerTableRecord layer && layer.LinetypeObjectId.IsNull && Db.Linetypes.Has("Continuous")) layer.LinetypeObjectId = Db.Linetypes["Continuous"];
            Db.Add(rec, ObjectId);
            Records.Add(rec.H);
            return rec.ObjectId;
        }
        public IEnumerator GetEnumerator() => Live().Select(r => r.ObjectId).ToList().GetEnumerator();
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }
    public class TextStyleTable : SymbolTable { }
    public class ViewTable : SymbolTable { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        internal readonly List<long> Entities = new List<long>();
        public Point3d Origin { get; set; }
        /// <summary>
        /// Any name starting with "*" counts as a layout here, anonymous blocks included, whereas
        /// AutoCAD treats only the model space and paper space records as layouts.
        /// </summary>
        public bool IsLayout => Name != null && Name.StartsWith("*");

        internal IEnumerable<Entity> Live() =>
            Entities.Select(h => Db.Objects.TryGetValue(h, out var o) ? o : null).Where(o => o != null && !o.IsErased).Cast<Entity>().ToList();

        public ObjectId AppendEntity(Entity entity)
        {
            if (Db == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoDatabase);
            Db.Snapshot(this);
            entity.ResolveNames(Db);
            Db.Add(entity, ObjectId);
            Entities.Add(entity.H);
            return entity.ObjectId;
        }

        public IEnumerator GetEnumerator() => Live().Select(e => e.ObjectId).ToList().GetEnumerator();
    }

    public enum LineWeight
    {
        ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1,
        LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9, LineWeight013 = 13, LineWeight015 = 15,
        LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30, LineWeight035 = 35,
        LineWeight040 = 40, LineWeight050 = 50, LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70,
        LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100, LineWeight106 = 106, LineWeight120 = 120,
        LineWeight140 = 140, LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public ObjectId LinetypeObjectId { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
        public bool IsOff { get; set; }
        public bool IsFrozen { get; set; }
        public string Description { get; set; } = "";
    }

    public class LinetypeTableRecord : SymbolTableRecord
    {
        public string AsciiDescription { get; set; } = "";
        internal string Pattern = "";
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        public string FileName { get; set; } = "";
        public double TextSize { get; set; }
        public double XScale { get; set; } = 1;
        public double ObliquingAngle { get; set; }
        public FontDescriptor Font { get; set; }
    }

    public class ViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
    }
}
