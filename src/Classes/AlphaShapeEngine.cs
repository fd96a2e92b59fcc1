/*
 * Builds concave hulls (alpha shapes) from point sets with NetTopologySuite: the points are
 * Delaunay-triangulated, each triangle whose circumradius is below alpha contributes its three
 * edges, and the polygonizer turns those edges into polygon pieces. CreateAlphaShape then nests
 * the pieces by containment, so that pieces inside larger ones become holes, and returns a Polygon
 * or a MultiPolygon. CreateAlphaShapeCollection stops before that step and returns the raw pieces.
 * Either method returns null when there are too few points or when no triangle passes the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Polygonize;
using NetTopologySuite.Triangulate;

namespace CyroRio.Classes
{
    public static class AlphaShapeEngine
    {
        public static Geometry CreateAlphaShape(IList<Coordinate> coords, double alpha)
        {
            // Fewer than four points, or a null list, gives null before any triangulation is done.
            if (coords == null || coords.Count < 4)
                return null;

            var factory = new GeometryFactory();

            var dt = new DelaunayTriangulationBuilder();
            dt.SetSites(coords);
            var triangles = dt.GetTriangles(factory);

            var alpha2 = alpha * alpha;
            var lines = new List<LineString>(capacity: 50000);

            for (int i = 0; i < triangles.NumGeometries; i++)
            {
                // Only polygon triangles are measured, and the first three coordinates of each
                // closed ring are its corners.
                if (!(triangles.GetGeometryN(i) is Polygon tri))
                    continue;

                var p = tri.Coordinates;
                var a = p[0];
                var b = p[1];
                var c = p[2];

                double ab = a.Distance(b);
                double bc = b.Distance(c);
                double ca = c.Distance(a);

                // Heron's formula gives the area from the three side lengths, and R = ab·bc·ca /
                // (4·area) gives the circumradius. For sides 3, 4 and 5: s = 6, areaSq = 6·3·2·1 =
                // 36, area = 6, and R = 60/24 = 2.5, so with alpha 3 the test 6.25 < 9 keeps the
                // triangle.
                double s = (ab + bc + ca) * 0.5;
                // Clamping at zero stops rounding in near-flat triangles from producing a negative
                // value under the square root.
                double areaSq = Math.Max(s * (s - ab) * (s - bc) * (s - ca), 0.0);
                double area = Math.Sqrt(areaSq);
                // Collinear or near-collinear triangles are skipped, which keeps the circumradius
                // division away from zero.
                if (area < 1e-12) continue;

                double circum = (ab * bc * ca) / (4.0 * area);
                // The squares are compared, so the condition means circumradius < alpha for a
                // non-negative alpha. Smaller alpha keeps fewer triangles and makes the outline
                // follow the points more tightly.
                if (circum * circum < alpha2)
                {
                    lines.Add(new LineString(new[] { a, b }));
                    lines.Add(new LineString(new[] { b, c }));
                    lines.Add(new LineString(new[] { c, a }));
                }
            }

            // This is reached when alpha is at or below every triangle's circumradius, or when
            // every triangle was degenerate.
            if (lines.Count == 0)
                return null;

            var polygonizer = new Polygonizer();
            polygonizer.Add(lines.Cast<Geometry>().ToArray());

            var polys = polygonizer.GetPolygons();
            if (polys == null || polys.Count == 0)
                return null;

            var polyList = new List<Geometry>();
            foreach (Geometry g in polys)
                polyList.Add(g);

            var coll = new GeometryCollection(polyList.ToArray(), factory);

            // Holes whose outline area is under 10 are discarded during nesting.
            double minHoleArea = 10.0;
            return BuildPolygonsWithHolesRobust(coll, minHoleArea);
        }

        /// <summary>
        /// Runs the same triangle filter and polygonizing steps as CreateAlphaShape, but hands back
        /// the polygonizer's pieces unchanged, with no hole assembly or size filtering.
        /// </summary>
        public static GeometryCollection CreateAlphaShapeCollection(IList<Coordinate> coords, double alpha)
        {
            if (coords == null || coords.Count < 4)
                return null;

            var factory = new GeometryFactory();

            var dt = new DelaunayTriangulationBuilder();
            dt.SetSites(coords);
            var triangles = dt.GetTriangles(factory);


            var alpha2 = alpha * alpha;
            var lines = new List<LineString>(capacity: 50000);

            for (int i = 0; i < triangles.NumGeometries; i++)
            {
                if (!(triangles.GetGeometryN(i) is Polygon tri))
                    continue;

                var p = tri.Coordinates;
                var a = p[0];
                var b = p[1];
                var c = p[2];

                double ab = a.Distance(b);
                double bc = b.Distance(c);
                double ca = c.Distance(a);

                double s = (ab + bc + ca) * 0.5;
                double areaSq = Math.Max(s * (s - ab) * (s - bc) * (s - ca), 0.0);
                double area = Math.Sqrt(areaSq);
                if (area < 1e-12) continue;

                double circum = (ab * bc * ca) / (4.0 * area);
                if (circum * circum < alpha2)
                {
                    lines.Add(new LineString(new[] { a, b }));
                    lines.Add(new LineString(new[] { b, c }));
                    lines.Add(new LineString(new[] { c, a }));
                }
            }

            if (lines.Count == 0)
                return null;

            var polygonizer = new Polygonizer();
            polygonizer.Add(lines.Cast<Geometry>().ToArray());

            var polys = polygonizer.GetPolygons();
            if (polys == null || polys.Count == 0)
                return null;

            var polyList = new List<Geometry>();
            foreach (Geometry g in polys)
                polyList.Add(g);

            var coll = new GeometryCollection(polyList.ToArray(), factory);

            return coll;
        }

        /// <summary>
        /// Keeps the largest polygon as the exterior and adds as holes only those other polygons
        /// that have an area of at least 50 and lie entirely inside it. Any other polygon is
        /// dropped from the result.
        /// </summary>
        private static Polygon BuildPolygonWithHoles(GeometryCollection coll)
        {

            if (coll == null || coll.NumGeometries == 0)
                return null;

            var polys = new List<Polygon>();

            for (int i = 0; i < coll.NumGeometries; i++)
            {
                var g = coll.GetGeometryN(i) as Polygon;
                if (g != null)
                    polys.Add(g);
            }

            if (polys.Count == 0)
                return null;
            if (polys.Count == 1)
                return polys[0];

            polys.Sort((a, b) => b.Area.CompareTo(a.Area));

            Polygon exterior = polys[0];
            var holes = new List<LinearRing>();

            for (int i = 1; i < polys.Count; i++)
            {
                var candidateHole = polys[i];

                if (candidateHole.Area < 50)
                    continue;

                if (exterior.Contains(candidateHole))
                    holes.Add((LinearRing)candidateHole.Shell.Copy());
            }

            var shell = exterior.Shell.Copy() as LinearRing;
            return new Polygon(shell, holes.ToArray(), exterior.Factory);
        }

        private static Geometry BuildPolygonsWithHolesRobust(GeometryCollection coll, double minHoleArea = 1.0)
        {
            if (coll == null || coll.NumGeometries == 0)
                return null;

            var polys = new List<Polygon>();
            // Each piece counts by its outline. The polygonizer also gives every hole as a piece of
            // its own, which becomes a hole of the piece around it below.
            for (int i = 0; i < coll.NumGeometries; i++)
                if (coll.GetGeometryN(i) is Polygon p)
                    polys.Add(p.Factory.CreatePolygon(p.Shell));

            if (polys.Count == 0)
                return null;


            // Sorting largest first means a piece can only be contained by pieces at lower
            // indices, which is why the parent search scans only j < i.
            polys.Sort((a, b) => b.Area.CompareTo(a.Area));
            var pgf = new NetTopologySuite.Geometries.Prepared.PreparedGeometryFactory();
            var prepared = polys.Select(p => pgf.Create(p)).ToArray();

            var parent = new int[polys.Count];
            for (int i = 0; i < parent.Length; i++) parent[i] = -1;


            for (int i = 0; i < polys.Count; i++)
            {
                var pi = polys[i];
                for (int j = 0; j < i; j++)
                {
                    var cand = pi.Centroid;
                    if (cand == null) continue;

                    // Each piece's parent is the first earlier piece, and so the largest one, that
                    // contains its centroid. Covers also accepts a centroid lying on that piece's
                    // boundary.
                    if (prepared[j].Contains(cand)) { parent[i] = j; break; }
                    if (prepared[j].Covers(cand)) { parent[i] = j; break; }
                }
            }


            var holesByParent = new Dictionary<int, List<LinearRing>>();

            for (int i = 0; i < parent.Length; i++)
            {
                int p = parent[i];
                if (p < 0) continue;


                // A small nested piece is not a top-level shell either, so it disappears from the
                // output entirely.
                if (polys[i].Area < minHoleArea) continue;

                if (!holesByParent.TryGetValue(p, out var list))
                {
                    list = new List<LinearRing>();
                    holesByParent[p] = list;
                }

                // Every hole is attached to its parent's index, and only pieces with no parent are
                // emitted as shells.
                list.Add(polys[i].Shell.Copy() as LinearRing);
            }


            var factory = polys[0].Factory;
            var results = new List<Polygon>();

            for (int i = 0; i < polys.Count; i++)
            {
                if (parent[i] != -1) continue; // not top-level

                LinearRing[] holes = Array.Empty<LinearRing>();
                if (holesByParent.TryGetValue(i, out var hs) && hs.Count > 0)
                    holes = hs.ToArray();

                var shell = polys[i].Shell.Copy() as LinearRing;
                results.Add(new Polygon(shell, holes, factory));
            }

            // The caller gets null, a single Polygon, or a MultiPolygon, depending on how many
            // top-level shells remain.
            if (results.Count == 0) return null;
            if (results.Count == 1) return results[0];

            return new MultiPolygon(results.ToArray(), factory);
        }
    }
}
