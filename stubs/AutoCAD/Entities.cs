// Stand-in of the CAD host's entities: common properties, curves (line, arc, circle, polylines,
// spline), points, texts and block references, with their geometry computed for real.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Imitates the host's entity classes, with the geometry worked out in plain code. Each entity
    /// supplies its extent points, plan shape and transform, and the bounds, picks, intersections
    /// and explosions all follow from these. Layer and linetype names are checked against the
    /// entity's database, or the working database if it has none. Text sizes come from character
    /// counts rather than from fonts.
    /// </summary>
    public struct Extents3d
    {
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = new Point3d(Math.Min(min.X, max.X), Math.Min(min.Y, max.Y), Math.Min(min.Z, max.Z));
            MaxPoint = new Point3d(Math.Max(min.X, max.X), Math.Max(min.Y, max.Y), Math.Max(min.Z, max.Z));
        }
        public void AddPoint(Point3d p)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z));
        }
        public void AddExtents(Extents3d e) { AddPoint(e.MinPoint); AddPoint(e.MaxPoint); }
        internal static Extents3d Of(IEnumerable<Point3d> pts)
        {
            var l = pts.ToList();
            var e = new Extents3d(l[0], l[0]);
            foreach (var p in l) e.AddPoint(p);
            return e;
        }
        internal IEnumerable<Point3d> Corners()
        {
            yield return MinPoint;
            yield return new Point3d(MaxPoint.X, MinPoint.Y, MinPoint.Z);
            yield return MaxPoint;
            yield return new Point3d(MinPoint.X, MaxPoint.Y, MaxPoint.Z);
        }
    }

    /// <summary>The database that entities not yet added resolve layer and linetype names in (the host sets it).</summary>
    public static class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
    }

    public enum Intersect { OnBothOperands = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3, ExtendNone = 0 }

    public abstract class Entity : DBObject
    {
        string layer; // null until set: adding the entity to a database then gives it the current layer, as the host does
        string linetype = "ByLayer";
        public string Layer
        {
            get => layer ?? "0";
            set { Check(Db ?? HostApplicationServices.WorkingDatabase, db => db.Layers, value); layer = value; }
        }
        public ObjectId LayerId
        {
            get => Db != null && Db.Layers.Has(layer) ? Db.Layers[layer] : ObjectId.Null;
            set => layer = ((LayerTableRecord)value.Object).Name;
        }
        public string Linetype
        {
            get => linetype;
            set { Check(Db ?? HostApplicationServices.WorkingDatabase, db => db.Linetypes, value); linetype = value; }
        }
        public ObjectId LinetypeId
        {
            get => Db != null && Db.Linetypes.Has(linetype) ? Db.Linetypes[linetype] : ObjectId.Null;
            set => linetype = ((LinetypeTableRecord)value.Object).Name;
        }
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public int ColorIndex { get => Color.ColorIndex; set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        public double LinetypeScale { get; set; } = 1;
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public bool Visible { get; set; } = true;
        public string BlockName => OwnerId.Object is BlockTableRecord b ? b.Name : "";

        static void Check(Database db, Func<Database, SymbolTable> table, string name)
        {
            if (db != null && !table(db).Has(name)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, name);
        }

        /// <summary>Takes the other entity's layer, linetype, colour and scales, without checking the names.</summary>
        internal void CopyLook(Entity from)
        {
            layer = from.layer; linetype = from.linetype;
            Color = from.Color; LinetypeScale = from.LinetypeScale; LineWeight = from.LineWeight;
        }

        internal void ResolveNames(Database db)
        {
            if (layer == null) layer = db.Clayer.Object is LayerTableRecord current ? current.Name : "0";
            Check(db, d => d.Layers, layer);
            Check(db, d => d.Linetypes, linetype);
        }

        public void SetDatabaseDefaults() => SetDatabaseDefaults(Db ?? HostApplicationServices.WorkingDatabase);
        public void SetDatabaseDefaults(Database db)
        {
            if (db == null) return;
            layer = ((LayerTableRecord)db.Clayer.Object).Name;
            linetype = db.Celtype.Object is LinetypeTableRecord lt ? lt.Name : "ByLayer";
            LinetypeScale = db.Celtscale;
            // Colour is always reset to ByLayer and the lineweight is left as it was, whereas the
            // host's SetDatabaseDefaults takes the database's current colour and lineweight too.
            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        }

        /// <summary>The plan geometry, for selections and picks.</summary>
        internal abstract NetTopologySuite.Geometries.Geometry Shape();
        internal abstract IEnumerable<Point3d> ExtentPoints();
        internal abstract void Transform(Matrix3d m);

        public Extents3d? Bounds { get { var p = ExtentPoints().ToList(); return p.Count == 0 ? (Extents3d?)null : Extents3d.Of(p); } }
        public Extents3d GeometricExtents => Bounds ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "no extents");

        public void TransformBy(Matrix3d m) { Db?.Snapshot(this); Transform(m); }
        public virtual void Explode(DBObjectCollection entitySet) => throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
        /// <summary>
        /// Draw does nothing in this stub, while the host's Entity.Draw draws the entity's
        /// graphics.
        /// </summary>
        public void Draw() { }

        public void GetStretchPoints(Point3dCollection points) { foreach (var p in StretchPoints()) points.Add(p); }
        internal virtual IEnumerable<Point3d> StretchPoints() => ExtentPoints();

        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            bool extThis = intersectType == Intersect.ExtendThis || intersectType == Intersect.ExtendBoth;
            bool extOther = intersectType == Intersect.ExtendArgument || intersectType == Intersect.ExtendBoth;
            foreach (var p in CurveOps.Intersections(this, entityPointer, extThis, extOther))
                if (!points.Any(q => q.DistanceTo(p) < 1e-9)) points.Add(p);
        }
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, long thisGraphicSystemMarker, long otherGraphicSystemMarker)
            => IntersectWith(entityPointer, intersectType, points, IntPtr.Zero, IntPtr.Zero);

        /// <summary>The pieces that make up the entity's outline, for intersections (none for most non-curves).</summary>
        internal virtual List<Piece> Outline() => new List<Piece>();
    }

    /// <summary>Rotation and uniform scale of a transformation, for the entities that keep an angle and a size.</summary>
    internal static class Xf
    {
        public static double Angle(Matrix3d m) { var x = m.ApplyVector(Vector3d.XAxis); return Math.Atan2(x.Y, x.X); }
        public static double Scale(Matrix3d m) => m.ApplyVector(Vector3d.XAxis).Length;
    }

    public class DBPoint : Entity
    {
        public Point3d Position { get; set; }
        public DBPoint() { }
        public DBPoint(Point3d position) { Position = position; }
        internal override NetTopologySuite.Geometries.Geometry Shape() => Pieces.Factory.CreatePoint(new NetTopologySuite.Geometries.Coordinate(Position.X, Position.Y));
        internal override IEnumerable<Point3d> ExtentPoints() { yield return Position; }
        internal override void Transform(Matrix3d m) => Position = m.Apply(Position);
    }

    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6,
        BottomLeft = 7, BottomCenter = 8, BottomRight = 9, BaseLeft = 10, BaseCenter = 11, BaseRight = 12,
        BaseAlign = 13, BaseFit = 16, BaseMid = 19
    }

    /// <summary>Where a text's box lies about its anchor, by attachment: the fractions of width and height left and below the anchor.</summary>
    internal static class TextBox
    {
        public const double CharWidth = 0.8;
        public static (double, double) Offsets(AttachmentPoint a)
        {
            switch (a)
            {
                case AttachmentPoint.TopLeft: return (0, 1);
                case AttachmentPoint.TopCenter: return (0.5, 1);
                case AttachmentPoint.TopRight: return (1, 1);
                case AttachmentPoint.MiddleLeft: return (0, 0.5);
                case AttachmentPoint.MiddleCenter: case AttachmentPoint.BaseMid: return (0.5, 0.5);
                case AttachmentPoint.MiddleRight: return (1, 0.5);
                case AttachmentPoint.BottomCenter: case AttachmentPoint.BaseCenter: case AttachmentPoint.BaseAlign: case AttachmentPoint.BaseFit: return (0.5, 0);
                case AttachmentPoint.BottomRight: case AttachmentPoint.BaseRight: return (1, 0);
                default: return (0, 0);
            }
        }
        /// <summary>The four corners of a box of width w and height h anchored at p by the attachment, turned by rotation.</summary>
        public static List<Point3d> Corners(Point3d p, double w, double h, double rotation, AttachmentPoint a)
        {
            var (fx, fy) = Offsets(a);
            double c = Math.Cos(rotation), s = Math.Sin(rotation);
            var r = new List<Point3d>();
            foreach (var (x, y) in new[] { (0.0, 0.0), (w, 0.0), (w, h), (0.0, h) })
            {
                double dx = x - fx * w, dy = y - fy * h;
                r.Add(new Point3d(p.X + dx * c - dy * s, p.Y + dx * s + dy * c, p.Z));
            }
            return r;
        }
        public static NetTopologySuite.Geometries.Geometry Polygon(List<Point3d> c) =>
            Pieces.Factory.CreatePolygon(c.Concat(new[] { c[0] }).Select(p => new NetTopologySuite.Geometries.Coordinate(p.X, p.Y)).ToArray());
    }

    public class DBText : Entity
    {
        Point3d position;
        public string TextString { get; set; } = "";
        public double Height { get; set; } = 2.5;
        public double Rotation { get; set; }
        public double WidthFactor { get; set; } = 1;
        public ObjectId TextStyleId { get; set; }
        public string TextStyleName => TextStyleId.Object is TextStyleTableRecord t ? t.Name : "Standard";
        public AttachmentPoint Justify { get; set; } = AttachmentPoint.BaseLeft;
        public Point3d AlignmentPoint { get; set; }
        public bool IsDefaultAlignment => Justify == AttachmentPoint.BaseLeft;
        /// <summary>
        /// Width is estimated as characters × height × 0.8 × width factor, so four letters at
        /// height 2.5 give 8; the host measures the font's glyphs instead.
        /// </summary>
        double Width => Math.Max(TextString.Length, 1) * Height * TextBox.CharWidth * WidthFactor;

        /// <summary>The insertion point; for text justified other than base-left it follows from the alignment point.</summary>
        public Point3d Position
        {
            get
            {
                if (IsDefaultAlignment) return position;
                return TextBox.Corners(AlignmentPoint, Width, Height, Rotation, Justify)[0];
            }
            set => position = value;
        }
        internal Point3d Anchor => IsDefaultAlignment ? position : AlignmentPoint;
        /// <summary>An empty text has no extents in the host (Bounds null), so it has no shape to select either.</summary>
        internal override NetTopologySuite.Geometries.Geometry Shape() => TextString.Length == 0 ? null : TextBox.Polygon(ExtentPoints().ToList());
        internal override IEnumerable<Point3d> ExtentPoints() => TextString.Length == 0 ? new Point3d[0] : TextBox.Corners(Position, Width, Height, Rotation, AttachmentPoint.BaseLeft);
        internal override IEnumerable<Point3d> StretchPoints() { yield return Anchor; }
        internal override void Transform(Matrix3d m)
        {
            position = m.Apply(position); AlignmentPoint = m.Apply(AlignmentPoint);
            Rotation += Xf.Angle(m); Height *= Xf.Scale(m);
        }
    }

    public class MText : Entity
    {
        public string Contents { get; set; } = "";
        /// <summary>
        /// Text returns Contents unchanged, format codes included, whereas the host's MText.Text
        /// gives the text with its formatting codes removed.
        /// </summary>
        public string Text => Contents;
        public Point3d Location { get; set; }
        public double TextHeight { get; set; } = 2.5;
        public double Width { get; set; }
        public double Rotation { get; set; }
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        public ObjectId TextStyleId { get; set; }
        public bool BackgroundFill { get; set; }
        public Color BackgroundFillColor { get; set; }
        public double BackgroundScaleFactor { get; set; } = 1.5;
        public Vector3d Direction => new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0);
        string[] Lines => Contents.Replace("\\P", "\n").Split('\n');
        /// <summary>
        /// ActualWidth and ActualHeight come from the longest line's character count and the number
        /// of lines, not from the rendered font as in the host; two lines at height 2.5 give an
        /// ActualHeight of 2.5 × 2.667, about 6.67.
        /// </summary>
        public double ActualWidth => Lines.Max(l => l.Length) * TextHeight * TextBox.CharWidth;
        public double ActualHeight => TextHeight * (1 + (Lines.Length - 1) * 1.667);
        public double Height => ActualHeight;
        internal List<Point3d> Box() => TextBox.Corners(Location, ActualWidth, ActualHeight, Rotation, Attachment);
        internal override NetTopologySuite.Geometries.Geometry Shape() => TextBox.Polygon(Box());
        internal override IEnumerable<Point3d> ExtentPoints() => Box();
        internal override IEnumerable<Point3d> StretchPoints() { yield return Location; }
        internal override void Transform(Matrix3d m) { Location = m.Apply(Location); Rotation += Xf.Angle(m); TextHeight *= Xf.Scale(m); }
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position;
            BlockTableRecord = blockTableRecord;
        }
        internal string BlockName;
        ObjectId btr;
        public ObjectId BlockTableRecord { get => btr; set { btr = value; if (value.Object is BlockTableRecord b) BlockName = b.Name; } }
        public string Name => BlockTableRecord.Object is BlockTableRecord b ? b.Name : BlockName;
        public Point3d Position { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public double Rotation { get; set; }

        public Matrix3d BlockTransform
        {
            get
            {
                var b = BlockTableRecord.Object as BlockTableRecord;
                var origin = b?.Origin ?? Point3d.Origin;
                var s = ScaleFactors;
                // Scale about the block's base point, turn, then move to the position.
                return Matrix3d.Displacement(Position - Point3d.Origin) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin)
                    * ScaleXYZ(s) * Matrix3d.Displacement(Point3d.Origin - origin);
            }
        }
        static Matrix3d ScaleXYZ(Scale3d s) => Matrix3d.FromDiagonal(s.X, s.Y, s.Z);

        internal IEnumerable<Entity> Parts() => (BlockTableRecord.Object as BlockTableRecord)?.Live() ?? Enumerable.Empty<Entity>();

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var m = BlockTransform;
            var pts = new List<Point3d>();
            foreach (var e in Parts())
            {
                var b = e.Bounds;
                if (b != null) pts.AddRange(b.Value.Corners().Select(m.Apply));
            }
            if (pts.Count == 0) pts.Add(Position);
            return pts;
        }
        internal override NetTopologySuite.Geometries.Geometry Shape()
        {
            var e = Extents3d.Of(ExtentPoints());
            if (e.MinPoint.DistanceTo(e.MaxPoint) < 1e-12) return Pieces.Factory.CreatePoint(new NetTopologySuite.Geometries.Coordinate(Position.X, Position.Y));
            return TextBox.Polygon(e.Corners().ToList());
        }
        internal override IEnumerable<Point3d> StretchPoints() { yield return Position; }
        internal override void Transform(Matrix3d m)
        {
            Position = m.Apply(Position); Rotation += Xf.Angle(m);
            double k = Xf.Scale(m); ScaleFactors = new Scale3d(ScaleFactors.X * k, ScaleFactors.Y * k, ScaleFactors.Z * k);
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            var m = BlockTransform;
            foreach (var e in Parts())
            {
                var c = (Entity)e.Clone();
                c.Transform(m);
                entitySet.Add(c);
            }
        }

        public void ExplodeToOwnerSpace()
        {
            var owner = (BlockTableRecord)OwnerId.Object;
            var set = new DBObjectCollection();
            Explode(set);
            foreach (Entity e in set) owner.AppendEntity(e);
        }

    }

}
