// Stand-in of the CAD host's curves: line, arc, circle, lightweight, 2D and 3D polylines and splines,
// measured on their line and arc pieces (CurveGeometry.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Curve : Entity
    {
        /// <summary>The curve's pieces, from start to end.</summary>
        internal abstract List<Piece> Pieces_();
        internal override List<Piece> Outline() => Pieces_();
        public virtual bool Closed { get => false; set { } }
        public virtual Point3d StartPoint { get { var p = Pieces_(); return p.Count == 0 ? Point3d.Origin : p[0].A; } set { } }
        public virtual Point3d EndPoint { get { var p = Pieces_(); return p.Count == 0 ? Point3d.Origin : p[p.Count - 1].B; } set { } }
        public virtual double StartParam => 0;
        public virtual double EndParam => Pieces_().Count;
        /// <summary>The parameter at a fraction t of piece i; the default is i + t, as along a polyline.</summary>
        internal virtual double Param(int i, double t) => i + t;
        internal virtual (int, double) Unparam(double p)
        {
            int n = Pieces_().Count;
            int i = Math.Max(0, Math.Min(n - 1, (int)Math.Floor(p)));
            return (i, p - i);
        }

        public double Length => Pieces_().Sum(p => p.Length);
        /// <summary>A spline through the curve's vertices.</summary>
        public virtual Spline Spline => new Spline(Pieces.Densify(Pieces_()), Closed);
        public virtual double Area => Pieces.Area(Pieces_());
        internal override NetTopologySuite.Geometries.Geometry Shape() => Pieces.ToLineString(Pieces_());
        internal override IEnumerable<Point3d> ExtentPoints() => Pieces.Densify(Pieces_());
        internal override IEnumerable<Point3d> StretchPoints() => Pieces_().Select(p => p.A).Concat(Closed ? new Point3d[0] : Pieces_().Skip(Pieces_().Count - 1).Select(p => p.B));

        static Autodesk.AutoCAD.Runtime.Exception Invalid() => new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);

        /// <summary>The piece index and fraction nearest the point, optionally on the extended curve.</summary>
        internal (int, double, Point3d) Nearest(Point3d p, bool extend)
        {
            var ps = Pieces_();
            if (ps.Count == 0) throw Invalid();
            int best = 0; double bt = 0, bd = double.MaxValue; Point3d bp = ps[0].A;
            bool open = !Closed;
            for (int i = 0; i < ps.Count; i++)
            {
                bool es = extend && open && i == 0;
                bool ee = extend && open && i == ps.Count - 1;
                double t = ps[i].Nearest(p, es, ee);
                if (ps[i].IsArc && !es && !ee && (t < 0 || t > 1)) t = t < 0 ? 0 : 1;
                var q = ps[i].At(t);
                double d = q.DistanceTo(p);
                if (d < bd - 1e-12) { bd = d; best = i; bt = t; bp = q; }
            }
            return (best, bt, bp);
        }

        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend) => Nearest(givenPoint, extend).Item3;

        (int, double) OnCurve(Point3d p)
        {
            var (i, t, q) = Nearest(p, false);
            if (q.DistanceTo(p) > 1e-6 * Math.Max(1, Length)) throw Invalid();
            return (i, t);
        }

        /// <summary>The length along the curve up to fraction t of piece i.</summary>
        double DistAt((int, double) at)
        {
            var (i, t) = at;
            var ps = Pieces_();
            return ps.Take(i).Sum(p => p.Length) + ps[i].Length * t;
        }

        public double GetDistAtPoint(Point3d point) => DistAt(OnCurve(point));

        public double GetDistanceAtParameter(double value) => DistAt(Unparam(value));

        public double GetParameterAtPoint(Point3d point) { var (i, t) = OnCurve(point); return Param(i, t); }

        (int, double) AtDist(double dist)
        {
            var ps = Pieces_();
            double len = ps.Sum(p => p.Length);
            if (dist < -1e-9 || dist > len + 1e-9 || ps.Count == 0) throw Invalid();
            for (int i = 0; i < ps.Count; i++)
            {
                double l = ps[i].Length;
                if (dist <= l || i == ps.Count - 1) return (i, l == 0 ? 0 : Math.Max(0, Math.Min(1, dist / l)));
                dist -= l;
            }
            return (ps.Count - 1, 1);
        }

        public Point3d GetPointAtDist(double value) { var (i, t) = AtDist(value); return Pieces_()[i].At(t); }

        /// <summary>The first derivative with respect to the parameter.</summary>
        public Vector3d GetFirstDerivative(double parameter)
        {
            var (i, t) = Unparam(parameter);
            var ps = Pieces_();
            double dp = Param(i, 1) - Param(i, 0);
            return ps[i].Tangent(t) / (dp == 0 ? 1 : dp);
        }
        public Vector3d GetFirstDerivative(Point3d point) => GetFirstDerivative(GetParameterAtPoint(point));

        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var p in Pieces_())
            {
                Curve c;
                if (p.IsArc)
                {
                    double s = p.Sweep > 0 ? p.A0 : p.A0 + p.Sweep;
                    c = new Arc(p.C, p.R, s, s + Math.Abs(p.Sweep));
                }
                else c = new Line(p.A, p.B);
                c.CopyLook(this);
                entitySet.Add(c);
            }
        }

    }

    public class DoubleCollection : List<double> { }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { start = pointer1; end = pointer2; }
        Point3d start, end;
        public override Point3d StartPoint { get => start; set => start = value; }
        public override Point3d EndPoint { get => end; set => end = value; }
        public double Angle { get { double a = Math.Atan2(end.Y - start.Y, end.X - start.X); return a < 0 ? a + 2 * Math.PI : a; } }
        /// <summary>
        /// Fixed to the Z axis with no setter, where the host's line has a normal that can be read
        /// and set.
        /// </summary>
        public Vector3d Normal => Vector3d.ZAxis;
        internal override List<Piece> Pieces_() => new List<Piece> { Piece.Line(start, end) };
        public override double EndParam => Length;
        internal override double Param(int i, double t) => t * start.DistanceTo(end);
        internal override (int, double) Unparam(double p) { double l = start.DistanceTo(end); return (0, l == 0 ? 0 : p / l); }
        internal override void Transform(Matrix3d m) { start = m.Apply(start); end = m.Apply(end); }
    }

    public class Circle : Curve
    {
        public Circle() { }
        /// <summary>
        /// The normal argument is dropped and Normal stays the Z axis, whereas the host's circle
        /// takes the given normal as the plane it lies in.
        /// </summary>
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Radius = radius; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public override bool Closed => true;
        public override double Area => Math.PI * Radius * Radius;
        internal override List<Piece> Pieces_() => new List<Piece> { Piece.Arc(Center, Radius, 0, 2 * Math.PI) };
        public override double EndParam => 2 * Math.PI;
        internal override double Param(int i, double t) => t * 2 * Math.PI;
        internal override (int, double) Unparam(double p) => (0, p / (2 * Math.PI));
        internal override void Transform(Matrix3d m) { Center = m.Apply(Center); Radius *= Xf.Scale(m); }
        internal override NetTopologySuite.Geometries.Geometry Shape() => Pieces.ToLineString(Pieces_());
    }

    public class Arc : Curve
    {
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) { Center = center; Radius = radius; StartAngle = startAngle; EndAngle = endAngle; }
        /// <summary>
        /// The normal argument is dropped here as well and Normal stays the Z axis, unlike the
        /// host's arc, which lies in the plane of the given normal.
        /// </summary>
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle) : this(center, radius, startAngle, endAngle) { }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        double Sweep { get { double s = EndAngle - StartAngle; while (s <= 0) s += 2 * Math.PI; while (s > 2 * Math.PI) s -= 2 * Math.PI; return s; } }
        internal override List<Piece> Pieces_() => new List<Piece> { Piece.Arc(Center, Radius, StartAngle, Sweep) };
        public override double StartParam => StartAngle;
        public override double EndParam => StartAngle + Sweep;
        internal override double Param(int i, double t) => StartAngle + t * Sweep;
        internal override (int, double) Unparam(double p) => (0, (p - StartAngle) / Sweep);
        internal override void Transform(Matrix3d m)
        {
            Center = m.Apply(Center); Radius *= Xf.Scale(m);
            double a = Xf.Angle(m); StartAngle += a; EndAngle += a;
        }
    }

    /// <summary>The lightweight polyline: 2D vertices with bulges at one elevation.</summary>
    public class Polyline : Curve
    {
        internal List<Point2d> Vertices = new List<Point2d>();
        internal List<double> Bulges = new List<double>();
        internal List<double> Widths = new List<double>();
        bool closed;
        public Polyline() { }
        public Polyline(int vertices) { }
        public override bool Closed { get => closed; set => closed = value; }
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public int NumberOfVertices => Vertices.Count;
        public bool Plinegen { get; set; }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            // Only the start width is kept and the end width is dropped, unlike the host, which
            // stores both widths for each vertex.
            Vertices.Insert(index, pt); Bulges.Insert(index, bulge); Widths.Insert(index, startWidth);
        }
        public void RemoveVertexAt(int index) { Vertices.RemoveAt(index); Bulges.RemoveAt(index); Widths.RemoveAt(index); }
        public Point2d GetPoint2dAt(int index) => Vertices[index];
        public Point3d GetPoint3dAt(int index) => new Point3d(Vertices[index].X, Vertices[index].Y, Elevation);
        public void SetPointAt(int index, Point2d pt) => Vertices[index] = pt;
        public double GetBulgeAt(int index) => Bulges[index];

        internal override List<Piece> Pieces_()
        {
            var r = new List<Piece>();
            int n = Vertices.Count;
            if (n == 1) r.Add(Piece.Line(GetPoint3dAt(0), GetPoint3dAt(0)));
            for (int i = 0; i < n - 1 + (closed && n > 1 ? 1 : 0); i++)
                r.Add(Piece.Bulged(GetPoint3dAt(i), GetPoint3dAt((i + 1) % n), Bulges[i]));
            return r;
        }
        public override double EndParam => Math.Max(0, Pieces_().Count);

        /// <summary>Takes the vertices of a 2D polyline (its fit or spline curve as it is drawn).</summary>
        public void ConvertFrom(Entity entity, bool transferId)
        {
            Vertices.Clear(); Bulges.Clear(); Widths.Clear();
            if (entity is Polyline2d p2)
            {
                foreach (var v in p2.DrawnVertices()) AddVertexAt(NumberOfVertices, new Point2d(v.X, v.Y), 0, 0, 0);
                Elevation = p2.Elevation; closed = p2.Closed;
                CopyLook(p2);
                if (transferId && p2.Db != null)
                {
                    var owner = (BlockTableRecord)p2.OwnerId.Object;
                    Db = p2.Db; H = p2.H; OwnerId = p2.OwnerId;
                    Db.Objects[H] = this;
                }
            }
            else throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
        }

        internal override void Transform(Matrix3d m)
        {
            for (int i = 0; i < Vertices.Count; i++)
            {
                var q = m.Apply(new Point3d(Vertices[i].X, Vertices[i].Y, Elevation));
                Vertices[i] = new Point2d(q.X, q.Y);
            }
            Elevation = m.Apply(new Point3d(0, 0, Elevation)).Z;
            var x = m.ApplyVector(Vector3d.XAxis); var y = m.ApplyVector(Vector3d.YAxis);
            if (x.X * y.Y - x.Y * y.X < 0) for (int i = 0; i < Bulges.Count; i++) Bulges[i] = -Bulges[i];
        }
    }

    public enum Poly2dType { SimplePoly = 0, FitCurvePoly = 1, QuadSplinePoly = 2, CubicSplinePoly = 3 }
    public enum Poly3dType { SimplePoly = 0, QuadSplinePoly = 1, CubicSplinePoly = 2 }

    /// <summary>The heavy 2D polyline: vertices at one elevation, straight or smoothed by a spline.</summary>
    public class Polyline2d : Curve
    {
        internal List<Point3d> Points = new List<Point3d>();
        internal List<double> Bulges = new List<double>();
        bool closed;
        public Polyline2d() { }
        public Polyline2d(Poly2dType type, Point3dCollection vertices, double elevation, bool closed, double startWidth, double endWidth, DoubleCollection bulges)
        {
            PolyType = type; Elevation = elevation; this.closed = closed;
            for (int i = 0; i < vertices.Count; i++) { Points.Add(vertices[i]); Bulges.Add(bulges != null && i < bulges.Count ? bulges[i] : 0); }
        }
        public Poly2dType PolyType { get; set; }
        public double Elevation { get; set; }
        public override bool Closed { get => closed; set => closed = value; }
        /// <summary>
        /// Fixed to the Z axis with no setter, where the host's 2D polyline has a settable normal.
        /// </summary>
        public Vector3d Normal => Vector3d.ZAxis;
        public override Spline Spline => new Spline(Points.Select(p => new Point3d(p.X, p.Y, Elevation)), closed);

        internal IEnumerable<Point3d> Corners() => Points.Select(p => new Point3d(p.X, p.Y, Elevation));
        /// <summary>The points as the polyline is drawn: its vertices, or points along its spline when smoothed.</summary>
        internal List<Point3d> DrawnVertices() => PolyType == Poly2dType.SimplePoly ? Corners().ToList() : Spline.Sample().Select(p => new Point3d(p.X, p.Y, Elevation)).ToList();

        internal override List<Piece> Pieces_()
        {
            var v = DrawnVertices();
            var r = new List<Piece>();
            int n = v.Count;
            bool simple = PolyType == Poly2dType.SimplePoly;
            for (int i = 0; i < n - 1 + (closed && n > 1 ? 1 : 0); i++)
                r.Add(simple ? Piece.Bulged(v[i], v[(i + 1) % n], Bulges[i]) : Piece.Line(v[i], v[(i + 1) % n]));
            return r;
        }
        public override double EndParam => Pieces_().Count;
        internal override void Transform(Matrix3d m)
        {
            for (int i = 0; i < Points.Count; i++) Points[i] = m.Apply(new Point3d(Points[i].X, Points[i].Y, Elevation));
            Elevation = m.Apply(new Point3d(0, 0, Elevation)).Z;
        }
    }

    /// <summary>The 3D polyline: straight pieces between 3D vertices.</summary>
    public class Polyline3d : Curve
    {
        internal List<Point3d> Points = new List<Point3d>();
        bool closed;
        public Polyline3d() { }
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed) { PolyType = type; Points.AddRange(vertices); this.closed = closed; }
        public Poly3dType PolyType { get; set; }
        public override bool Closed { get => closed; set => closed = value; }
        internal override List<Piece> Pieces_()
        {
            var r = new List<Piece>();
            int n = Points.Count;
            for (int i = 0; i < n - 1 + (closed && n > 1 ? 1 : 0); i++) r.Add(Piece.Line(Points[i], Points[(i + 1) % n]));
            return r;
        }
        internal override void Transform(Matrix3d m) { for (int i = 0; i < Points.Count; i++) Points[i] = m.Apply(Points[i]); }
    }

    public enum SplineType { FitPoints = 0, ControlPoints = 1 }

    /// <summary>A spline kept by its control points and drawn as a uniform cubic B-spline through them
    /// (clamped at open ends), sampled into short straight pieces.</summary>
    public class Spline : Curve
    {
        internal List<Point3d> Control = new List<Point3d>();
        bool closed;
        public Spline() { }
        internal Spline(IEnumerable<Point3d> controlPoints, bool closed) { Control.AddRange(controlPoints); this.closed = closed; }
        /// <summary>
        /// The fit points are stored as control points, and the knot parameterization and fit
        /// tolerance are ignored, so the sampled curve is smoothed past these points instead of
        /// passing through them as the host's fitted spline does.
        /// </summary>
        public Spline(Point3dCollection fitPoints, KnotParameterizationEnum knotParam, int degree, double fitTolerance) { Control.AddRange(fitPoints); Degree = degree; }
        /// <summary>
        /// The order and fit tolerance are ignored, so Degree stays 3 and the points again become
        /// control points instead of points the curve is fitted through.
        /// </summary>
        public Spline(Point3dCollection fitPoints, int order, double fitTolerance) { Control.AddRange(fitPoints); }
        /// <summary>
        /// Sample always draws a cubic whatever this holds, while in the host the degree changes
        /// the shape of the curve.
        /// </summary>
        public int Degree { get; set; } = 3;
        public SplineType Type { get; set; }
        public override bool Closed { get => closed; set => closed = value; }
        public int NumControlPoints => Control.Count;
        public Point3d GetControlPointAt(int index) => Control[index];
        public void SetControlPointAt(int index, Point3d point) => Control[index] = point;
        /// <summary>
        /// The weight is ignored, and the knot parameter is rounded up and clamped to a list
        /// position, where the host places the point by knot value and keeps its weight.
        /// </summary>
        public void InsertControlPointAt(double knotParam, Point3d ctrlPt, double weight)
        {
            int i = Math.Max(0, Math.Min(Control.Count, (int)Math.Ceiling(knotParam)));
            Control.Insert(i, ctrlPt);
        }

        internal List<Point3d> Sample()
        {
            int n = Control.Count;
            if (n < 3) return Control.ToList();
            var pts = new List<Point3d>();
            var c = closed ? Control.Concat(Control.Take(3)).ToList() : new[] { Control[0], Control[0] }.Concat(Control).Concat(new[] { Control[n - 1], Control[n - 1] }).ToList();
            const int steps = 8;
            for (int i = 0; i + 3 < c.Count; i++)
                for (int s = 0; s < steps; s++)
                {
                    double t = (double)s / steps, it = 1 - t;
                    double b0 = it * it * it / 6, b1 = (3 * t * t * t - 6 * t * t + 4) / 6, b2 = (-3 * t * t * t + 3 * t * t + 3 * t + 1) / 6, b3 = t * t * t / 6;
                    pts.Add(new Point3d(
                        b0 * c[i].X + b1 * c[i + 1].X + b2 * c[i + 2].X + b3 * c[i + 3].X,
                        b0 * c[i].Y + b1 * c[i + 1].Y + b2 * c[i + 2].Y + b3 * c[i + 3].Y,
                        b0 * c[i].Z + b1 * c[i + 1].Z + b2 * c[i + 2].Z + b3 * c[i + 3].Z));
                }
            pts.Add(closed ? pts[0] : Control[n - 1]);
            if (!closed) pts[0] = Control[0];
            return pts;
        }

        internal override List<Piece> Pieces_()
        {
            var v = Sample();
            var r = new List<Piece>();
            for (int i = 0; i < v.Count - 1; i++) r.Add(Piece.Line(v[i], v[i + 1]));
            return r;
        }
        internal override void Transform(Matrix3d m) { for (int i = 0; i < Control.Count; i++) Control[i] = m.Apply(Control[i]); }

        /// <summary>The spline as a lightweight polyline through points along it, at its first point's height.</summary>
        public Curve ToPolyline()
        {
            var pl = new Polyline();
            var pts = Sample();
            if (closed && pts.Count > 1) pts.RemoveAt(pts.Count - 1);
            foreach (var p in pts) pl.AddVertexAt(pl.NumberOfVertices, new Point2d(p.X, p.Y), 0, 0, 0);
            pl.Elevation = pts.Count > 0 ? pts[0].Z : 0;
            pl.Closed = closed;
            pl.CopyLook(this);
            return pl;
        }
    }

    /// <summary>Intersections between any two entities' outlines, in 3D: pieces crossing in plan meet where their heights agree.</summary>
    internal static class CurveOps
    {
        public static IEnumerable<Point3d> Intersections(Entity a, Entity b, bool extA, bool extB)
        {
            var pa = a.Outline(); var pb = b.Outline();
            bool openA = !(a is Curve ca) || !ca.Closed, openB = !(b is Curve cb) || !cb.Closed;
            var result = new List<Point3d>();
            for (int i = 0; i < pa.Count; i++)
                for (int j = 0; j < pb.Count; j++)
                {
                    bool aS = extA && openA && i == 0, aE = extA && openA && i == pa.Count - 1;
                    bool bS = extB && openB && j == 0, bE = extB && openB && j == pb.Count - 1;
                    foreach (var (t, u) in Pieces.Cross(pa[i], pb[j], aS, aE, bS, bE))
                    {
                        var p = pa[i].At(t); var q = pb[j].At(u);
                        double tol = 1e-6 * Math.Max(1, Math.Abs(p.Z) + Math.Abs(q.Z));
                        if (Math.Abs(p.Z - q.Z) <= tol) result.Add(p);
                    }
                }
            return result;
        }
    }
}
