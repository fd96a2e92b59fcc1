/*
 * Checks each station block in the drawing against nearby contour polylines and records problems
 * as rows in the shared objList table. It also handles the row context menu that fixes, ignores or
 * erases the feature behind a flagged row. CheckStationsWithContours widens a search circle around
 * each station until contours turn up, then compares the nearest contour's elevation with the
 * station's Z. A station with no contour in range gets flag type 71, and an elevation mismatch
 * gets flag type 72. The menu handlers read their row from contextMenuStrip1.Tag, so a DataRowView
 * must be placed there before a click, and each handler refreshes the filter dropdown through
 * UpdateFilterDropdownItems.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;

namespace CyroRio.UI
{
    public partial class MyControlPalette : UserControl
    {
        /// <summary>
        /// Returns the number of rows added to objList, and each station adds at most one. When the
        /// matching argument is set, stations on frozen or off layers are skipped. The method uses
        /// the members cadDoc, currDB, ed, CurrentMapScale and objList.
        /// </summary>
        int CheckStationsWithContours(bool skipFrozenLayers, bool skipOffLayers)
        {
            int totalfound = 0;
            #region find stations needing contour lines

            // The meter's limit is the number of selected stations, and it advances once per
            // station; it is stopped after the transaction ends, whether or not the selection
            // succeeded.
            ProgressMeter meter = new ProgressMeter();
            meter.Start("کنترل ایستگاههای موجود در نقشه");
            Classes.CAD_Additions cAD_Additions = new Classes.CAD_Additions();
            // The document lock covers the whole scan, including every radius selection made
            // inside the station loop.
            using (cadDoc.LockDocument())
            {

                using (Transaction trans = currDB.TransactionManager.StartTransaction())
                {
                    // Selects block references (INSERT) that sit on any of the three station
                    // layers.
                    TypedValue[] tvs_block = new TypedValue[8] { 
                        new TypedValue((int)DxfCode.Operator, "<and"), 
                        new TypedValue((int)DxfCode.Start, "INSERT"), 
                        new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.LayerName, "Basic_STATION"),
                        new TypedValue((int)DxfCode.LayerName, "Auxilary_STATION"),
                        new TypedValue((int)DxfCode.LayerName, "Main_STATION"),
                        new TypedValue((int)DxfCode.Operator, "or>"),
                        new TypedValue((int)DxfCode.Operator, "and>")
                    };

                    // Matches LWPOLYLINE or POLYLINE on either contour layer, but excludes any
                    // entity whose group-70 flags share a bit with 88 (8 | 16 | 64): 3D
                    // polylines, open or closed, 3D meshes and polyface meshes.
                    TypedValue[] tvs_feature = new TypedValue[18] { 
                        new TypedValue((int)DxfCode.Operator, "<and"), 
                        new TypedValue((int)DxfCode.Operator, "<and"), 
                        new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                        new TypedValue((int)DxfCode.Start, "POLYLINE"),
                        new TypedValue((int)DxfCode.Operator, "or>"),
                        new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Operator, "<not"),
                        new TypedValue(-4, "&"),
                        new TypedValue((int)DxfCode.Int16, 88),
                        new TypedValue((int)DxfCode.Operator, "not>"),
                        new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"),
                        new TypedValue((int)DxfCode.LayerName, "Minor_Contour_Line"),
                        new TypedValue((int)DxfCode.Operator, "or>"),
                        new TypedValue((int)DxfCode.Operator, "and>")
                    };

                    SelectionFilter filter = new SelectionFilter(tvs_block);
                    SelectionFilter filter1 = new SelectionFilter(tvs_feature);

                    // SelectAll searches the whole drawing; if the status is anything but OK, for
                    // instance when nothing matches, no rows are added and 0 is returned.
                    PromptSelectionResult acSSPrompt = ed.SelectAll(filter);

                    if (acSSPrompt.Status == PromptStatus.OK)
                    {
                        meter.SetLimit(acSSPrompt.Value.Count);
                        foreach (ObjectId acSSObj in acSSPrompt.Value.GetObjectIds())
                        {
                            meter.MeterProgress();
                            // DoEvents lets the meter repaint and keeps the UI responsive, and it
                            // also lets other UI events run while the transaction is still open.
                            System.Windows.Forms.Application.DoEvents();

                            // The block filter admits only INSERT entities, so each selected id is
                            // opened as a BlockReference.
                            BlockReference ent = (BlockReference)trans.GetObject(acSSObj, OpenMode.ForRead);
                            LayerTableRecord ltr = (LayerTableRecord)trans.GetObject(ent.LayerId, OpenMode.ForRead);
                            if (skipFrozenLayers && ltr.IsFrozen)
                            {
                                continue;
                            }
                            if (skipOffLayers && ltr.IsOff)
                            {
                                continue;
                            }

                            // scalefactor is the map scale divided by 1000. At a scale of 2000 it
                            // is 2, so the search stops before a radius of 200, the basic-station
                            // offset becomes 2.31 and the elevation tolerance becomes 0.3.
                            double scalefactor = CurrentMapScale / 1000;

                            // The search centre is the middle of the block's geometric extents,
                            // not its insertion point; distances to contours are later measured
                            // from ent.Position instead.
                            Point3d p3 = new Point3d((ent.GeometricExtents.MaxPoint.X + ent.GeometricExtents.MinPoint.X) / 2,
                                                       (ent.GeometricExtents.MaxPoint.Y + ent.GeometricExtents.MinPoint.Y) / 2,
                                                       (ent.GeometricExtents.MaxPoint.Z + ent.GeometricExtents.MinPoint.Z) / 2);

                            // The name test is case-insensitive because the name is lowered first.
                            // For this block the centre moves down by 1.155 units per scalefactor,
                            // which is 2.31 at scalefactor 2.
                            if (ent.Name.ToLower() == "telbevex_basic_station")
                            {
                                p3 = new Point3d((ent.GeometricExtents.MaxPoint.X + ent.GeometricExtents.MinPoint.X) / 2,
                                                       (ent.GeometricExtents.MaxPoint.Y + ent.GeometricExtents.MinPoint.Y) / 2 - scalefactor * 1.155,
                                                       (ent.GeometricExtents.MaxPoint.Z + ent.GeometricExtents.MinPoint.Z) / 2);
                            }
                            bool FoundContourFeature = false;

                            // The radius starts at 5 and grows in steps of 5, so scalefactor 2
                            // tries 5, 10, …, 195. At a map scale of 50 or less the limit is 5 or
                            // lower, no search runs, and the station is flagged 71.
                            for (double radius = 5; radius < 100 * scalefactor; radius += 5)
                            {
                                PromptSelectionResult acSSPrompt1 = cAD_Additions.SelectObjectsByRadius(p3, radius, filter1);

                                // A non-OK status or an empty selection moves on to the next
                                // radius. The first radius that finds any contour ends the search
                                // through the break below, whatever the elevation comparison
                                // gives.
                                if (acSSPrompt1.Status == PromptStatus.OK)
                                {
                                    if (acSSPrompt1.Value.Count < 1) continue;

                                    FoundContourFeature = true;

                                    // Holds one row per candidate contour, with its distance from
                                    // the station's insertion point and its elevation, so the
                                    // nearest one can be picked by sorting.
                                    DataTable dt1 = new DataTable();
                                    dt1.Columns.Add("dist", typeof(double));
                                    dt1.Columns.Add("elev", typeof(double));

                                    for (int i = 0; i < acSSPrompt1.Value.Count; i++)
                                    {
                                        ObjectId acSSObj1 = acSSPrompt1.Value.GetObjectIds()[i];
                                        Entity ent1 = (Entity)trans.GetObject(acSSObj1, OpenMode.ForRead);

                                        DataRow dr = dt1.NewRow();


                                        // Only lightweight polylines and 2D polylines are expected
                                        // here. A 2D polyline is copied into a temporary Polyline,
                                        // which is never added to the database, so that its
                                        // closest point and elevation can be read; it is disposed
                                        // once they are.
                                        if (ent1 is Polyline)
                                        {
                                            Polyline pline = (Polyline)ent1;
                                            // Passing false to GetClosestPointTo keeps the closest
                                            // point on the polyline itself rather than on an
                                            // extension of it.
                                            dr["dist"] = cAD_Additions.ReturnDistanceBetween(ent.Position, pline.GetClosestPointTo(ent.Position, false), false);
                                            dr["elev"] = pline.Elevation;

                                        }
                                        else
                                        {
                                            Polyline2d pline2 = (Polyline2d)ent1;
                                            Polyline pline1 = new Polyline();
                                            pline1.ConvertFrom(pline2, false);
                                            dr["dist"] = cAD_Additions.ReturnDistanceBetween(ent.Position, pline1.GetClosestPointTo(ent.Position, false), false);
                                            dr["elev"] = pline1.Elevation;
                                            pline1.Dispose();
                                        }
                                        dt1.Rows.Add(dr);
                                    }

                                    // The ascending sort puts the nearest contour first. rr1 has
                                    // at least one row here because the selection held at least
                                    // one entity.
                                    DataRow[] rr1 = dt1.Select("", "dist asc");

                                    // Flags type 72 when the nearest contour differs from the
                                    // station Z by more than 0.15 per scalefactor. At scalefactor
                                    // 2, a station at 100.40 beside a 100.00 contour differs by
                                    // 0.40, which exceeds 0.30 and is flagged; a station at 100.25
                                    // is not.
                                    if (Math.Abs((double)rr1[0]["elev"] - ent.Position.Z) > 0.15 * scalefactor)
                                    {
                                        DataRow dr1 = objList.NewRow();
                                        dr1["featuretype"] = "Station";
                                        dr1["featurelayer"] = ent.Layer;
                                        // The handle is stored as its numeric value, and the menu
                                        // handlers rebuild a Handle from it with Convert.ToInt64.
                                        dr1["featurehandle"] = ent.Handle.Value;
                                        dr1["flagtype"] = Classes.MyFlagTypes.GetItemByValue(72).Name;
                                        dr1["flagtypeid"] = 72;
                                        dr1["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(72).Category;
                                        objList.Rows.Add(dr1);

                                        totalfound++;
                                    }
                                    break;
                                }
                            }

                            // No contour was found within any radius tried, so the station is
                            // flagged type 71.
                            if (!FoundContourFeature)
                            {
                                DataRow dr1 = objList.NewRow();
                                dr1["featuretype"] = "Station";
                                dr1["featurelayer"] = ent.Layer;
                                dr1["featurehandle"] = ent.Handle.Value;
                                dr1["flagtype"] = Classes.MyFlagTypes.GetItemByValue(71).Name;
                                dr1["flagtypeid"] = 71;
                                dr1["flagcategory"] = Classes.MyFlagTypes.GetItemByValue(71).Category;
                                objList.Rows.Add(dr1);
                                totalfound++;
                            }
                        }
                    }
                }
            }
            meter.Stop();

            #endregion

            return totalfound;
        }

        /// <summary>
        /// Applies the fix that matches the clicked row's flag type and stores the fixer's result
        /// in the row's fixed column. A flag type with no case leaves the row unchanged, but the
        /// dropdown is still refreshed.
        /// </summary>
        private void toolStripMenuItem_fix_Click(object sender, EventArgs e)
        {
            Classes.CAD_Additions cAD_Additions = new Classes.CAD_Additions();

            // ACADPREFIX is a semicolon-separated list of support paths. Its first entry, with
            // trailing backslashes removed, is the folder where TELBEVEX.lin is looked for.
            string toolFolder = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            toolFolder = toolFolder.TrimEnd('\\');

            DataRowView drv = (DataRowView)contextMenuStrip1.Tag;
            // The (int) cast unboxes, so the flagtypeid column must hold Int32 values.
            int flagTypeID = (int)drv["flagtypeid"];

            string layerName;
            Classes.CustomCADLayer cADLayer;
            Classes.CustomEntity custEnt;
            Classes.CustomBlock cb, custBlock;
            DialogResult dResult;
            Handle handle;
            Classes.CustomContourLabel cct;
            switch (flagTypeID)
            {
                //color
                case 0:
                    layerName = drv["featurelayer"].ToString();

                    cADLayer = new Classes.CustomCADLayer(layerName);

                    drv.Row["fixed"] = cADLayer.MatchColorWithStandard(dataSet_standard.Tables["standard"], true);
                    break;
                //line
                case 3:
                    layerName = drv["featurelayer"].ToString();
                    cADLayer = new Classes.CustomCADLayer(layerName);
                    drv.Row["fixed"] = cADLayer.MatchLinetypeWithStandard(dataSet_standard.Tables["standard"], true);
                    break;
                //color
                case 4:
                    custEnt = new Classes.CustomEntity(Convert.ToInt64(drv["featurehandle"]));
                    drv.Row["fixed"] = custEnt.SetEntityColorToByLayer(true);
                    break;
                //line by layer
                case 6:
                    custEnt = new Classes.CustomEntity(Convert.ToInt64(drv["featurehandle"]));

                    drv.Row["fixed"] = custEnt.SetEntityLinetypeToByLayer(true);
                    break;
                //linetype scale
                case 16:
                    custEnt = new Classes.CustomEntity(Convert.ToInt64(drv["featurehandle"]));

                    drv.Row["fixed"] = custEnt.MatchEntityLinetypeScaleWith(this.CurrentMapScale, true);
                    break;

                //hatch scale
                case 79:
                    custEnt = new Classes.CustomEntity(Convert.ToInt64(drv["featurehandle"]));
                    drv.Row["fixed"] = custEnt.MatchHatchScaleWith(this.CurrentMapScale, true);
                    break;
                //block scale
                case 18:
                    cb = new Classes.CustomBlock(Convert.ToInt64(drv["featurehandle"]));
                    // The target block scale is the map scale divided by 1000, the same value the
                    // contour check uses as scalefactor.
                    drv.Row["fixed"] = cb.SetBlockScaleTo(this.CurrentMapScale / 1000, true);
                    break;
                case 81:
                    custBlock = new Classes.CustomBlock(Convert.ToInt64(drv["featurehandle"]));
                    drv.Row["fixed"] = custBlock.MatchBlockLayerWithStandard(dataSet_standard.Tables["standard"], true);
                    break;
                //layer
                case 21:
                // Each of these flag types is fixed by turning the feature's layer on. The screen
                // is then updated so the change shows at once.
                case 22:
                case 31:
                case 32:
                case 33:
                case 61:
                case 62:
                case 63:
                    layerName = drv["featurelayer"].ToString();
                    cADLayer = new Classes.CustomCADLayer(layerName);
                    drv.Row["fixed"] = cADLayer.TurnLayerOn();
                    ed.UpdateScreen();
                    break;
                //layer
                case 7:
                case 43:
                case 44:
                case 45:
                case 49:
                case 50:
                case 78:
                    // The layer is created only after a Yes answer; a No answer leaves fixed
                    // unchanged.
                    dResult = System.Windows.Forms.MessageBox.Show("لایه " + drv.Row["featurelayer"].ToString() + " مطابق استاندارد ایجاد شود؟ ",
                        "تأیید عملیات اصلاح", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);

                    if (dResult == DialogResult.Yes)
                    {
                        layerName = drv.Row["featurelayer"].ToString();
                        // The standard lookup strips one trailing "_T" or "_H" suffix, so
                        // "Road_T" and "Road_H" both look up "Road" while "PATH" stays "PATH".
                        // Single quotes are doubled because DataTable.Select expressions use them
                        // as string delimiters.
                        DataRow[] rr = dataSet_standard.Tables["standard"].Select("layer_dwg='" + System.Text.RegularExpressions.Regex.Replace(layerName, "_[TH]$", "").Replace("'", "''") + "'");

                        // If the standard table has no matching row, the handler returns early and
                        // skips UpdateFilterDropdownItems.
                        if (rr.Length == 0)
                        {
                            System.Windows.Forms.MessageBox.Show("لایه مورد نظر شناسایی نشد");
                            return;
                        }

                        // The standard row's linetype is loaded from TELBEVEX.lin before the layer
                        // is created, so the new layer can use it. The layer keeps the full name,
                        // suffix included, even though the lookup used the stripped name.
                        cAD_Additions.LoadLineTypeFromFile(rr[0]["style_dwg"].ToString(), toolFolder + "\\TELBEVEX.lin");
                        cAD_Additions.AddLayer(layerName, System.Convert.ToInt16(rr[0]["color_dwg"]), rr[0]["style_dwg"].ToString());
                        drv.Row["fixed"] = true;
                    }
                    break;
                //label at wrong angle
                case 29:
                    // Contour-label fixes turn the stored handle into an ObjectId in currDB;
                    // passing false to GetObjectId asks for an existing id without creating a new
                    // one.
                    handle = new Handle(Convert.ToInt64(drv.Row["featurehandle"]));
                    cct = new Classes.CustomContourLabel(currDB.GetObjectId(false, handle, 0));
                    drv.Row["fixed"] = cct.FixLabelOrientation();
                    break;
                //label with wrong value
                case 30:
                    handle = new Handle(Convert.ToInt64(drv.Row["featurehandle"]));
                    cct = new Classes.CustomContourLabel(currDB.GetObjectId(false, handle, 0));
                    drv.Row["fixed"] = cct.FixLabelElevationValue();
                    break;
            }
            UpdateFilterDropdownItems();

        }

        /// <summary>
        /// Marks the row as ignored and leaves the drawing untouched.
        /// </summary>
        private void toolStripMenuItem_ignore_Click(object sender, EventArgs e)
        {
            DataRowView drv = (DataRowView)contextMenuStrip1.Tag;
            drv.Row["ignored"] = true;
            UpdateFilterDropdownItems();
        }

        /// <summary>
        /// Zooms to the flagged entity and erases it only after the user confirms. A row with no
        /// handle returns before the zoom and before the dropdown refresh.
        /// </summary>
        private void toolStripMenuItem_remove_Click(object sender, EventArgs e)
        {
            DataRowView drv = (DataRowView)contextMenuStrip1.Tag;
            int flagTypeID = (int)drv["flagtypeid"];

            if (drv["featurehandle"] == DBNull.Value) return;
            Handle handle = new Handle(Convert.ToInt64(drv["featurehandle"]));
            ObjectId id = currDB.GetObjectId(false, handle, 0);

            Classes.CAD_Additions cad_Additions = new Classes.CAD_Additions();
            // The zoom comes before the prompt so the entity about to be erased is in view when
            // the question is asked.
            cad_Additions.ZoomToObject(id, true, 0.8);

            DialogResult dResult = System.Windows.Forms.MessageBox.Show("آیا از حذف عارضه اطمینان دارید؟",
                "تأیید حذف عارضه", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);

            if (dResult == DialogResult.Yes)
            {
                Classes.CAD_Additions cad = new Classes.CAD_Additions();
                cad.EraseObject(id);
                // removed is set only after a confirmed erase, but the dropdown is refreshed
                // either way.
                drv.Row["removed"] = true;
            }
            UpdateFilterDropdownItems();
        }



    }
}
