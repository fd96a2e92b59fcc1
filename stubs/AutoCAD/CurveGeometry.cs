// Stand-in of the CAD host's curve geometry: every curve is a chain of line and arc pieces, on which
// length, points along, closest points and intersections are computed.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using NetTopologySuite.Geometries;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A line piece from A to B, or an arc piece about C of radius R from angle A0 through Sweep (counter-clockwise when positive).</summary>
    internal struct Piece
    {
        public bool IsArc;
        public Point3d A, B;
        public Point3d C;
        public double R, A0, Sweep;

        public static Piece Line(Point3d a, Point3d b) => new Piece { A = a, B = b };
        public static Piece Arc(Point3d c, double r, double a0, double sweep)
        {
            var p = new Piece { IsArc = true, C = c, R = r, A0 = a0, Sweep = sweep };
            p.A = p.At(0); p.B = p.At(1);
            return p;
        }

        /// <summary>The piece from a to b with the polyline bulge (tan of a quarter of the sweep).</summary>
        public static Piece Bulged(Point3d a, Point3d b, double bulge)
        {
            if (Math.Abs(bulge) < 1e-12 || a.DistanceTo(b) < 1e-12) return Line(a, b);
            double sweep = 4 * Math.Atan(bulge);
            double chord = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
            double r = chord / (2 * Math.Sin(Math.Abs(sweep) / 2));
            double mx = (a.X + b.X) / 2, my = (a.Y + b.Y) / 2;
            double h = r * Math.Cos(Math.Abs(sweep) / 2) * Math.Sign(bulge);
            double ux = (b.X - a.X) / chord, uy = (b.Y - a.Y) / chord;
            // The centre lies to the left of the chord for a counter-clockwise arc of less than half a turn.
            var c = new Point3d(mx - uy * h, my + ux * h, a.Z);
            double a0 = Math.Atan2(a.Y - c.Y, a.X - c.X);
            var p = Arc(c, r, a0, sweep);
            p.A = a; p.B = b;
            return p;
        }

        public double Length => IsArc ? Math.Abs(Sweep) * R : A.DistanceTo(B);

        public Point3d At(double t)
        {
            if (!IsArc) return new Point3d(A.X + (B.X - A.X) * t, A.Y + (B.Y - A.Y) * t, A.Z + (B.Z - A.Z) * t);
            double a = A0 + Sweep * t;
            return new Point3d(C.X + R * Math.Cos(a), C.Y + R * Math.Sin(a), C.Z);
        }

        public Vector3d Tangent(double t)
        {
            if (!IsArc) return B - A;
            double a = A0 + Sweep * t;
            return new Vector3d(-Math.Sin(a), Math.Cos(a), 0) * (Sweep * R);
        }

        /// <summary>The fraction along the piece of the point nearest p; with extend, a line piece runs on past its ends (t outside 0..1) and an arc piece goes round its whole circle.</summary>
        public double Nearest(Point3d p, bool extendStart, bool extendEnd)
        {
            if (!IsArc)
            {
                var d = B - A;
                double l2 = d.X * d.X + d.Y * d.Y + d.Z * d.Z;
                if (l2 == 0) return 0;
                double t = ((p.X - A.X) * d.X + (p.Y - A.Y) * d.Y + (p.Z - A.Z) * d.Z) / l2;
                if (!extendStart) t = Math.Max(t, 0);
                if (!extendEnd) t = Math.Min(t, 1);
                return t;
            }
            double ang = Math.Atan2(p.Y - C.Y, p.X - C.X);
            double tt = ArcFraction(ang);
            if (tt >= 0 && tt <= 1) return tt;
            if (extendStart || extendEnd) return tt;
            return p.DistanceTo(A) <= p.DistanceTo(B) ? 0 : 1;
        }

        /// <summary>The fraction of the sweep at which the arc reaches the angle, in [0,1] when on the arc, else beyond.</summary>
        public double ArcFraction(double ang)
        {
            double d = (ang - A0) * Math.Sign(Sweep);
            d %= 2 * Math.PI;
            if (d < 0) d += 2 * Math.PI;
            if (2 * Math.PI - d < 1e-9) d = 0;
            return d / Math.Abs(Sweep);
        }
    }

    internal static class Pieces
    {
        /// <summary>Where two pieces cross in plan, with the fractions along each; with the extend
        /// flags a line piece runs on past that end and an arc piece is its whole circle.</summary>
        public static IEnumerable<(double, double)> Cross(Piece p, Piece q, bool pS, bool pE, bool qS, bool qE)
        {
            const double eps = 1e-9;
            var found = new List<(double, double)>();
            if (!p.IsArc && !q.IsArc)
            {
                double dx1 = p.B.X - p.A.X, dy1 = p.B.Y - p.A.Y, dx2 = q.B.X - q.A.X, dy2 = q.B.Y - q.A.Y;
                double den = dx1 * dy2 - dy1 * dx2;
                if (Math.Abs(den) < 1e-14 * (Math.Abs(dx1 * dy2) + Math.Abs(dy1 * dx2) + 1e-300))
                {
                    // Parallel: overlapping collinear pieces meet at the ends that lie on the other.
                    foreach (var (pt, onP) in new[] { (q.A, true), (q.B, true), (p.A, false), (p.B, false) })
                    {
                        var self = onP ? p : q; var other = onP ? q : p;
                        double t = self.Nearest(pt, false, false);
                        if (self.At(t).DistanceTo(new Point3d(pt.X, pt.Y, self.At(t).Z)) < 1e-9 * (1 + self.Length))
                        {
                            double u = other.Nearest(pt, false, false);
                            found.Add(onP ? (t, u) : (u, t));
                        }
                    }
                    return found.Distinct();
                }
                double sx = q.A.X - p.A.X, sy = q.A.Y - p.A.Y;
                double t1 = (sx * dy2 - sy * dx2) / den;
                double t2 = (sx * dy1 - sy * dx1) / den;
                found.Add((t1, t2));
            }
            else if (p.IsArc && q.IsArc)
            {
                foreach (var pt in CircleCircle(p.C, p.R, q.C, q.R))
                    found.Add((p.ArcFraction(Math.Atan2(pt.Y - p.C.Y, pt.X - p.C.X)), q.ArcFraction(Math.Atan2(pt.Y - q.C.Y, pt.X - q.C.X))));
            }
            else
            {
                bool swap = p.IsArc;
                var l = swap ? q : p; var a = swap ? p : q;
                double dx = l.B.X - l.A.X, dy = l.B.Y - l.A.Y;
                double fx = l.A.X - a.C.X, fy = l.A.Y - a.C.Y;
                double A = dx * dx + dy * dy, B = 2 * (fx * dx + fy * dy), C = fx * fx + fy * fy - a.R * a.R;
                double disc = B * B - 4 * A * C;
                if (A > 0 && disc >= -1e-12 * B * B)
                {
                    disc = Math.Sqrt(Math.Max(disc, 0));
                    foreach (var t in disc == 0 ? new[] { -B / (2 * A) } : new[] { (-B - disc) / (2 * A), (-B + disc) / (2 * A) })
                    {
                        var pt = l.At(t);
                        double u = a.ArcFraction(Math.Atan2(pt.Y - a.C.Y, pt.X - a.C.X));
                        found.Add(swap ? (u, t) : (t, u));
                    }
                }
            }
            return found.Where(f => Ok(p, f.Item1, pS, pE, eps) && Ok(q, f.Item2, qS, qE, eps));
        }

        static bool Ok(Piece p, double t, bool extS, bool extE, double eps)
        {
            if (p.IsArc && (extS || extE)) return true;
            return (t >= -eps || extS) && (t <= 1 + eps || extE);
        }

        static IEnumerable<Point2d> CircleCircle(Point3d c1, double r1, Point3d c2, double r2)
        {
            double dx = c2.X - c1.X, dy = c2.Y - c1.Y, d = Math.Sqrt(dx * dx + dy * dy);
            if (d < 1e-12 || d > r1 + r2 + 1e-9 || d < Math.Abs(r1 - r2) - 1e-9) yield break;
            double a = (r1 * r1 - r2 * r2 + d * d) / (2 * d);
            double h = Math.Sqrt(Math.Max(r1 * r1 - a * a, 0));
            double mx = c1.X + a * dx / d, my = c1.Y + a * dy / d;
            yield return new Point2d(mx + h * dy / d, my - h * dx / d);
            if (h > 1e-12) yield return new Point2d(mx - h * dy / d, my + h * dx / d);
        }

        /// <summary>Points along the pieces, arcs in short chords, for areas and NetTopologySuite.</summary>
        public static List<Point3d> Densify(IList<Piece> pieces)
        {
            var pts = new List<Point3d>();
            foreach (var p in pieces)
            {
                if (pts.Count == 0) pts.Add(p.A);
                if (p.IsArc)
                {
                    int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(p.Sweep) / (Math.PI / 32)));
                    for (int i = 1; i < n; i++) pts.Add(p.At((double)i / n));
                }
                pts.Add(p.B);
            }
            return pts;
        }

        public static readonly GeometryFactory Factory = new GeometryFactory();

        public static NetTopologySuite.Geometries.Geometry ToLineString(IList<Piece> pieces)
        {
            var pts = Densify(pieces).Select(p => new Coordinate(p.X, p.Y)).ToList();
            if (pts.Count == 1) return Factory.CreatePoint(pts[0]);
            if (pts.Count == 0) return Factory.CreateGeometryCollection();
            return Factory.CreateLineString(pts.ToArray());
        }

        /// <summary>The area the pieces close: the polygon of their ends plus, for each arc piece, the segment between its chord and the arc.</summary>
        public static double Area(IList<Piece> pieces)
        {
            double a = 0;
            foreach (var p in pieces)
            {
                a += (p.A.X * p.B.Y - p.B.X * p.A.Y) / 2;
                if (p.IsArc) a += Math.Sign(p.Sweep) * p.R * p.R * (Math.Abs(p.Sweep) - Math.Sin(Math.Abs(p.Sweep))) / 2;
            }
            if (pieces.Count > 0)
            {
                var first = pieces[0].A; var last = pieces[pieces.Count - 1].B;
                a += (last.X * first.Y - first.X * last.Y) / 2;
            }
            return Math.Abs(a);
        }
    }
}
