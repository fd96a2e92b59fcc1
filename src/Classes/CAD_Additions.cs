/*
 * Wraps routine work on the AutoCAD document that is active when an instance is built: adding
 * entities to model space, inserting blocks and hatches, and adding layers, linetypes and text
 * styles. It also selects objects by polygon and zooms the view. Most writers follow one pattern:
 * open a transaction on curdb, find the model-space record through the block table, append and
 * register the new object, then commit, often inside curdoc.LockDocument. A second group does pure
 * geometry: angles, azimuths, polar points, distances, and station and offset along a polyline.
 * Several drawing and search methods call these helpers and each other. The recursive GetExtents
 * pair splits an extent into quadrants, probes each one by crossing-window selection, and records
 * hits either in a caller's list or in the shared childsDT table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// CAD_Addition Class
/// </summary>
/// 
namespace CyroRio.Classes
{
    /// <summary>
    /// The instance state is only the document, database and table captured at construction, so one
    /// instance serves a single drawing for its whole life.
    /// </summary>
    class CAD_Additions : IDisposable
    {
        /// <summary>
        /// Releases nothing; it only tells the garbage collector to skip finalization, so disposing
        /// an instance in a using block has no other effect on the captured document or table.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Properties Definitions
        /// </summary>
        /// 
        public Autodesk.AutoCAD.ApplicationServices.Document curdoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        /// <summary>
        /// Both fields are read from DocumentManager.MdiActiveDocument once, when the instance is
        /// created. If the user later switches drawings, every method still works on this earlier
        /// document and database. With no active document the initializer for curdb dereferences
        /// null and construction fails.
        /// </summary>
        public Autodesk.AutoCAD.DatabaseServices.Database curdb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        /// <summary>
        /// Filled only by the three-argument GetExtents, one row per non-empty quadrant it finds;
        /// no method of this class clears it, so rows from successive runs accumulate.
        /// </summary>
        public System.Data.DataTable childsDT = new System.Data.DataTable(); 
        public CAD_Additions()
        {
            // The constructor replaces the table made by the field initializer with a fresh one.
            // It gives it the schema GetExtents writes: the quadrant code, its parent code, the
            // corner coordinates and a whole-number diagonal stored as a short.
            childsDT = new DataTable();
            childsDT.Columns.Add("id", typeof(int));
            childsDT.Columns.Add("parrentid", typeof(int));
            childsDT.Columns.Add("x1", typeof(double));
            childsDT.Columns.Add("y1", typeof(double));
            childsDT.Columns.Add("x2", typeof(double));
            childsDT.Columns.Add("y2", typeof(double));
            childsDT.Columns.Add("diag", typeof(short));
        }
        /// <summary>
        /// Erase a certain drawing object in the ModelSpace
        /// </summary>
        /// <param name="objID"></param>
        public void EraseObject(Autodesk.AutoCAD.DatabaseServices.ObjectId objID)
        {
            // The document is locked before the database is touched, which AutoCAD requires when
            // the call comes from outside a command context such as a modeless form. The lock is
            // released only after the transaction has been committed and disposed.
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    // The cast throws InvalidCastException if objID refers to a non-entity object
                    // such as a layer record. Opening for write is required before Erase can be
                    // called.
                    Autodesk.AutoCAD.DatabaseServices.Entity ent = (Autodesk.AutoCAD.DatabaseServices.Entity)tr.GetObject(objID, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    ent.Erase();
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Return angle in radian from North in CCW to a polyline at a point
        /// </summary>
        /// <param name="PL"></param>
        /// <param name="P0"></param>
        /// <returns></returns>
        public double GetPolylineTangentRotationAtPoint(Autodesk.AutoCAD.DatabaseServices.Polyline PL, Autodesk.AutoCAD.Geometry.Point3d P0)
        {
            /// <summary>
            /// Define cosntants
            /// </summary>
            double tgdist = PL.GetDistAtPoint(P0);
            // Gets the direction of PL just past P0 by stepping 0.01 further along the curve and
            // using the chord P0→P1 as the tangent. P0 must lie on PL, because its distance along
            // the curve is read first. The result runs counterclockwise from the positive X axis,
            // from 0 up to but not including 2π. GetStationOffset, GetOffset and
            // GetPointByStationOffset all build on this value.
            Autodesk.AutoCAD.Geometry.Point3d P1 = PL.GetPointAtDist(tgdist + 0.01);
            /// <summary>
            /// Calculate arctangent
            /// </summary>
            double angle = System.Math.Atan(System.Math.Abs(P0.Y - P1.Y) / System.Math.Abs(P0.X - P1.X));
            /// <summary>
            /// First Quadrant
            /// </summary>
            if ((P1.X - P0.X) >= 0 & (P1.Y - P0.Y) >= 0)
            {
                angle = angle;
            }
            /// <summary>
            /// Second Quadrant
            /// </summary>
            if ((P1.X - P0.X) < 0 & (P1.Y - P0.Y) >= 0)
            {
                // The arctangent above takes absolute differences, so it is always the acute angle
                // to the X axis, 0 to π/2; exactly one of the four mutually exclusive sign tests
                // then places it. Example: P0 = (0, 0), P1 = (-1, 1) gives Atan(1) = π/4; dx < 0
                // and dy ≥ 0, so the result is π − π/4 = 3π/4, i.e. 135°.
                angle = Math.PI - angle;
            }
            /// <summary>
            /// Third Quadrant
            /// </summary>
            if ((P1.X - P0.X) < 0 & (P1.Y - P0.Y) < 0)
            {
                // Chord pointing down and left: P1 − P0 = (-1, -1) gives π + π/4 = 5π/4.
                angle = Math.PI + angle;
            }
            /// <summary>
            /// Fourth Quadrant
            /// </summary>
            if ((P1.X - P0.X) >= 0 & (P1.Y - P0.Y) < 0)
            {
                // Chord pointing down and right: (1, -1) gives 2π − π/4 = 7π/4. A vertical chord
                // has dx = 0, so the acute angle is Atan(+∞) = π/2; upward it stays π/2 in the
                // first test, downward it becomes 3π/2 here.
                angle = (2 * Math.PI) - angle;
            }
            // If P1 coincides with P0, the arctangent is Atan(0/0) = NaN. The first test still
            // passes on zero differences, so NaN is returned.
            return angle;
        }
        /// <summary>
        /// Return angle in radian from North in CCW to a polyline at a point, at a certain distance from the point
        /// </summary>
        /// <param name="PL"></param>
        /// <param name="P0"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public double GetPolylineTangentRotationAtPoint(Autodesk.AutoCAD.DatabaseServices.Polyline PL, Autodesk.AutoCAD.Geometry.Point3d P0, double radius)
        {
            /// <summary>
            /// Define cosntants
            /// </summary>
            double angle = double.NaN;
            // Samples the polyline half of radius ahead of P0 and half behind it, and uses the
            // chord between those samples. This smooths the direction over a window of length
            // radius instead of 0.01. The locals start as NaN, so an early exit or a zero-length
            // chord comes back as NaN.
            double tgdist = double.NaN;
            try
            {
                // GetDistAtPoint fails when P0 is not on PL. The catch turns that failure into a
                // NaN result instead of letting it propagate.
                tgdist = PL.GetDistAtPoint(P0);
            }
            catch
            {
                return double.NaN;
            }
                // Both samples start as the origin; each is overwritten in its own try block
                // below.
                Autodesk.AutoCAD.Geometry.Point3d P1; P1 = default(Autodesk.AutoCAD.Geometry.Point3d);
                Autodesk.AutoCAD.Geometry.Point3d P2; P2 = default(Autodesk.AutoCAD.Geometry.Point3d);
            try
            {

                // P1 is the sample ahead of P0. If tgdist + radius/2 runs past the end,
                // GetPointAtDist throws and the catch clamps P1 to PL.EndPoint. Example: on a
                // 10-unit polyline with P0 at distance 9 and radius 4, the ahead sample at 11
                // fails and P1 becomes the end point, while P2 is read at 7.
                P1 = PL.GetPointAtDist(tgdist + radius / 2);
            }
            catch
            {
                P1 = PL.EndPoint;
            }
            try
            {

                // P2 is the sample behind P0. A negative distance near the start throws and is
                // clamped to PL.StartPoint, so near either end the window shrinks instead of the
                // method failing.
                P2 = PL.GetPointAtDist(tgdist - radius / 2);
            }
            catch
            {
                P2 = PL.StartPoint;
            }
                /// <summary>
                /// Calculate arctangent
                /// </summary>
                angle = System.Math.Atan(System.Math.Abs(P1.Y - P2.Y) / System.Math.Abs(P1.X - P2.X));
            /// <summary>
            /// First Quadrant
            /// </summary>
            if ((P2.X - P1.X) >= 0 & (P2.Y - P1.Y) >= 0)
            {
                angle = angle;
            }
            /// <summary>
            /// Second Quadrant
            /// </summary>
            if ((P2.X - P1.X) < 0 & (P2.Y - P1.Y) >= 0)
            {
                // The sign tests here use P2 − P1, the vector from the ahead sample back to the
                // behind sample, so the angle describes that vector. Example: P1 = (1, 1), P2 =
                // (0, 0) gives a difference of (-1, -1); the acute angle π/4 becomes π + π/4 =
                // 5π/4.
                angle = Math.PI - angle;
            }
            /// <summary>
            /// Third Quadrant
            /// </summary>
            if ((P2.X - P1.X) < 0 & (P2.Y - P1.Y) < 0)
            {
                angle = Math.PI + angle;
            }
            /// <summary>
            /// Fourth Quadrant
            /// </summary>
            if ((P2.X - P1.X) >= 0 & (P2.Y - P1.Y) < 0)
            {
                angle = (2 * Math.PI) - angle;
            }
            // The result lies from 0 up to 2π. Coincident samples give NaN; this happens with
            // radius 0, or when both samples are clamped to the same point.
            return angle;
        }
        /// <summary>
        /// Return the angle of the tangent of a polyline at a point in a certain direction at a distance of 0.01
        /// </summary>
        /// <param name="PL"></param>
        /// <param name="P0"></param>
        /// <param name="Forward"></param>
        /// <returns></returns>
        public double GetPolylineTangentAngleAtPoint(Autodesk.AutoCAD.DatabaseServices.Polyline PL, Autodesk.AutoCAD.Geometry.Point3d P0, bool Forward)
        {
            /// <summary>
            /// Define cosntants
            /// </summary>
            double tgdist = PL.GetDistAtPoint(P0);
            // Steps 0.01 forward or backward along PL from P0, which must lie on the curve, and
            // measures the chord P0→P1.
            Autodesk.AutoCAD.Geometry.Point3d P1;
            /// <summary>
            /// True = Forward, False = Backward
            /// </summary>
            if (Forward)
            {
                P1 = PL.GetPointAtDist(tgdist + 0.01);
            }
            else
            {
                // Backward reads the point 0.01 before P0. At the start point that distance is
                // negative and GetPointAtDist throws, as it does for a forward step past the end.
                P1 = PL.GetPointAtDist(tgdist - 0.01);
            }
            /// <summary>
            /// Calculate arctangent
            /// </summary>
            double angle = System.Math.Atan(System.Math.Abs(P0.Y - P1.Y) / System.Math.Abs(P0.X - P1.X));
            // No quadrant correction is applied, unlike GetPolylineTangentRotationAtPoint. The
            // value is the acute angle between the chord and the X axis, 0 to π/2, and is the same
            // for mirrored directions. Example: chords (1, 1), (-1, 1) and (-1, -1) all give π/4.
            return angle;
        }
        /// <summary>
        /// Return the polar point of a point
        /// </summary>
        /// <param name="P0"></param>
        /// <param name="dist"></param>
        /// <param name="azimuthInRad"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.Geometry.Point3d GetPolarPoint(Autodesk.AutoCAD.Geometry.Point3d P0, double dist, double azimuthInRad)
        {
            // A zero distance returns P0 itself and skips the trigonometry.
            if (dist == 0) return P0;
            // The angle runs counterclockwise from +X, and Z is kept from P0. Example: P0 = (10,
            // 10, 5), dist 2, angle π/2 gives (10 + 2·cos(π/2), 10 + 2·sin(π/2), 5), which is (10,
            // 12, 5) apart from a floating-point residue of about 1e-16 in X.
            return new Autodesk.AutoCAD.Geometry.Point3d(P0.X + (dist * System.Math.Cos(azimuthInRad)), P0.Y + (dist * System.Math.Sin(azimuthInRad)), P0.Z);
        }
        /// <summary>
        /// Check if 2 entities have overlap by another entity extents
        /// </summary>
        /// <param name="entity1"></param>
        /// <param name="entity2"></param>
        /// <returns></returns>
        public bool CheckIfHaveOverlap(Autodesk.AutoCAD.DatabaseServices.Entity entity1, Autodesk.AutoCAD.DatabaseServices.Entity entity2)
        {
            // Bounds is nullable; reading Value throws InvalidOperationException for an entity
            // that has no extents.
            Autodesk.AutoCAD.DatabaseServices.Extents3d ext1 = entity1.Bounds.Value;
            Autodesk.AutoCAD.DatabaseServices.Extents3d ext2 = entity2.Bounds.Value;
            // An axis-aligned box test on X and Y only; Z is ignored. Boxes that only touch count
            // as overlapping, because the comparisons use >= and <=. Example: ext1 spanning X 0–5
            // and ext2 spanning X 5–8, with overlapping Y ranges, return true.
            return ext1.MaxPoint.X >= ext2.MinPoint.X && ext1.MinPoint.X <= ext2.MaxPoint.X && ext1.MaxPoint.Y >= ext2.MinPoint.Y && ext1.MinPoint.Y <= ext2.MaxPoint.Y;

        }
        /// <summary>
        /// Check if 2 Extents3d objects have overlap
        /// </summary>
        /// <param name="ext1"></param>
        /// <param name="ext2"></param>
        /// <returns></returns>
        public bool CheckIfHaveOverlap(Autodesk.AutoCAD.DatabaseServices.Extents3d ext1, Autodesk.AutoCAD.DatabaseServices.Extents3d ext2)
        {
            // The same X/Y box test as the entity overload, with touching edges counted as
            // overlap, for callers that already hold extents.
            return ext1.MaxPoint.X >= ext2.MinPoint.X && ext1.MinPoint.X <= ext2.MaxPoint.X && ext1.MaxPoint.Y >= ext2.MinPoint.Y && ext1.MinPoint.Y <= ext2.MaxPoint.Y;

        }
        /// <summary>
        /// Return the polar point of a certain point by azimuth
        /// </summary>
        /// <param name="P0"></param>
        /// <param name="dist"></param>
        /// <param name="azimuth"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.Geometry.Point3d GetPolarPointByAzimuth(Autodesk.AutoCAD.Geometry.Point3d P0, double dist, double azimuth)
        {
            // A zero distance returns P0 unchanged.
            if (dist == 0) return P0;
            // Uses survey azimuth, measured clockwise from +Y, so sine drives X and cosine drives
            // Y. Example: P0 = (0, 0, 3), dist 5 and azimuth π/2 (east) give about (5, 0, 3);
            // azimuth 0 gives (0, 5, 3). GetStationOffsetFromPolyline relies on this convention
            // for its side probe.
            return new Autodesk.AutoCAD.Geometry.Point3d(P0.X + (dist * System.Math.Sin(azimuth)), P0.Y + (dist * System.Math.Cos(azimuth)), P0.Z);
        }
        /// <summary>
        /// Insert a block to a certain location
        /// </summary>
        /// <param name="P0"></param>
        /// <param name="blockname"></param>
        /// <param name="rotation"></param>
        /// <param name="explode"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId InsertBlock(Autodesk.AutoCAD.Geometry.Point3d P0, string blockname, double rotation, bool explode)
        {
            Autodesk.AutoCAD.DatabaseServices.ObjectId ID;
            // Unlike the other scaled block overloads, this one takes no document lock itself, so
            // a caller outside a command context has to hold one.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                // Only a definition already present in the drawing's block table can be
                // referenced; ImportBlocks is one way to bring one in.
                if (!bt.Has(blockname))
                {
                    MessageBox.Show("Undefined block: " + blockname, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Returning here disposes the transaction without Commit, so nothing in the
                    // drawing has changed. The caller recognises this case by ObjectId.Null.
                    return Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                }
                // The reference always goes into model space, whatever space is current.
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                Autodesk.AutoCAD.DatabaseServices.BlockReference br = new Autodesk.AutoCAD.DatabaseServices.BlockReference(P0, bt[blockname]);
                // Rotation is in radians about the insertion point; the scale stays at the default
                // of 1 on each axis.
                br.Rotation = rotation;
                ID = btr.AppendEntity(br);
                // The reference is registered with the transaction before the optional explode, so
                // it is already database-resident and owned by model space when
                // ExplodeToOwnerSpace places the exploded pieces there.
                tr.AddNewlyCreatedDBObject(br, true);
                if (explode)
                {
                    br.ExplodeToOwnerSpace();
                }
                tr.Commit();
            }
            // With explode set, the returned ID still identifies the block reference itself, not
            // the pieces the explode added.
            return ID;
        }
        /// <summary>
        /// Insert a block to a certain location
        /// </summary>
        /// <param name="P0"></param>
        /// <param name="blockname"></param>
        /// <param name="scalex"></param>
        /// <param name="scaley"></param>
        /// <param name="scalez"></param>
        /// <param name="rotation"></param>
        /// <param name="explode"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId InsertBlock(Autodesk.AutoCAD.Geometry.Point3d P0, string blockname, double scalex, double scaley, double scalez, double rotation, bool explode)
        {
            Autodesk.AutoCAD.DatabaseServices.ObjectId id;
            // The same flow as the first overload, but under a document lock and with per-axis
            // scale factors. The early return for an unknown name also releases the lock through
            // the using blocks.
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    if (!bt.Has(blockname))
                    {
                        MessageBox.Show("Undefined block: " + blockname, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                    }
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    Autodesk.AutoCAD.DatabaseServices.BlockReference br = new Autodesk.AutoCAD.DatabaseServices.BlockReference(P0, bt[blockname]);
                    br.Rotation = rotation;
                    // The scale factors stretch the block definition's geometry along its own
                    // axes. Example: (2, 2, 1) doubles the footprint in X and Y and leaves heights
                    // unchanged.
                    br.ScaleFactors = new Autodesk.AutoCAD.Geometry.Scale3d(scalex, scaley, scalez);
                    id = btr.AppendEntity(br);
                    tr.AddNewlyCreatedDBObject(br, true);
                    if (explode)
                    {
                        br.ExplodeToOwnerSpace();
                    }
                    tr.Commit();
                }
            }
            return id;
        }
        /// <summary>
        /// Insert a block to a certain location and also define the layer of the block
        /// </summary>
        /// <param name="P0"></param>
        /// <param name="blockname"></param>
        /// <param name="layername"></param>
        /// <param name="scalex"></param>
        /// <param name="scaley"></param>
        /// <param name="scalez"></param>
        /// <param name="rotation"></param>
        /// <param name="explode"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId InsertBlock(Autodesk.AutoCAD.Geometry.Point3d P0, string blockname, string layername, double scalex, double scaley, double scalez, double rotation, bool explode)
        {
            Autodesk.AutoCAD.DatabaseServices.ObjectId id;
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    if (!bt.Has(blockname))
                    {
                        MessageBox.Show("Undefined block: " + blockname, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                    }
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    Autodesk.AutoCAD.DatabaseServices.BlockReference br = new Autodesk.AutoCAD.DatabaseServices.BlockReference(P0, bt[blockname]);
                    br.Rotation = rotation;
                    br.ScaleFactors = new Autodesk.AutoCAD.Geometry.Scale3d(scalex, scaley, scalez);
                    // The layer name is assigned before AppendEntity; the layer must already exist
                    // in the layer table, for example after AddLayer.
                    br.Layer = layername;
                    id = btr.AppendEntity(br);
                    tr.AddNewlyCreatedDBObject(br, true);
                    if (explode)
                    {
                        br.ExplodeToOwnerSpace();
                    }
                    tr.Commit();
                }
            }
            return id;
        }
        /// <summary>
        /// Insert a Hatch object to a certain location
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="patternName"></param>
        /// <param name="patternScale"></param>
        /// <param name="patternRotation"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId InsertHatch(Autodesk.AutoCAD.DatabaseServices.Entity ent, string patternName, double patternScale, double patternRotation)
        {
            Autodesk.AutoCAD.DatabaseServices.ObjectId id;
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    // The boundary and the hatch go into the current space, model or paper,
                    // whereas the block and drawing methods always target model space.
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(curdb.CurrentSpaceId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    // ent must be a new entity that is not yet in any database. It is appended so
                    // that its ObjectId can serve as the hatch loop.
                    Autodesk.AutoCAD.DatabaseServices.ObjectId boundaryId = btr.AppendEntity(ent);
                    tr.AddNewlyCreatedDBObject(ent, true);
                    Autodesk.AutoCAD.DatabaseServices.Hatch hth = new Autodesk.AutoCAD.DatabaseServices.Hatch();
                    hth.PatternScale = patternScale;
                    // The pattern origin is the centre of the boundary's bounding box, so the
                    // pattern is anchored to the shape rather than to the drawing origin. Example:
                    // bounds (0, 0)–(10, 4) give origin (5, 2).
                    hth.Origin = new Autodesk.AutoCAD.Geometry.Point2d((ent.Bounds.Value.MinPoint.X + ent.Bounds.Value.MaxPoint.X) / 2, (ent.Bounds.Value.MinPoint.Y + ent.Bounds.Value.MaxPoint.Y) / 2);
                    hth.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined, patternName);
                    // A single outermost loop is built from the boundary's ObjectId, which is why
                    // the boundary had to be appended and registered first.
                    hth.AppendLoop(Autodesk.AutoCAD.DatabaseServices.HatchLoopTypes.Outermost, new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection(new Autodesk.AutoCAD.DatabaseServices.ObjectId[] { boundaryId }));
                    // With associativity off the hatch does not follow its boundary, so the
                    // boundary can be erased below while the hatch keeps its shape.
                    hth.Associative = false;
                    btr.AppendEntity(hth);
                    tr.AddNewlyCreatedDBObject(hth, true);
                    id = hth.Id;
                    // Erasing the boundary leaves only the hatch in the drawing; the returned ID
                    // is the hatch's.
                    ent.Erase(true);
                    tr.Commit();
                }
            }
            return id;
        }
        /// <summary>
        /// Insert a block to a certain location with a z value
        /// </summary>
        /// <param name="P0"></param>
        /// <param name="blockname"></param>
        /// <param name="rotation"></param>
        /// <param name="explode"></param>
        /// <param name="insertionZ"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId InsertBlock(Autodesk.AutoCAD.Geometry.Point3d P0, string blockname, double rotation, bool explode, double insertionZ)
        {
            Autodesk.AutoCAD.DatabaseServices.ObjectId ID;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                if (!bt.Has(blockname))
                {
                    MessageBox.Show("Undefined block: " + blockname, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                }
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                // Only the Z of the insertion point is replaced; X and Y come from P0. Like the
                // first overload, this one takes no document lock.
                P0 = new Autodesk.AutoCAD.Geometry.Point3d(P0.X, P0.Y, insertionZ);
                Autodesk.AutoCAD.DatabaseServices.BlockReference br = new Autodesk.AutoCAD.DatabaseServices.BlockReference(P0, bt[blockname]);
                br.Rotation = rotation;
                ID = btr.AppendEntity(br);
                tr.AddNewlyCreatedDBObject(br, true);
                if (explode)
                {
                    br.ExplodeToOwnerSpace();
                }
                tr.Commit();
            }
            return ID;
        }
        /// <summary>
        /// Add a new text style to the TextStyleTable
        /// </summary>
        /// <param name="name"></param>
        /// <param name="font"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId AddNewTextStyle(string name, Autodesk.AutoCAD.GraphicsInterface.FontDescriptor font)
        {
            Autodesk.AutoCAD.DatabaseServices.ObjectId id; id = default(Autodesk.AutoCAD.DatabaseServices.ObjectId);
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    // The table is opened for write before the existence check, so even the lookup
                    // of an existing style opens it for write.
                    Autodesk.AutoCAD.DatabaseServices.TextStyleTable tst = (Autodesk.AutoCAD.DatabaseServices.TextStyleTable)tr.GetObject(curdb.TextStyleTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    if (tst.Has(name))
                    {
                        // An existing style is returned as it is: its font is not changed, and the
                        // transaction ends without Commit.
                        return tst[name];
                    }
                    Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord tstr = new Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord();
                    tstr.Name = name;
                    // The FontDescriptor sets a typeface description (name, bold, italic,
                    // character set, pitch and family) rather than a font file name, which the
                    // string overload below uses.
                    tstr.Font = font;
                    tst.Add(tstr);
                    tr.AddNewlyCreatedDBObject(tstr, true);
                    tr.Commit();
                    // The ObjectId is read after Commit; the record is in the database by then, so
                    // the ID stays valid.
                    id = tstr.ObjectId;
                }
            }
            return id;
        }
        /// <summary>
        /// Add a new text style to the TextStyleTable
        /// </summary>
        /// <param name="name"></param>
        /// <param name="fontName"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId AddNewTextStyle(string name, string fontName)
        {
            Autodesk.AutoCAD.DatabaseServices.ObjectId id;
            id = default(Autodesk.AutoCAD.DatabaseServices.ObjectId);
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    // The table is opened for read and upgraded only when the style is new; an
                    // upgrade of a table already open for write fails.
                    Autodesk.AutoCAD.DatabaseServices.TextStyleTable tst = (Autodesk.AutoCAD.DatabaseServices.TextStyleTable)tr.GetObject(curdb.TextStyleTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    if (tst.Has(name))
                    {
                        return tst[name];
                    }
                    tst.UpgradeOpen();
                    Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord tstr = new Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord();
                    // fontName goes into FileName exactly as given, with no extension added;
                    // CreateNewTextStyle appends .shx instead.
                    tstr.FileName = fontName;
                    tstr.Name = name;
                    tst.Add(tstr);
                    tr.AddNewlyCreatedDBObject(tstr, true);
                    tr.Commit();
                    id = tstr.ObjectId;
                }
            }
            return id;
        }

        /// <summary>
        /// Draw a 3D point in the ModelSpace
        /// </summary>
        /// <param name="point"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        public void Draw3DPoint(Autodesk.AutoCAD.Geometry.Point3d point, string layername, int colorindex)
        {
            // Runs without a document lock. The point is created and styled before the model-space
            // record is opened, and layername must name an existing layer.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.DBPoint pnt = new Autodesk.AutoCAD.DatabaseServices.DBPoint(point);
                pnt.Layer = layername;
                pnt.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pnt);
                tr.AddNewlyCreatedDBObject(pnt, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// Draw a 3D point in the ModelSpace return the ID
        /// </summary>
        /// <param name="point"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="returnID"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId Draw3DPoint(Autodesk.AutoCAD.Geometry.Point3d point, string layername, int colorindex, bool returnID)
        {
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.DBPoint pnt = new Autodesk.AutoCAD.DatabaseServices.DBPoint(point);
                pnt.Layer = layername;
                pnt.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                Autodesk.AutoCAD.DatabaseServices.ObjectId ID = btr.AppendEntity(pnt);
                tr.AddNewlyCreatedDBObject(pnt, true);
                tr.Commit();
                // Returns the ID from AppendEntity. Commit has already run, and leaving the using
                // block disposes the transaction.
                return ID;
            }
        }
        /// <summary>
        /// Draw a 2D polyline in the ModelSpace
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        public void Draw2DPolyline(Autodesk.AutoCAD.Geometry.Point2dCollection points, string layername, int colorindex)
        {
            // Builds a lightweight polyline vertex by vertex, then appends it to model space
            // without a document lock. With no elevation argument it lies at Z = 0.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                for (int i = 0; i < points.Count; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point2d p0 = points[i];
                    // Each vertex is appended at index NumberOfVertices, that is at the end, with
                    // bulge 0 (a straight segment) and zero start and end widths, so the points
                    // keep the collection's order.
                    pline.AddVertexAt(pline.NumberOfVertices, new Autodesk.AutoCAD.Geometry.Point2d(p0.X, p0.Y), 0.0, 0.0, 0.0);
                }
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
            }
        }
        public void JigDraw2DPolyline(Autodesk.AutoCAD.Geometry.Point2dCollection points, string layername, int colorindex)
        {
        }
        /// <summary>
        /// Draw a 2D smoothed polyline in the ModelSpace
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="elevation"></param>
        /// <param name="closed"></param>
        public void Draw2DSmoothedPolyline(Autodesk.AutoCAD.Geometry.Point2dCollection points, string layername, int colorindex, double elevation, bool closed)
        {
            // Turns the points into a smooth curve. It fits a spline through them, reshapes its
            // control polygon, converts the spline to a polyline, and adds only that polyline to
            // model space; the spline itself never enters the database.
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.Geometry.Point3dCollection points3d = new Autodesk.AutoCAD.Geometry.Point3dCollection();
                    for (int i = 0; i < points.Count; i++)
                    {
                        // Each 2D point is lifted to Z = elevation, so the spline lies in a plane
                        // at that height.
                        points3d.Add(new Autodesk.AutoCAD.Geometry.Point3d(points[i].X, points[i].Y, elevation));
                    }
                    // A fit-point spline of degree 5, with chord-length knot parameterization and
                    // a fit tolerance of 0.01.
                    Autodesk.AutoCAD.DatabaseServices.Spline spline = new Autodesk.AutoCAD.DatabaseServices.Spline(points3d, Autodesk.AutoCAD.Geometry.KnotParameterizationEnum.Chord, 5, 0.01);
                    // Switching the type to control points lets the following loop edit the
                    // control polygon directly instead of the fit data.
                    spline.Type = Autodesk.AutoCAD.DatabaseServices.SplineType.ControlPoints;
                    // The first and last control points stay as fitted. Each interior control
                    // point i is set to input point i, which pulls the curve toward the original
                    // vertices.
                    for (int i = 1; i < spline.NumControlPoints - 1; i++)
                    {
                        // A point equal to the origin is skipped and keeps the spline's own
                        // control point; with Z = elevation, that means an input of (0, 0) at
                        // elevation 0.
                        if (points3d[i] == new Autodesk.AutoCAD.Geometry.Point3d()) { continue; }
                        spline.SetControlPointAt(i, points3d[i]);
                    }
                    spline.Layer = layername;
                    spline.ColorIndex = colorindex;
                    // ToPolyline returns a Curve. Layer and colour are set on this curve, since
                    // it, not the spline, is what gets appended.
                    Autodesk.AutoCAD.DatabaseServices.Curve pl = spline.ToPolyline();
                    pl.Layer = layername;
                    pl.ColorIndex = colorindex;

                    Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    btr.AppendEntity(pl);
                    tr.AddNewlyCreatedDBObject(pl, true);
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Draw a 2D polyline in the ModelSpace
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="elevation"></param>
        /// <param name="closed"></param>
        public void Draw2DPolyline(Autodesk.AutoCAD.Geometry.Point2dCollection points, string layername, int colorindex, double elevation, bool closed)
        {
            // The same vertex loop as the basic overload, but locked, with an elevation and an
            // optional closing segment. InsertText's box, PolarSearch's triangle and GetExtents'
            // quadrant boxes are all drawn through this overload.
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
                    pline.Layer = layername;
                    pline.ColorIndex = colorindex;
                    for (int i = 0; i < points.Count; i++)
                    {
                        Autodesk.AutoCAD.Geometry.Point2d p0 = points[i];
                        pline.AddVertexAt(pline.NumberOfVertices, new Autodesk.AutoCAD.Geometry.Point2d(p0.X, p0.Y), 0.0, 0.0, 0.0);
                    }
                    // Elevation sets the Z of the whole lightweight polyline, since its vertices
                    // are 2D.
                    pline.Elevation = elevation;
                    // Closed adds the segment from the last vertex back to the first without
                    // repeating the first point, so a box needs only its four corners.
                    pline.Closed = closed;
                    Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    btr.AppendEntity(pline);
                    tr.AddNewlyCreatedDBObject(pline, true);
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Draw a 2D polyline in the ModelSpace and return the ObjectID
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="returnID"></param>
        /// <param name="elevation"></param>
        /// <param name="closed"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId Draw2DPolyline(Autodesk.AutoCAD.Geometry.Point2dCollection points, string layername, int colorindex, double elevation, bool closed, bool returnID)
        {
            // The same as the void overload with elevation and closed, but it returns the new
            // polyline's ObjectId. The return happens inside the using blocks after Commit, so the
            // lock and transaction are still released on the way out.
            Autodesk.AutoCAD.DatabaseServices.ObjectId id; id = default(Autodesk.AutoCAD.DatabaseServices.ObjectId);
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
                    pline.Layer = layername;
                    pline.ColorIndex = colorindex;
                    for (int i = 0; i < points.Count; i++)
                    {
                        Autodesk.AutoCAD.Geometry.Point2d p0 = points[i];
                        pline.AddVertexAt(pline.NumberOfVertices, new Autodesk.AutoCAD.Geometry.Point2d(p0.X, p0.Y), 0.0, 0.0, 0.0);
                    }
                    pline.Elevation = elevation;
                    pline.Closed = closed;
                    Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    id = btr.AppendEntity(pline);
                    tr.AddNewlyCreatedDBObject(pline, true);
                    tr.Commit();
                    return id;
                }
            }
        }
        /// <summary>
        /// Draw a 2D polyline in the ModelSpace
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="elevation"></param>
        public void Draw2DPolyline(Autodesk.AutoCAD.Geometry.Point2dCollection points, string layername, int colorindex, double elevation)
        {
            // An elevation variant without a lock and without closing, so the polyline stays open.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                for (int i = 0; i < points.Count; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point2d p0 = points[i];
                    pline.AddVertexAt(pline.NumberOfVertices, new Autodesk.AutoCAD.Geometry.Point2d(p0.X, p0.Y), 0.0, 0.0, 0.0);
                }
                pline.Elevation = elevation;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// Draw a 2D polyline in the ModelSpace
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="linetype"></param>
        /// <param name="ltscale"></param>
        public void Draw2DPolyline(Autodesk.AutoCAD.Geometry.Point2dCollection points, string layername, int colorindex, string linetype, double ltscale)
        {
            // The linetype is applied only if that name is loaded in the drawing. Otherwise the
            // polyline keeps its default linetype and no error is raised.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
                pline.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.LinetypeTable ltt = (Autodesk.AutoCAD.DatabaseServices.LinetypeTable)tr.GetObject(curdb.LinetypeTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                if (ltt.Has(linetype))
                {
                    pline.LinetypeId = ltt[linetype];
                }
                // LinetypeScale scales the dash pattern for this polyline only, and it is set even
                // when the named linetype was not found.
                pline.LinetypeScale = ltscale;
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                for (int i = 0; i < points.Count; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point2d p0 = points[i];
                    pline.AddVertexAt(pline.NumberOfVertices, new Autodesk.AutoCAD.Geometry.Point2d(p0.X, p0.Y), 0.0, 0.0, 0.0);
                }
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// Draw a 2D polyline in the ModelSpace
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="handle"></param>
        public void Draw2DPolyline(Autodesk.AutoCAD.Geometry.Point2dCollection points, string layername, int colorindex, out Autodesk.AutoCAD.DatabaseServices.Handle handle)
        {
            // The handle is read after Commit. Unlike an ObjectId it is persistent, so it still
            // identifies the polyline after the drawing is saved and reopened.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                for (int i = 0; i < points.Count; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point2d p0 = points[i];
                    pline.AddVertexAt(pline.NumberOfVertices, new Autodesk.AutoCAD.Geometry.Point2d(p0.X, p0.Y), 0.0, 0.0, 0.0);
                }
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
                handle = pline.Handle;
            }
        }
        /// <summary>
        /// Draw a 2D polyline in the ModelSpace and return the ObjectID
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="returnID"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId Draw2DPolyline(Autodesk.AutoCAD.Geometry.Point2dCollection points, string layername, int colorindex, bool returnID)
        {
            // An unlocked variant that returns the ObjectId from AppendEntity; the default ID set
            // first is always overwritten before the return.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.ObjectId id;
                id = default(Autodesk.AutoCAD.DatabaseServices.ObjectId);
                Autodesk.AutoCAD.DatabaseServices.Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                for (int i = 0; i < points.Count; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point2d p0 = points[i];
                    pline.AddVertexAt(pline.NumberOfVertices, new Autodesk.AutoCAD.Geometry.Point2d(p0.X, p0.Y), 0.0, 0.0, 0.0);
                }
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                id = btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
                return id;
            }
        }
        /// <summary>
        /// Draw a 2D polyline in the ModelSpace and return the properties
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="handle"></param>
        /// <param name="length"></param>
        /// <param name="stpoint"></param>
        /// <param name="enpoint"></param>
        public void Draw2DPolyline(Autodesk.AutoCAD.Geometry.Point2dCollection points, string layername, int colorindex, out Autodesk.AutoCAD.DatabaseServices.Handle handle, out double length, out Autodesk.AutoCAD.Geometry.Point3d stpoint, out Autodesk.AutoCAD.Geometry.Point3d enpoint)
        {
            // Besides the handle, this overload reports the length and end points of the committed
            // polyline. The linetype becomes DASHED when that name is loaded; otherwise the
            // default stays.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.LinetypeTable ltr = (Autodesk.AutoCAD.DatabaseServices.LinetypeTable)tr.GetObject(curdb.LinetypeTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                if (ltr.Has("DASHED"))
                {
                    pline.LinetypeId = ltr["DASHED"];
                }
                for (int i = 0; i < points.Count; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point2d p0 = points[i];
                    pline.AddVertexAt(pline.NumberOfVertices, new Autodesk.AutoCAD.Geometry.Point2d(p0.X, p0.Y), 0.0, 0.0, 0.0);
                }
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
                // These values are read after Commit from the same in-memory object. Every bulge
                // is 0, so the length is simply the sum of the straight segments.
                handle = pline.Handle;
                length = pline.Length;
                stpoint = pline.StartPoint;
                enpoint = pline.EndPoint;
            }
        }
        /// <summary>
        /// Search around a point in polar sectors for the first sector that crosses objects matching a filter
        /// </summary>
        /// <param name="center"></param>
        /// <param name="maxRad"></param>
        /// <param name="minAzimuthDeg"></param>
        /// <param name="maxAzimuthDeg"></param>
        /// <param name="radStep"></param>
        /// <param name="azimuthStep"></param>
        /// <param name="selFilter"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.Geometry.Point3d PolarSearch(Autodesk.AutoCAD.Geometry.Point3d center, double maxRad, double minAzimuthDeg, double maxAzimuthDeg, double radStep, double azimuthStep, Autodesk.AutoCAD.EditorInput.SelectionFilter selFilter)
        {
            // Sweeps triangles around center, ring by ring outward, and returns at the first hit.
            // If no triangle selects anything, the result is default(Point3d), i.e. (0, 0, 0).
            Autodesk.AutoCAD.Geometry.Point3d result; result = default(Autodesk.AutoCAD.Geometry.Point3d);
            using (curdoc.LockDocument())
            {
                // Radii start at 1 rather than 0 and stop before maxRad. Because the radius is the
                // outer loop, every azimuth at a small radius is tried before any larger radius.
                // Example: maxRad 3 with radStep 1 tests radii 1 and 2 only.
                for (double currentRad = 1; currentRad < maxRad; currentRad += radStep)
                {
                    // Azimuths are in degrees, from minAzimuthDeg up to but not including
                    // maxAzimuthDeg, and each triangle spans azimuthStep degrees.
                    for (double currentAzimuth = minAzimuthDeg; currentAzimuth < maxAzimuthDeg; currentAzimuth += azimuthStep)
                    {
                        Autodesk.AutoCAD.Geometry.Point3dCollection pnc = new Autodesk.AutoCAD.Geometry.Point3dCollection();
                        Autodesk.AutoCAD.Geometry.Point2dCollection pnc2d = new Autodesk.AutoCAD.Geometry.Point2dCollection();
                        pnc.Add(center);
                        // The degrees are converted to radians and passed to GetPolarPoint, so
                        // they run counterclockwise from +X. Example: center (10, 10), radius 1,
                        // azimuth 0 and step 30 give rim corners (11, 10) and about (10.866,
                        // 10.5).
                        pnc.Add(GetPolarPoint(center, currentRad, (currentAzimuth * (Math.PI / 180))));
                        pnc.Add(GetPolarPoint(center, currentRad, ((currentAzimuth + azimuthStep) * (Math.PI / 180))));
                        // Each triangle (the center and two rim points) is a crossing polygon, so
                        // any object matching selFilter that lies inside it or crosses it makes
                        // the status OK.
                        Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr = curdoc.Editor.SelectCrossingPolygon(pnc, selFilter);
                        pnc2d.Add(new Autodesk.AutoCAD.Geometry.Point2d(pnc[0].X, pnc[0].Y));
                        pnc2d.Add(new Autodesk.AutoCAD.Geometry.Point2d(pnc[1].X, pnc[1].Y));
                        pnc2d.Add(new Autodesk.AutoCAD.Geometry.Point2d(pnc[2].X, pnc[2].Y));
                        if (psr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                        {
                            // On a hit, the rim point at the triangle's starting azimuth is
                            // returned, and the triangle is drawn as a closed polyline in colour 1
                            // on layer 0.
                            result = pnc[1];
                            Draw2DPolyline(pnc2d, "0", 1, 0.0, true);
                            return result;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Draw a 2D polyline in the ModelSpace, return the properties and define the linetype of the ObjectID
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="handle"></param>
        /// <param name="length"></param>
        /// <param name="stpoint"></param>
        /// <param name="enpoint"></param>
        /// <param name="linetype"></param>
        /// <param name="ltscale"></param>
        public void Draw2DPolyline(Autodesk.AutoCAD.Geometry.Point2dCollection points, string layername, int colorindex, out Autodesk.AutoCAD.DatabaseServices.Handle handle, out double length, out Autodesk.AutoCAD.Geometry.Point3d stpoint, out Autodesk.AutoCAD.Geometry.Point3d enpoint, string linetype, double ltscale)
        {
            // Combines the out parameters with a linetype and scale chosen by the caller; a
            // linetype name that is not loaded is ignored, as in the other linetype overloads.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.LinetypeTable ltr = (Autodesk.AutoCAD.DatabaseServices.LinetypeTable)tr.GetObject(curdb.LinetypeTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                if (ltr.Has(linetype))
                {
                    pline.LinetypeId = ltr[linetype];
                }
                pline.LinetypeScale = ltscale;
                for (int i = 0; i < points.Count; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point2d p0 = points[i];
                    pline.AddVertexAt(pline.NumberOfVertices, new Autodesk.AutoCAD.Geometry.Point2d(p0.X, p0.Y), 0.0, 0.0, 0.0);
                }
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
                handle = pline.Handle;
                length = pline.Length;
                stpoint = pline.StartPoint;
                enpoint = pline.EndPoint;
            }
        }
        /// <summary>
        /// Draw a 3D polyline in the ModelSpace
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        public void Draw3DPolyline(Autodesk.AutoCAD.Geometry.Point3dCollection points, string layername, int colorindex)
        {
            // Builds a SimplePoly 3D polyline with straight segments through the points in order;
            // the false argument leaves it open.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Polyline3d pline = new Autodesk.AutoCAD.DatabaseServices.Polyline3d(Autodesk.AutoCAD.DatabaseServices.Poly3dType.SimplePoly, points, false);
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
            }
        }

        /// <summary>
        /// Draw a 3D polyline in the ModelSpace and return the ObjectID
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="returnID"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId Draw3DPolyline(Autodesk.AutoCAD.Geometry.Point3dCollection points, string layername, int colorindex, bool returnID)
        {
            // The same as the void overload, returning the ObjectId from AppendEntity.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.ObjectId id;
                id = default(Autodesk.AutoCAD.DatabaseServices.ObjectId);
                Autodesk.AutoCAD.DatabaseServices.Polyline3d pline = new Autodesk.AutoCAD.DatabaseServices.Polyline3d(Autodesk.AutoCAD.DatabaseServices.Poly3dType.SimplePoly, points, false);
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                id = btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
                return id;
            }
        }
        /// <summary>
        /// Draw a line in the ModelSpace
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        public void Drawline(Autodesk.AutoCAD.Geometry.Point3d point1, Autodesk.AutoCAD.Geometry.Point3d point2, string layername, int colorindex)
        {
            // A line on the given layer and colour, appended to model space without a document
            // lock.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Line line = new Autodesk.AutoCAD.DatabaseServices.Line(point1, point2);
                line.Layer = layername;
                line.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// Draw a line in the ModelSpace and return the ObjectID
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId Drawline(Autodesk.AutoCAD.Geometry.Point3d point1, Autodesk.AutoCAD.Geometry.Point3d point2)
        {
            Autodesk.AutoCAD.DatabaseServices.ObjectId id;
            id = default(Autodesk.AutoCAD.DatabaseServices.ObjectId);
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.Line line = new Autodesk.AutoCAD.DatabaseServices.Line(point1, point2);
                    // Layer 0 and colour index 7 are fixed here, and the work runs under a
                    // document lock, unlike the other Drawline overload.
                    line.Layer = "0";
                    line.ColorIndex = 7;
                    Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    btr.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);
                    tr.Commit();
                    // line.ObjectId is read after Commit and equals the value AppendEntity
                    // returned.
                    id = line.ObjectId;
                }
            }
            return id;
        }
        /// <summary>
        /// Draw an arc in the ModelSpace
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="point3"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        public void DrawArc(Autodesk.AutoCAD.Geometry.Point3d point1, Autodesk.AutoCAD.Geometry.Point3d point2, Autodesk.AutoCAD.Geometry.Point3d point3, string layername, int colorindex)
        {
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                // The geometric arc is defined by three points it passes through: the start, a
                // point on the arc, and the end.
                Autodesk.AutoCAD.Geometry.CircularArc3d arc3D = new Autodesk.AutoCAD.Geometry.CircularArc3d(point1, point2, point3);
                Autodesk.AutoCAD.Geometry.Point3d center = arc3D.Center;
                Autodesk.AutoCAD.Geometry.Vector3d normal = arc3D.Normal;
                Autodesk.AutoCAD.Geometry.Vector3d refVector = arc3D.ReferenceVector;
                Autodesk.AutoCAD.Geometry.Plane plane = new Autodesk.AutoCAD.Geometry.Plane(center, normal);
                // CircularArc3d measures StartAngle and EndAngle from its own ReferenceVector,
                // while an Arc entity measures them from the X axis of its plane. AngleOnPlane
                // gives the reference vector's angle in a plane built on the arc's normal, and
                // adding it converts one measure to the other. Example: with the reference vector
                // at 30° and arc angles 0 to 90°, the entity gets 30° to 120°.
                double refangle = refVector.AngleOnPlane(plane);
                Autodesk.AutoCAD.DatabaseServices.Arc arc2D = new Autodesk.AutoCAD.DatabaseServices.Arc(center, normal, arc3D.Radius, (arc3D.StartAngle + refangle), (arc3D.EndAngle + refangle));
                arc2D.Layer = layername;
                arc2D.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(arc2D);
                tr.AddNewlyCreatedDBObject(arc2D, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// The linetype variant of Draw3DPolyline: the linetype is set only when its name is
        /// loaded, and the scale is applied either way.
        /// </summary>
        public void Draw3DPolyline(Autodesk.AutoCAD.Geometry.Point3dCollection points, string layername, int colorindex, string linetype, double ltscale)
        {
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Polyline3d pline = new Autodesk.AutoCAD.DatabaseServices.Polyline3d(Autodesk.AutoCAD.DatabaseServices.Poly3dType.SimplePoly, points, false);
                Autodesk.AutoCAD.DatabaseServices.LinetypeTable ltr = (Autodesk.AutoCAD.DatabaseServices.LinetypeTable)tr.GetObject(curdb.LinetypeTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                if (ltr.Has(linetype))
                {
                    pline.LinetypeId = ltr[linetype];
                }
                pline.LinetypeScale = ltscale;
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// Returns the persistent handle of the new 3D polyline, read after Commit.
        /// </summary>
        public void Draw3DPolyline(Autodesk.AutoCAD.Geometry.Point3dCollection points, string layername, int colorindex, out Autodesk.AutoCAD.DatabaseServices.Handle handle)
        {
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Polyline3d pline = new Autodesk.AutoCAD.DatabaseServices.Polyline3d(Autodesk.AutoCAD.DatabaseServices.Poly3dType.SimplePoly, points, false);
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
                handle = pline.Handle;
            }
        }
        /// <summary>
        /// Reports the handle, length and end points of the new 3D polyline; the length is the true
        /// 3D length along its segments.
        /// </summary>
        public void Draw3DPolyline(Autodesk.AutoCAD.Geometry.Point3dCollection points, string layername, int colorindex, out Autodesk.AutoCAD.DatabaseServices.Handle handle, out double length, out Autodesk.AutoCAD.Geometry.Point3d stpoint, out Autodesk.AutoCAD.Geometry.Point3d enpoint)
        {
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Polyline3d pline = new Autodesk.AutoCAD.DatabaseServices.Polyline3d(Autodesk.AutoCAD.DatabaseServices.Poly3dType.SimplePoly, points, false);
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
                handle = pline.Handle;
                length = pline.Length;
                stpoint = pline.StartPoint;
                enpoint = pline.EndPoint;
            }
        }
        /// <summary>
        /// Draw a 3D polyline in the ModelSpace and return the properties
        /// </summary>
        /// <param name="points"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="handle"></param>
        /// <param name="length"></param>
        /// <param name="stpoint"></param>
        /// <param name="enpoint"></param>
        /// <param name="linetype"></param>
        /// <param name="ltscale"></param>
        public void Draw3DPolyline(Autodesk.AutoCAD.Geometry.Point3dCollection points, string layername, int colorindex, out Autodesk.AutoCAD.DatabaseServices.Handle handle, out double length, out Autodesk.AutoCAD.Geometry.Point3d stpoint, out Autodesk.AutoCAD.Geometry.Point3d enpoint, string linetype, double ltscale)
        {
            // Adds a linetype and its scale to the reporting variant; everything else matches it.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Polyline3d pline = new Autodesk.AutoCAD.DatabaseServices.Polyline3d(Autodesk.AutoCAD.DatabaseServices.Poly3dType.SimplePoly, points, false);
                Autodesk.AutoCAD.DatabaseServices.LinetypeTable ltr = (Autodesk.AutoCAD.DatabaseServices.LinetypeTable)tr.GetObject(curdb.LinetypeTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                if (ltr.Has(linetype))
                {
                    pline.LinetypeId = ltr[linetype];
                }
                pline.LinetypeScale = ltscale;
                pline.Layer = layername;
                pline.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(pline);
                tr.AddNewlyCreatedDBObject(pline, true);
                tr.Commit();
                handle = pline.Handle;
                length = pline.Length;
                stpoint = pline.StartPoint;
                enpoint = pline.EndPoint;
            }
        }

        /// <summary>
        /// Draw a circle in the ModelSpace
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        public void DrawCircle(Autodesk.AutoCAD.Geometry.Point3d center, double radius, string layername, int colorindex)
        {
            // A circle in model space, drawn without a lock. Its normal stays the default +Z, so
            // it lies parallel to the XY plane at center's Z.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Circle circle2D = new Autodesk.AutoCAD.DatabaseServices.Circle();
                circle2D.Radius = radius;
                circle2D.Center = center;
                circle2D.Layer = layername;
                circle2D.ColorIndex = colorindex;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(circle2D);
                tr.AddNewlyCreatedDBObject(circle2D, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// Import a drawing and its Block definitions into the current drawing
        /// </summary>
        /// <param name="filename"></param>
        public void ImportBlocks(string filename)
        {
            try
            {
                // Loads another DWG into a side database and inserts it as one block definition
                // named after the file, bringing along the block definitions it uses. Nothing is
                // placed in model space; InsertBlock can then reference the name.
                using (curdoc.LockDocument())
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                    {
                        Autodesk.AutoCAD.DatabaseServices.ObjectId id;
                        Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                        // Database(false, true) builds no default drawing content and ties the
                        // database to no document. The using block disposes it once the insert is
                        // done.
                        using (Autodesk.AutoCAD.DatabaseServices.Database db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true))
                        {
                            // The file is opened with read sharing and code-page conversion
                            // allowed; the password argument is empty.
                            db.ReadDwgFile(filename, FileShare.Read, true, "");
                            // The block name is the file name without folder or extension, so
                            // Pumps.dwg yields Pumps. With preserveSourceDatabase true, the side
                            // database is left intact for its disposal.
                            id = curdb.Insert(Path.GetFileNameWithoutExtension(filename), db, true);
                        }
                        tr.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Insert a MText in the ModelSpace
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="inspoint"></param>
        /// <param name="textheight"></param>
        /// <param name="rotation"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="attachment"></param>
        public void InsertMText(string contents, Autodesk.AutoCAD.Geometry.Point3d inspoint, double textheight, double rotation, string layername, int colorindex, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint attachment)
        {
            // Creates MText at the location, with the given attachment, height and rotation,
            // without a document lock.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.MText text = new Autodesk.AutoCAD.DatabaseServices.MText();
                text.Location = inspoint;
                // The attachment decides which point of the text box sits on Location;
                // GetAttachmentPoint computes such a value from a path direction.
                text.Attachment = attachment;
                text.Contents = contents;
                text.Layer = layername;
                text.TextHeight = textheight;
                text.Rotation = rotation;
                text.ColorIndex = colorindex;
                // A background mask 1.2 times the text's extent is turned on, so the text is not
                // overdrawn by geometry behind it.
                text.BackgroundFill = true;
                text.BackgroundScaleFactor = 1.2;
                // The mask colour comes from the model-space background colour in the
                // application's display preferences, read through late-bound COM via dynamic. Any
                // failure there throws out of the method before the text is appended.
                text.BackgroundFillColor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, Convert.ToInt32(((dynamic)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication).Preferences.Display.GraphicsWinModelBackgrndColor));
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(text);
                tr.AddNewlyCreatedDBObject(text, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// Insert a MText in the ModelSpace and define its TextStyle
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="inspoint"></param>
        /// <param name="textheight"></param>
        /// <param name="rotation"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="styleID"></param>
        /// <param name="attachment"></param>
        public void InsertMText(string contents, Autodesk.AutoCAD.Geometry.Point3d inspoint, double textheight, double rotation, string layername, int colorindex, Autodesk.AutoCAD.DatabaseServices.ObjectId styleID, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint attachment)
        {
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.MText text = new Autodesk.AutoCAD.DatabaseServices.MText();
                text.Location = inspoint;
                text.Attachment = attachment;
                text.Contents = contents;
                text.Layer = layername;
                text.TextHeight = textheight;
                text.Rotation = rotation;
                text.ColorIndex = colorindex;
                text.BackgroundFill = true;
                text.BackgroundScaleFactor = 1.2;
                // The text style is set by ObjectId, for example one returned by AddNewTextStyle.
                text.TextStyleId = styleID;
                // The display preferences object is fetched once and used by both attempts below.
                dynamic display = ((dynamic)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication).Preferences.Display;
                try
                {
                    // The first attempt converts the preference value to an integer and builds a
                    // colour from it.
                    text.BackgroundFillColor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, Convert.ToInt32(display.GraphicsWinModelBackgrndColor));
                }
                catch (Exception ex)
                {
                    try
                    {
                        // The fallback assigns the raw preference value directly. If that also
                        // fails, the error is swallowed and the MText is still created, keeping
                        // whatever mask colour it had.
                        text.BackgroundFillColor = display.GraphicsWinModelBackgrndColor;
                    }
                    catch (Exception ex2)
                    {
                    }
                }

                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(text);
                tr.AddNewlyCreatedDBObject(text, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// Insert a DBText in the ModelSpace
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="inspoint"></param>
        /// <param name="textheight"></param>
        /// <param name="rotation"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="attachment"></param>
        public void InsertText(string contents, Autodesk.AutoCAD.Geometry.Point3d inspoint, double textheight, double rotation, string layername, int colorindex, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint attachment)
        {
            // Single-line DBText placed through its alignment point, without a document lock.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.DBText text = new Autodesk.AutoCAD.DatabaseServices.DBText();
                text.Rotation = rotation;
                // The AttachmentPoint goes into Justify, which is set before AlignmentPoint, so
                // the alignment point anchors the chosen justification.
                text.Justify = attachment;
                text.TextString = contents;
                text.Layer = layername;
                text.Height = textheight;
                text.ColorIndex = colorindex;
                text.AlignmentPoint = inspoint;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(text);
                tr.AddNewlyCreatedDBObject(text, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// Insert a DBText in the ModelSpace and define its TextStyle
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="inspoint"></param>
        /// <param name="textheight"></param>
        /// <param name="rotation"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="attachment"></param>
        /// <param name="styleID"></param>
        public void InsertText(string contents, Autodesk.AutoCAD.Geometry.Point3d inspoint, double textheight, double rotation, string layername, int colorindex, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint attachment, Autodesk.AutoCAD.DatabaseServices.ObjectId styleID)
        {
            // The same as the previous overload, plus an explicit text style given by ObjectId.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.DBText text = new Autodesk.AutoCAD.DatabaseServices.DBText();
                text.TextStyleId = styleID;
                text.Rotation = rotation;
                text.Justify = attachment;
                text.TextString = contents;
                text.Layer = layername;
                text.Height = textheight;
                text.ColorIndex = colorindex;
                text.AlignmentPoint = inspoint;
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                btr.AppendEntity(text);
                tr.AddNewlyCreatedDBObject(text, true);
                tr.Commit();
            }
        }
        /// <summary>
        /// Insert a DBText in the ModelSpace, define its TextStyle and optionally draw a box around it
        /// </summary>
        /// <param name="contents"></param>
        /// <param name="inspoint"></param>
        /// <param name="textheight"></param>
        /// <param name="rotation"></param>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="attachment"></param>
        /// <param name="styleID"></param>
        /// <param name="drawBox"></param>
        public void InsertText(string contents, Autodesk.AutoCAD.Geometry.Point3d inspoint, double textheight, double rotation, string layername, int colorindex, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint attachment, Autodesk.AutoCAD.DatabaseServices.ObjectId styleID, bool drawBox)
        {
            // A locked variant that can also frame the text with a box.
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.DBText text = new Autodesk.AutoCAD.DatabaseServices.DBText();
                    text.TextStyleId = styleID;
                    text.Rotation = rotation;
                    text.Justify = attachment;
                    text.TextString = contents;
                    text.Layer = layername;
                    text.Height = textheight;
                    text.ColorIndex = colorindex;
                    text.AlignmentPoint = inspoint;
                    Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    btr.AppendEntity(text);
                    tr.AddNewlyCreatedDBObject(text, true);
                    // Commit comes before the box is drawn. The box goes through a second,
                    // separate transaction inside Draw2DPolyline, which takes its own document
                    // lock nested in this one.
                    tr.Commit();
                    if (drawBox)
                    {
                        // GeometricExtents is the axis-aligned bounding box, so for rotated text
                        // the frame is larger than the text and stays parallel to the axes.
                        Autodesk.AutoCAD.DatabaseServices.Extents3d ext = text.GeometricExtents;
                        Autodesk.AutoCAD.Geometry.Point2dCollection points = new Autodesk.AutoCAD.Geometry.Point2dCollection();
                        points.Add(new Autodesk.AutoCAD.Geometry.Point2d(ext.MinPoint.X, ext.MinPoint.Y));
                        points.Add(new Autodesk.AutoCAD.Geometry.Point2d(ext.MinPoint.X, ext.MaxPoint.Y));
                        points.Add(new Autodesk.AutoCAD.Geometry.Point2d(ext.MaxPoint.X, ext.MaxPoint.Y));
                        points.Add(new Autodesk.AutoCAD.Geometry.Point2d(ext.MaxPoint.X, ext.MinPoint.Y));
                        // The corners run clockwise from the lower left, and the closed flag adds
                        // the fourth side. The box sits at the top Z of the extents, on the text's
                        // layer and colour.
                        Draw2DPolyline(points, layername, colorindex, ext.MaxPoint.Z, true);
                    }
                }
            }
        }
        /// <summary>
        /// Return the total length of a Point2dCollection to a 2D string
        /// </summary>
        /// <param name="P2dC"></param>
        /// <returns></returns>
        public double ReturnPoint2dCollectionHorizontalLength(Autodesk.AutoCAD.Geometry.Point2dCollection P2dC)
        {
            // Sums the straight-line XY distances between consecutive points. Example: (0, 0), (3,
            // 4), (3, 10) gives 5 + 6 = 11; an empty or single-point collection gives 0.
            double length = 0;
            for (int i = 0; i < P2dC.Count - 1; i++)
            {
                Autodesk.AutoCAD.Geometry.Point2d p0 = P2dC[i];
                Autodesk.AutoCAD.Geometry.Point2d p1 = P2dC[i + 1];
                length += Math.Sqrt(Math.Pow(p0.X - p1.X, 2) + Math.Pow(p0.Y - p1.Y, 2));
            }
            return length;
        }
        /// <summary>
        /// Return the nearest vertex to a certain point on a polyline3d object
        /// </summary>
        /// <param name="poly3d"></param>
        /// <param name="pnt"></param>
        /// <param name="fromIndex"></param>
        /// <param name="toIndex"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.Geometry.Point3d Polyline3DGetNearestVertexTo(Autodesk.AutoCAD.DatabaseServices.Polyline3d poly3d, Autodesk.AutoCAD.Geometry.Point3d pnt, int fromIndex, int toIndex)
        {
            // Starts as a NaN point, which is also the result when the index range holds no
            // vertices.
            Autodesk.AutoCAD.Geometry.Point3d vert = new Autodesk.AutoCAD.Geometry.Point3d(Double.NaN, Double.NaN, Double.NaN);
            // Indices are clamped into 0 … NumControlPoints − 1. If fromIndex ends up above
            // toIndex, the loop adds no rows and the NaN point is returned.
            if (fromIndex < 0)
            {
                fromIndex = 0;
            }
            // The candidate vertices are read as the control points of poly3d.Spline.
            if (toIndex >= poly3d.Spline.NumControlPoints)
            {
                toIndex = poly3d.Spline.NumControlPoints - 1;
            }
            using (DataTable lengths = new DataTable())
            {
                lengths.Columns.Add("X", typeof(Double));
                lengths.Columns.Add("Y", typeof(Double));
                lengths.Columns.Add("Z", typeof(Double));
                lengths.Columns.Add("dist", typeof(Double));
                for (int i = fromIndex; i <= toIndex; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point3d curVert = poly3d.Spline.GetControlPointAt(i);
                    DataRow dr = lengths.NewRow();
                    dr["X"] = curVert.X;
                    dr["Y"] = curVert.Y;
                    dr["Z"] = curVert.Z;
                    // Only the XY distance is stored, so a vertex far above or below pnt can still
                    // be the nearest.
                    dr["dist"] = Math.Sqrt(Math.Pow(pnt.X - curVert.X, 2) + Math.Pow(pnt.Y - curVert.Y, 2));
                    lengths.Rows.Add(dr);
                }
                try
                {
                    // Rows are sorted by ascending distance, so the first row is the nearest. With
                    // no rows, drs[0] throws, the empty catch swallows it, and vert stays NaN.
                    DataRow[] drs = lengths.Select("", "dist asc");
                    vert = new Autodesk.AutoCAD.Geometry.Point3d(Convert.ToDouble(drs[0]["X"]), Convert.ToDouble(drs[0]["Y"]), Convert.ToDouble(drs[0]["Z"]));
                }
                catch { }
            }
            return vert;
        }
        /// <summary>
        /// Returns the 2D distance (if is3Dlength = False) or 3D distance (if is3Dlength = True) between 2 3D points
        /// </summary>
        /// <param name="pnt1"></param>
        /// <param name="pnt2"></param>
        /// <param name="is3Dlength"></param>
        /// <returns></returns>
        public double ReturnDistanceBetween(Autodesk.AutoCAD.Geometry.Point3d pnt1, Autodesk.AutoCAD.Geometry.Point3d pnt2, bool is3Dlength)
        {
            // Example: (0, 0, 0) and (3, 4, 12) give 13 in 3D and 5 in plan.
            double length;
            if (is3Dlength)
            {
                length = Math.Sqrt(Math.Pow(pnt1.X - pnt2.X, 2) + Math.Pow(pnt1.Y - pnt2.Y, 2) + Math.Pow(pnt1.Z - pnt2.Z, 2));
            }
            else
            {
                length = Math.Sqrt(Math.Pow(pnt1.X - pnt2.X, 2) + Math.Pow(pnt1.Y - pnt2.Y, 2));
            }
            return length;
        }
        /// <summary>
        /// Return the distance between 2 Point2d (planar)
        /// </summary>
        /// <param name="pnt1"></param>
        /// <param name="pnt2"></param>
        /// <returns></returns>
        public double ReturnDistanceBetween(Autodesk.AutoCAD.Geometry.Point2d pnt1, Autodesk.AutoCAD.Geometry.Point2d pnt2)
        {
            // A plain Euclidean distance; (1, 1) to (4, 5) gives 5.
            return Math.Sqrt(Math.Pow(pnt1.X - pnt2.X, 2) + Math.Pow(pnt1.Y - pnt2.Y, 2));
        }

        /// <summary>
        /// Returns the station (distance along the polyline from the start) and the offset (distance from the polyline) of a certain 3D point to a certain polyline
        /// </summary>
        /// <param name="PL"></param>
        /// <param name="Pnt"></param>
        /// <returns></returns>
        public double[] GetStationOffset(Autodesk.AutoCAD.DatabaseServices.Polyline PL, Autodesk.AutoCAD.Geometry.Point3d Pnt)
        {
            /// <summary>
            /// Define Constants
            /// </summary>
            /// 
            Autodesk.AutoCAD.Geometry.Point3d Pnt2; Pnt2 = default(Autodesk.AutoCAD.Geometry.Point3d);
            // Returns a two-element array: [0] is the distance along PL to Pnt, and [1] is a
            // signed plan distance from Pnt to PL.
            Autodesk.AutoCAD.Geometry.Point3d Pnt3; Pnt3 = default(Autodesk.AutoCAD.Geometry.Point3d);
            double Side, L, d;
            double[] InvDist = new double[2];
            // The station comes from GetDistAtPoint, which expects Pnt to lie on PL.
            InvDist[0] = PL.GetDistAtPoint(Pnt);
            double rot = this.GetPolylineTangentRotationAtPoint(PL, Pnt);
            Pnt2 = GetPolarPoint(Pnt, 1, rot - (20 * Math.PI / 180));
            Pnt3 = GetPolarPoint(Pnt, 1, rot + (20 * Math.PI / 180));
            L = ReturnDistanceBetween(Pnt, Pnt3, false);
            Side = ReturnDistanceBetween(Pnt, Pnt2, false);
            // d runs from Pnt to the closest point on PL extended past its ends (the true
            // argument), measured in plan.
            d = ReturnDistanceBetween(PL.GetClosestPointTo(Pnt, true), Pnt, false);
            if (L <= d)
            {
                InvDist[1] = -d;
            }
            else
            {
                InvDist[1] = d;
            }
            return InvDist;
        }

        /// <summary>
        /// Returns the offset (distance from the polyline) of a certain 3D point to a certain polyline
        /// </summary>
        /// <param name="PL"></param>
        /// <param name="Pnt"></param>
        /// <returns></returns>
        public double GetOffset(Autodesk.AutoCAD.DatabaseServices.Polyline PL, Autodesk.AutoCAD.Geometry.Point3d Pnt)
        {
            /// <summary>
            /// Define Constants
            /// </summary>
            /// 
            Autodesk.AutoCAD.Geometry.Point3d closestpoint; closestpoint = default(Autodesk.AutoCAD.Geometry.Point3d);
            // Returns only a signed offset. Its size is the plan distance from Pnt to PL extended
            // past its ends. Its sign comes from a probe point one unit from the closest point.
            Autodesk.AutoCAD.Geometry.Point3d Pnt3; Pnt3 = default(Autodesk.AutoCAD.Geometry.Point3d);
            Autodesk.AutoCAD.Geometry.Point3d Pnt2; Pnt2 = default(Autodesk.AutoCAD.Geometry.Point3d);
            // The closest point without extension is the foot used for the tangent. It always lies
            // on PL, so the GetDistAtPoint call inside the tangent method accepts it.
            closestpoint = PL.GetClosestPointTo(Pnt, false);
            double tgangle, Side, L, d, offset;
            tgangle = GetPolylineTangentRotationAtPoint(PL, closestpoint);
            // The probe points lie one unit from the foot, 20° to either side of the tangent
            // direction, which is measured counterclockwise from +X.
            Pnt3 = GetPolarPoint(closestpoint, 1, tgangle - (20 * Math.PI / 180));
            Pnt2 = GetPolarPoint(closestpoint, 1, tgangle + (20 * Math.PI / 180));
            L = ReturnDistanceBetween(Pnt, Pnt2, false);
            Side = ReturnDistanceBetween(Pnt, Pnt3, false);
            // The magnitude uses the extended curve. Beyond either end it is therefore the
            // distance to the prolonged end segment, not to the end point.
            d = ReturnDistanceBetween(PL.GetClosestPointTo(Pnt, true), Pnt, false);
            if (L <= d)
            {
                offset = -d;
            }
            else
            {
                offset = d;
            }
            return offset;
        }
        /// <summary>
        /// Returns the offset (distance from the polyline/line) of a certain planar point to a certain polyline/line
        /// </summary>
        /// <param name="PL"></param>
        /// <param name="Pnt"></param>
        /// <returns></returns>
        public double GetOffset(Autodesk.AutoCAD.DatabaseServices.Polyline PL, Autodesk.AutoCAD.Geometry.Point2d Pnt)
        {
            /// <summary>
            /// Define Constants
            /// </summary>
            /// 
            Autodesk.AutoCAD.Geometry.Point3d closestpoint; closestpoint = default(Autodesk.AutoCAD.Geometry.Point3d);
            Autodesk.AutoCAD.Geometry.Point3d Pnt3; Pnt3 = default(Autodesk.AutoCAD.Geometry.Point3d);
            Autodesk.AutoCAD.Geometry.Point3d Pnt2; Pnt2 = default(Autodesk.AutoCAD.Geometry.Point3d);
            // The input is lifted to a 3D point at Z = 0 because the curve queries take Point3d.
            // All distances below are planar, so this Z does not change the size of the offset.
            Autodesk.AutoCAD.Geometry.Point3d PntAtZ0 = new Autodesk.AutoCAD.Geometry.Point3d(Pnt.X, Pnt.Y, 0);
            closestpoint = PL.GetClosestPointTo(PntAtZ0, false);
            double tgangle, Side, L, d, offset;
            tgangle = GetPolylineTangentRotationAtPoint(PL, closestpoint);
            Pnt3 = GetPolarPoint(closestpoint, 1, tgangle - (20 * Math.PI / 180));
            Pnt2 = GetPolarPoint(closestpoint, 1, tgangle + (20 * Math.PI / 180));
            L = ReturnDistanceBetween(PntAtZ0, Pnt2, false);
            Side = ReturnDistanceBetween(PntAtZ0, Pnt3, false);
            d = ReturnDistanceBetween(PL.GetClosestPointTo(PntAtZ0, true), PntAtZ0, false);
            if (L <= d)
            {
                offset = -d;
            }
            else
            {
                offset = d;
            }
            return offset;
        }
        /// <summary>
        /// Returns the 3D point by station and offset of an ideal polyline
        /// </summary>
        /// <param name="PL"></param>
        /// <param name="station"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.Geometry.Point3d GetPointByStationOffset(Autodesk.AutoCAD.DatabaseServices.Polyline PL, double station, double offset)
        {
            /// <summary>
            /// Define Constants
            /// </summary>
            /// 
            Autodesk.AutoCAD.Geometry.Point3d P0; P0 = default(Autodesk.AutoCAD.Geometry.Point3d);
            // The station is a distance from PL's start; a station beyond PL's length makes
            // GetPointAtDist throw.
            Autodesk.AutoCAD.Geometry.Point3d P1 = PL.GetPointAtDist(station);
            double tgangle = GetPolylineTangentRotationAtPoint(PL, P1);
            // Offsetting along tangent − 90° puts positive offsets to the right of the direction
            // of travel and negative ones to the left. Example: heading +X (tangent 0), a station
            // point (5, 0) and offset 2 give (5, -2).
            P0 = GetPolarPoint(P1, offset, tgangle - (Math.PI / 2));
            return P0;
        }
        /// <summary>
        /// Returns the AttachmentPoint of the textobject (mtext,dbtext) according to the angle of insertion and the LRAlign parameter. Reverse/unreverse the AttachmentPoint.
        /// </summary>
        /// <param name="PathRotation"></param>
        /// <param name="LRAlign"></param>
        /// <param name="AtRight"></param>
        /// <param name="reverse"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.AttachmentPoint GetAttachmentPoint(double PathRotation, string LRAlign, bool AtRight, bool reverse)
        {
            // MiddleCenter is the fallback. It is kept for any LRAlign other than L, LL, R, RR or
            // C, and for a rotation that falls in none of the four bands below.
            Autodesk.AutoCAD.DatabaseServices.AttachmentPoint ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.MiddleCenter;
            // One full turn is added to a negative rotation, so −π/4 becomes 7π/4. Values below
            // −2π stay negative and end as MiddleCenter, as do values of 2π or more.
            if (PathRotation < 0)
            {
                PathRotation += (2 * Math.PI);
            }
            // First band, 0 to just under 90°: L or LL anchors the right side of the text, R or RR
            // the left side, and C the centre; AtRight picks the top row, otherwise the bottom
            // row.
            if (PathRotation >= 0 & PathRotation < (Math.PI / 2))
            {
                if (LRAlign == "L" | LRAlign == "LL")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopRight;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomRight;
                    }
                }
                if (LRAlign == "R" | LRAlign == "RR")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopLeft;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomLeft;
                    }
                }

                if (LRAlign == "C")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopCenter;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomCenter;
                    }
                }
            }
            // Second band, 90° to just under 180°: the same left/right choice as the first band,
            // with top and bottom swapped, so AtRight now gives the bottom row.
            if (PathRotation >= (Math.PI / 2) & PathRotation < Math.PI)
            {
                if (LRAlign == "L" | LRAlign == "LL")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomRight;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopRight;
                    }
                }
                if (LRAlign == "R" | LRAlign == "RR")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomLeft;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopLeft;
                    }
                }

                if (LRAlign == "C")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomCenter;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopCenter;
                    }
                }
            }
            // Third band, 180° to just under 270°: it repeats the second band's choices exactly.
            if (PathRotation >= Math.PI & PathRotation < (270 * Math.PI / 180))
            {
                if (LRAlign == "L" | LRAlign == "LL")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomRight;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopRight;
                    }
                }
                if (LRAlign == "R" | LRAlign == "RR")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomLeft;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopLeft;
                    }
                }

                if (LRAlign == "C")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomCenter;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopCenter;
                    }
                }
            }
            // Fourth band, 270° to just under 360°: it repeats the first band. Example:
            // PathRotation −π/4 becomes 7π/4, and LRAlign R with AtRight gives TopLeft.
            if (PathRotation >= (270 * Math.PI / 180) & PathRotation < (360 * Math.PI / 180))
            {
                if (LRAlign == "L" | LRAlign == "LL")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopRight;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomRight;
                    }
                }
                if (LRAlign == "R" | LRAlign == "RR")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopLeft;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomLeft;
                    }
                }

                if (LRAlign == "C")
                {
                    if (AtRight)
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopCenter;
                    }
                    else
                    {
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomCenter;
                    }
                }
            }
            /// <summary>
            /// Reverse or not Attachment
            /// </summary>
            if (reverse)
            {
                // Reversing swaps each corner diagonally and swaps top and bottom in the centre
                // column. MiddleCenter and the other middle-row values are unchanged. Continuing
                // the example, TopLeft becomes BottomRight.
                switch (ap)
                {
                    case Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopLeft:
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomRight;
                        break;
                    case Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomLeft:
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopRight;
                        break;
                    case Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopCenter:
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomCenter;
                        break;
                    case Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomCenter:
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopCenter;
                        break;
                    case Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopRight:
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomLeft;
                        break;
                    case Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomRight:
                        ap = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.TopLeft;
                        break;
                }
            }
            return ap;
        }
        /// <summary>
        /// Returns the azimuth in radians from 2 3D points
        /// </summary>
        /// <param name="P0"></param>
        /// <param name="P1"></param>
        /// <returns></returns>
        public double GetRotationBy2Points(Autodesk.AutoCAD.Geometry.Point3d P0, Autodesk.AutoCAD.Geometry.Point3d P1)
        {
            // The direction of P0→P1 counterclockwise from +X, from 0 up to 2π, found by the same
            // acute-angle-and-quadrant method as the tangent methods. Example: P0 = (2, 2), P1 =
            // (2, 5) has dx = 0, so the angle is Atan(+∞) = π/2 and stays in the first test;
            // identical points give NaN.
            double rotation = System.Math.Atan(System.Math.Abs(P0.Y - P1.Y) / System.Math.Abs(P0.X - P1.X));
            /// <summary>
            /// First Quadrant
            /// </summary>
            if ((P1.X - P0.X) >= 0 & (P1.Y - P0.Y) >= 0)
            {
                rotation = rotation;
            }
            /// <summary>
            /// Second Quadrant
            /// </summary>
            if ((P1.X - P0.X) < 0 & (P1.Y - P0.Y) >= 0)
            {
                rotation = Math.PI - rotation;
            }
            /// <summary>
            /// Third Quadrant
            /// </summary>
            if ((P1.X - P0.X) < 0 & (P1.Y - P0.Y) < 0)
            {
                rotation = Math.PI + rotation;
            }
            /// <summary>
            /// Fourth Quadrant
            /// </summary>
            if ((P1.X - P0.X) >= 0 & (P1.Y - P0.Y) < 0)
            {
                rotation = (2 * Math.PI) - rotation;
            }
            return rotation;
        }
        /// <summary>
        /// Add a new layer the LayerTable
        /// </summary>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        public void AddLayer(string layername, int colorindex)
        {
            // Adds the layer only when the name is new. An existing layer is left exactly as it
            // is, colour included, because in that case the transaction ends without Commit.
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(curdb.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    if (!lt.Has(layername))
                    {
                        Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord();
                        ltr.Name = layername;
                        // The colour is an AutoCAD colour index cast to short: 1 is red, 2 yellow,
                        // 7 white or black depending on the background.
                        ltr.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, (short)colorindex);
                        lt.Add(ltr);
                        tr.AddNewlyCreatedDBObject(ltr, true);
                        tr.Commit();
                    }
                }
            }
        }
        /// <summary>
        /// Add a new layer the LayerTable and define its linetype
        /// </summary>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="lineTypeID"></param>
        public void AddLayer(string layername, int colorindex, Autodesk.AutoCAD.DatabaseServices.ObjectId lineTypeID)
        {
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(curdb.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    if (!lt.Has(layername))
                    {
                        Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord();
                        ltr.Name = layername;
                        ltr.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, (short)colorindex);
                        // The linetype ObjectId must refer to a linetype record of this database,
                        // for example one from LoadLineTypeFromFile.
                        ltr.LinetypeObjectId = lineTypeID;
                        lt.Add(ltr);
                        tr.AddNewlyCreatedDBObject(ltr, true);
                        tr.Commit();
                    }
                }
            }
        }
        /// <summary>
        /// Add a new layer the LayerTable and define its linetype by name
        /// </summary>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="linetypeName"></param>
        public void AddLayer(string layername, int colorindex, string linetypeName)
        {
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(curdb.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    if (!lt.Has(layername))
                    {
                        Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord();
                        Autodesk.AutoCAD.DatabaseServices.LinetypeTable lttr = (Autodesk.AutoCAD.DatabaseServices.LinetypeTable)tr.GetObject(curdb.LinetypeTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        ltr.Name = layername;
                        ltr.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, (short)colorindex);
                        // The name is looked up with the table indexer, without a Has check, so
                        // the linetype must already be loaded, for example through
                        // LoadLineTypeFromFile.
                        ltr.LinetypeObjectId = lttr[linetypeName];
                        lt.Add(ltr);
                        tr.AddNewlyCreatedDBObject(ltr, true);
                        tr.Commit();
                    }
                }
            }
        }
        /// <summary>
        /// Add a new linetype to the database
        /// </summary>
        /// <param name="lineTypeName"></param>
        /// <param name="LineTypeFile"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId LoadLineTypeFromFile(string lineTypeName, string LineTypeFile)
        {
            // Returns the linetype's ObjectId, loading it from the .lin file only when the drawing
            // lacks it. If the load fails, the message is shown and ObjectId.Null, the default, is
            // returned.
            Autodesk.AutoCAD.DatabaseServices.ObjectId id;
            id = default(Autodesk.AutoCAD.DatabaseServices.ObjectId);
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.LinetypeTable lt = (Autodesk.AutoCAD.DatabaseServices.LinetypeTable)tr.GetObject(curdb.LinetypeTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    if (lt.Has(lineTypeName))
                    {
                        id = lt[lineTypeName];
                    }
                    else
                    {
                        try
                        {
                            // LoadLineTypeFile reads the named definition from LineTypeFile into
                            // curdb; then the transaction is committed and the new record's ID is
                            // looked up by name.
                            curdb.LoadLineTypeFile(lineTypeName, LineTypeFile);
                            tr.Commit();
                            id = lt[lineTypeName];
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
            return id;
        }
        /// <summary>
        /// Read a layer from the LayerTable
        /// </summary>
        /// <param name="layername"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.LayerTableRecord GetLayerForRead(string layername)
        {
            // Returns null when the layer does not exist. Otherwise it returns the record opened
            // for read inside a transaction that has already ended by the time the caller gets it.
            using (curdoc.LockDocument())
            {
                Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord();
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(curdb.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    if (!lt.Has(layername)) { return null; }
                    ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)tr.GetObject(lt[layername], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    tr.Commit();
                }
                return ltr;
            }
        }
        /// <summary>
        /// Select objects from a dwg by a polyline
        /// </summary>
        /// <param name="pl"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.EditorInput.PromptSelectionResult SelectObjectsByPolyline(Autodesk.AutoCAD.DatabaseServices.Polyline pl)
        {
            // Uses the polyline's vertices, in order, as a window polygon, so only objects lying
            // entirely inside are selected. Only vertex positions are read, so arc segments act as
            // straight chords.
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr = null;
            Autodesk.AutoCAD.Geometry.Point3dCollection pnc = new Autodesk.AutoCAD.Geometry.Point3dCollection();
            for (int i = 0; i < pl.NumberOfVertices; i++)
            {
                pnc.Add(pl.GetPoint3dAt(i));
            }
            return curdoc.Editor.SelectWindowPolygon(pnc);
        }
        /// <summary>
        /// Select objects from a dwg by a polyline with a filter
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="selfil"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.EditorInput.PromptSelectionResult SelectObjectsByCrossingPolyline(Autodesk.AutoCAD.DatabaseServices.Polyline pl, Autodesk.AutoCAD.EditorInput.SelectionFilter selfil)
        {
            // A crossing polygon built from the vertices: objects inside the boundary or crossing
            // it are selected, subject to selfil.
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr = null;
            Autodesk.AutoCAD.Geometry.Point3dCollection pnc = new Autodesk.AutoCAD.Geometry.Point3dCollection();
            for (int i = 0; i < pl.NumberOfVertices; i++)
            {
                pnc.Add(pl.GetPoint3dAt(i));
            }
            return curdoc.Editor.SelectCrossingPolygon(pnc, selfil);
        }
        /// <summary>
        /// Select objects from a dwg by a polyline with a filter
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="selfil"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.EditorInput.PromptSelectionResult SelectObjectsByPolyline(Autodesk.AutoCAD.DatabaseServices.Polyline pl, Autodesk.AutoCAD.EditorInput.SelectionFilter selfil)
        {
            // A window polygon with a filter: objects must lie entirely inside and also match
            // selfil.
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr = null;
            Autodesk.AutoCAD.Geometry.Point3dCollection pnc = new Autodesk.AutoCAD.Geometry.Point3dCollection();
            for (int i = 0; i < pl.NumberOfVertices; i++)
            {
                pnc.Add(pl.GetPoint3dAt(i));
            }
            return curdoc.Editor.SelectWindowPolygon(pnc, selfil);
        }
        /// <summary>
        /// Select objects from a dwg by a Polyline2d
        /// </summary>
        /// <param name="pl"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.EditorInput.PromptSelectionResult SelectObjectsByPolyline(Autodesk.AutoCAD.DatabaseServices.Polyline2d pl)
        {
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr = null;
            Autodesk.AutoCAD.Geometry.Point3dCollection pnc = new Autodesk.AutoCAD.Geometry.Point3dCollection();
            // For a heavyweight Polyline2d, the polygon corners come from the control points of
            // its Spline.
            for (int i = 0; i < pl.Spline.NumControlPoints; i++)
            {
                pnc.Add(pl.Spline.GetControlPointAt(i));
            }
            return curdoc.Editor.SelectWindowPolygon(pnc);
        }
        /// <summary>
        /// Select objects within a certain radius from a certain point with a filter
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="selfil"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.EditorInput.PromptSelectionResult SelectObjectsByRadius(Autodesk.AutoCAD.Geometry.Point3d center, double radius, Autodesk.AutoCAD.EditorInput.SelectionFilter selfil)
        {
            // Approximates a circle with a 10-sided polygon whose corners lie on the circle every
            // 36°, and selects crossing objects that match selfil. Each edge's midpoint lies at
            // radius · cos 18° ≈ 0.951 · radius; with radius 10, the band from about 9.51 to 10 at
            // each edge's middle is outside the polygon.
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr = null;
            Autodesk.AutoCAD.Geometry.Point3dCollection pnc = new Autodesk.AutoCAD.Geometry.Point3dCollection();
            for (int i = 0; i < 10; i++)
            {
                pnc.Add(GetPolarPoint(center, radius, (2 * Math.PI * i / 10)));
            }
            return curdoc.Editor.SelectCrossingPolygon(pnc, selfil);
        }
        /// <summary>
        /// Select objects from a dwg by a Polyline2d with a filter
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="selfil"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.EditorInput.PromptSelectionResult SelectObjectsByPolyline(Autodesk.AutoCAD.DatabaseServices.Polyline2d pl, Autodesk.AutoCAD.EditorInput.SelectionFilter selfil)
        {
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr = null;
            Autodesk.AutoCAD.Geometry.Point3dCollection pnc = new Autodesk.AutoCAD.Geometry.Point3dCollection();
            for (int i = 0; i < pl.Spline.NumControlPoints; i++)
            {
                pnc.Add(pl.Spline.GetControlPointAt(i));
            }
            return curdoc.Editor.SelectWindowPolygon(pnc, selfil);
        }
        /// <summary>
        /// Set a new layer color by a layer name
        /// </summary>
        /// <param name="layername"></param>
        /// <param name="color"></param>
        public void SetLayerColor(string layername, Autodesk.AutoCAD.Colors.Color color)
        {
            // Replaces the colour of an existing layer; an unknown name returns silently and
            // changes nothing.
            using (curdoc.LockDocument())
            {
                Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord();
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(curdb.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    if (!lt.Has(layername)) { return; }
                    ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)tr.GetObject(lt[layername], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    ltr.Color = color;
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Open a certain layer for write by its name and send a command to the editor
        /// </summary>
        /// <param name="layername"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.DatabaseServices.LayerTableRecord SetCurrentLayer(string layername)
        {
            // Returns null for an unknown layer. Otherwise it opens the layer record for write,
            // issues the command string through CommandAsync, and returns the record.
            using (curdoc.LockDocument())
            {
                Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord();
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(curdb.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    if (!lt.Has(layername)) { return null; }
                    ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)tr.GetObject(lt[layername], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    // The CommandResult that CommandAsync returns is not awaited.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CommandAsync("Dasa");
                    tr.Commit();
                }
                return ltr;
            }
        }
        /// <summary>
        /// Return the color of the layer by the layer name
        /// </summary>
        /// <param name="layername"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.Colors.Color GetLayerColor(string layername)
        {
            // Returns null for an unknown layer; otherwise it returns the layer's colour object.
            Autodesk.AutoCAD.Colors.Color color = new Autodesk.AutoCAD.Colors.Color();
            using (curdoc.LockDocument())
            {
                Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord();
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(curdb.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    if (!lt.Has(layername)) { return null; }
                    ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)tr.GetObject(lt[layername], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    color = ltr.Color;
                }
            }
            return color;
        }
        /// <summary>
        /// Convert a certain double into a cahinage string 
        /// </summary>
        /// <param name="KM"></param>
        /// <returns></returns>
        public string ReturnChainageString(double KM)
        {
            // Splits a distance in metres into whole kilometres (floored) and the remaining
            // metres. Example: 12345.678 gives 12 and 345.678, formatted as 12+345.68. Flooring
            // also applies to negatives: −250 gives −1 and 750, formatted as -1+750.00.
            double tempKM = Math.Floor(KM / 1000);
            double tempM = KM - (tempKM * 1000);
            // string.Format uses the current culture here, so the decimal separator follows the
            // user's locale.
            return string.Format("{0:#0}+{1:000.00}", tempKM, tempM);
        }
        /// <summary>
        /// Sag a 3D polyline down by a certain sag percent
        /// </summary>
        /// <param name="objectHandle"></param>
        /// <param name="percent"></param>
        /// <param name="verticesToAdd"></param>
        public void Sag3Dpolyline(Autodesk.AutoCAD.DatabaseServices.Handle objectHandle, double percent, int verticesToAdd)
        {
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                // The handle is resolved to an ObjectId in curdb; false asks it not to create an
                // entry when the handle is unknown.
                Autodesk.AutoCAD.DatabaseServices.ObjectId PLid = curdb.GetObjectId(false, objectHandle, 0);
                Autodesk.AutoCAD.DatabaseServices.Polyline3d PL = (Autodesk.AutoCAD.DatabaseServices.Polyline3d)tr.GetObject(PLid, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                // The original control points are copied to a table first, so the loop below pairs
                // only original points, never points inserted while it runs.
                DataTable dt = new DataTable();
                dt.Columns.Add("index", typeof(int));
                dt.Columns.Add("x", typeof(double));
                dt.Columns.Add("y", typeof(double));
                dt.Columns.Add("z", typeof(double));
                for (int i = 0; i < PL.Spline.NumControlPoints; i++)
                {
                    DataRow dr = dt.NewRow();
                    dr["index"] = i;
                    dr["x"] = PL.Spline.GetControlPointAt(i).X;
                    dr["y"] = PL.Spline.GetControlPointAt(i).Y;
                    dr["z"] = PL.Spline.GetControlPointAt(i).Z;
                    dt.Rows.Add(dr);
                }
                for (int i = 0; i < dt.Rows.Count - 1; i++)
                {
                    DataRow dr = dt.Rows[i];
                    DataRow dr2 = dt.Rows[i + 1];
                    Autodesk.AutoCAD.Geometry.Point3d pnt1 = new Autodesk.AutoCAD.Geometry.Point3d(Convert.ToDouble(dr["x"]), Convert.ToDouble(dr["y"]), Convert.ToDouble(dr["z"]));
                    Autodesk.AutoCAD.Geometry.Point3d pnt2 = new Autodesk.AutoCAD.Geometry.Point3d(Convert.ToDouble(dr2["x"]), Convert.ToDouble(dr2["y"]), Convert.ToDouble(dr2["z"]));
                    double pdist = Math.Sqrt(Math.Pow(pnt1.X - pnt2.X, 2) + Math.Pow(pnt1.Y - pnt2.Y, 2) + Math.Pow(pnt1.Z - pnt2.Z, 2));
                    // The new point is the segment midpoint lowered by percent of the 3D segment
                    // length. Example: (0, 0, 10) to (10, 0, 10) with percent 0.05 gives (5, 0,
                    // 9.5).
                    Autodesk.AutoCAD.Geometry.Point3d pntnew = new Autodesk.AutoCAD.Geometry.Point3d((pnt1.X + pnt2.X) / 2, (pnt1.Y + pnt2.Y) / 2, ((pnt1.Z + pnt2.Z) / 2) - (pdist * percent));
                    // The insertion position is the distance along the spline of the spline point
                    // closest to the new point.
                    double tgdit = PL.Spline.GetDistAtPoint(PL.Spline.GetClosestPointTo(pntnew, false));
                    PL.Spline.InsertControlPointAt(tgdit, pntnew, 0);
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// Sag a 3D polyline from a Point3dCollection to a new Point3dCollection with the sag factor and sag percent
        /// </summary>
        /// <param name="InputPointCollection"></param>
        /// <param name="aFactor"></param>
        /// <param name="sagPercentage"></param>
        /// <param name="verticesToAdd"></param>
        /// <returns></returns>
        public Autodesk.AutoCAD.Geometry.Point3dCollection Sag3Dpolyline(Autodesk.AutoCAD.Geometry.Point3dCollection InputPointCollection, double aFactor, double sagPercentage, int verticesToAdd)
        {
            // Builds a new point list in which each segment gets verticesToAdd extra points
            // hanging on a parabola below the straight line. The Line is only a temporary geometry
            // helper and is never added to the database.
            Autodesk.AutoCAD.Geometry.Point3dCollection newpnc = new Autodesk.AutoCAD.Geometry.Point3dCollection();
            for (int i = 0; i < InputPointCollection.Count - 1; i++)
            {
                Autodesk.AutoCAD.Geometry.Point3d p0 = InputPointCollection[i];
                Autodesk.AutoCAD.Geometry.Point3d p1 = InputPointCollection[i + 1];
                // Each segment contributes its start point, and the end point is added only after
                // the last segment, so shared points appear once.
                newpnc.Add(p0);
                Autodesk.AutoCAD.DatabaseServices.Line l = new Autodesk.AutoCAD.DatabaseServices.Line(p0, p1);
                double planarDist = Math.Sqrt(Math.Pow(p0.X - p1.X, 2) + Math.Pow(p0.Y - p1.Y, 2));
                double pdist = Math.Sqrt(Math.Pow(p0.X - p1.X, 2) + Math.Pow(p0.Y - p1.Y, 2) + Math.Pow(p0.Z - p1.Z, 2));
                // The deepest sag is sagPercentage of the 3D length; it is reached at mid-span,
                // where the parabola term is zero.
                double maxsag = pdist * sagPercentage;
                // The extra points divide the plan length into verticesToAdd + 1 equal steps.
                double verticestep = planarDist / (verticesToAdd + 1);
                for (int j = 0; j < verticesToAdd; j++)
                {
                    double x = (j + 1) * verticestep;
                    Autodesk.AutoCAD.Geometry.Point3d pnt = l.GetPointAtDist(x);
                    // zsag = |aFactor·(x − half span)² − maxsag|. Example: (0, 0, 10) to (10, 0,
                    // 10) with aFactor 0.01, sagPercentage 0.05 and one extra vertex gives span 10
                    // and maxsag 0.5; at x = 5, zsag = 0.5, so the point is (5, 0, 9.5). With
                    // aFactor 0.02 the term at x = 0 would be 0.5, making zsag 0 at the ends.
                    double zsag = Math.Abs((aFactor * Math.Pow((x - (planarDist / 2)), 2)) - maxsag);
                    pnt = new Autodesk.AutoCAD.Geometry.Point3d(pnt.X, pnt.Y, pnt.Z - zsag);
                    newpnc.Add(pnt);
                }
                // Fewer than two input points skip the loop entirely and return an empty
                // collection.
                if (i == InputPointCollection.Count - 2)
                {
                    newpnc.Add(p1);
                }
            }
            return newpnc;
        }
        /// <summary>
        /// Return the azimuth between 2 planar points in degrees
        /// </summary>
        /// <param name="x0"></param>
        /// <param name="y0"></param>
        /// <param name="x1"></param>
        /// <param name="y1"></param>
        /// <returns></returns>
        public double ReturnAzimuthInDegrees(double x0, double y0, double x1, double y1)
        {
            // Survey azimuth of (x0, y0)→(x1, y1), clockwise from north (+Y), in degrees from 0 up
            // to 360. Exact axis directions are answered first, so the division below meets a zero
            // denominator only when the two points coincide.
            double azimuth = Double.NaN;
            if (x0 == x1 && y0 < y1)
            {
                return 0;
            }
            else if (x0 == x1 && y0 > y1)
            {
                return 180;
            }
            else if (y0 == y1 && x1 > x0)
            {
                return 90;
            }
            else if (y0 == y1 && x1 < x0)
            {
                return 270;
            }
            else
            {
                // The acute angle between the direction and north comes from |dx/dy|, and the four
                // sign tests place it. Example: (0, 0)→(1, 1) gives 45°, (0, 0)→(1, -1) gives
                // 135°, and (0, 0)→(-1, -1) gives 225°.
                double rotation = System.Math.Atan(System.Math.Abs((x0 - x1) / (y0 - y1)));
                /// <summary>
                /// First Quadrant
                /// </summary>
                if ((x1 > x0 && y1 > y0))
                {
                    azimuth = rotation;
                }
                /// <summary>
                /// Second Quadrant
                /// </summary>
                if ((x1 > x0 && y1 < y0))
                {
                    azimuth = Math.PI - rotation;
                }
                /// <summary>
                /// Third Quadrant
                /// </summary>
                if ((x1 < x0 && y1 < y0))
                {
                    azimuth = Math.PI + rotation;
                }
                /// <summary>
                /// Fourth Quadrant
                /// </summary>
                if ((x1 < x0 && y1 > y0))
                {
                    azimuth = (2 * Math.PI) - rotation;
                }
                // Coincident points match none of the tests, so azimuth stays NaN and NaN is
                // returned.
                return azimuth * 180 / Math.PI;
            }
        }
        /// <summary>
        /// Return the azimuth between 2 planar points in radians
        /// </summary>
        /// <param name="x0"></param>
        /// <param name="y0"></param>
        /// <param name="x1"></param>
        /// <param name="y1"></param>
        /// <returns></returns>
        public double ReturnAzimuthInRadians(double x0, double y0, double x1, double y1)
        {
            // Follows the same rules as ReturnAzimuthInDegrees but returns radians: the axis
            // directions give 0, π, π/2 and 3π/2, and coincident points give NaN.
            double azimuth = Double.NaN;
            if (x0 == x1 && y0 < y1)
            {
                return 0;
            }
            else if (x0 == x1 && y0 > y1)
            {
                return Math.PI;
            }
            else if (y0 == y1 && x1 > x0)
            {
                return Math.PI / 2;
            }
            else if (y0 == y1 && x1 < x0)
            {
                return 3 * Math.PI / 2;
            }
            else
            {
                // Example: (0, 0)→(-1, 1) meets only the last test and gives 2π − π/4 = 7π/4.
                double rotation = System.Math.Atan(System.Math.Abs((x0 - x1) / (y0 - y1)));
                /// <summary>
                /// First Quadrant
                /// </summary>
                if ((x1 > x0 && y1 > y0))
                {
                    azimuth = rotation;
                }
                /// <summary>
                /// Second Quadrant
                /// </summary>
                if ((x1 > x0 && y1 < y0))
                {
                    azimuth = Math.PI - rotation;
                }
                /// <summary>
                /// Third Quadrant
                /// </summary>
                if ((x1 < x0 && y1 < y0))
                {
                    azimuth = Math.PI + rotation;
                }
                /// <summary>
                /// Fourth Quadrant
                /// </summary>
                if ((x1 < x0 && y1 > y0))
                {
                    azimuth = (2 * Math.PI) - rotation;
                }
                return azimuth;
            }
        }
        /// <summary>
        /// Return the azimuth between 2 points in degrees
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        public double ReturnAzimuthInDegrees(Autodesk.AutoCAD.Geometry.Point3d p0, Autodesk.AutoCAD.Geometry.Point3d p1)
        {
            // The Point3d form of the degree version; Z is ignored.
            double x0 = p0.X;
            double y0 = p0.Y;
            double x1 = p1.X;
            double y1 = p1.Y;
            double azimuth = Double.NaN;
            if (x0 == x1 && y0 < y1)
            {
                return 0;
            }
            else if (x0 == x1 && y0 > y1)
            {
                return 180;
            }
            else if (y0 == y1 && x1 > x0)
            {
                return 90;
            }
            else if (y0 == y1 && x1 < x0)
            {
                return 270;
            }
            else
            {
                double rotation = System.Math.Atan(System.Math.Abs((x0 - x1) / (y0 - y1)));
                /// <summary>
                /// First Quadrant
                /// </summary>
                if ((x1 > x0 && y1 > y0))
                {
                    azimuth = rotation;
                }
                /// <summary>
                /// Second Quadrant
                /// </summary>
                if ((x1 > x0 && y1 < y0))
                {
                    azimuth = Math.PI - rotation;
                }
                /// <summary>
                /// Third Quadrant
                /// </summary>
                if ((x1 < x0 && y1 < y0))
                {
                    azimuth = Math.PI + rotation;
                }
                /// <summary>
                /// Fourth Quadrant
                /// </summary>
                if ((x1 < x0 && y1 > y0))
                {
                    azimuth = (2 * Math.PI) - rotation;
                }
                return azimuth * 180 / Math.PI;
            }
        }
        /// <summary>
        /// Return the station and the offset of a 3d point to a certain polyline
        /// </summary>
        /// <param name="PL"></param>
        /// <param name="pnt"></param>
        /// <returns></returns>
        public double[] GetStationOffsetFromPolyline(Autodesk.AutoCAD.DatabaseServices.Polyline PL, Autodesk.AutoCAD.Geometry.Point3d pnt)
        {
            // Returns [station, offset]. The station is that of the closest point on PL; the
            // offset is the plan distance to that point, negative on the left of the direction of
            // travel and positive on the right.
            double[] d = new double[2];
            using (curdoc.LockDocument())
            {
                // The closest point is found without extension, so a point beyond an end measures
                // to that end point and gets station 0 or the full length.
                Autodesk.AutoCAD.Geometry.Point3d pnt1 = PL.GetClosestPointTo(pnt, false);
                double sta = PL.GetDistAtPoint(pnt1);
                d[0] = sta;
                // A point exactly on the polyline gets offset 0 and skips the side test.
                if (pnt1.Equals(pnt))
                {
                    d[1] = 0;
                    return d;
                }
                // The ahead point lies 0.1 further along PL and gives the local direction of
                // travel.
                Autodesk.AutoCAD.Geometry.Point3d pnt2 = PL.GetPointAtDist(sta + 0.1);
                double azimuth = this.ReturnAzimuthInDegrees(pnt1, pnt2);
                // The probe point lies 0.1 from the foot, 18° clockwise of the travel azimuth,
                // slightly to the right. A point on the left is nearer the ahead point than the
                // probe. Example: foot (0, 0), travel north, pnt (-5, 0): the ahead point (0, 0.1)
                // at about 5.001 is nearer than the probe at about (0.031, 0.095) at about 5.032,
                // so the offset is −5.
                Autodesk.AutoCAD.Geometry.Point3d pnt3 = GetPolarPointByAzimuth(pnt1, 0.1, (azimuth + 18) * Math.PI / 180);
                double distToAheadPoint = this.ReturnDistanceBetween(pnt, pnt2, false);
                double distToRightPoint = this.ReturnDistanceBetween(pnt, pnt3, false);
                if (distToAheadPoint < distToRightPoint)
                {
                    d[1] = -ReturnDistanceBetween(pnt, pnt1, false);
                }
                else
                {
                    d[1] = ReturnDistanceBetween(pnt, pnt1, false);
                }
            }
            return d;
        }
        /// <summary>
        /// Bind an externel reference from a drawing file to the opened drawing
        /// </summary>
        /// <param name="PathName"></param>
        public void BindingExternalReference(string PathName)
        {
            // Attaches the DWG as an external reference, places one reference to it at the origin
            // of the current space, then binds it so its contents become part of this drawing. No
            // document lock is taken here.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
            {
                // AttachXref creates the xref block definition under the fixed name shown. A null
                // ID skips the placement and binding, and only the empty transaction is committed.
                Autodesk.AutoCAD.DatabaseServices.ObjectId id = curdb.AttachXref(PathName, "Exterior Elevations");
                // If the INSERT command was able to place the external
                // referece in your drawing database, then go ahead and
                // place the XREF in the current space.
                if (!id.IsNull)
                {
                    Autodesk.AutoCAD.Geometry.Point3d insPt = new Autodesk.AutoCAD.Geometry.Point3d(0.0, 0.0, 0.0);
                    // The reference wrapper is disposed at the end of this using block, after it
                    // has been appended and registered with the transaction.
                    using (Autodesk.AutoCAD.DatabaseServices.BlockReference blkRef = new Autodesk.AutoCAD.DatabaseServices.BlockReference(insPt, id))
                    {
                        // Cast the Ed's database level to a BlockTableRecord
                        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord space = tr.GetObject(curdb.CurrentSpaceId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                        // Append the reference and add it to the transaction
                        space.AppendEntity(blkRef);
                        tr.AddNewlyCreatedDBObject(blkRef, true);
                    }

                    // BindXrefs takes the ID of the xref definition, not of the placed reference.
                    using (Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection ids = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection())
                    {
                        ids.Add(id);
                        // "Insert" the Xref into your drawing, this creates
                        // all of the additional layer and block definitions
                        curdb.BindXrefs(ids, false);
                    }
                }

                tr.Commit();
            }
        }
        /// <summary>
        /// Zoom extents of the opened drawing
        /// </summary>
        public void ZoomExtents()
        {
            // Builds a plan view centred on the database's stored extents, Extmin and Extmax, and
            // sized to them. Example: Extmin (0, 0) and Extmax (100, 50) give centre (50, 25),
            // height 50 and width 100.
            using (curdoc.LockDocument())
            {
                Autodesk.AutoCAD.Geometry.Point3d pnt = curdb.Extmax;
                Autodesk.AutoCAD.Geometry.Point3d pnt2 = curdb.Extmin;
                Autodesk.AutoCAD.DatabaseServices.ViewTableRecord view = new Autodesk.AutoCAD.DatabaseServices.ViewTableRecord()
                {
                    CenterPoint = new Autodesk.AutoCAD.Geometry.Point2d((pnt2.X + pnt.X) / 2, (pnt2.Y + pnt.Y) / 2),
                    Height = pnt.Y - pnt2.Y,
                    Width = pnt.X - pnt2.X
                };
                curdoc.Editor.SetCurrentView(view);
                curdoc.Editor.UpdateScreen();
            }
        }
        /// <summary>
        /// Zoom extents to a certain entity
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="select"></param>
        public void ZoomToObject(Autodesk.AutoCAD.DatabaseServices.Entity obj, bool select)
        {
            // Centres the view on the entity's bounding box and sizes it to that box, so the
            // object fills the view in at least one direction.
            using (curdoc.LockDocument())
            {
                // Create a new view for display
                Autodesk.AutoCAD.DatabaseServices.ViewTableRecord view = new Autodesk.AutoCAD.DatabaseServices.ViewTableRecord()
                {
                    // Assign the center point of the view to the
                    // center point of the Region in view coordinate space
                    CenterPoint = new Autodesk.AutoCAD.Geometry.Point2d((obj.GeometricExtents.MaxPoint.X + obj.GeometricExtents.MinPoint.X) / 2,
                                              (obj.GeometricExtents.MaxPoint.Y + obj.GeometricExtents.MinPoint.Y) / 2
                ),
                    // Set the view height to the height of the Region
                    Height = obj.GeometricExtents.MaxPoint.Y - obj.GeometricExtents.MinPoint.Y,
                    // Set the view width to the length of the Region
                    Width = obj.GeometricExtents.MaxPoint.X - obj.GeometricExtents.MinPoint.X,
                }; // Set the current view
                curdoc.Editor.SetCurrentView(view);
                curdoc.Editor.UpdateScreen();
                if (select)
                {
                    // SetImpliedSelection sets the pickfirst set to this entity, and SelectImplied
                    // then makes it the active selection.
                    curdoc.Editor.SetImpliedSelection(new Autodesk.AutoCAD.DatabaseServices.ObjectId[] { obj.ObjectId });
                    curdoc.Editor.SelectImplied();
                }
            }
        }
        /// <summary>
        /// Zoom extents to a certain entity with zoom factor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="select"></param>
        /// <param name="zoomFactor"></param>
        public void ZoomToObject(Autodesk.AutoCAD.DatabaseServices.ObjectId id, bool select, double zoomFactor = 1)
        {
            // Reads the entity, then shows its bounding box scaled by zoomFactor; on any failure
            // the current selection is cleared instead.
            Autodesk.AutoCAD.DatabaseServices.Entity curobj = null;
            try
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdoc.TransactionManager.StartTransaction())
                {
                    // The as cast yields null for an ID that is not an entity. Reading its extents
                    // then throws, and control goes to the catch.
                    curobj = tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                }
                Autodesk.AutoCAD.DatabaseServices.ViewTableRecord view = new Autodesk.AutoCAD.DatabaseServices.ViewTableRecord();
                Autodesk.AutoCAD.DatabaseServices.Extents3d ext = curobj.GeometricExtents;
                view.CenterPoint = new Autodesk.AutoCAD.Geometry.Point2d(
                    (ext.MinPoint.X + ext.MaxPoint.X) / 2.0,
                    (ext.MinPoint.Y + ext.MaxPoint.Y) / 2.0
                );
                // The view size is the extent divided by zoomFactor: 2 halves the width and height
                // shown, zooming in twice as far, while 0.5 shows twice the area around the
                // object.
                view.Height = (ext.MaxPoint.Y - ext.MinPoint.Y) / zoomFactor;
                view.Width = (ext.MaxPoint.X - ext.MinPoint.X) / zoomFactor;
                curdoc.Editor.SetCurrentView(view);
                if (select)
                {
                    curdoc.Editor.SetImpliedSelection(new Autodesk.AutoCAD.DatabaseServices.ObjectId[] { id });
                    curdoc.Editor.SelectImplied();
                }
                curdoc.Editor.UpdateScreen();
            }
            catch (Exception ex)
            {
                curdoc.Editor.SetImpliedSelection(new Autodesk.AutoCAD.DatabaseServices.ObjectId[] { });
                curdoc.Editor.SelectImplied();
            }
        }

        /// <summary>
        /// Zoom extents to a certain layer
        /// </summary>
        /// <param name="layername"></param>
        /// <param name="select"></param>
        public void ZoomToLayer(string layername, bool select = false)
        {
            // The bounds start at the opposite extremes, so the first object's extents replace
            // them.
            double xmin = double.MaxValue;
            double ymin = double.MaxValue;
            double xmax = double.MinValue;
            double ymax = double.MinValue;
            Autodesk.AutoCAD.DatabaseServices.ObjectId[] objectCollection = null;
            using (curdoc.LockDocument())
            {
                try
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdoc.TransactionManager.StartTransaction())
                    {
                        Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(curdb.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        // An unknown layer returns here, before the view or the selection changes.
                        if (!lt.Has(layername)) return;
                        Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)tr.GetObject(lt[layername], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        // The filter is DXF group 8 (layer name) equal to layername, and SelectAll
                        // applies it to the whole drawing.
                        Autodesk.AutoCAD.DatabaseServices.TypedValue[] layerFilterValues = new Autodesk.AutoCAD.DatabaseServices.TypedValue[1] { new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, layername) };
                        Autodesk.AutoCAD.EditorInput.SelectionFilter f = new Autodesk.AutoCAD.EditorInput.SelectionFilter(layerFilterValues);
                        Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr = curdoc.Editor.SelectAll(f);
                        // If no objects match (any status other than OK), the method also returns
                        // without touching the view.
                        if (!psr.Status.Equals(Autodesk.AutoCAD.EditorInput.PromptStatus.OK)) return;
                        objectCollection = psr.Value.GetObjectIds();
                        // Takes the union of all the objects' bounding boxes, in X and Y only.
                        // Example: boxes (0, 0)–(2, 2) and (5, 1)–(6, 8) give (0, 0)–(6, 8), with
                        // centre (3, 4).
                        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objID in objectCollection)
                        {
                            Autodesk.AutoCAD.DatabaseServices.Entity obj = (Autodesk.AutoCAD.DatabaseServices.Entity)tr.GetObject(objID, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            if (obj.GeometricExtents.MinPoint.X < xmin) xmin = obj.GeometricExtents.MinPoint.X;
                            if (obj.GeometricExtents.MinPoint.Y < ymin) ymin = obj.GeometricExtents.MinPoint.Y;
                            if (obj.GeometricExtents.MaxPoint.X > xmax) xmax = obj.GeometricExtents.MaxPoint.X;
                            if (obj.GeometricExtents.MaxPoint.Y > ymax) ymax = obj.GeometricExtents.MaxPoint.Y;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure clears the selection and, like the returns above, leaves the view.
                    curdoc.Editor.SetImpliedSelection(new Autodesk.AutoCAD.DatabaseServices.ObjectId[] { });
                    curdoc.Editor.SelectImplied();
                    return;
                }
            }
            // The view is set after the lock and the transaction are released; objectCollection is
            // still held for the selection below.
            Autodesk.AutoCAD.DatabaseServices.ViewTableRecord view = new Autodesk.AutoCAD.DatabaseServices.ViewTableRecord()
            {
                CenterPoint = new Autodesk.AutoCAD.Geometry.Point2d((xmin + xmax) / 2, (ymin + ymax) / 2),
                Height = ymax - ymin,
                Width = xmax - xmin
            };
            curdoc.Editor.SetCurrentView(view);
            curdoc.Editor.UpdateScreen();
            if (select)
            {
                // With select set, every object found on the layer goes into the pickfirst set.
                curdoc.Editor.SetImpliedSelection(objectCollection);
                curdoc.Editor.SelectImplied();
            }
        }
        /// <summary>
        /// Create a new text style
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="fontName"></param>
        public void CreateNewTextStyle(string styleName, string fontName)
        {
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.BlockTable bt = tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    Autodesk.AutoCAD.DatabaseServices.TextStyleTable tst = tr.GetObject(curdb.TextStyleTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.TextStyleTable;
                    // Only a missing style is created; an existing one keeps its font.
                    if (!tst.Has(styleName))
                    {
                        tst.UpgradeOpen();
                        Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord tstr = new Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord();
                        // The .shx extension is appended, so fontName is a shape-font name without
                        // extension: romans becomes romans.shx.
                        tstr.FileName = fontName + ".shx";
                        tstr.Name = styleName;
                        tst.Add(tstr);
                        tr.AddNewlyCreatedDBObject(tstr, true);
                    }
                    // Commit runs in both cases; when nothing was added, it only closes what was
                    // opened.
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Convert a regiont to multiple Lines and polylines
        /// </summary>
        /// <param name="region"></param>
        /// <param name="eraseAfter"></param>
        public void ConvertRegiontoMultiplePolylines(Autodesk.AutoCAD.DatabaseServices.Region region, bool eraseAfter)
        {
            // Rebuilds a region's outline as polylines. It explodes the region into lines, joins
            // lines end to start into chains, and draws each chain with Draw2DSmoothedPolyline on
            // the region's layer and colour.
            using (curdoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = curdb.TransactionManager.StartTransaction())
                {
                    // A scratch table of line end points, plus a joint flag that marks lines
                    // already used in a chain.
                    System.Data.DataTable lineDT = new DataTable();
                    lineDT.Columns.Add("x1", typeof(double));
                    lineDT.Columns.Add("y1", typeof(double));
                    lineDT.Columns.Add("x2", typeof(double));
                    lineDT.Columns.Add("y2", typeof(double));
                    lineDT.Columns.Add("joint", typeof(bool));

                    Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(curdb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    using (Autodesk.AutoCAD.DatabaseServices.DBObjectCollection exploded = new Autodesk.AutoCAD.DatabaseServices.DBObjectCollection())
                    {
                        // Explode fills the collection with new objects that are not in the
                        // database; any Region among them is exploded one level further below.
                        region.Explode(exploded);
                        foreach (var explodedRegion in exploded)
                        {
                            // The type checks compare exact runtime types, so only objects that
                            // are exactly Region or exactly Line are used; arcs, splines and
                            // ellipses from the explode are passed over.
                            if (explodedRegion.GetType().Equals(typeof(Autodesk.AutoCAD.DatabaseServices.Region)))
                            {
                                using (Autodesk.AutoCAD.DatabaseServices.DBObjectCollection explodedLines = new Autodesk.AutoCAD.DatabaseServices.DBObjectCollection())
                                {
                                    Autodesk.AutoCAD.DatabaseServices.Region explodedObj = (Autodesk.AutoCAD.DatabaseServices.Region)explodedRegion;
                                    explodedObj.Explode(explodedLines);
                                    foreach (var explodedLine in explodedLines)
                                    {
                                        if (explodedLine.GetType().Equals(typeof(Autodesk.AutoCAD.DatabaseServices.Curve)) || explodedLine.GetType().Equals(typeof(Autodesk.AutoCAD.DatabaseServices.Line)))
                                        {
                                            Autodesk.AutoCAD.DatabaseServices.Line line = (Autodesk.AutoCAD.DatabaseServices.Line)explodedLine;
                                            DataRow dr = lineDT.NewRow();
                                            // End points are rounded to three decimals, so the end
                                            // of one line and the start of the next compare equal
                                            // in the Select filter despite floating-point noise.
                                            // Example: 10.00049 and 9.9996 both become 10.0.
                                            dr["x1"] = Math.Round(line.StartPoint.X, 3);
                                            dr["y1"] = Math.Round(line.StartPoint.Y, 3);
                                            dr["x2"] = Math.Round(line.EndPoint.X, 3);
                                            dr["y2"] = Math.Round(line.EndPoint.Y, 3);
                                            dr["joint"] = false;
                                            lineDT.Rows.Add(dr);
                                        }
                                    }
                                }
                            }
                            else if (explodedRegion.GetType().Equals(typeof(Autodesk.AutoCAD.DatabaseServices.Curve)) || explodedRegion.GetType().Equals(typeof(Autodesk.AutoCAD.DatabaseServices.Line)))
                            {
                                // A top-level Line from the first explode is recorded the same way
                                // as one found inside a nested region.
                                Autodesk.AutoCAD.DatabaseServices.Line line = (Autodesk.AutoCAD.DatabaseServices.Line)explodedRegion;
                                DataRow dr = lineDT.NewRow();
                                dr["x1"] = Math.Round(line.StartPoint.X, 3);
                                dr["y1"] = Math.Round(line.StartPoint.Y, 3);
                                dr["x2"] = Math.Round(line.EndPoint.X, 3);
                                dr["y2"] = Math.Round(line.EndPoint.Y, 3);
                                dr["joint"] = false;
                                lineDT.Rows.Add(dr);
                            }
                        }
                        // Each pass of the outer loop starts a new chain from the first line not
                        // yet used, until every line is marked.
                        while (true)
                        {
                            DataRow[] drs = lineDT.Select("not joint");
                            if (drs.Length == 0)
                            {
                                break;
                            }
                            double x1 = Convert.ToDouble(drs[0]["x1"]), y1 = Convert.ToDouble(drs[0]["y1"]), x2 = Convert.ToDouble(drs[0]["x2"]), y2 = Convert.ToDouble(drs[0]["y2"]);
                            Autodesk.AutoCAD.Geometry.Point2dCollection p2C = new Autodesk.AutoCAD.Geometry.Point2dCollection();
                            p2C.Add(new Autodesk.AutoCAD.Geometry.Point2d(x1, y1));
                            p2C.Add(new Autodesk.AutoCAD.Geometry.Point2d(x2, y2));
                            // Marking the seed line as used guarantees that each pass makes
                            // progress, so the outer loop ends.
                            drs[0]["joint"] = true;
                            while (true)
                            {
                                // Finds an unused line whose start equals the current chain end.
                                // Numbers are written with the invariant culture so the filter
                                // expression parses under any locale. Only start-to-end
                                // continuation is followed, so a line stored in the opposite
                                // direction begins a chain of its own.
                                DataRow[] drs2 = lineDT.Select("x1 =" + x2.ToString(System.Globalization.CultureInfo.InvariantCulture) + " and y1=" + y2.ToString(System.Globalization.CultureInfo.InvariantCulture) + " and not joint");
                                if (drs2.Length == 0)
                                {
                                    break;
                                }
                                double nextX = Convert.ToDouble(drs2[0]["x2"]), nextY = Convert.ToDouble(drs2[0]["y2"]);
                                p2C.Add(new Autodesk.AutoCAD.Geometry.Point2d(nextX, nextY));
                                drs2[0]["joint"] = true;
                                x2 = nextX;
                                y2 = nextY;
                            }
                            // Each chain is drawn at elevation 0, on the region's layer and
                            // colour, as one polyline per chain.
                            this.Draw2DSmoothedPolyline(p2C, region.Layer, region.ColorIndex, 0, true);
                        }
                    }
                    // The region is erased only on request, in this method's transaction, after
                    // every chain has been drawn through its own transaction.
                    if (eraseAfter) region.Erase();
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Split a certain extent to 4 extents recursively
        /// </summary>
        /// <param name="parrentCode"></param>
        /// <param name="parrentExt"></param>
        /// <param name="minChildDiag"></param>
        /// <param name="input"></param>
        /// <param name="output"></param>
        public void GetExtents(int parrentCode, Autodesk.AutoCAD.DatabaseServices.Extents3d parrentExt, double minChildDiag, List<int> input, out List<int> output)
        {
            // Works on the caller's list itself: idsList, output and the recursive out argument
            // all refer to the same List, so every code added anywhere in the recursion ends up in
            // the list the caller passed in.
            List<int> idsList = input;
            output = idsList;
            double parrentMinX = parrentExt.MinPoint.X;
            double parrentMinY = parrentExt.MinPoint.Y;
            double parrentMaxX = parrentExt.MaxPoint.X;
            double parrentMaxY = parrentExt.MaxPoint.Y;
            double width = parrentMaxX - parrentMinX;
            double height = parrentMaxY - parrentMinY;
            double diag = Math.Sqrt(Math.Pow(width, 2) + Math.Pow(height, 2));
            // Subdivision stops once the parent's diagonal falls below minChildDiag.
            if (diag >= minChildDiag)
            {
                for (int i = 0; i <= 1; i++)
                {
                    for (int j = 0; j <= 1; j++)
                    {
                        // i picks the left or right half and j the bottom or top half. Example:
                        // parent (0, 0)–(100, 60) with i = 1 and j = 0 gives the child (50,
                        // 0)–(100, 30).
                        double minX = parrentMinX + (i * width / 2);
                        double minY = parrentMinY + (j * height / 2);
                        double maxX = minX + (width / 2);
                        double maxY = minY + (height / 2);
                        Autodesk.AutoCAD.DatabaseServices.Extents3d ext = new Autodesk.AutoCAD.DatabaseServices.Extents3d(
                            new Autodesk.AutoCAD.Geometry.Point3d(minX, minY, 0),
                            new Autodesk.AutoCAD.Geometry.Point3d(maxX, maxY, 0)
                            );
                        // Only quadrants in which the crossing-window probe finds something are
                        // drawn and subdivided; empty ones are skipped.
                        if (CheckIfChildHasData(ext))
                        {
                            double childDiag = Math.Sqrt(Math.Pow(maxX - minX, 2) + Math.Pow(maxY - minY, 2));
                            // Every child's diagonal is half its parent's, so when one child is
                            // too small, all its siblings are too; the break ends the inner loop
                            // over j.
                            if (childDiag < minChildDiag)
                            {
                                output = idsList;
                                break;
                            }
                            Autodesk.AutoCAD.Geometry.Point2dCollection P2DC = new Autodesk.AutoCAD.Geometry.Point2dCollection();
                            P2DC.Add(new Autodesk.AutoCAD.Geometry.Point2d(minX, minY));
                            P2DC.Add(new Autodesk.AutoCAD.Geometry.Point2d(minX, maxY));
                            P2DC.Add(new Autodesk.AutoCAD.Geometry.Point2d(maxX, maxY));
                            P2DC.Add(new Autodesk.AutoCAD.Geometry.Point2d(maxX, minY));
                            // Each accepted quadrant is drawn as a closed box in colour 2 on layer
                            // 0, and the screen is refreshed, so the subdivision appears as it
                            // proceeds.
                            this.Draw2DPolyline(P2DC, "0", 2, 0, true);
                            curdoc.Editor.UpdateScreen();
                            // Child code = parent code × 10 + quadrant number 1–4: 1 lower left, 2
                            // upper left, 3 lower right, 4 upper right. Example: parent 3 gives
                            // 31–34, and 32's lower-right child is 323. Each level appends a
                            // digit, and an int tops out at 2147483647, so very deep trees exceed
                            // its range.
                            int nextId = parrentCode * 10 + (i * 2 + j + 1);
                            idsList.Add(nextId);
                            // The recursion is depth-first: a child's whole subtree is explored
                            // before its next sibling is probed.
                            GetExtents(nextId, ext, minChildDiag, idsList, out idsList);
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Split a certain extent to 4 extents recursively
        /// </summary>
        /// <param name="parrentCode"></param>
        /// <param name="parrentExt"></param>
        /// <param name="minChildDiag"></param>
        public void GetExtents(int parrentCode, Autodesk.AutoCAD.DatabaseServices.Extents3d parrentExt, double minChildDiag)
        {
            // The same quadrant recursion as the list overload, but it records each non-empty
            // child as a row in childsDT and draws nothing.
            double parrentMinX = parrentExt.MinPoint.X;
            double parrentMinY = parrentExt.MinPoint.Y;
            double parrentMaxX = parrentExt.MaxPoint.X;
            double parrentMaxY = parrentExt.MaxPoint.Y;
            double width = parrentMaxX - parrentMinX;
            double height = parrentMaxY - parrentMinY;
            // Here the stopping test compares the parent's width, not its diagonal, against
            // minChildDiag.
            if (width >= minChildDiag)
            {
                for (int i = 0; i <= 1; i++)
                {
                    for (int j = 0; j <= 1; j++)
                    {
                        double minX = parrentMinX + (i * width / 2);
                        double minY = parrentMinY + (j * height / 2);
                        double maxX = minX + (width / 2);
                        double maxY = minY + (height / 2);
                        Autodesk.AutoCAD.DatabaseServices.Extents3d ext = new Autodesk.AutoCAD.DatabaseServices.Extents3d(
                            new Autodesk.AutoCAD.Geometry.Point3d(minX, minY, 0),
                            new Autodesk.AutoCAD.Geometry.Point3d(maxX, maxY, 0)
                            );
                        if (CheckIfChildHasData(ext))
                        {
                            double childDiag = Math.Sqrt(Math.Pow(maxX - minX, 2) + Math.Pow(maxY - minY, 2));
                            if (childDiag < minChildDiag)
                            {
                                break;
                            }
                            // The same child-code scheme, stored together with the parent's code
                            // so that the quadrant tree can be rebuilt from the table.
                            int nextId = parrentCode * 10 + (i * 2 + j + 1);
                            DataRow dr = childsDT.NewRow();
                            dr["id"] = nextId;
                            dr["parrentid"] = parrentCode;
                            dr["x1"] = minX;
                            dr["y1"] = minY;
                            dr["x2"] = maxX;
                            dr["y2"] = maxY;
                            // The diagonal is floored to a whole number and stored as a short; a
                            // diagonal of 32768 or more makes Convert.ToInt16 throw
                            // OverflowException. Example: child (0, 0)–(300, 400) stores 500.
                            dr["diag"] = Convert.ToInt16(Math.Floor(Math.Sqrt(Math.Pow(minX - maxX, 2) + Math.Pow(minY - maxY, 2))));
                            childsDT.Rows.Add(dr);
                            GetExtents(nextId, ext, minChildDiag);
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Check if a certain space (extent 3d) has data or is empty
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        private bool CheckIfChildHasData(Autodesk.AutoCAD.DatabaseServices.Extents3d ext)
        {
            // Asks the editor for a crossing-window selection between the extent's corners, under
            // a document lock.
            using (curdoc.LockDocument())
            {
                Autodesk.AutoCAD.EditorInput.PromptSelectionResult pr = curdoc.Editor.SelectCrossingWindow(ext.MinPoint, ext.MaxPoint);
                // A status of OK means at least one object lies inside the window or crosses it.
                return pr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK;
            }
        }
    }
}
