/*
 * Audits the current drawing against a map standard and appends each problem found as a row to the
 * shared objList table. Each check returns how many rows it added. Two checks compare the linetype
 * scale of polylines, and the pattern scale and pattern name of hatches, with one thousandth of
 * CurrentMapScale and with the standard table in dataSet_standard. The third validates parcels. It
 * requires the Ownership_Boundary and Identify_Code layers, drops a temporary point at the centre
 * of each label text and tests each boundary for closure and for exactly one such point inside. It
 * then validates the label beside that point and erases the helper points. The checks share the
 * cadDoc, currDB and ed members, and the parcel check reads the flagTypes table to see which flag
 * types are enabled.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO.Compression;
using System.Linq;

namespace CyroRio.UI
{
    public partial class MyControlPalette : UserControl
    {
        /// <summary>
        /// Flags each lightweight or old-style 2D polyline whose linetype scale, rounded to three
        /// decimals, differs from CurrentMapScale divided by 1000. It adds one flag-16 row per such
        /// entity to objList and returns the number of rows added.
        /// </summary>
        private int CheckPolylinesLinetypeScale(bool skipFrozenLayers, bool skipOffLayers)
        {
            // Counts only the rows added by this call. Rows already in objList from other checks
            // are neither read nor removed here.
            var flagCounter = 0;

            // The meter is started before the selection so that both the early return on an empty
            // selection and the normal end can call Stop on it.
            ProgressMeter pm = new ProgressMeter();
            pm.Start("کنترل عوارض خطی با استاندارد");

            // The document lock is held for the selection and the read transaction. The meter is
            // stopped after both have been released.
            using (cadDoc.LockDocument())
            {
                // DXF code 0 is the entity type and -4 marks grouping operators, so this keeps
                // entities whose type is LWPOLYLINE or POLYLINE. POLYLINE covers both 2D and 3D
                // old-style polylines, but only the 2D kind is tested below.
                TypedValue[] filList = new TypedValue[4] {
                 new TypedValue(-4, "<or"),
                 new TypedValue(0, "LWPOLYLINE"),
                 new TypedValue(0, "POLYLINE"),
                 new TypedValue((int)DxfCode.Operator, "or>"),
            };
                SelectionFilter filter = new SelectionFilter(filList);
                // SelectAll searches the whole drawing without prompting, so frozen and off layers
                // are excluded by hand inside the loop rather than by the filter.
                PromptSelectionResult res = ed.SelectAll(filter);
                // A cancelled or empty selection stops the meter and returns 0 before any
                // transaction starts.
                if (res.Status != PromptStatus.OK) { pm.Stop(); return 0; }

                // The limit is the number of selected entities, and MeterProgress runs once per
                // entity, including entities that are skipped later, so the bar fills completely.
                pm.SetLimit(res.Value.Count);
                // The transaction only opens objects for read and is disposed without Commit, so
                // the drawing is not modified by this check.
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId obj in res.Value.GetObjectIds())
                    {
                        #region progress meter
                        pm.MeterProgress();
                        // DoEvents lets the Windows Forms message loop run between entities, so
                        // the palette keeps repainting during a long scan. Other UI events can
                        // also be handled in the middle of the loop.
                        System.Windows.Forms.Application.DoEvents();
                        #endregion

                        // The entity is first opened generically, only to read its layer name and
                        // exact runtime type.
                        Entity ent = (Entity)tr.GetObject(obj, OpenMode.ForRead);

                        string layerName = ent.Layer;
                        #region Check frozen layers
                        // With skipFrozenLayers set, an entity on a frozen layer is skipped
                        // without a row or a count. The layer table and record are fetched again
                        // for every entity through the same transaction.
                        if (skipFrozenLayers)
                        {
                            LayerTable acLyrTbl = (LayerTable)tr.GetObject(currDB.LayerTableId, OpenMode.ForRead);
                            // The layer table indexer finds the layer record by the entity's layer
                            // name.
                            LayerTableRecord acLyrTblData = (LayerTableRecord)tr.GetObject(acLyrTbl[layerName], OpenMode.ForRead);
                            if (acLyrTblData.IsFrozen)
                            {
                                continue;
                            }
                        }
                        #endregion

                        #region Check OFF layers
                        // The same lookup is repeated for the off state. With both switches set,
                        // an entity is skipped if its layer is either frozen or off.
                        if (skipOffLayers)
                        {
                            LayerTable acLyrTbl = (LayerTable)tr.GetObject(currDB.LayerTableId, OpenMode.ForRead);
                            LayerTableRecord acLyrTblData = (LayerTableRecord)tr.GetObject(acLyrTbl[layerName], OpenMode.ForRead);
                            if (acLyrTblData.IsOff)
                            {
                                continue;
                            }
                        }
                        #endregion

                        #region Check LinetypeScale
                        // The expected scale is one thousandth of the map scale. For example, a
                        // CurrentMapScale of 2000 gives 2.0 and one of 500 gives 0.5.
                        var allowedScale = CurrentMapScale / 1000.0;

                        // GetType is compared exactly, so only objects whose runtime type is
                        // exactly Polyline or Polyline2d are tested. A Polyline3d picked up by the
                        // POLYLINE filter matches neither branch and adds no row.
                        if (ent.GetType().Equals(typeof(Polyline)))
                        {
                            // The same object is fetched again through the transaction, this time
                            // typed as Polyline, to read LinetypeScale.
                            Polyline pl = (Polyline)tr.GetObject(obj, OpenMode.ForRead);

                            // Rounding to three decimals absorbs tiny differences. With an
                            // expected 2.0, a scale of 2.0004 rounds to 2.0 and passes, while
                            // 2.001 stays 2.001 and is flagged.
                            if (Math.Round(pl.LinetypeScale, 3) != allowedScale)
                            {
                                #region Add landbase flag
                                // Each row records the entity kind, its layer, its numeric handle,
                                // and the name, id and category of flag type 16 taken from
                                // MyFlagTypes.
                                DataRow rowTmp = objList.NewRow();
                                rowTmp["featuretype"] = "Polyline";
                                rowTmp["featurelayer"] = ent.Layer;
                                rowTmp["featurehandle"] = ent.Handle.Value;
                                rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(16).Name;
                                rowTmp["flagtypeid"] = 16;
                                rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(16).Category;
                                objList.Rows.Add(rowTmp);
                                #endregion
                                flagCounter++;
                            }
                        }
                        else if (ent.GetType().Equals(typeof(Polyline2d)))
                        {
                            // Old-style 2D polylines are tested the same way and reported under
                            // the feature type 2DPolyline.
                            Polyline2d pl = (Polyline2d)tr.GetObject(obj, OpenMode.ForRead);

                            if (Math.Round(pl.LinetypeScale, 3) != allowedScale)
                            {
                                #region Add landbase flag
                                DataRow rowTmp = objList.NewRow();
                                rowTmp["featuretype"] = "2DPolyline";
                                rowTmp["featurelayer"] = ent.Layer;
                                rowTmp["featurehandle"] = ent.Handle.Value;
                                rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(16).Name;
                                rowTmp["flagtypeid"] = 16;
                                rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(16).Category;
                                objList.Rows.Add(rowTmp);
                                #endregion
                                flagCounter++;
                            }
                        }
                        #endregion
                    }
                }
            }
            // Reached after the lock and transaction have been disposed. The returned count equals
            // the number of flag-16 rows added.
            pm.Stop();
            return flagCounter;
        }

        /// <summary>
        /// Flags a hatch whose pattern scale, rounded to three decimals, differs from
        /// CurrentMapScale divided by 1000 (flag 79), and a hatch whose pattern name is not in the
        /// standard table (flag 80). One hatch can add two rows, so the result counts flags, not
        /// hatches.
        /// </summary>
        private int CheckHatchesWithStandard(bool skipFrozenLayers, bool skipOffLayers)
        {
            var flagCounter = 0;

            ProgressMeter pm = new ProgressMeter();
            pm.Start("کنترل عوارض هاشور با استاندارد");

            using (cadDoc.LockDocument())
            {
                // Only entities of DXF type HATCH are selected. The exact type test below still
                // guards the cast to Hatch.
                TypedValue[] filList = new TypedValue[1] {
                 new TypedValue(0, "HATCH"),
            };
                SelectionFilter filter = new SelectionFilter(filList);
                PromptSelectionResult res = ed.SelectAll(filter);
                // As in the polyline check, a failed or empty selection stops the meter and
                // returns 0 before any transaction starts.
                if (res.Status != PromptStatus.OK) { pm.Stop(); return 0; }

                // One meter step is taken per selected hatch, whether or not it is later skipped.
                pm.SetLimit(res.Value.Count);
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId obj in res.Value.GetObjectIds())
                    {
                        #region progress meter
                        pm.MeterProgress();
                        System.Windows.Forms.Application.DoEvents();
                        #endregion

                        Entity ent = (Entity)tr.GetObject(obj, OpenMode.ForRead);

                        string layerName = ent.Layer;
                        #region Check frozen layers
                        // Frozen and off layers are skipped exactly as in the polyline check,
                        // before any scale or name test, so skipped hatches add no rows.
                        if (skipFrozenLayers)
                        {
                            LayerTable acLyrTbl = (LayerTable)tr.GetObject(currDB.LayerTableId, OpenMode.ForRead);
                            LayerTableRecord acLyrTblData = (LayerTableRecord)tr.GetObject(acLyrTbl[layerName], OpenMode.ForRead);
                            if (acLyrTblData.IsFrozen)
                            {
                                continue;
                            }
                        }
                        #endregion

                        #region Check OFF layers
                        if (skipOffLayers)
                        {
                            LayerTable acLyrTbl = (LayerTable)tr.GetObject(currDB.LayerTableId, OpenMode.ForRead);
                            LayerTableRecord acLyrTblData = (LayerTableRecord)tr.GetObject(acLyrTbl[layerName], OpenMode.ForRead);
                            if (acLyrTblData.IsOff)
                            {
                                continue;
                            }
                        }
                        #endregion

                        #region Check PatternScale
                        // For a map scale of 1000 the expected pattern scale is 1.0.
                        var allowedScale = CurrentMapScale / 1000.0;

                        if (ent.GetType().Equals(typeof(Hatch)))
                        {
                            Hatch ht = (Hatch)tr.GetObject(obj, OpenMode.ForRead);

                            // With an expected 1.0, a pattern scale of 0.9996 rounds to 1.0 and
                            // passes, while 1.01 adds a flag-79 row. The name test still runs
                            // afterwards in either case.
                            if (Math.Round(ht.PatternScale, 3) != allowedScale)
                            {
                                #region Add landbase flag
                                DataRow rowTmp = objList.NewRow();
                                rowTmp["featuretype"] = "Hatch";
                                rowTmp["featurelayer"] = ent.Layer;
                                rowTmp["featurehandle"] = ent.Handle.Value;
                                rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(79).Name;
                                rowTmp["flagtypeid"] = 79;
                                rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(79).Category;
                                objList.Rows.Add(rowTmp);
                                #endregion
                                flagCounter++;
                            }

                            // The name test runs for every hatch, whatever the outcome of the
                            // scale test.
                            var patName = ht.PatternName;
                            // DataTable.Select takes a filter expression, so single quotes in the
                            // name are doubled to keep it inside the string literal: a name AB'C
                            // becomes Hatch_Name='AB''C'. A null name is compared as an empty
                            // string. The table must have a Hatch_Name column, or Select throws.
                            var stdRows = dataSet_standard.Tables["standard"].Select("Hatch_Name='" + (patName ?? string.Empty).Replace("'", "''") + "'");
                            // Zero matching rows means the pattern is absent from the standard.
                            // Any number of matches above zero passes.
                            if(stdRows.Length == 0)
                            {
                                #region Add landbase flag
                                DataRow rowTmp = objList.NewRow();
                                rowTmp["featuretype"] = "Hatch";
                                rowTmp["featurelayer"] = ent.Layer;
                                rowTmp["featurehandle"] = ent.Handle.Value;
                                rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(80).Name;
                                rowTmp["flagtypeid"] = 80;
                                rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(80).Category;
                                objList.Rows.Add(rowTmp);
                                #endregion
                                flagCounter++;
                            }
                        }
                        #endregion
                    }
                }
            }
            // Stop runs after the lock is released. The count may exceed the number of hatches
            // because each one can add two rows.
            pm.Stop();
            return flagCounter;
        }

        /// <summary>
        /// Validates parcels. Both layers must exist, and each boundary on Ownership_Boundary must
        /// be a closed polyline enclosing exactly one identifier point. The text next to that point
        /// must have the expected length, ending and numeric parts. Each enabled failure adds a
        /// row, and the method returns the number of rows added.
        /// </summary>
        private int CheckOwnershipBounaryLayer(bool skipFrozenLayers, bool skipOffLayers)
        {
            var flagCounter = 0;

            // One helper instance supplies the layer lookups, point drawing and radius selection
            // used throughout this method.
            CyroRio.Classes.CAD_Additions additions = new Classes.CAD_Additions();
            // A null result from either lookup is treated below as a missing layer.
            LayerTableRecord ownershipBoundary = additions.GetLayerForRead("Ownership_Boundary");
            LayerTableRecord identifyCode = additions.GetLayerForRead("Identify_Code");

            #region Check layers existence
            if (ownershipBoundary == null)
            {
                #region Add landbase flag
                DataRow rowTmp = objList.NewRow();
                rowTmp["featuretype"] = "Layer";
                rowTmp["featurelayer"] = "Ownership_Boundary";
                // Layer flags refer to no entity, so the handle column is set to DBNull.
                rowTmp["featurehandle"] = DBNull.Value;
                rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(7).Name;
                rowTmp["flagtypeid"] = 7;
                rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(7).Category;
                objList.Rows.Add(rowTmp);
                #endregion
                flagCounter++;
            }
            if (identifyCode == null)
            {
                #region Add landbase flag
                DataRow rowTmp = objList.NewRow();
                rowTmp["featuretype"] = "Layer";
                rowTmp["featurelayer"] = "Identify_Code";
                rowTmp["featurehandle"] = DBNull.Value;
                rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(78).Name;
                rowTmp["flagtypeid"] = 78;
                rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(78).Category;
                objList.Rows.Add(rowTmp);
                #endregion
                flagCounter++;
            }
            // If either layer is missing, the method returns after recording one or two layer
            // flags, and none of the entity checks run.
            if (ownershipBoundary == null || identifyCode == null) return flagCounter;
            #endregion

            #region Check frozen layers
            // Only the Ownership_Boundary layer's frozen and off states are consulted. Returning 0
            // here is exact, because no row has been added yet.
            if (ownershipBoundary.IsFrozen && skipFrozenLayers)
                return 0;
            #endregion

            #region Check OFF layers
            if (ownershipBoundary.IsOff && skipOffLayers)
                return 0;
            #endregion

            #region Search for Ownership_Boundary entities
            // DXF code 8 is the layer name, so every entity on Ownership_Boundary is selected
            // whatever its type. A failed or empty selection returns 0 before any helper point is
            // drawn.
            TypedValue[] filList = new TypedValue[1] {
                 new TypedValue(8, "Ownership_Boundary")
            };
            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionResult res = ed.SelectAll(filter);
            if (res.Status != PromptStatus.OK) return 0;
            #endregion

            #region Search for Text
            // Texts on Identify_Code are the parcel labels. If none are found, resText is not OK,
            // no helper points are drawn, and every boundary later finds no point inside.
            TypedValue[] filListText = new TypedValue[4] {
                 new TypedValue((int)DxfCode.Operator, "<and"),
                 new TypedValue((int)DxfCode.Start, "TEXT"),
                 new TypedValue((int)DxfCode.LayerName, "Identify_Code"),
                 new TypedValue((int)DxfCode.Operator, "and>"),
            };
            SelectionFilter filterText = new SelectionFilter(filListText);
            PromptSelectionResult resText = ed.SelectAll(filterText);
            #endregion

            // Holds the ids of the helper points so they can be erased once all boundaries have
            // been checked.
            ObjectIdCollection idsToErase = new ObjectIdCollection();

            #region Draw 3DPoint on label text centers
            // The helper points are drawn and committed in their own transaction, so they are in
            // the drawing when the crossing-polygon selections run.
            using (cadDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    if (resText.Status == PromptStatus.OK)
                    {
                        foreach (ObjectId obj in resText.Value.GetObjectIds())
                        {
                            Entity ent = (Entity)tr.GetObject(obj, OpenMode.ForRead);
                            // An empty text has no bounds and gets no point, so it counts as no
                            // identifier.
                            if (ent.Bounds == null) continue;
                            // The point is the centre of the text's bounding box at elevation 0.
                            // For example, bounds from (10,20) to (30,24) give (20,22,0).
                            Point3d point = new Point3d(
                                (ent.Bounds.Value.MaxPoint.X + ent.Bounds.Value.MinPoint.X) / 2,
                                (ent.Bounds.Value.MaxPoint.Y + ent.Bounds.Value.MinPoint.Y) / 2,
                                0);
                            
                            // Each point goes on the text's own layer, Identify_Code, with color
                            // index 256 (ByLayer). That layer lets the POINT filter used for
                            // boundaries match it. The returned id is kept for erasing.
                            idsToErase.Add(additions.Draw3DPoint(point, ent.Layer, 256, true));
                        }
                    }
                    tr.Commit();
                }
            }
            #endregion

            #region Process Ownership_Boundary entities
            using (cadDoc.LockDocument())
            {
                // A second transaction reads the boundaries, and its finally block erases the
                // helper points and commits.
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    try
                    {
                        foreach (ObjectId obj in res.Value.GetObjectIds())
                        {
                            Entity ent = (Entity)tr.GetObject(obj, OpenMode.ForRead);

                            // The last dotted part of the runtime type name is used as the entity
                            // kind. For example, Autodesk.AutoCAD.DatabaseServices.Circle gives
                            // Circle.
                            string[] entTypePart = ent.GetType().ToString().Split('.');
                            string entType = entTypePart[entTypePart.Length - 1];

                            #region Closed entity test
                            // flagTypes must contain a row whose value is 8, because [0] is
                            // indexed directly. Its enabled column switches the check on. With it
                            // off, a non-polyline entity continues with an empty vertex list.
                            if (Convert.ToBoolean(flagTypes.Select("value=8")[0]["enabled"]))
                            {
                                // Any type whose name lacks "polyline" is flagged and skipped.
                                // Polyline3d passes here and is outlined with the 2D polylines
                                // below.
                                if (!entType.ToLower().Contains("polyline"))
                                {
                                    #region Add landbase flag
                                    DataRow rowTmp = objList.NewRow();
                                    rowTmp["featuretype"] = entType;
                                    rowTmp["featurelayer"] = ent.Layer;
                                    rowTmp["featurehandle"] = ent.Handle.Value;
                                    rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(8).Name;
                                    rowTmp["flagtypeid"] = 8;
                                    rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(8).Category;
                                    objList.Rows.Add(rowTmp);
                                    #endregion
                                    flagCounter++;
                                    continue;
                                }
                            }
                            #endregion

                            // Holds the polygon vertices that the identifier-point selection uses.
                            Point3dCollection polVert = new Point3dCollection();

                            #region Polyline entity Opened/Closed test
                            // The vertex list is filled whether or not the flag-9 closed test is
                            // enabled; with it disabled an open polyline is outlined as if closed.
                            if (entType.ToLower().Equals("polyline"))
                            {
                                Polyline pl = (Polyline)tr.GetObject(obj, OpenMode.ForRead);
                                // An open polyline with flag 9 enabled is recorded and skipped, so
                                // none of the point or label checks run for it.
                                if (!pl.Closed && Convert.ToBoolean(flagTypes.Select("value=9")[0]["enabled"]))
                                {
                                    #region Add landbase flag
                                    DataRow rowTmp = objList.NewRow();
                                    rowTmp["featuretype"] = entType;
                                    rowTmp["featurelayer"] = ent.Layer;
                                    rowTmp["featurehandle"] = ent.Handle.Value;
                                    rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(9).Name;
                                    rowTmp["flagtypeid"] = 9;
                                    rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(9).Category;
                                    objList.Rows.Add(rowTmp);
                                    #endregion
                                    flagCounter++;
                                    continue;
                                }
                                else
                                {
                                    // Vertices are copied in order, skipping any point already in
                                    // the collection, and the start point is then appended to
                                    // close the ring. A closed square with four distinct vertices
                                    // gives five points, the last equal to the first.
                                    for (int i = 0; i < pl.NumberOfVertices; i++)
                                    {
                                        if (!polVert.Contains(pl.GetPoint3dAt(i)))
                                        {
                                            polVert.Add(pl.GetPoint3dAt(i));
                                        }
                                    }
                                    polVert.Add(pl.StartPoint);
                                }
                            }
                            #endregion

                            #region Polyline2d entity Opened/Closed test
                            // Old-style 2D and 3D polylines are both read through Curve, which
                            // provides Closed, StartPoint and Spline for either type.
                            if (entType.ToLower().Equals("polyline2d") || entType.ToLower().Equals("polyline3d"))
                            {

                                Curve plCurve = (Curve)tr.GetObject(obj, OpenMode.ForRead);
                                // Same rule as for lightweight polylines: when flag 9 is enabled,
                                // an open curve gets a flag-9 row and no further checks.
                                if (!plCurve.Closed && Convert.ToBoolean(flagTypes.Select("value=9")[0]["enabled"]))
                                {
                                    #region Add landbase flag
                                    DataRow rowTmp = objList.NewRow();
                                    rowTmp["featuretype"] = entType;
                                    rowTmp["featurelayer"] = ent.Layer;
                                    rowTmp["featurehandle"] = ent.Handle.Value;
                                    rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(9).Name;
                                    rowTmp["flagtypeid"] = 9;
                                    rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(9).Category;
                                    objList.Rows.Add(rowTmp);
                                    #endregion
                                    flagCounter++;
                                    continue;
                                }
                                else
                                {
                                    // A 2D or 3D polyline is outlined by the control points of its
                                    // spline, then closed with its start point. Unlike the
                                    // lightweight case, duplicate points are kept.
                                    for (int i = 0; i < plCurve.Spline.NumControlPoints; i++)
                                    {
                                        polVert.Add(plCurve.Spline.GetControlPointAt(i));
                                    }
                                    polVert.Add(plCurve.StartPoint);
                                }
                            }
                            #endregion

                            #region Search for DbPoint that have Identify_Code Text
                            // Selects POINT entities on Identify_Code. This includes the helper
                            // points at label centres and any other points already on that layer.
                            filList = new TypedValue[4] {
                             new TypedValue((int)DxfCode.Operator, "<and"),
                             new TypedValue((int)DxfCode.Start, "POINT"),
                             new TypedValue((int)DxfCode.LayerName, "Identify_Code"),
                             new TypedValue((int)DxfCode.Operator, "and>"),
                            };
                            SelectionFilter filter1 = new SelectionFilter(filList);
                            #endregion

                            #region Search for Text that have Identify_Code Layer
                            // filList is reused and rebuilt for each boundary. The text filter
                            // built here serves the radius search around the identifier point.
                            filList = new TypedValue[4] {
                             new TypedValue((int)DxfCode.Operator, "<and"),
                             new TypedValue((int)DxfCode.Start, "TEXT"),
                             new TypedValue((int)DxfCode.LayerName, "Identify_Code"),
                             new TypedValue((int)DxfCode.Operator, "and>"),
                            };
                            SelectionFilter filter2 = new SelectionFilter(filList);
                            #endregion

                            #region Select Identifier Point
                            // The polygon is the vertex list filled by the polyline branches above,
                            // closed by repeating the start point. Those branches are the only place
                            // the list is filled.
                            PromptSelectionResult res1 = ed.SelectCrossingPolygon(polVert, filter1);

                            // Flag 10 marks a boundary with no identifier point. Both a selection
                            // that failed and one that returned nothing add the same row and skip
                            // the boundary.
                            if (Convert.ToBoolean(flagTypes.Select("value=10")[0]["enabled"]))
                            {
                                if (res1.Status != PromptStatus.OK)
                                {
                                    #region Add landbase flag
                                    DataRow rowTmp = objList.NewRow();
                                    rowTmp["featuretype"] = entType;
                                    rowTmp["featurelayer"] = ent.Layer;
                                    rowTmp["featurehandle"] = ent.Handle.Value;
                                    rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(10).Name;
                                    rowTmp["flagtypeid"] = 10;
                                    rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(10).Category;
                                    objList.Rows.Add(rowTmp);
                                    #endregion
                                    flagCounter++;
                                    continue;
                                }
                                else if (res1.Value.Count == 0)
                                {
                                    #region Add landbase flag
                                    DataRow rowTmp = objList.NewRow();
                                    rowTmp["featuretype"] = entType;
                                    rowTmp["featurelayer"] = ent.Layer;
                                    rowTmp["featurehandle"] = ent.Handle.Value;
                                    rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(10).Name;
                                    rowTmp["flagtypeid"] = 10;
                                    rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(10).Category;
                                    objList.Rows.Add(rowTmp);
                                    #endregion
                                    flagCounter++;
                                    continue;
                                }
                            }

                            // More than one identifier point inside a boundary is flag 11. Label
                            // checks then stop for that boundary. With flag 10 disabled a failed
                            // selection has no value and ends the checks for this boundary here and
                            // below.
                            if (Convert.ToBoolean(flagTypes.Select("value=11")[0]["enabled"]))
                            {
                                if (res1.Status == PromptStatus.OK && res1.Value.Count > 1)
                                {
                                    #region Add landbase flag
                                    DataRow rowTmp = objList.NewRow();
                                    rowTmp["featuretype"] = entType;
                                    rowTmp["featurelayer"] = ent.Layer;
                                    rowTmp["featurehandle"] = ent.Handle.Value;
                                    rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(11).Name;
                                    rowTmp["flagtypeid"] = 11;
                                    rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(11).Category;
                                    objList.Rows.Add(rowTmp);
                                    #endregion
                                    flagCounter++;
                                    continue;
                                }
                            }
                            #endregion

                            #region Select association Text near Identifier Point
                            // Label checks run only when exactly one point lies inside the
                            // boundary. Any other outcome that reaches here moves to the next
                            // boundary without a row.
                            if (res1.Status == PromptStatus.OK && res1.Value.Count == 1)
                            {
                                // The single selected id is opened as a DBPoint to get the
                                // position from which the label is searched.
                                DBPoint dbp = (DBPoint)tr.GetObject(res1.Value.GetObjectIds()[0], OpenMode.ForRead);
                                // The radius search is given the point position, a radius of 1.5
                                // and the text filter. Its result replaces res, which no longer
                                // holds the boundaries. The loop is unaffected, because the array
                                // from GetObjectIds was taken once when the foreach started.
                                res = additions.SelectObjectsByRadius(dbp.Position, 1.5, filter2);

                                if (res.Status == PromptStatus.OK)
                                {
                                    // When several texts are found, only the first one is checked.
                                    DBText text = (DBText)tr.GetObject(res.Value.GetObjectIds()[0], OpenMode.ForRead);
                                    if (Convert.ToBoolean(flagTypes.Select("value=12")[0]["enabled"]))
                                    {
                                        // Flag 12 requires exactly 15 characters after trimming
                                        // spaces. A label that fails is skipped for the ending and
                                        // numeric tests.
                                        if (text.TextString.Trim().Length != 15)
                                        {
                                            #region Add landbase flag
                                            DataRow rowTmp = objList.NewRow();
                                            rowTmp["featuretype"] = "Text";
                                            rowTmp["featurelayer"] = text.Layer;
                                            rowTmp["featurehandle"] = text.Handle.Value;
                                            rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(12).Name;
                                            rowTmp["flagtypeid"] = 12;
                                            rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(12).Category;
                                            objList.Rows.Add(rowTmp);
                                            #endregion
                                            flagCounter++;
                                            continue;
                                        }
                                    }

                                    if (Convert.ToBoolean(flagTypes.Select("value=13")[0]["enabled"]))
                                    {
                                        // Flag 13 tests the untrimmed string for one of four
                                        // two-digit endings, so trailing spaces make this test
                                        // fail. A failing label skips the numeric test.
                                        if (!text.TextString.EndsWith("38") && !text.TextString.EndsWith("39") && !text.TextString.EndsWith("40") && !text.TextString.EndsWith("41"))
                                        {
                                            #region Add landbase flag
                                            DataRow rowTmp = objList.NewRow();
                                            rowTmp["featuretype"] = "Text";
                                            rowTmp["featurelayer"] = text.Layer;
                                            rowTmp["featurehandle"] = text.Handle.Value;
                                            rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(13).Name;
                                            rowTmp["flagtypeid"] = 13;
                                            rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(13).Category;
                                            objList.Rows.Add(rowTmp);
                                            #endregion
                                            flagCounter++;
                                            continue;
                                        }
                                    }

                                    if (Convert.ToBoolean(flagTypes.Select("value=14")[0]["enabled"]))
                                    {
                                        try
                                        {
                                            double easting = Convert.ToDouble(text.TextString.Substring(0, 6));
                                            double northing = Convert.ToDouble(text.TextString.Substring(6, 7));
                                        }
                                        catch
                                        {
                                            #region Add landbase flag
                                            DataRow rowTmp = objList.NewRow();
                                            rowTmp["featuretype"] = "Text";
                                            rowTmp["featurelayer"] = text.Layer;
                                            rowTmp["featurehandle"] = text.Handle.Value;
                                            rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(14).Name;
                                            rowTmp["flagtypeid"] = 14;
                                            rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(14).Category;
                                            objList.Rows.Add(rowTmp);
                                            #endregion
                                            flagCounter++;
                                        }
                                    }
                                }
                                else
                                {
                                    #region Add landbase flag
                                    // No text within the radius records flag 10 against the
                                    // boundary. This branch does not read the flag-10 enabled
                                    // setting.
                                    DataRow rowTmp = objList.NewRow();
                                    rowTmp["featuretype"] = entType;
                                    rowTmp["featurelayer"] = ent.Layer;
                                    rowTmp["featurehandle"] = ent.Handle.Value;
                                    rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(10).Name;
                                    rowTmp["flagtypeid"] = 10;
                                    rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(10).Category;
                                    objList.Rows.Add(rowTmp);
                                    #endregion
                                    flagCounter++;
                                }
                            }
                            else { continue; }
                            #endregion
                        }
                    }
                    finally
                    {
                        #region Erase 3DPoin on label center text
                        // The helper points are erased in the same transaction as the boundary
                        // checks. This happens only after every boundary has been tested, because
                        // each boundary's selection needs all of them present, and in finally, so
                        // that a check that throws still takes them out of the drawing.
                        foreach (ObjectId id in idsToErase)
                        {
                            // Each helper point is opened for write and erased inside the same
                            // transaction that the following Commit saves.
                            Entity ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                            ent.Erase();
                        }
                        #endregion

                        tr.Commit();
                    }
                }
            }
            #endregion

            #region Select crossing entities
            // Runs after the parcel loop, when the helper points have already been erased, so they
            // are not among the entities selected here.
            if (Convert.ToBoolean(flagTypes.Select("value=15")[0]["enabled"]))
            {
                #region Search for where entities that are not Text, used for searching crossing entities
                // The not operators wrap only the type test. The filter therefore keeps entities
                // whose type is not TEXT and whose layer is Identify_Code, so every non-text
                // object on the label layer is selected.
                TypedValue[] filList2 = new TypedValue[4] {
                 new TypedValue((int)DxfCode.Operator, "<not"),
                 new TypedValue((int)DxfCode.Start, "TEXT"),
                 new TypedValue((int)DxfCode.Operator, "not>"),
                 new TypedValue((int)DxfCode.LayerName, "Identify_Code"),
                };
                SelectionFilter filter2 = new SelectionFilter(filList2);
                PromptSelectionResult res2 = ed.SelectAll(filter2);
                // If nothing is selected, the count accumulated so far is returned unchanged.
                if (res2.Status != PromptStatus.OK) return flagCounter;
                #endregion

                // A read-only transaction, used only to open each selected entity for its type,
                // layer and handle.
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId o in res2.Value.GetObjectIds())
                    {
                        Entity ent = (Entity)tr.GetObject(o, OpenMode.ForRead);

                        string[] entTypePart = ent.GetType().ToString().Split('.');
                        string entType = entTypePart[entTypePart.Length - 1];

                        #region Add landbase flag
                        DataRow rowTmp = objList.NewRow();
                        rowTmp["featuretype"] = entType;
                        rowTmp["featurelayer"] = ent.Layer;
                        rowTmp["featurehandle"] = ent.Handle.Value;
                        rowTmp["flagtype"] = Classes.MyFlagTypes.GetItemByValue(15).Name;
                        rowTmp["flagtypeid"] = 15;
                        rowTmp["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(15).Category;
                        // Every selected entity adds one flag-15 row. No geometry test is made on
                        // it.
                        flagCounter++;
                        objList.Rows.Add(rowTmp);
                        #endregion
                    }
                }
            }
            #endregion

            // The total covers the boundary, label and flag-15 rows added by this call.
            return flagCounter; 
        }
    }
}
