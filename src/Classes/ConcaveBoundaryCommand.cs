using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using NetTopologySuite.Algorithm.Hull;
using NetTopologySuite.Geometries;
using NetTopologySuite.Simplify;
using CyroRio.Classes;

namespace ConcaveBoundaryExample
{
    /// <summary>
    /// Concave hulls and simplified outlines computed with NetTopologySuite.
    /// </summary>
    public class ConcaveBoundaryCommand
    {
        readonly GeometryFactory factory = new GeometryFactory();

        /// <summary>
        /// Draws the concave hull of the points as a closed polyline in model space. The precision is
        /// the longest edge the hull keeps, in drawing units. Returns ObjectId.Null when the points
        /// make no area.
        /// </summary>
        public ObjectId DrawConcaveBoundary(List<Coordinate> points, double precision)
        {
            if (points == null || points.Count < 3) return ObjectId.Null;
            var hull = ConcaveHull.ConcaveHullByLength(factory.CreateMultiPointFromCoords(points.ToArray()), precision) as Polygon;
            if (hull == null || hull.IsEmpty || hull.Area <= 0) return ObjectId.Null;

            // The ring repeats its first point at the end; the closed polyline takes it once.
            Coordinate[] coords = hull.ExteriorRing.Coordinates;
            Point2dCollection ring = new Point2dCollection(coords.Take(coords.Length - 1).Select(c => new Point2d(c.X, c.Y)));
            string currentLayer = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CLAYER").ToString();
            return new CAD_Additions().Draw2DPolyline(ring, currentLayer, 256, 0, true, true);
        }

        /// <summary>
        /// Returns a copy of the polyline with at most targetVertices vertices, removing those that
        /// change its shape least. A target below what the polyline needs (3 closed, 2 open) leaves the
        /// copy as it is.
        /// </summary>
        public Polyline SimplifyPolylineNTS(Polyline pline, int targetVertices)
        {
            Polyline copy = (Polyline)pline.Clone();
            int least = pline.Closed ? 3 : 2;
            if (targetVertices < least || pline.NumberOfVertices <= targetVertices) return copy;

            var coords = Enumerable.Range(0, pline.NumberOfVertices).Select(i => new Coordinate(pline.GetPoint2dAt(i).X, pline.GetPoint2dAt(i).Y)).ToList();
            if (pline.Closed) coords.Add(coords[0]);
            Geometry shape = pline.Closed ? (Geometry)factory.CreatePolygon(coords.ToArray()) : factory.CreateLineString(coords.ToArray());

            // The tolerance is searched for the least simplification that reaches the target.
            double low = 0, high = shape.EnvelopeInternal.Width + shape.EnvelopeInternal.Height;
            Coordinate[] best = coords.ToArray();
            for (int i = 0; i < 60; i++)
            {
                double mid = (low + high) / 2;
                Coordinate[] simplified = TopologyPreservingSimplifier.Simplify(shape, mid).Coordinates;
                if (simplified.Length - (pline.Closed ? 1 : 0) <= targetVertices) { best = simplified; high = mid; }
                else low = mid;
            }

            while (copy.NumberOfVertices > 0) copy.RemoveVertexAt(0);
            int count = best.Length - (pline.Closed ? 1 : 0);
            for (int i = 0; i < count; i++) copy.AddVertexAt(i, new Point2d(best[i].X, best[i].Y), 0, 0, 0);
            return copy;
        }
    }
}
