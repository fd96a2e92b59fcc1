/*
 * Finds contour polylines that cross each other, or watercourse polylines that cross a contour,
 * and records each offending pair as a row in the shared objList table. Each check zooms to
 * extents, starts a progress meter and locks the document. It then selects polylines on named
 * layers with a DXF selection filter and tests candidate pairs for intersection points. A small
 * circle is drawn at every point found. The three methods share objList, cadDoc, currDB and ed
 * with the rest of the palette, and each returns the number of rows it added.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using CyroRio.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
namespace CyroRio.UI
{
    public partial class MyControlPalette : UserControl
    {
        /// <summary>
        /// Opens every selected contour once, caching it with its extents in lists, then tests each
        /// unordered pair i &lt; j once with IntersectWith. For 4 contours that is 6 pairs. Returns
        /// the number of rows added, which is 0 when nothing is selected.
        /// </summary>
        private int CheckContoursIntersections_OLD()
        {
            int rowsAdded = 0;

            CAD_Additions cadAdd = new CAD_Additions();
            cadAdd.ZoomExtents();

            ProgressMeter meter = new ProgressMeter();
            meter.Start("کنترل تقاطع منحنی های میزان");
            // Starts empty so that, if the selection below fails, both loops run zero times and
            // the method still stops the meter and returns 0.
            ObjectId[] objids = new ObjectId[0];

            // Drawing circles writes to the drawing from a palette rather than from a command, so
            // the document is locked for the whole check.
            using (cadDoc.LockDocument())
            {

                using (Transaction trans = currDB.TransactionManager.StartTransaction())
                {

                    //کنترل تقاطع منحنی های میزان
                    TypedValue[] flt = {
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<or"),
                                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                                new TypedValue((int)DxfCode.Start, "POLYLINE"),
                                new TypedValue((int)DxfCode.Operator, "or>"),
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<not"),
                                new TypedValue((int)DxfCode.Operator, "&"),
                                new TypedValue((int)DxfCode.LayerFlags, 88),
                                new TypedValue((int)DxfCode.Operator, "not>"),
                                new TypedValue((int)DxfCode.Operator, "and>"),
                                new TypedValue((int)DxfCode.Operator, "and>"),
                                new TypedValue((int)DxfCode.Operator, "<or"),
                                new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"),
                                new TypedValue((int)DxfCode.LayerName, "Minor_Contour_Line"),
                                new TypedValue((int)DxfCode.Operator, "or>"),
                                new TypedValue((int)DxfCode.Operator, "and>")
                            };


                    // Keeps LWPOLYLINE or POLYLINE entities on the Major or Minor contour layers,
                    // excluding 3D polylines and meshes (flag bits 8, 16, 64).
                    SelectionFilter filter = new SelectionFilter(flt);

                    // When nothing matches the filter the status is not OK, objids stays empty and
                    // the meter keeps no limit.
                    PromptSelectionResult prSelRes = ed.SelectAll(filter);
                    if (prSelRes.Status == PromptStatus.OK)
                    {
                        objids = prSelRes.Value.GetObjectIds();
                        // The limit equals the contour count, so each pass of the outer loop below
                        // advances the meter by one step.
                        meter.SetLimit(prSelRes.Value.Count);
                    }
                    List<Curve> curvs = new List<Curve> { };
                    List<Extents3d> exts = new List<Extents3d> { };

                    // Extents are read once per curve here, so the pair loop compares cached boxes
                    // instead of asking each curve again for every pair.
                    foreach (var id in objids)
                    {
                        Curve Crv = trans.GetObject(id, OpenMode.ForRead) as Curve;
                        if (Crv == null)
                            continue;
                        curvs.Add(Crv);
                        exts.Add(Crv.GeometricExtents);
                    }


                    // Outer loop over contours; the inner loop starts at i + 1, so no pair is
                    // tested twice and no contour is tested against itself.
                    for (int i = 0; i < objids.Length; i++)
                    {
                        // The one-millisecond pause and DoEvents let the palette repaint the meter
                        // during a long run, at the cost of some total time.
                        System.Threading.Thread.Sleep(1);
                        meter.MeterProgress();
                        System.Windows.Forms.Application.DoEvents();

                        // This entity is opened only to fill the report row; the row always names
                        // the first contour of the pair.
                        Entity IntersectCurve = (Entity)trans.GetObject(objids[i], OpenMode.ForRead);
                        for (int j = i + 1; j < objids.Length; j++)
                        {
                            // A new collection per pair keeps points found for one pair out of the
                            // next pair's results.
                            Point3dCollection pts = new Point3dCollection();

                            // Cheap bounding-box rejection: only pairs whose extents overlap reach
                            // the costlier IntersectWith call.
                            if (!cadAdd.CheckIfHaveOverlap(exts[i], exts[j]))
                                continue;

                            // ExtendNone counts only points on the actual segments, so a contour
                            // that merely points toward another is not reported.
                            curvs[i].IntersectWith(curvs[j], Intersect.ExtendNone, pts, IntPtr.Zero, IntPtr.Zero);
                            // Overlapping extents do not mean a crossing; a pair with no point
                            // adds no row.
                            if (pts.Count == 0)
                                continue;

                            DataRow dr = objList.NewRow();
                            // Keeps the last part of the full type name; for example,
                            // Autodesk.AutoCAD.DatabaseServices.Polyline becomes Polyline.
                            string[] typeArray = IntersectCurve.GetType().ToString().Split('.');
                            string comtype = typeArray[typeArray.Length - 1];
                            dr["featuretype"] = comtype;
                            dr["featurelayer"] = IntersectCurve.Layer;
                            dr["featurehandle"] = IntersectCurve.Handle.Value;
                            // The flag name and category are looked up from the same flag type id
                            // that is stored in flagtypeid.
                            dr["flagtype"] = MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot).Name;
                            dr["flagtypeid"] = (int)MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot;
                            dr["flagcategory"] = MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot).Category;
                            objList.Rows.Add(dr);
                            // One row per crossing pair, so a contour that crosses three others
                            // yields three rows carrying its handle.
                            rowsAdded++;
                            foreach (Point3d pnt in pts)
                            {
                                // One marker circle per intersection point, so a pair crossing
                                // twice gets two circles but only one row.
                                cadAdd.DrawCircle(pnt, 5, "0", 1);
                            }

                        }



                    }

                    // Committing ends the transaction opened for reading the contours before the
                    // lock is released.
                    trans.Commit();
                }
            }
            // The meter is stopped after the lock and transaction are gone, just before the row
            // count is returned.
            meter.Stop();
            return rowsAdded;
        }
        /// <summary>
        /// Uses the same contour selection as above but opens both curves of each pair inside the
        /// pair loop. It hands the intersection test to ContourIntersectionNTS, and it returns 0 at
        /// once when nothing is selected.
        /// </summary>
        private int CheckContoursIntersections()
        {
            int rowsAdded = 0;

            CAD_Additions cadAdd = new CAD_Additions();
            cadAdd.ZoomExtents();

            ProgressMeter meter = new ProgressMeter();
            meter.Start("کنترل تقاطع منحنی های میزان");


            ObjectId[] objids = new ObjectId[0];


            // The selection runs under the lock, and the transaction opens only after a non-empty
            // selection is known.
            using (cadDoc.LockDocument())
            {

                //کنترل تقاطع منحنی های میزان
                TypedValue[] flt = {
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<or"),
                                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                                new TypedValue((int)DxfCode.Start, "POLYLINE"),
                                new TypedValue((int)DxfCode.Operator, "or>"),
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<not"),
                                new TypedValue((int)DxfCode.Operator, "&"),
                                new TypedValue((int)DxfCode.LayerFlags, 88),
                                new TypedValue((int)DxfCode.Operator, "not>"),
                                new TypedValue((int)DxfCode.Operator, "and>"),
                                new TypedValue((int)DxfCode.Operator, "and>"),
                                new TypedValue((int)DxfCode.Operator, "<or"),
                                new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"),
                                new TypedValue((int)DxfCode.LayerName, "Minor_Contour_Line"),
                                new TypedValue((int)DxfCode.Operator, "or>"),
                                new TypedValue((int)DxfCode.Operator, "and>")
                            };


                SelectionFilter filter = new SelectionFilter(flt);

                // The filter keeps LWPOLYLINE or POLYLINE entities on the Major_Contour_Line or
                // Minor_Contour_Line layers whose flags share no bit with 88.
                PromptSelectionResult prSelRes = ed.SelectAll(filter);
                if (prSelRes.Status == PromptStatus.OK)
                {
                    objids = prSelRes.Value.GetObjectIds();
                    meter.SetLimit(prSelRes.Value.Count);
                }
                else
                {
                    // No contour matched the filter, so there are no faults to report. The
                    // meter started above is stopped first.
                    meter.Stop();
                    return 0;
                }



                // One intersector instance serves every pair in the run.
                var intersector = new ContourIntersectionNTS();

                using (var trans = currDB.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < objids.Length; i++)
                    {
                        System.Threading.Thread.Sleep(1);
                        meter.MeterProgress();
                        System.Windows.Forms.Application.DoEvents();

                        // Opened once per outer pass; the second curve of each pair is opened
                        // again on every inner pass.
                        var ent1 = trans.GetObject(objids[i], OpenMode.ForRead) as Curve;

                        for (int j = i + 1; j < objids.Length; j++)
                        {
                            var ent2 = trans.GetObject(objids[j], OpenMode.ForRead) as Curve;

                            // This overload takes the two curves directly, whereas the method
                            // above passes cached extents.
                            if (!cadAdd.CheckIfHaveOverlap(ent1, ent2))
                                continue;

                            // Both a null result and an empty collection are treated as no
                            // crossing, so neither adds a row.
                            var ptcol = intersector.FindIntersectionsWithNTS(ent1, ent2);

                            if (ptcol == null)
                                continue;

                            if (ptcol.Count == 0)
                                continue;


                            // The row describes ent1, the curve with the lower index in the
                            // selection, with the same flag fields as above.
                            DataRow dr = objList.NewRow();
                            string[] typeArray = ent1.GetType().ToString().Split('.');
                            string comtype = typeArray[typeArray.Length - 1];
                            dr["featuretype"] = comtype;
                            dr["featurelayer"] = ent1.Layer;
                            dr["featurehandle"] = ent1.Handle.Value;
                            dr["flagtype"] = MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot).Name;
                            dr["flagtypeid"] = (int)MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot;
                            dr["flagcategory"] = MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot).Category;
                            objList.Rows.Add(dr);
                            rowsAdded++;
                            // A circle is drawn at each point the intersector returned for this
                            // pair.
                            foreach (Point3d pnt in ptcol)
                            {
                                cadAdd.DrawCircle(pnt, 5, "0", 1);
                            }

                        }



                    }

                    // Commits the transaction in which both curves of each pair were opened.
                    trans.Commit();
                }
            }
            // Reached only on the non-empty path; the early return above stops the meter itself.
            meter.Stop();
            return rowsAdded;
        }
        /// <summary>
        /// For each watercourse polyline, selects the contours that touch its bounding box, brings
        /// each contour to the watercourse's elevation and intersects the two. It merges points
        /// lying within 0.05 of the preceding one and flags the watercourse when at least two
        /// distinct points remain, using flag id 75.
        /// </summary>
        private int CheckContoursIntersectionsWithWatercources()
        {
            int rowsAdded = 0;

            CAD_Additions cadAdd = new CAD_Additions();
            cadAdd.ZoomExtents();

            ProgressMeter meter = new ProgressMeter();
            meter.Start("کنترل تقاطع منحنی های میزان");


            ObjectId[] objids = new ObjectId[0];

            using (cadDoc.LockDocument())
            {

                using (Transaction trans = currDB.TransactionManager.StartTransaction())
                {

                    //کنترل تقاطع منحنی های میزان
                    TypedValue[] flt = {
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<or"),
                                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                                new TypedValue((int)DxfCode.Start, "POLYLINE"),
                                new TypedValue((int)DxfCode.Operator, "or>"),
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<not"),
                                new TypedValue((int)DxfCode.Operator, "&"),
                                new TypedValue((int)DxfCode.LayerFlags, 88),
                                new TypedValue((int)DxfCode.Operator, "not>"),
                                new TypedValue((int)DxfCode.Operator, "and>"),
                                new TypedValue((int)DxfCode.Operator, "and>"),
                                new TypedValue((int)DxfCode.Operator, "<or"),
                                new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"),
                                new TypedValue((int)DxfCode.LayerName, "Minor_Contour_Line"),
                                new TypedValue((int)DxfCode.Operator, "or>"),
                                new TypedValue((int)DxfCode.Operator, "and>")
                            };

                    //کنترل تقاطع با آبراهه ها
                    TypedValue[] flt1 = {
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<or"),
                                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                                new TypedValue((int)DxfCode.Start, "POLYLINE"),
                                new TypedValue((int)DxfCode.Operator, "or>"),
                                new TypedValue((int)DxfCode.Operator, "<and"),
                                new TypedValue((int)DxfCode.Operator, "<not"),
                                new TypedValue((int)DxfCode.Operator, "&"),
                                new TypedValue((int)DxfCode.LayerFlags, 88),
                                new TypedValue((int)DxfCode.Operator, "not>"),
                                new TypedValue((int)DxfCode.Operator, "and>"),
                                new TypedValue((int)DxfCode.Operator, "and>"),
                                new TypedValue((int)DxfCode.Operator, "<or"),
                                new TypedValue((int)DxfCode.LayerName, "Watercourse"),
                                new TypedValue((int)DxfCode.LayerName, "Watercourse"),
                                new TypedValue((int)DxfCode.Operator, "or>"),
                                new TypedValue((int)DxfCode.Operator, "and>")
                            };


                    SelectionFilter filter = new SelectionFilter(flt);
                    SelectionFilter filter1 = new SelectionFilter(flt1);

                    // Only watercourses are collected here; the contour filter is used later for
                    // the per-watercourse window selection.
                    PromptSelectionResult prSelRes = ed.SelectAll(filter1);
                    if (prSelRes.Status == PromptStatus.OK)
                    {
                        objids = prSelRes.Value.GetObjectIds();
                        meter.SetLimit(prSelRes.Value.Count);
                    }



                    // The meter advances once per watercourse, matching the limit set from the
                    // watercourse count.
                    for (int i = 0; i < objids.Length; i++)
                    {
                        System.Threading.Thread.Sleep(1);
                        meter.MeterProgress();
                        System.Windows.Forms.Application.DoEvents();

                        // Each watercourse is handled as a Polyline: a Polyline2d is copied into
                        // the new in-memory Polyline by ConvertFrom, and any other entity is cast
                        // directly.
                        Polyline ent1 = new Polyline();
                        Entity IntersectCurve = (Entity)trans.GetObject(objids[i], OpenMode.ForRead);
                        // The type is matched by its lowercase class name, so only an exact
                        // Polyline2d takes the conversion path.
                        if ((IntersectCurve).GetType().Name.ToLower().Equals("polyline2d"))
                        {
                            var intsc2d = (Polyline2d)IntersectCurve;
                            ent1.ConvertFrom(intsc2d, false);
                        }
                        else
                            ent1 = (Polyline)IntersectCurve;

                        // Crossing-window selection only sees objects on screen, which is why the
                        // method zooms to extents first; contours passing through the
                        // watercourse's box are returned.
                        var nearContours = ed.SelectCrossingWindow(ent1.GeometricExtents.MinPoint, ent1.GeometricExtents.MaxPoint, filter);

                        // No contour near this watercourse, so it adds no row.
                        if (nearContours.Status != PromptStatus.OK)
                            continue;

                        foreach (var id in nearContours.Value.GetObjectIds())
                        {
                            Point3dCollection pts = new Point3dCollection();
                            var ent2 = new Polyline();

                            // Opened for write because its elevation is changed below and then set
                            // back.
                            Entity IntersectCurve2 = (Entity)trans.GetObject(id, OpenMode.ForWrite);
                            if ((IntersectCurve2).GetType().Name.ToLower().Equals("polyline2d"))
                            {
                                var intsc2d2 = (Polyline2d)IntersectCurve2;
                                ent2.ConvertFrom(intsc2d2, false);
                            }
                            else
                                ent2 = (Polyline)IntersectCurve2;

                            // The contour's height is its elevation; setting it equal to the
                            // watercourse's makes the test a crossing in plan, not one in 3D.
                            var contourElevation = ent2.Elevation;
                            ent2.Elevation = ent1.Elevation;

                            ent1.IntersectWith(ent2, Intersect.ExtendNone, pts, IntPtr.Zero, IntPtr.Zero);
                            // Drops each point lying within 0.05 of the point before it; k--
                            // re-tests the same index after removal. Points 0, 0.02 and 3 units
                            // along leave two points.
                            for (int k = 1; k < pts.Count; k++)
                            {
                                var dst = cadAdd.ReturnDistanceBetween(pts[k], pts[k - 1], false);
                                if (dst < 0.05)
                                {
                                    pts.RemoveAt(k);
                                    k--;
                                }
                            }

                            // Fewer than two distinct points is not reported. The contour's
                            // elevation is restored before skipping so its height is left as
                            // found.
                            if (pts.Count < 2)
                            {
                                ent2.Elevation = contourElevation;
                                continue;
                            }


                            // The row names the watercourse, not the contour, and uses flag id 75
                            // taken directly from MyFlagTypes.
                            DataRow dr = objList.NewRow();
                            string[] typeArray = IntersectCurve.GetType().ToString().Split('.');
                            string comtype = typeArray[typeArray.Length - 1];
                            dr["featuretype"] = comtype;
                            dr["featurelayer"] = IntersectCurve.Layer;
                            dr["featurehandle"] = IntersectCurve.Handle.Value;
                            dr["flagtype"] = MyFlagTypes.GetItemByValue(75).Name;
                            dr["flagtypeid"] = 75;
                            dr["flagcategory"] = MyFlagTypes.GetItemByValue(75).Category;
                            objList.Rows.Add(dr);
                            // One row per watercourse and contour pair that crosses at two or more
                            // distinct points.
                            rowsAdded++;
                            foreach (Point3d pnt in pts)
                            {
                                cadAdd.DrawCircle(pnt, 5, "0", 1);
                            }

                            // Restores the contour's original elevation after the row and circles
                            // are added, before the next contour is opened.
                            ent2.Elevation = contourElevation;

                        }

                    }

                    // Commits the transaction, including the contour elevations that were set back
                    // to their saved values.
                    trans.Commit();
                }
            }
            // Stops the meter and returns the count; when nothing is selected the loop never runs
            // and 0 is returned.
            meter.Stop();
            return rowsAdded;
        }
    }
}
