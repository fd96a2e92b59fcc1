/*
 * Validates the sheet layout of the open drawing and records each problem as a row in the shared
 * objList table, returning how many rows were added. CheckSheets first confirms that the Sheet,
 * Sheet_T and Boundary_Limit layers exist and are visible. It then runs a series of SelectAll
 * queries: stray objects on each layer, open boundary polylines, and finally each frame polyline
 * on Sheet, which is tested for size, label count, a reference corner and grid alignment. All
 * reads happen inside one document lock and one transaction, and a single progress meter is
 * restarted for each query pass and stopped at the end. Every row takes its flag name and category
 * from MyFlagTypes by a numeric id.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using CyroRio.Classes;
using CyroRio.Properties;

using Application = System.Windows.Forms.Application;

namespace CyroRio.UI
{
    public partial class MyControlPalette
    {
        /// <summary>
        /// Returns the number of flag rows this call appends to objList; rows already in the table
        /// are not counted. One frame can add several rows (size, labels, orientation or grid), so
        /// the count is of flags, not of entities. The sheet diagonal and area computed before the
        /// transaction from CurrentMapScale are used only by the frame checks near the end.
        /// </summary>
        private int CheckSheets()
        {
            // Incremented right after each Rows.Add below, so it always equals the number of rows
            // this call appends.
            int flagCount = 0;

            // Supplies the in-polygon text search and the azimuth helper, both used only by the
            // frame checks on the Sheet layer.
            CAD_Additions cad = new CAD_Additions();

            ProgressMeter pm = new ProgressMeter();
            // This caption shows only until the first selection pass restarts the meter with an
            // empty caption; Stop runs once, after the lock and transaction are released.
            pm.Start("کنترل حد کار و شیت بندی ");

            ObjectId[] removalIds = new ObjectId[0];

            //Calculate the map scale for the currently selected scale factor
            double mapScale = CurrentMapScale / 1000;

            //Calculate the sheet area diagonal distance
            double sheetDiagonal = Math.Sqrt(Math.Pow(800, 2) + Math.Pow(600, 2)) * mapScale;

            //Calculate the sheet area
            double sheetArea = 800 * 600 * Math.Pow(mapScale, 2);

            //Lock the current database document
            using (cadDoc.LockDocument())
            {
                // The lock is held for the whole check because a palette reaches the document
                // outside a command context. Every object below is opened ForRead, so this
                // transaction only reads.
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = currDB.TransactionManager.StartTransaction())
                {
                    // The layer checks look layers up in this table by name, so a layer missing
                    // from the table is reported with its own flag instead of the frozen-or-off
                    // flag.
                    LayerTable lt = acTrans.GetObject(currDB.LayerTableId, OpenMode.ForRead) as LayerTable;

                    #region Sheet Layer
                    // Each of the three layer regions follows the same pattern. A missing layer
                    // gives one flag (56 here) with no handle, and a layer that is present but
                    // frozen or off gives another (61 here). A layer that is both frozen and off
                    // still yields only one row.
                    if (lt.Has("Sheet") == true)
                    {
                        LayerTableRecord ltr = acTrans.GetObject(lt["Sheet"], OpenMode.ForRead) as LayerTableRecord;

                        // Either state hides the layer's objects; both are read from the record
                        // opened ForRead.
                        if ((ltr.IsFrozen == true) || (ltr.IsOff == true))
                        {
                            DataRow errorRow = objList.NewRow();
                            errorRow["featuretype"] = "Layer";
                            errorRow["featurelayer"] = "Sheet";
                            // The layer record's handle is stored as its numeric value so the row
                            // points back to the layer itself.
                            errorRow["featurehandle"] = ltr.Handle.Value;
                            // The name and the category are looked up from the same id that goes
                            // into flagtypeid, so the three flag columns of a row stay consistent.
                            errorRow["flagtype"] = MyFlagTypes.GetItemByValue(61).Name;
                            errorRow["flagtypeid"] = 61;
                            errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(61).Category;

                            objList.Rows.Add(errorRow);

                            flagCount++;
                        }
                    }
                    else
                    {
                        DataRow errorRow = objList.NewRow();
                        errorRow["featuretype"] = "Layer";
                        errorRow["featurelayer"] = "Sheet";
                        // No layer record exists to take a handle from, so the column holds DBNull
                        // rather than a number.
                        errorRow["featurehandle"] = DBNull.Value;
                        errorRow["flagtype"] = MyFlagTypes.GetItemByValue(56).Name;
                        errorRow["flagtypeid"] = 56;
                        errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(56).Category;

                        objList.Rows.Add(errorRow);
                        flagCount++;
                    }
                    #endregion
                    #region Sheet_T Layer
                    // Same pattern for the label layer: flag 57 when it is missing, flag 62 when
                    // it is frozen or off.
                    if (lt.Has("Sheet_T") == true)
                    {
                        LayerTableRecord ltr = acTrans.GetObject(lt["Sheet_T"], OpenMode.ForRead) as LayerTableRecord;

                        if ((ltr.IsFrozen == true) || (ltr.IsOff == true))
                        {
                            DataRow errorRow = objList.NewRow();
                            errorRow["featuretype"] = "Layer";
                            errorRow["featurelayer"] = "Sheet_T";
                            errorRow["featurehandle"] = ltr.Handle.Value;
                            errorRow["flagtype"] = MyFlagTypes.GetItemByValue(62).Name;
                            errorRow["flagtypeid"] = 62;
                            errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(62).Category;

                            objList.Rows.Add(errorRow);

                            flagCount++;
                        }
                    }
                    else
                    {
                        DataRow errorRow = objList.NewRow();
                        errorRow["featuretype"] = "Layer";
                        errorRow["featurelayer"] = "Sheet_T";
                        errorRow["featurehandle"] = DBNull.Value;
                        errorRow["flagtype"] = MyFlagTypes.GetItemByValue(57).Name;
                        errorRow["flagtypeid"] = 57;
                        errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(57).Category;

                        objList.Rows.Add(errorRow);
                        flagCount++;
                    }
                    #endregion

                    #region Boundary_Limit Layer
                    // Same pattern for the Boundary_Limit layer: flag 60 when it is missing, flag
                    // 63 when it is frozen or off.
                    if (lt.Has("Boundary_Limit") == true)
                    {
                        LayerTableRecord ltr = acTrans.GetObject(lt["Boundary_Limit"], OpenMode.ForRead) as LayerTableRecord;

                        if ((ltr.IsFrozen == true) || (ltr.IsOff == true))
                        {
                            DataRow errorRow = objList.NewRow();
                            errorRow["featuretype"] = "Layer";
                            errorRow["featurelayer"] = "Boundary_Limit";
                            errorRow["featurehandle"] = ltr.Handle.Value;
                            errorRow["flagtype"] = MyFlagTypes.GetItemByValue(63).Name;
                            errorRow["flagtypeid"] = 63;
                            errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(63).Category;

                            objList.Rows.Add(errorRow);

                            flagCount++;
                        }
                    }
                    else
                    {
                        DataRow errorRow = objList.NewRow();
                        errorRow["featuretype"] = "Layer";
                        errorRow["featurelayer"] = "Boundary_Limit";
                        errorRow["featurehandle"] = DBNull.Value;
                        errorRow["flagtype"] = MyFlagTypes.GetItemByValue(60).Name;
                        errorRow["flagtypeid"] = 60;
                        errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(60).Category;

                        objList.Rows.Add(errorRow);
                        flagCount++;
                    }
                    #endregion

                    #region Sheet Features on Sheet Bdy Layer
                    //Define an array for all the filter criteria
                    TypedValue[] criteria = new TypedValue[13];
                    // Selects whatever on Sheet cannot be a frame. That is every entity that is
                    // neither LWPOLYLINE nor POLYLINE, plus any polyline whose group 70 flags
                    // have bit 8, 16 or 64 set (a 3D polyline, open or closed, or a mesh).
                    // Top-level items are ANDed, so the layer test applies to both branches.
                    criteria[0] = new TypedValue(-4, "<or");
                    criteria[1] = new TypedValue(-4, "<not");
                    criteria[2] = new TypedValue(-4, "<or");
                    criteria[3] = new TypedValue(0, "LWPOLYLINE");
                    criteria[4] = new TypedValue(0, "POLYLINE");
                    criteria[5] = new TypedValue(-4, "or>");
                    criteria[6] = new TypedValue(-4, "not>");
                    criteria[7] = new TypedValue(-4, "&");
                    criteria[8] = new TypedValue(70, 88);
                    criteria[9] = new TypedValue(-4, "or>");
                    criteria[10] = new TypedValue(-4, "<and");
                    criteria[11] = new TypedValue(8, "Sheet");
                    criteria[12] = new TypedValue(-4, "and>");

                    //Assign the filter criteria to a new filter object
                    SelectionFilter filter = new SelectionFilter(criteria);

                    //Select all set of features based on the filter criteria
                    PromptSelectionResult psResult = ed.SelectAll(filter);

                    //If the result is OK
                    if (psResult.Status == PromptStatus.OK)
                    {
                        // When nothing matches, SelectAll does not return OK and this pass adds no
                        // rows. That also happens when the layer is missing, so a missing layer is
                        // reported only once, by the layer checks above. Each pass restarts the
                        // meter with a limit equal to its own selection count.
                        pm.Start("");
                        pm.SetLimit(psResult.Value.Count);
                        Application.DoEvents();

                        //For every object we found in the search
                        foreach (ObjectId id in psResult.Value.GetObjectIds())
                        {
                            pm.MeterProgress();
                            // DoEvents lets the palette and the meter repaint between entities
                            // while this loop runs on the UI thread.
                            Application.DoEvents();

                            // Every selected id is opened ForRead through the shared transaction;
                            // nothing here is written back.
                            Entity currentEntity = acTrans.GetObject(id, OpenMode.ForRead) as Entity;

                            // The runtime type name is split on dots and its last part kept. For
                            // example, Autodesk.AutoCAD.DatabaseServices.Circle becomes Circle in
                            // the featuretype column. The later passes use the same step.
                            string[] featureType = currentEntity.GetType().ToString().Split(new char[] { '.' });

                            DataRow errorRow = objList.NewRow();
                            errorRow["featuretype"] = featureType[featureType.Length - 1];
                            errorRow["featurelayer"] = currentEntity.Layer;
                            // Handle.Value is the entity's handle as a number, so the row
                            // identifies the exact object in the drawing.
                            errorRow["featurehandle"] = currentEntity.Handle.Value;
                            // Flag 58 marks an object on Sheet that cannot serve as a frame,
                            // whatever its type.
                            errorRow["flagtype"] = MyFlagTypes.GetItemByValue(58).Name;
                            errorRow["flagtypeid"] = 58;
                            errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(58).Category;

                            objList.Rows.Add(errorRow);
                            flagCount++;



                        }
                    }
                    #endregion

                    #region TEXT and MTEXT Features on Sheet_T Layer
                    // Nine items: NOT (TEXT OR MTEXT), ANDed with layer Sheet_T. Every object on
                    // the label layer that is not text is returned.
                    criteria = new TypedValue[9];
                    criteria[0] = new TypedValue(-4, "<not");
                    criteria[1] = new TypedValue(-4, "<or");
                    criteria[2] = new TypedValue(0, "TEXT");
                    criteria[3] = new TypedValue(0, "MTEXT");
                    criteria[4] = new TypedValue(-4, "or>");
                    criteria[5] = new TypedValue(-4, "not>");
                    criteria[6] = new TypedValue(-4, "<and");
                    criteria[7] = new TypedValue(8, "Sheet_T");
                    criteria[8] = new TypedValue(-4, "and>");

                    //Assign the filter criteria to a new filter object
                    filter = new SelectionFilter(criteria);

                    //Select all set of features based on the filter criteria
                    psResult = ed.SelectAll(filter);

                    //If the result is OK
                    if (psResult.Status == PromptStatus.OK)
                    {
                        pm.Start("");
                        pm.SetLimit(psResult.Value.Count);
                        //For every object we found in the search
                        foreach (ObjectId id in psResult.Value.GetObjectIds())
                        {
                            pm.MeterProgress();
                            Application.DoEvents();

                            Entity currentEntity = acTrans.GetObject(id, OpenMode.ForRead) as Entity;

                            string[] featureType = currentEntity.GetType().ToString().Split(new char[] { '.' });

                            DataRow errorRow = objList.NewRow();
                            errorRow["featuretype"] = featureType[featureType.Length - 1];
                            errorRow["featurelayer"] = currentEntity.Layer;
                            errorRow["featurehandle"] = currentEntity.Handle.Value;
                            // Flag 59 marks a non-text object on the label layer. TEXT and MTEXT
                            // on Sheet_T are not flagged here; the label search in the frame
                            // checks counts them for each frame.
                            errorRow["flagtype"] = MyFlagTypes.GetItemByValue(59).Name;
                            errorRow["flagtypeid"] = 59;
                            errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(59).Category;

                            objList.Rows.Add(errorRow);
                            flagCount++;
                        }

                    }
                    #endregion

                    #region Invalid Features on Boundary_Limit Layer
                    // Uses the same filter shape as the Sheet pass, applied to Boundary_Limit, and
                    // reports flag 65.
                    criteria = new TypedValue[13];
                    criteria[0] = new TypedValue(-4, "<or");
                    criteria[1] = new TypedValue(-4, "<not");
                    criteria[2] = new TypedValue(-4, "<or");
                    criteria[3] = new TypedValue(0, "LWPOLYLINE");
                    criteria[4] = new TypedValue(0, "POLYLINE");
                    criteria[5] = new TypedValue(-4, "or>");
                    criteria[6] = new TypedValue(-4, "not>");
                    criteria[7] = new TypedValue(-4, "&");
                    criteria[8] = new TypedValue(70, 88);
                    criteria[9] = new TypedValue(-4, "or>");
                    criteria[10] = new TypedValue(-4, "<and");
                    criteria[11] = new TypedValue(8, "Boundary_Limit");
                    criteria[12] = new TypedValue(-4, "and>");

                    //Assign the filter criteria to a new filter object
                    filter = new SelectionFilter(criteria);

                    //Select all set of features based on the filter criteria
                    psResult = ed.SelectAll(filter);

                    //If the result is OK
                    if (psResult.Status == PromptStatus.OK)
                    {
                        pm.Start("");
                        pm.SetLimit(psResult.Value.Count);
                        Application.DoEvents();
                        //For every object we found in the search
                        foreach (ObjectId id in psResult.Value.GetObjectIds())
                        {
                            pm.MeterProgress();
                            Application.DoEvents();

                            Entity currentEntity = acTrans.GetObject(id, OpenMode.ForRead) as Entity;

                            string[] featureType = currentEntity.GetType().ToString().Split(new char[] { '.' });

                            DataRow errorRow = objList.NewRow();
                            errorRow["featuretype"] = featureType[featureType.Length - 1];
                            errorRow["featurelayer"] = currentEntity.Layer;
                            errorRow["featurehandle"] = currentEntity.Handle.Value;
                            // Flag 65 is the Boundary_Limit counterpart of flag 58.
                            errorRow["flagtype"] = MyFlagTypes.GetItemByValue(65).Name;
                            errorRow["flagtypeid"] = 65;
                            errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(65).Category;

                            objList.Rows.Add(errorRow);
                            flagCount++;
                        }
                    }
                    #endregion

                    #region Boundary_Limit layer not closed
                    //Define an array for all the filter criteria
                    criteria = new TypedValue[15];
                    // Picks every polyline on Boundary_Limit except 3D polylines and meshes
                    // (flag bits 8, 16, 64). Open and closed polylines both pass, because closure
                    // is tested for each entity below.
                    criteria[0] = new TypedValue(-4, "<and");
                    criteria[1] = new TypedValue(-4, "<and");
                    criteria[2] = new TypedValue(-4, "<or");
                    criteria[3] = new TypedValue(0, "LWPOLYLINE");
                    criteria[4] = new TypedValue(0, "POLYLINE");
                    criteria[5] = new TypedValue(-4, "or>");
                    criteria[6] = new TypedValue(-4, "<and");
                    criteria[7] = new TypedValue(-4, "<not");
                    criteria[8] = new TypedValue(-4, "&");
                    criteria[9] = new TypedValue(70, 88);
                    criteria[10] = new TypedValue(-4, "not>");
                    criteria[11] = new TypedValue(-4, "and>");
                    criteria[12] = new TypedValue(-4, "and>");
                    criteria[13] = new TypedValue(8, "Boundary_Limit");
                    criteria[14] = new TypedValue(-4, "and>");

                    PromptSelectionResult psResult2 = ed.SelectAll(filter);
                    // The criteria just built are wrapped into the filter before the SelectAll on
                    // the next line. As a result, this pass returns the polylines on
                    // Boundary_Limit rather than the invalid objects of the previous pass.
                    filter = new SelectionFilter(criteria);
                    psResult = ed.SelectAll(filter);

                    //If the result is OK
                    if (psResult.Status == PromptStatus.OK)
                    {
                        pm.Start("");
                        pm.SetLimit(psResult.Value.Count);
                        Application.DoEvents();
                        //For every object we found in the search
                        foreach (ObjectId id in psResult.Value.GetObjectIds())
                        {
                            pm.MeterProgress();
                            Application.DoEvents();

                            // Only polylines reach this point, because the filter admits no other
                            // type.
                            Entity currentEntity = acTrans.GetObject(id, OpenMode.ForRead) as Entity;

                            // Both selected types are brought to a lightweight Polyline so that
                            // one Closed test serves each. A 2D POLYLINE is converted into this
                            // new in-memory object with transferId false, so the new object does
                            // not take over the entity's id.
                            Polyline thePoly = new Polyline();

                            if (currentEntity is Polyline2d)
                            {
                                thePoly.ConvertFrom(currentEntity, false);
                            }
                            else
                            {
                                // An LWPOLYLINE is already a Polyline, so the cast reuses the
                                // opened entity and the new object above goes unused.
                                thePoly = (currentEntity as Polyline);
                            }

                            string[] featureType = currentEntity.GetType().ToString().Split(new char[] { '.' });

                            // Closed reads the polyline's closed flag, not whether the first and
                            // last vertices coincide. A polyline drawn back to its start but left
                            // open is still flagged 66.
                            if (thePoly.Closed == false)
                            {
                                DataRow errorRow = objList.NewRow();
                                errorRow["featuretype"] = featureType[featureType.Length - 1];
                                errorRow["featurelayer"] = currentEntity.Layer;
                                errorRow["featurehandle"] = currentEntity.Handle.Value;
                                errorRow["flagtype"] = MyFlagTypes.GetItemByValue(66).Name;
                                errorRow["flagtypeid"] = 66;
                                errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(66).Category;

                                objList.Rows.Add(errorRow);
                                flagCount++;
                            }

                        }
                    }
                    #endregion

                    #region Features on Sheet Bdy Layer
                    //Define an array for all the filter criteria
                    criteria = new TypedValue[15];
                    // Same filter shape as the Boundary_Limit closure pass, applied to Sheet.
                    // Every 2D or lightweight polyline there is treated as a sheet frame and
                    // checked in full below.
                    criteria[0] = new TypedValue(-4, "<and");
                    criteria[1] = new TypedValue(-4, "<and");
                    criteria[2] = new TypedValue(-4, "<or");
                    criteria[3] = new TypedValue(0, "LWPOLYLINE");
                    criteria[4] = new TypedValue(0, "POLYLINE");
                    criteria[5] = new TypedValue(-4, "or>");
                    criteria[6] = new TypedValue(-4, "<and");
                    criteria[7] = new TypedValue(-4, "<not");
                    criteria[8] = new TypedValue(-4, "&");
                    criteria[9] = new TypedValue(70, 88);
                    criteria[10] = new TypedValue(-4, "not>");
                    criteria[11] = new TypedValue(-4, "and>");
                    criteria[12] = new TypedValue(-4, "and>");
                    criteria[13] = new TypedValue(8, "Sheet");
                    criteria[14] = new TypedValue(-4, "and>");

                    //Define the filter criteria for the sheet labels
                    TypedValue[] textCriteria = new TypedValue[7];
                    // Selects TEXT or MTEXT on Sheet_T. It is used for each frame to find the
                    // labels that belong to it.
                    textCriteria[0] = new TypedValue(-4, "<or");
                    textCriteria[1] = new TypedValue(0, "TEXT");
                    textCriteria[2] = new TypedValue(0, "MTEXT");
                    textCriteria[3] = new TypedValue(-4, "or>");
                    textCriteria[4] = new TypedValue(-4, "<and");
                    textCriteria[5] = new TypedValue(8, "Sheet_T");
                    textCriteria[6] = new TypedValue(-4, "and>");

                    // Built once, before the loop, and reused for every frame.
                    SelectionFilter textFilter = new SelectionFilter(textCriteria);
                    filter = new SelectionFilter(criteria);
                    psResult = ed.SelectAll(filter);


                    //If the result is OK
                    if (psResult.Status == PromptStatus.OK)
                    {
                        pm.Start("");
                        pm.SetLimit(psResult.Value.Count);
                        Application.DoEvents(); 
                        //For every object we found in the search
                        foreach (ObjectId id in psResult.Value.GetObjectIds())
                        {
                            pm.MeterProgress();
                            Application.DoEvents();

                            Entity currentEntity = acTrans.GetObject(id, OpenMode.ForRead) as Entity;

                            // Same normalisation as in the closure pass, so the vertex, area and
                            // extents calls below work on one type.
                            Polyline thePoly = new Polyline();

                            if (currentEntity is Polyline2d)
                            {
                                thePoly.ConvertFrom(currentEntity, false);
                            }
                            else
                            {
                                thePoly = (currentEntity as Polyline);
                            }

                            string[] featureType = currentEntity.GetType().ToString().Split(new char[] { '.' });

                            // Vertices 1 and 3 are opposite corners of a four-corner frame, so the
                            // distance between them is the diagonal. A polyline with fewer than
                            // four vertices has no index 3, so vertex 1 stands in for it and the
                            // zero diagonal is flagged 64 below.
                            Point2d p1 = thePoly.GetPoint2dAt(1);
                            Point2d p2 = thePoly.NumberOfVertices > 3 ? thePoly.GetPoint2dAt(3) : p1;

                            // Straight-line distance between the two chosen vertices in the XY
                            // plane.
                            double polyDiagonal = Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2));

                            PromptSelectionResult frameLabels;

                            // A frame passes only if both its diagonal and its area match the
                            // sheet size derived from CurrentMapScale. For example, with
                            // CurrentMapScale 2000, mapScale is 2. The expected diagonal is then
                            // 1000 × 2 = 2000 and the area is 480000 × 4 = 1,920,000. The diagonal
                            // may differ by at most 0.0001 and the area by at most 0.5 × 2 = 1. A
                            // failure adds flag 64, but the remaining checks still run for this
                            // frame.
                            if (Math.Abs(polyDiagonal - sheetDiagonal) > 0.0001 || Math.Abs(thePoly.Area - sheetArea) > 0.5 * mapScale)
                            {
                                DataRow errorRow = objList.NewRow();
                                errorRow["featuretype"] = featureType[featureType.Length - 1];
                                errorRow["featurelayer"] = currentEntity.Layer;
                                errorRow["featurehandle"] = currentEntity.Handle.Value;
                                errorRow["flagtype"] = MyFlagTypes.GetItemByValue(64).Name;
                                errorRow["flagtypeid"] = 64;
                                errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(64).Category;

                                objList.Rows.Add(errorRow);
                                flagCount++;
                            }

                            // The helper searches for objects matching textFilter using this
                            // polyline as the boundary. A status other than OK is read as no label
                            // (flag 67), more than one match as too many labels (flag 68), and
                            // exactly one label passes.
                            frameLabels = cad.SelectObjectsByPolyline(thePoly, textFilter);

                            if (frameLabels.Status != PromptStatus.OK)
                            {
                                DataRow errorRow = objList.NewRow();
                                errorRow["featuretype"] = featureType[featureType.Length - 1];
                                errorRow["featurelayer"] = currentEntity.Layer;
                                errorRow["featurehandle"] = currentEntity.Handle.Value;
                                errorRow["flagtype"] = MyFlagTypes.GetItemByValue(67).Name;
                                errorRow["flagtypeid"] = 67;
                                errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(67).Category;

                                objList.Rows.Add(errorRow);
                                flagCount++;
                            }
                            else if (frameLabels.Value.Count > 1)
                            {
                                // Flag 68 when the search returns more than one label; a single
                                // label adds no row.
                                DataRow errorRow = objList.NewRow();
                                errorRow["featuretype"] = featureType[featureType.Length - 1];
                                errorRow["featurelayer"] = currentEntity.Layer;
                                errorRow["featurehandle"] = currentEntity.Handle.Value;
                                errorRow["flagtype"] = MyFlagTypes.GetItemByValue(68).Name;
                                errorRow["flagtypeid"] = 68;
                                errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(68).Category;

                                objList.Rows.Add(errorRow);
                                flagCount++;
                            }

                            //Find the approximate centroid of the polygon
                            Extents3d thisExtent = thePoly.GeometricExtents;

                            // Midpoint of the bounding box, placed at the polyline's elevation.
                            // For any rectangle, rotated or not, this equals its centre, because
                            // the shape is symmetric about that point.
                            Point3d cPoint = new Point3d((thisExtent.MaxPoint.X + thisExtent.MinPoint.X) / 2,
                                (thisExtent.MaxPoint.Y + thisExtent.MinPoint.Y) / 2,
                                thePoly.Elevation);

                            //Check the orientation of the polygon
                            Point3d lowerLeftCorner = new Point3d();
                            // Stays false unless the loop finds a qualifying vertex.
                            bool hasCorrectOrientation = false;
                            // Vertices are scanned in stored order. The first one whose azimuth
                            // from the centre, as returned by ReturnAzimuthInDegrees, lies
                            // strictly between 180 and 270 becomes the reference corner. A vertex
                            // at exactly 180 or 270 does not qualify.
                            for (int i = 0; i < thePoly.NumberOfVertices; i++)
                            {
                                double azimuthValue = cad.ReturnAzimuthInDegrees(cPoint, thePoly.GetPoint3dAt(i));

                                if (azimuthValue > 180 && azimuthValue < 270)
                                {
                                    hasCorrectOrientation = true;
                                    lowerLeftCorner = thePoly.GetPoint3dAt(i);
                                    break;
                                }
                            }

                            // With no qualifying vertex there is no corner to test against the
                            // grid. Flag 70 is added and continue moves on to the next frame,
                            // skipping the grid test, so a frame gets at most one flag-70 row.
                            if (hasCorrectOrientation == false)
                            {
                                DataRow errorRow = objList.NewRow();
                                errorRow["featuretype"] = featureType[featureType.Length - 1];
                                errorRow["featurelayer"] = currentEntity.Layer;
                                errorRow["featurehandle"] = currentEntity.Handle.Value;
                                errorRow["flagtype"] = MyFlagTypes.GetItemByValue(70).Name;
                                errorRow["flagtypeid"] = 70;
                                errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(70).Category;

                                objList.Rows.Add(errorRow);
                                flagCount++;
                                continue;
                            }

                            // Only X and Y of the chosen corner are tested; its elevation plays no
                            // part.
                            double xPntA = lowerLeftCorner.X;
                            double yPntA = lowerLeftCorner.Y;

                            //Check if corner point falls on grid
                            double roundDown1 = Math.Floor(xPntA * 10 / CurrentMapScale) - (xPntA * 10 / CurrentMapScale);
                            double roundDown2 = Math.Floor(yPntA * 10 / CurrentMapScale) - (yPntA * 10 / CurrentMapScale);


                            // The corner is on the grid only when X × 10 / CurrentMapScale and Y ×
                            // 10 / CurrentMapScale are whole numbers, because Floor minus the
                            // value is zero just then. With CurrentMapScale 2000 the grid step is
                            // 200. X 12400 gives 62 and a difference of 0, but X 12500 gives 62.5
                            // and a difference of −0.5, so flag 70 is added. The comparison is
                            // exact, with no tolerance.
                            if (roundDown1 != 0 || roundDown2 != 0)
                            {
                                DataRow errorRow = objList.NewRow();
                                errorRow["featuretype"] = featureType[featureType.Length - 1];
                                errorRow["featurelayer"] = currentEntity.Layer;
                                errorRow["featurehandle"] = currentEntity.Handle.Value;
                                errorRow["flagtype"] = MyFlagTypes.GetItemByValue(70).Name;
                                errorRow["flagtypeid"] = 70;
                                errorRow["flagcategory"] = MyFlagTypes.GetItemByValue(70).Category;

                                objList.Rows.Add(errorRow);
                                flagCount++;
                            }



                        }
                    }
                    #endregion
                }
            }

            // Reached after the lock and the transaction are disposed; closes the progress meter
            // opened at the start.
            pm.Stop();
            // Callers receive only the count; the details are in the rows added to objList.
            return flagCount;
        }
    }
}
