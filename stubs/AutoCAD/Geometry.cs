// Stand-in of the CAD host's geometry types (Autodesk.AutoCAD.Geometry): the members CyroRio calls.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public double X { get; }
        public double Y { get; }
        public Point2d(double x, double y) { X = x; Y = y; }
        public static Point2d Origin => new Point2d(0, 0);
        public double GetDistanceTo(Point2d p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y));
        public bool IsEqualTo(Point2d p) => GetDistanceTo(p) < 1e-10;
        public double[] ToArray() => new[] { X, Y };
        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static bool operator ==(Point2d a, Point2d b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point2d a, Point2d b) => !(a == b);
        public override bool Equals(object o) => o is Point2d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode();
        public override string ToString() => "(" + X + "," + Y + ")";
    }

    public struct Point3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(double[] xyz) { X = xyz[0]; Y = xyz[1]; Z = xyz.Length > 2 ? xyz[2] : 0; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y) + (Z - p.Z) * (Z - p.Z));
        /// <summary>
        /// The plane is ignored here and the Z value is simply dropped, whereas AutoCAD gives the
        /// point's 2D coordinates in the plane's own coordinate system; the two agree only for the
        /// world XY plane.
        /// </summary>
        public Point2d Convert2d(Plane plane) => new Point2d(X, Y);
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        public Point3d Add(Vector3d v) => this + v;
        public bool IsEqualTo(Point3d p) => DistanceTo(p) < 1e-10;
        public double[] ToArray() => new[] { X, Y, Z };
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object o) => o is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        public override string ToString() => "(" + X + "," + Y + "," + Z + ")";
    }

    public struct Vector2d
    {
        public double X { get; }
        public double Y { get; }
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        public double Angle { get { double a = Math.Atan2(Y, X); return a < 0 ? a + 2 * Math.PI : a; } }
        public Vector2d GetNormal() { double l = Length; return l == 0 ? this : new Vector2d(X / l, Y / l); }
        public double DotProduct(Vector2d v) => X * v.X + Y * v.Y;
        public static Vector2d operator *(Vector2d v, double d) => new Vector2d(v.X * d, v.Y * d);
        public static Vector2d operator *(double d, Vector2d v) => new Vector2d(v.X * d, v.Y * d);
    }

    public struct Vector3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3d GetNormal() { double l = Length; return l == 0 ? this : new Vector3d(X / l, Y / l, Z / l); }
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public Vector3d TransformBy(Matrix3d m) => m.ApplyVector(this);
        public Vector3d Negate() => new Vector3d(-X, -Y, -Z);
        /// <summary>The angle of the vector in the plane, counter-clockwise from the plane's x axis.</summary>
        public double AngleOnPlane(Plane plane)
        {
            Vector3d n = plane.Normal.GetNormal();
            Vector3d x = Math.Abs(n.Z) > 0.999999 ? XAxis : ZAxis.CrossProduct(n).GetNormal();
            Vector3d y = n.CrossProduct(x);
            double a = Math.Atan2(DotProduct(y), DotProduct(x));
            return a < 0 ? a + 2 * Math.PI : a;
        }
        /// <summary>
        /// As with Point3d.Convert2d, the plane is ignored here and only Z is dropped, whereas
        /// AutoCAD expresses the vector in the plane's coordinate system.
        /// </summary>
        public Vector2d Convert2d(Plane plane) => new Vector2d(X, Y);
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        public static Vector3d operator *(double d, Vector3d v) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        public static Vector3d operator /(Vector3d v, double d) => new Vector3d(v.X / d, v.Y / d, v.Z / d);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => a.Negate();
    }

    public struct Scale3d
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Scale3d(double s) { X = Y = Z = s; }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static bool operator ==(Scale3d a, Scale3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Scale3d a, Scale3d b) => !(a == b);
        public override bool Equals(object o) => o is Scale3d s && s == this;
        public override int GetHashCode() => X.GetHashCode();
        public override string ToString() => "(" + X + "," + Y + "," + Z + ")";
    }

    /// <summary>A 4×4 affine transformation, row-major.</summary>
    public struct Matrix3d
    {
        readonly double[] m;
        Matrix3d(double[] v) { m = v; }
        double[] M => m ?? new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        public static Matrix3d Identity => new Matrix3d(null);
        public double this[int row, int col] => M[row * 4 + col];
        public Point3d Apply(Point3d p)
        {
            var a = M;
            return new Point3d(a[0] * p.X + a[1] * p.Y + a[2] * p.Z + a[3], a[4] * p.X + a[5] * p.Y + a[6] * p.Z + a[7], a[8] * p.X + a[9] * p.Y + a[10] * p.Z + a[11]);
        }
        public Vector3d ApplyVector(Vector3d p)
        {
            var a = M;
            return new Vector3d(a[0] * p.X + a[1] * p.Y + a[2] * p.Z, a[4] * p.X + a[5] * p.Y + a[6] * p.Z, a[8] * p.X + a[9] * p.Y + a[10] * p.Z);
        }
        public static Matrix3d operator *(Matrix3d x, Matrix3d y)
        {
            var a = x.M; var b = y.M; var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++) r[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
            return new Matrix3d(r);
        }
        internal static Matrix3d FromDiagonal(double x, double y, double z) => new Matrix3d(new double[] { x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1 });
        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        /// <summary>A rotation about an axis parallel to Z through the centre (the code turns in plan only).</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d c)
        {
            double s = Math.Sin(angle), co = Math.Cos(angle);
            if (axis.Z < 0) s = -s;
            return new Matrix3d(new double[] { co, -s, 0, c.X - co * c.X + s * c.Y, s, co, 0, c.Y - s * c.X - co * c.Y, 0, 0, 1, 0, 0, 0, 0, 1 });
        }
    }

    public class Plane
    {
        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }
        public Plane(Point3d origin, Vector3d normal) { PointOnPlane = origin; Normal = normal; }
    }

    /// <summary>An arc through three points, in the XY plane.</summary>
    public class CircularArc3d
    {
        public Point3d Center { get; }
        public double Radius { get; }
        public Vector3d Normal { get; }
        public Vector3d ReferenceVector => Vector3d.XAxis;
        public double StartAngle { get; }
        public double EndAngle { get; }
        public CircularArc3d(Point3d p1, Point3d p2, Point3d p3)
        {
            double ax = p1.X, ay = p1.Y, bx = p2.X, by = p2.Y, cx = p3.X, cy = p3.Y;
            double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            double ux = ((ax * ax + ay * ay) * (by - cy) + (bx * bx + by * by) * (cy - ay) + (cx * cx + cy * cy) * (ay - by)) / d;
            double uy = ((ax * ax + ay * ay) * (cx - bx) + (bx * bx + by * by) * (ax - cx) + (cx * cx + cy * cy) * (bx - ax)) / d;
            Center = new Point3d(ux, uy, p1.Z);
            Radius = Math.Sqrt((ax - ux) * (ax - ux) + (ay - uy) * (ay - uy));
            bool ccw = (bx - ax) * (cy - ay) - (by - ay) * (cx - ax) > 0;
            Normal = ccw ? Vector3d.ZAxis : Vector3d.ZAxis.Negate();
            double a1 = Math.Atan2(ay - uy, ax - ux), a3 = Math.Atan2(cy - uy, cx - ux);
            if (!ccw) { a1 = -a1; a3 = -a3; }
            double sweep = a3 - a1;
            while (sweep < 0) sweep += 2 * Math.PI;
            StartAngle = 0;
            EndAngle = sweep;
            ReferenceAngle = a1;
        }
        internal double ReferenceAngle;
    }

    public class Point2dCollection : List<Point2d>
    {
        public Point2dCollection() { }
        public Point2dCollection(IEnumerable<Point2d> pts) : base(pts) { }
        public Point2dCollection(Point2d[] pts) : base(pts) { }
    }

    public class Point3dCollection : List<Point3d>, IDisposable
    {
        /// <summary>
        /// Dispose does nothing here, whereas AutoCAD's collection holds native memory that Dispose
        /// releases.
        /// </summary>
        public void Dispose() { }
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] pts) : base(pts) { }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public enum KnotParameterizationEnum { Chord = 0, SqrtChord = 1, Uniform = 2, Custom = 15 }
}
