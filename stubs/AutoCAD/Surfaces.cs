// Stand-in of the CAD host's hatches and regions: closed areas kept as NetTopologySuite polygons.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Polygonize;
using NetTopologySuite.Operation.Union;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }
    [Flags] public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16 }
    public enum BooleanOperationType { BoolUnite = 0, BoolIntersect = 1, BoolSubtract = 2 }

    internal static class Areas
    {
        public static NetTopologySuite.Geometries.Geometry Empty => Pieces.Factory.CreatePolygon();

        public static List<Piece> Ring(NetTopologySuite.Geometries.LineString ring)
        {
            var c = ring.Coordinates;
            var r = new List<Piece>();
            for (int i = 0; i + 1 < c.Length; i++) r.Add(Piece.Line(new Point3d(c[i].X, c[i].Y, 0), new Point3d(c[i + 1].X, c[i + 1].Y, 0)));
            return r;
        }

        public static IEnumerable<Polygon> Polygons(NetTopologySuite.Geometries.Geometry g)
        {
            for (int i = 0; i < g.NumGeometries; i++)
                if (g.GetGeometryN(i) is Polygon p && !p.IsEmpty) yield return p;
        }

        /// <summary>The faces that the curves' linework closes, noded where the curves cross.</summary>
        public static List<Polygon> Faces(IEnumerable<Entity> curves)
        {
            var lines = curves.Select(c => Pieces.ToLineString(c.Outline())).Where(g => g is LineString).ToList();
            if (lines.Count == 0) return new List<Polygon>();
            var noded = UnaryUnionOp.Union(lines);
            var pz = new Polygonizer();
            pz.Add(noded);
            return pz.GetPolygons().Cast<Polygon>().ToList();
        }
    }

    public class Hatch : Entity
    {
        internal NetTopologySuite.Geometries.Geometry Area_ = Areas.Empty;
        public string PatternName { get; private set; } = "SOLID";
        public HatchPatternType PatternType { get; private set; }
        public double PatternScale { get; set; } = 1;
        public double PatternAngle { get; set; }
        public Point2d Origin { get; set; }
        public bool Associative { get; set; }
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Area => Area_.Area;

        public void SetHatchPattern(HatchPatternType patType, string patName) { PatternType = patType; PatternName = patName; }
        public void SetDatabaseDefaults(bool _) => SetDatabaseDefaults();

        /// <summary>Adds the area closed by the curves; an inner loop cuts a hole in the outer.</summary>
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            // loopType is ignored here, and whether a loop adds area or cuts a hole depends only
            // on the symmetric difference with the earlier loops, whereas AutoCAD keeps each
            // loop's type and reports it per loop.
            var ents = dbObjIds.Cast<ObjectId>().Select(i => i.Object as Entity).Where(e => e != null).ToList();
            var faces = Areas.Faces(ents);
            NetTopologySuite.Geometries.Geometry loop = faces.Count == 0 ? Areas.Empty : UnaryUnionOp.Union(faces.Cast<NetTopologySuite.Geometries.Geometry>().ToList());
            Area_ = Area_.IsEmpty ? loop : Area_.SymmetricDifference(loop);
        }
        /// <summary>
        /// The body is empty here, so no pattern lines are ever computed, whereas AutoCAD builds
        /// the hatch's pattern geometry from its boundary in this call.
        /// </summary>
        public void EvaluateHatch(bool underEstimateNumLines) { }

        internal override NetTopologySuite.Geometries.Geometry Shape() => Area_;
        internal override IEnumerable<Point3d> ExtentPoints() => Area_.Coordinates.Select(c => new Point3d(c.X, c.Y, Elevation));
        internal override List<Piece> Outline() => Areas.Polygons(Area_).SelectMany(p => new[] { p.ExteriorRing }.Concat(p.InteriorRings)).SelectMany(r => Areas.Ring((LineString)r)).ToList();
        internal override void Transform(Matrix3d m)
        {
            Area_ = Transformed(Area_, m);
            PatternAngle += Xf.Angle(m); PatternScale *= Xf.Scale(m);
        }
        internal static NetTopologySuite.Geometries.Geometry Transformed(NetTopologySuite.Geometries.Geometry g, Matrix3d m)
        {
            var c = g.Copy();
            c.Apply(new Mover(m));
            c.GeometryChanged();
            return c;
        }
        sealed class Mover : ICoordinateSequenceFilter
        {
            readonly Matrix3d m;
            public Mover(Matrix3d m) { this.m = m; }
            public void Filter(CoordinateSequence seq, int i)
            {
                var p = m.Apply(new Point3d(seq.GetX(i), seq.GetY(i), 0));
                seq.SetX(i, p.X); seq.SetY(i, p.Y);
            }
            public bool Done => false;
            public bool GeometryChanged => true;
        }
    }

    public class Region : Entity
    {
        internal NetTopologySuite.Geometries.Geometry Area_ = Areas.Empty;
        public double Area => Area_.Area;
        public bool IsNull => Area_.IsEmpty;
        /// <summary>
        /// The normal is fixed to +Z here, whereas AutoCAD reports the normal of the plane the
        /// region lies in.
        /// </summary>
        public Vector3d Normal => Vector3d.ZAxis;

        /// <summary>One region for each closed curve, and one for each face that the open curves close together.</summary>
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            var r = new DBObjectCollection();
            var curves = curveSegments.Cast<Entity>().ToList();
            bool Closed(Entity e) => e is Curve c && (c.Closed || c.StartPoint.DistanceTo(c.EndPoint) < 1e-9);
            foreach (var c in curves.Where(Closed))
                foreach (var f in Areas.Faces(new[] { c }))
                    r.Add(new Region { Area_ = f });
            foreach (var f in Areas.Faces(curves.Where(c => !Closed(c))))
                r.Add(new Region { Area_ = f });
            return r;
        }

        public void BooleanOperation(BooleanOperationType operation, Region otherRegion)
        {
            Db?.Snapshot(this);
            switch (operation)
            {
                case BooleanOperationType.BoolUnite: Area_ = Area_.Union(otherRegion.Area_); break;
                case BooleanOperationType.BoolIntersect: Area_ = Area_.Intersection(otherRegion.Area_); break;
                default: Area_ = Area_.Difference(otherRegion.Area_); break;
            }
            // As in the host, the other region is emptied by the operation.
            otherRegion.Db?.Snapshot(otherRegion);
            otherRegion.Area_ = Areas.Empty;
        }

        /// <summary>A region of several separate areas explodes into one region each; a single area into its edges as lines.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            var polys = Areas.Polygons(Area_).ToList();
            if (polys.Count > 1)
            {
                foreach (var p in polys) { var r = new Region { Area_ = p }; r.CopyLook(this); entitySet.Add(r); }
                return;
            }
            // A single area always explodes into straight lines here, because the polygon rings
            // hold only vertices, whereas AutoCAD gives back arcs and other curves for curved
            // edges.
            foreach (var piece in Outline())
            {
                var l = new Line(piece.A, piece.B);
                l.CopyLook(this);
                entitySet.Add(l);
            }
        }

        internal override NetTopologySuite.Geometries.Geometry Shape() => Area_;
        internal override IEnumerable<Point3d> ExtentPoints() => Area_.Coordinates.Select(c => new Point3d(c.X, c.Y, 0));
        internal override List<Piece> Outline() => Areas.Polygons(Area_).SelectMany(p => new[] { p.ExteriorRing }.Concat(p.InteriorRings)).SelectMany(r => Areas.Ring((LineString)r)).ToList();
        internal override void Transform(Matrix3d m) => Area_ = Hatch.Transformed(Area_, m);
    }
}
