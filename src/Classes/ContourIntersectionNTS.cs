/*
 * Finds where AutoCAD curves cross by turning each one into a NetTopologySuite line string through
 * its stretch points and intersecting those line strings. Three entry points share the conversion
 * helper. The first prompts the user for polylines, indexes their envelopes in an STR tree, tests
 * each candidate pair once and draws a DBPoint at each crossing in model space. The second does
 * the same for everything a given filter selects and returns the points instead of drawing them.
 * The third intersects two given curves directly. Z values are dropped when curves are converted,
 * and every returned or drawn point has Z set to zero.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using NetTopologySuite.Geometries;
using NetTopologySuite.Index.Strtree;
using System;
using System.Collections.Generic;

namespace CyroRio.Classes

{
    public class ContourIntersectionNTS
    {
        /// <summary>
        /// Single factory that builds every line string this class creates.
        /// </summary>
        private readonly GeometryFactory _gf = new GeometryFactory();

        /// <summary>
        /// Pairs a converted line string with the entity it came from, so STR tree query results
        /// can be traced back to the drawing and ordered by handle.
        /// </summary>
        private class IndexedContour
        {
            public ObjectId Id;
            public LineString Line;
        }
        /// <summary>
        /// The curve's stretch points become the vertices of a line string joined by straight
        /// segments, so any curvature between those points is not followed. X and Y are copied into
        /// new coordinates, so the result stays usable after the transaction that opened the curve
        /// has ended.
        /// </summary>
        private LineString CurveToLineString(Curve c)
        {
            var coords = new List<Coordinate>();

            using (Autodesk.AutoCAD.Geometry.Point3dCollection pts =
                   new Autodesk.AutoCAD.Geometry.Point3dCollection())
            {
                c.GetStretchPoints(pts);

                foreach (Autodesk.AutoCAD.Geometry.Point3d p in pts)
                {
                    coords.Add(new Coordinate(p.X, p.Y));
                }
            }

            // CLOSE RING
            if (c.Closed && coords.Count > 0)
            {
                var first = coords[0];
                var last = coords[coords.Count - 1];

                // Equals2D compares only X and Y. A closed polyline whose last vertex already
                // repeats the first therefore gets no duplicate closing point, while one listing
                // four distinct corners gets a fifth point equal to the first.
                if (!first.Equals2D(last))
                    coords.Add(new Coordinate(first.X, first.Y));
            }

            return _gf.CreateLineString(coords.ToArray());
        }
        /// <summary>
        /// NetTopologySuite coordinates built here carry only X and Y, so every returned point lies
        /// at Z = 0.
        /// </summary>
        private Autodesk.AutoCAD.Geometry.Point3d ToAcadPoint(Coordinate c)
        {
            return new Autodesk.AutoCAD.Geometry.Point3d(c.X, c.Y, 0);
        }

        /// <summary>
        /// Interactive version: asks for polylines, finds crossing points between every pair of
        /// them and adds a DBPoint for each one to model space. Errors are reported on the command
        /// line and are not rethrown.
        /// </summary>
        public void FindIntersectionsWithNTS()
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core
                .Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;

            try
            {
                var opts = new PromptSelectionOptions
                {
                    MessageForAdding = "\nSelect contour polylines:"
                };

                // The DXF start code limits the selection to lightweight and old-style polylines,
                // so other entities cannot be picked.
                var filter = new SelectionFilter(new[]
                {
                new TypedValue(
                    (int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                    "LWPOLYLINE,POLYLINE")
            });

                var psr = ed.GetSelection(opts, filter);
                // Any status other than OK, such as a cancelled prompt, ends the command before
                // anything is indexed.
                if (psr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    ed.WriteMessage("\nNo objects selected.");
                    return;
                }

                var ids = psr.Value.GetObjectIds();
                ed.WriteMessage("\nSelected " + ids.Length + " contour objects.");
                ed.WriteMessage("\nBuilding spatial index…");

                // Build indexed list + STRtree
                var indexed = new List<IndexedContour>();
                var tree = new STRtree<IndexedContour>();

                // The transaction only reads the curves. The line strings are independent copies,
                // so they can still be used after the transaction has been committed.
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    foreach (var id in ids)
                    {
                        var c = tr.GetObject(id,
                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead)
                            as Autodesk.AutoCAD.DatabaseServices.Curve;

                        // Selected objects that are not Curves are skipped and never reach the
                        // index.
                        if (c == null) continue;

                        var line = CurveToLineString(c);
                        var ic = new IndexedContour { Id = id, Line = line };

                        indexed.Add(ic);
                        tree.Insert(line.EnvelopeInternal, ic);
                    }

                    // Build must follow every Insert, because an STR tree cannot take further
                    // items once it has been built.
                    tree.Build();
                    tr.Commit();
                }

                ed.WriteMessage("\nSpatial index created. Detecting intersections…");

                // Store intersection points
                var found = new List<Tuple<Coordinate, ObjectId, ObjectId>>();

                // Each pair of lines is visited once, from the line with the lower handle, so
                // every crossing is recorded once.
                foreach (var a in indexed)
                {
                    // The query returns every contour whose envelope touches this one's envelope,
                    // including the contour itself.
                    var candidates = tree.Query(a.Line.EnvelopeInternal);

                    foreach (var b in candidates)
                    {
                        // Every selected line is in the tree, so each query also returns the line
                        // itself and, for a pair, each line the other. The self-pair and the second
                        // visit of a pair are skipped.
                        if (a.Id.Handle.Value >= b.Id.Handle.Value) continue;

                        if (!a.Line.EnvelopeInternal.Intersects(b.Line.EnvelopeInternal))
                            continue;

                        // Two line strings can meet in a Point, a MultiPoint or an overlapping
                        // stretch. Only point results are recorded here, so shared stretches add
                        // nothing. Two contours that cross twice give a MultiPoint and so two
                        // entries.
                        var inter = a.Line.Intersection(b.Line);

                        if (inter.IsEmpty)
                            continue;

                        if (inter is Point p)
                        {
                            found.Add(new Tuple<Coordinate, ObjectId, ObjectId>(
                                p.Coordinate, a.Id, b.Id));
                        }
                        else if (inter is MultiPoint mp)
                        {
                            for (int i = 0; i < mp.NumGeometries; i++)
                            {
                                var pt = (Point)mp.GetGeometryN(i);
                                found.Add(new Tuple<Coordinate, ObjectId, ObjectId>(
                                    pt.Coordinate, a.Id, b.Id));
                            }
                        }
                    }
                }

                // The count is of crossing points, not of pairs. A pair that crosses three times
                // adds three entries.
                ed.WriteMessage("\nFound " + found.Count + " intersection points.");

                // Draw points in AutoCAD
                if (found.Count > 0)
                {
                    // A second transaction opens model space for write. If anything fails before
                    // Commit, disposing the transaction discards the points added so far.
                    using (var tr = db.TransactionManager.StartTransaction())
                    {
                        var bt = tr.GetObject(db.BlockTableId,
                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead)
                            as Autodesk.AutoCAD.DatabaseServices.BlockTable;

                        var ms = tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace],
                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite)
                            as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                        foreach (var pair in found)
                        {
                            var dbPoint = new Autodesk.AutoCAD.DatabaseServices.DBPoint(ToAcadPoint(pair.Item1));
                            ms.AppendEntity(dbPoint);
                            // Each new point must be registered with the transaction after it is
                            // appended, so that Commit keeps it in the drawing.
                            tr.AddNewlyCreatedDBObject(dbPoint, true);
                        }

                        tr.Commit();
                    }

                    ed.WriteMessage("\nIntersection points added to drawing.");
                }
            }
            catch (Exception ex)
            {
                // Catching here reports the error and leaves the command without throwing, so any
                // points not yet committed are lost.
                ed.WriteMessage("\nError: " + ex.Message);
            }
        }
        /// <summary>
        /// Non-interactive version: applies the caller's filter to the whole drawing without
        /// prompting and returns the crossing points. It returns null when the selection fails and
        /// a collection, possibly empty, otherwise, so callers must handle both.
        /// </summary>
        public Autodesk.AutoCAD.Geometry.Point3dCollection FindIntersectionsWithNTS(SelectionFilter flt)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core
                .Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;
            Autodesk.AutoCAD.Geometry.Point3dCollection pnts = new Autodesk.AutoCAD.Geometry.Point3dCollection();

            try
            {

                // SelectAll applies the filter to every entity in the drawing, so the caller's
                // filter alone decides what is tested. Selected objects that are not Curves are
                // dropped below.
                var psr = ed.SelectAll(flt);


                if (psr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    ed.WriteMessage("\nNo objects selected.");
                    return null;
                }

                var ids = psr.Value.GetObjectIds();


                // Build indexed list + STRtree
                var indexed = new List<IndexedContour>();
                var tree = new STRtree<IndexedContour>();

                using (var tr = db.TransactionManager.StartTransaction())
                {
                    foreach (var id in ids)
                    {
                        var c = tr.GetObject(id,
                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead)
                            as Autodesk.AutoCAD.DatabaseServices.Curve;

                        if (c == null) continue;

                        var line = CurveToLineString(c);
                        var ic = new IndexedContour { Id = id, Line = line };

                        indexed.Add(ic);
                        tree.Insert(line.EnvelopeInternal, ic);
                    }

                    tree.Build();
                    tr.Commit();
                }

                ed.WriteMessage("\nSpatial index created. Detecting intersections…");

                // Store intersection points
                var found = new List<Tuple<Coordinate, ObjectId, ObjectId>>();

                foreach (var a in indexed)
                {
                    var candidates = tree.Query(a.Line.EnvelopeInternal);

                    foreach (var b in candidates)
                    {
                        // Same rule as in the interactive version. For handles 2A and 2B, the pair
                        // is tested only when a is 2A, and the self-pairs are skipped.
                        if (a.Id.Handle.Value >= b.Id.Handle.Value) continue;

                        if (!a.Line.EnvelopeInternal.Intersects(b.Line.EnvelopeInternal))
                            continue;

                        var inter = a.Line.Intersection(b.Line);

                        if (inter.IsEmpty)
                            continue;

                        if (inter is Point p)
                        {
                            found.Add(new Tuple<Coordinate, ObjectId, ObjectId>(
                                p.Coordinate, a.Id, b.Id));
                        }
                        else if (inter is MultiPoint mp)
                        {
                            for (int i = 0; i < mp.NumGeometries; i++)
                            {
                                var pt = (Point)mp.GetGeometryN(i);
                                found.Add(new Tuple<Coordinate, ObjectId, ObjectId>(
                                    pt.Coordinate, a.Id, b.Id));
                            }
                        }
                    }
                }

                ed.WriteMessage("\nFound " + found.Count + " intersection points.");

                // Collect points
                if (found.Count > 0)
                {
                    
                    foreach (var pair in found)
                    {
                        // Only the coordinate is kept. A spot where several contours cross is
                        // added once for each pair that meets there.
                        pnts.Add(ToAcadPoint(pair.Item1));
                        
                    }

                    
                }
            }
            catch (Exception ex)
            {
                
                ed.WriteMessage("\nError: " + ex.Message);
            }

            // After a caught error, the collection is returned as it stands rather than null.
            return pnts;
        }
        /// <summary>
        /// Intersects two given curves without opening a transaction or touching the database.
        /// Unlike the selection versions, it also returns the vertices of overlapping stretches.
        /// </summary>
        public Autodesk.AutoCAD.Geometry.Point3dCollection FindIntersectionsWithNTS(Curve objectA, Curve objectB)
        {
            Autodesk.AutoCAD.Geometry.Point3dCollection pnts = new Autodesk.AutoCAD.Geometry.Point3dCollection();
            LineString a = CurveToLineString(objectA);
            LineString b = CurveToLineString(objectB);

            // No possibility of intersection
            if (!a.EnvelopeInternal.Intersects(b.EnvelopeInternal))
                return pnts;

            // The envelope test above only rules out pairs that are far apart. This call computes
            // the exact shared geometry.
            Geometry inter = a.Intersection(b);

            // Empty → no intersection
            if (inter.IsEmpty)
                return pnts;

            // Point
            if (inter is Point p)
            {

                pnts.Add(new Autodesk.AutoCAD.Geometry.Point3d(p.X, p.Y, 0));

                return pnts;
            }

            // Multipoint
            if (inter is MultiPoint mp)
            {
                for (int i = 0; i < mp.NumGeometries; i++)
                {
                    Point pt = (Point)mp.GetGeometryN(i);
                    pnts.Add(new Autodesk.AutoCAD.Geometry.Point3d(pt.X, pt.Y, 0));
                }

                return pnts;

            }

            // LineString → overlapping segment
            if (inter is LineString l)
            {
                // An overlap is returned as its vertices. A shared segment from (0,0) to (10,0)
                // adds the two points (0,0,0) and (10,0,0).
                var coords = l.Coordinates;   // property, not method
                int n = coords.Length;

                for (int i = 0; i < n; i++)
                {
                    Coordinate c = coords[i];
                    pnts.Add(new Autodesk.AutoCAD.Geometry.Point3d(c.X, c.Y, 0));
                }

                return pnts;
            }


            // GeometryCollection (rare, but handle gracefully)
            if (inter is GeometryCollection gc)
            {
                for (int i = 0; i < gc.NumGeometries; i++)
                {
                    Geometry g = gc.GetGeometryN(i);

                    if (g is Point pg)
                    {
                        pnts.Add(new Autodesk.AutoCAD.Geometry.Point3d(pg.X, pg.Y, 0));                        

                    }
                    else if (g is MultiPoint mpg)
                    {
                        for (int j = 0; j < mpg.NumGeometries; j++)
                        {
                            Point pt = (Point)mpg.GetGeometryN(j);
                            pnts.Add(new Autodesk.AutoCAD.Geometry.Point3d(pt.X, pt.Y, 0));

                        }
                    }
                    else if (g is LineString ls)
                    {
                        var coords = ls.Coordinates;
                        for (int j = 0; j < coords.Length; j++)
                        {
                            Coordinate c = coords[j];
                            pnts.Add(new Autodesk.AutoCAD.Geometry.Point3d(c.X, c.Y, 0));
                        }
                    }
                }
            }

            // A geometry of any other type adds nothing, so the collection comes back as built.
            return pnts;
        }
    }

}
