/*
 * Runs four drawing checks for the palette. Each one locks cadDoc, walks entities or layer records
 * inside a single transaction, adds one row to objList for each problem it finds, and returns how
 * many rows it added. Layer names, block names, colours and linetypes are compared with the
 * "standard" table of dataSet_standard. Each row records the feature type, layer, handle and a
 * flag whose name and category come from MyFlagTypes by numeric id. The contour check instead
 * intersects polylines on the layers listed in the OtherFeaturesList setting with polylines on the
 * two contour layers, and draws a circle at each crossing. Every check starts a ProgressMeter with
 * a caption, sets its limit from a selection or layer count, and stops it before returning.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using CyroRio.Classes;
using CyroRio.Properties;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace CyroRio.UI
{
    public partial class MyControlPalette : UserControl
    {
        /// <summary>
        /// Counts feature/contour pairs that cross, not crossing points. A feature that cuts one
        /// contour three times adds one row and three circles. Rows carry the handle, type and
        /// layer of the feature, not of the contour. The meter limit is set again for each listed
        /// layer, so the bar restarts with every layer's selection.
        /// </summary>
        private int CheckContoursIntersectionsWithOtherFeatures()
        {
            int flaggedObjects = 0;

            CAD_Additions cadAdditions = new CAD_Additions();

            // Zooms to the drawing extents first because SelectCrossingWindow below only finds
            // objects inside the current view. Without this, features or contours lying off screen
            // would be missed.
            cadAdditions.ZoomExtents();
 
            ProgressMeter pm = new ProgressMeter();

            pm.Start("کنترل تقاطع منحنی های میزان");

            // Starts empty and is replaced only after a successful selection. A failed selection
            // skips its layer, so ids from an earlier layer are never checked twice.
            ObjectId[] obIds = new ObjectId[] { };

            using (cadDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    // One layer name per line of the setting. CR and LF both act as separators and
                    // blank lines are dropped, so Windows and Unix line endings give the same
                    // list. An empty setting gives no passes, and the method returns 0.
                    string[] layerNames = CyroRio.Properties.Settings.Default.OtherFeaturesList.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string layerName in layerNames)
                    {
                        // Contour filter: LWPOLYLINE or POLYLINE, excluding those whose DXF group
                        // 70 has bit 8, 16 or 64 set (3D polylines and meshes), on either contour
                        // layer. It does not depend on layerName and is the same on every pass. The
                        // casts below expect only Polyline and Polyline2d objects to get through.
                        TypedValue[] acTypValAr1 = new TypedValue[18];
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 0);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 1);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "<or"), 2);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 3);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "POLYLINE"), 4);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "or>"), 5);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 6);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "<not"), 7);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "&"), 8);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Int16, 88), 9);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "not>"), 10);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 11);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 12);

                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "<or"), 13);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"), 14);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.LayerName, "Minor_Contour_Line"), 15);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "or>"), 16);
                        acTypValAr1.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 17);

                        SelectionFilter acSelFtr1 = new SelectionFilter(acTypValAr1);

                        // Same shape as the contour filter, but matching the layer named by layerName.
                        // Both layer slots hold layerName, so the <or> has one real choice.
                        TypedValue[] acTypValAr2 = new TypedValue[18];
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 0);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 1);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "<or"), 2);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 3);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Start, "POLYLINE"), 4);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "or>"), 5);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 6);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "<not"), 7);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "&"), 8);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Int16, 88), 9);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "not>"), 10);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 11);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 12);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "<or"), 13);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.LayerName, layerName), 14);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.LayerName, layerName), 15);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "or>"), 16);
                        acTypValAr2.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 17);

                        SelectionFilter acSelFtr2 = new SelectionFilter(acTypValAr2);
                        // Collects the feature polylines on this layer. Any status other than OK,
                        // including an empty result, moves on to the next layer.
                        PromptSelectionResult selectionRes = ed.SelectAll(acSelFtr2);

                        if (selectionRes.Status == PromptStatus.OK)
                        {
                            obIds = selectionRes.Value.GetObjectIds();
                            pm.SetLimit(selectionRes.Value.Count);
                        }
                        else continue;

                        for (int i = 0; i < obIds.Length; i++)
                        {
                            System.Threading.Thread.Sleep(1);  // You don't need to call this unless you really have to refresh the graphics.
                            pm.MeterProgress();
                            // Lets the palette and the meter repaint while the loop runs.
                            System.Windows.Forms.Application.DoEvents();

                            // A Polyline2d is copied into a new in-memory Polyline through
                            // ConvertFrom with false, so the drawing object is not replaced. An
                            // LWPOLYLINE entity is used directly.
                            Polyline pitem = new Polyline();
                            Entity entitem = (Entity)tr.GetObject(obIds[i], OpenMode.ForRead);
                            if (entitem.GetType().Name.ToLower().Equals("polyline2d"))
                            {
                                Polyline2d pyl = (Polyline2d)entitem;
                                pitem.ConvertFrom(pyl, false);
                            }
                            else
                            {
                                pitem = (Polyline)entitem;
                            }

                            //Flag محل عبور رودخانه از منحنی میزان
                            PromptSelectionResult res;
                            // Contours crossing the feature's bounding box are only candidates.
                            // IntersectWith below decides whether they really cross the feature.
                            res = ed.SelectCrossingWindow(pitem.GeometricExtents.MinPoint, pitem.GeometricExtents.MaxPoint, acSelFtr1);

                            if (res.Status != PromptStatus.OK) continue;

                            foreach (ObjectId obId in res.Value.GetObjectIds())
                            {
                                Point3dCollection ptCol = new Point3dCollection();

                                Polyline pitem2 = new Polyline();
                                // Opened for write because the contour's Elevation is changed for
                                // the test. For a Polyline2d, the change lands on the in-memory
                                // copy instead.
                                Entity entitem2 = (Entity)tr.GetObject(obId, OpenMode.ForWrite);
                                if (entitem2.GetType().Name.ToLower().Equals("polyline2d"))
                                {
                                    Polyline2d pyl = (Polyline2d)entitem2;
                                    pitem2.ConvertFrom(pyl, false);
                                }
                                else
                                {
                                    pitem2 = (Polyline)entitem2;
                                }

                                // Two flat polylines at different elevations never meet in 3D, so
                                // the contour is moved to the feature's elevation for the test.
                                // elev keeps the real value, which is written back on both exits
                                // from this iteration before the transaction commits.
                                double elev = pitem2.Elevation;
                                //بسبب ارتفاع خط رودخانه و منحنهای میزان لازم است که ارتفاع رودخانه 0 شود تا این کنترل انجام شود
                                pitem2.Elevation = pitem.Elevation;

                                //کنترل عبور رودخانه از منحنی میزان
                                pitem.IntersectWith(pitem2, Intersect.OnBothOperands,ptCol, IntPtr.Zero, IntPtr.Zero);

                                // Removes near-duplicate points. Each point closer than 0.05
                                // drawing units to the point before it is removed, and p steps
                                // back so the next point is compared with the same kept point. For
                                // A, then B at 0.02 from A, then C at 3 from A: B is removed, and
                                // C is compared with A and kept. Only neighbours in collection
                                // order are compared.
                                for (int p = 1; p < ptCol.Count; p++)
                                {
                                    double distance = cadAdditions.ReturnDistanceBetween(ptCol[p], ptCol[p - 1], false);

                                    //حذف نقاطی که فاصله نزدیک به هم دارند
                                    //اگر فاصله دو نقطه برخورد رودخانه و منحنی میزان کمتر از 5 سانتیمتر باشد یعنی یکی است
                                    if (distance < 0.05)
                                    {
                                        ptCol.RemoveAt(p);
                                        p--;
                                    }
                                }

                                // No crossing: restores the contour's elevation and goes on to the
                                // next contour without adding a row.
                                if (ptCol.Count == 0)
                                {
                                    pitem2.Elevation = elev;
                                    continue;
                                }

                                DataRow dr1 = objList.NewRow();
                                // Takes the type name without its namespace, such as "Polyline" or
                                // "Polyline2d", from the drawing entity rather than from the
                                // converted copy.
                                string[] tmps = entitem.GetType().ToString().Split('.');
                                string tmp = tmps[tmps.Length - 1];
                                dr1["featuretype"] = tmp;
                                dr1["featurelayer"] = entitem.Layer;
                                dr1["featurehandle"] = entitem.Handle.Value;
                                dr1["flagtype"] = MyFlagTypes.GetItemByValue(76).Name;
                                dr1["flagtypeid"] = 76;
                                dr1["flagcategory"] = MyFlagTypes.GetItemByValue(76).Category;
                                objList.Rows.Add(dr1);

                                flaggedObjects++;

                                // Marks each remaining crossing point in the drawing through
                                // CAD_Additions.DrawCircle, after the row for the pair has been
                                // added.
                                foreach (Point3d pt in ptCol)
                                {
                                    cadAdditions.DrawCircle(pt, 5, "0", 1);
                                }

                                // Puts the real elevation back before the next contour, as the
                                // no-crossing path does above.
                                pitem2.Elevation = elev;
                            }

                        }

                    }

                    // Commits the transaction in which contours were opened for write. Every
                    // elevation has been restored by this point, so the contours keep their
                    // original values.
                    tr.Commit();
                }

            }
            pm.Stop();
            return flaggedObjects;
        }

        /// <summary>
        /// Checks every block reference by its Name. An unknown name gives flag 17. A known name
        /// can add flag 81 for a layer other than layer_dwg and flag 18 for a scale other than the
        /// map scale, so one block can add up to two rows. Frozen or off layers are skipped only
        /// when the matching argument is true. Nothing is written, so the transaction is disposed
        /// without a commit.
        /// </summary>
        private int CheckBlocks(bool skipFrozenLayers, bool skipOffLayers)
        {
            int flaggedObjects = 0;
            ProgressMeter pm = new ProgressMeter();

            pm.Start("کنترل نمادها با استاندارد");

            CAD_Additions ca = new CAD_Additions();

            using (cadDoc.LockDocument())
            {

                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    // Matches block references (DXF INSERT) anywhere in the drawing.
                    TypedValue[] acTypValAr = new TypedValue[1];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                    SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

                    PromptSelectionResult selectionRes = ed.SelectAll(acSelFtr);

                    // A failed or empty selection ends the check with zero flags. The meter is
                    // stopped here because this return bypasses the stop at the end.
                    if (selectionRes.Status != PromptStatus.OK) { pm.Stop(); return 0; }

                    pm.SetLimit(selectionRes.Value.Count);

                    foreach (ObjectId obId in selectionRes.Value.GetObjectIds())
                    {
                        pm.MeterProgress();
                        BlockReference br = (BlockReference)tr.GetObject(obId, OpenMode.ForRead);
                        string brName = br.Name;
                        // Reads the layer record of the block itself, used only for the frozen and
                        // off skips.
                        LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(br.LayerId, OpenMode.ForRead);

                        //روشن و خاموش بودن لایه ها
                        if ((skipFrozenLayers && ltr.IsFrozen) || (skipOffLayers && ltr.IsOff)) continue;

                        // Looks for an exact Block_Name match. Quotes in the name are doubled so
                        // the Select expression stays valid; for example, A'1 becomes 'A''1'.
                        DataRow[] row = dataSet_standard.Tables["standard"].Select("Block_Name='" + brName.Replace("'", "''") + "'");
                        if (row.Length == 0)
                        {
                            DataRow dr1 = objList.NewRow();
                            dr1["featuretype"] = "Block";
                            dr1["featurelayer"] = br.Layer;
                            dr1["featurehandle"] = br.Handle.Value;
                            dr1["flagtype"] = MyFlagTypes.GetItemByValue(17).Name;
                            dr1["flagtypeid"] = 17;
                            dr1["flagcategory"] = MyFlagTypes.GetItemByValue(17).Category;
                            objList.Rows.Add(dr1);

                            flaggedObjects++;
                        }
                        else
                        {
                            // If the table lists the block more than once, only the first matching
                            // row is used. The layer comparison ignores case.
                            string standardLayer = row[0]["layer_dwg"].ToString();
                            if (!br.Layer.ToUpper().Equals(standardLayer.ToUpper()))
                            {
                                DataRow dr2 = objList.NewRow();
                                dr2["featuretype"] = "Block";
                                dr2["featurelayer"] = br.Layer;
                                dr2["featurehandle"] = br.Handle.Value;
                                dr2["flagtype"] = MyFlagTypes.GetItemByValue(81).Name;
                                dr2["flagtypeid"] = 81;
                                dr2["flagcategory"] = MyFlagTypes.GetItemByValue(81).Category;
                                objList.Rows.Add(dr2);

                                flaggedObjects++;
                            }

                            // The expected insert scale is the map scale divided by 1000, so 25000
                            // gives 25. X and Y are rounded to three decimals before the exact
                            // comparison, so 24.9996 passes and 24.999 is flagged. Z is not
                            // checked.
                            double scale = CurrentMapScale / 1000;

                            if (Math.Round(br.ScaleFactors.X, 3) != scale || Math.Round(br.ScaleFactors.Y, 3) != scale)
                            {
                                DataRow dr3 = objList.NewRow();
                                dr3["featuretype"] = "Block";
                                dr3["featurelayer"] = br.Layer;
                                dr3["featurehandle"] = br.Handle.Value;
                                dr3["flagtype"] = MyFlagTypes.GetItemByValue(18).Name;
                                dr3["flagtypeid"] = 18;
                                dr3["flagcategory"] = MyFlagTypes.GetItemByValue(18).Category;
                                objList.Rows.Add(dr3);

                                flaggedObjects++;
                            }
                        }
                    }
                }
            }

            pm.Stop();
            return flaggedObjects;

        }


        /// <summary>
        /// Checks layer records, not entities. A layer whose normalised name is missing from the
        /// table gets ft_layer_not_in_standard and no further checks. A listed layer can get flag 0
        /// for a wrong colour and flag 3 for a linetype outside the allowed list, so one layer can
        /// add up to two rows.
        /// </summary>
        private int CheckLayersWithStandard(bool skipFrozenLayers, bool skipOffLayers)
        {
            int flaggedObjects = 0;

            ProgressMeter pm = new ProgressMeter();

            pm.Start("کنترل لایه ها با استاندارد");

            this.Refresh();

            CAD_Additions ca = new CAD_Additions();

            int cnt = 0;

            using (cadDoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl = (LayerTable)tr.GetObject(currDB.LayerTableId, OpenMode.ForRead);

                    // A first pass counts the layers so the meter has its limit before the
                    // checking pass starts.
                    foreach (ObjectId acObjId in acLyrTbl)
                    {
                        cnt++;
                    }

                    pm.SetLimit(cnt);

                    // Step through each Layer table record
                    foreach (ObjectId acObjId in acLyrTbl)
                    {
                        pm.MeterProgress();
                        System.Windows.Forms.Application.DoEvents();

                        LayerTableRecord acLyrTblRec = (LayerTableRecord)tr.GetObject(acObjId, OpenMode.ForRead);

                        //روشن و خاموش بودن لایه ها
                        if (skipFrozenLayers && acLyrTblRec.IsFrozen)
                        {
                            continue;
                        }

                        //روشن و خاموش بودن لایه ها
                        if (skipOffLayers && acLyrTblRec.IsOff)
                        {
                            continue;
                        }


                        //نام لایه های کتابخانه عوارض شامل حروف بزرگ و کوچک انگلیسی
                        //، عدد، زیرخط و نقطه است
                        //و همچنین ممکن است که لایه متناظر در اتوکد خاموش باشد و با _off علامتگذاری شده باشند
                        //ولی این مورد در این مرحله باید بررسی شود
                        if (acLyrTblRec.Name == "0") continue;

                        // The lookup name drops one trailing "_T" or "_H", then every "_off"
                        // (case-sensitive). "Road_T", "Road_H" and "Road_off_T" all become "Road".
                        // "Road_T_off" becomes "Road_T" because the suffix is removed before the
                        // replace, and a name such as "PATH" stays "PATH".
                        System.Data.DataRow[] row = dataSet_standard.Tables["standard"].Select("Layer_DWG='" + System.Text.RegularExpressions.Regex.Replace(acLyrTblRec.Name, "_[TH]$", "").Replace("_off", "").Replace("'", "''") + "'");

                        if (row.Length == 0)
                        {
                            DataRow dr1 = objList.NewRow();
                            dr1["featuretype"] = "Layer";
                            dr1["featurelayer"] = acLyrTblRec.Name;
                            dr1["featurehandle"] = acLyrTblRec.Handle.Value;
                            dr1["flagtype"] = MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_layer_not_in_standard).Name;
                            dr1["flagtypeid"] = (int)MyFlagTypes.FlagTypeIDs.ft_layer_not_in_standard;
                            dr1["flagcategory"] = MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_layer_not_in_standard).Category;
                            objList.Rows.Add(dr1);

                            flaggedObjects++;
                        }
                        else
                        {
                            //تطبیق مشخصات لایه های استاندارد با آنچه در اتوکد تعریف شده
                            if (acLyrTblRec.Name.ToLower().EndsWith("_t"))
                            {
                                // The name ends in _t in any letter case. Major contour and sheet
                                // text layers must match the table colour, and every other _t
                                // layer must use colour index 7. The suffix strip in the lookup is
                                // case-sensitive, so "Road_t" is looked up as "Road_t", while this
                                // test still treats it as a text layer.
                                if (acLyrTblRec.Name.ToLower().Contains("major_contour"))
                                {
                                    // Color_DWG must hold a whole number that fits Int16.
                                    // Convert.ToInt16 throws for text or DBNull, and the exception
                                    // ends the whole check.
                                    if (acLyrTblRec.Color != Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, Convert.ToInt16(row[0]["Color_DWG"])))
                                    {
                                        DataRow dr2 = objList.NewRow();
                                        dr2["featuretype"] = "Layer";
                                        dr2["featurelayer"] = acLyrTblRec.Name;
                                        dr2["featurehandle"] = acLyrTblRec.Handle.Value;
                                        dr2["flagtype"] = MyFlagTypes.GetItemByValue(0).Name;
                                        dr2["flagtypeid"] = 0;
                                        dr2["flagcategory"] = MyFlagTypes.GetItemByValue(0).Category;
                                        objList.Rows.Add(dr2);

                                        flaggedObjects++;
                                    }
                                }
                                else if (acLyrTblRec.Name.ToLower() == "sheet_t")
                                {

                                    if (acLyrTblRec.Color != Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, Convert.ToInt16(row[0]["Color_DWG"])))
                                    {
                                        DataRow dr2 = objList.NewRow();
                                        dr2["featuretype"] = "Layer";
                                        dr2["featurelayer"] = acLyrTblRec.Name;
                                        dr2["featurehandle"] = acLyrTblRec.Handle.Value;
                                        dr2["flagtype"] = MyFlagTypes.GetItemByValue(0).Name;
                                        dr2["flagtypeid"] = 0;
                                        dr2["flagcategory"] = MyFlagTypes.GetItemByValue(0).Category;
                                        objList.Rows.Add(dr2);

                                        flaggedObjects++;
                                    }
                                }
                                else
                                {
                                    // Uses the fixed index 7 for other text layers, whatever
                                    // Color_DWG holds. For example, "Road_T" must be colour 7 even
                                    // if the "Road" row names another colour.
                                    if (acLyrTblRec.Color != Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, 7))
                                    {
                                        DataRow dr2 = objList.NewRow();
                                        dr2["featuretype"] = "Layer";
                                        dr2["featurelayer"] = acLyrTblRec.Name;
                                        dr2["featurehandle"] = acLyrTblRec.Handle.Value;
                                        dr2["flagtype"] = MyFlagTypes.GetItemByValue(0).Name;
                                        dr2["flagtypeid"] = 0;
                                        dr2["flagcategory"] = MyFlagTypes.GetItemByValue(0).Category;
                                        objList.Rows.Add(dr2);

                                        flaggedObjects++;
                                    }

                                }

                            }
                            else
                            {
                                // Layers not ending in _t, including _H layers, must match the
                                // table colour.
                                if (acLyrTblRec.Color != Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, Convert.ToInt16(row[0]["Color_DWG"])))
                                {
                                    DataRow dr2 = objList.NewRow();
                                    dr2["featuretype"] = "Layer";
                                    dr2["featurelayer"] = acLyrTblRec.Name;
                                    dr2["featurehandle"] = acLyrTblRec.Handle.Value;
                                    dr2["flagtype"] = MyFlagTypes.GetItemByValue(0).Name;
                                    dr2["flagtypeid"] = 0;
                                    dr2["flagcategory"] = MyFlagTypes.GetItemByValue(0).Category;
                                    objList.Rows.Add(dr2);

                                    flaggedObjects++;
                                }
                            }

                            // Check the linetype of the current layer against the standard DataSet
                            string[] styles = row[0]["style_dwg"].ToString().ToLower().Split(',');
                            // style_dwg is a lowercased, comma-separated list. The layer's
                            // linetype passes if its name or its ASCII description equals an entry
                            // exactly. Entries are not trimmed, so "continuous, dashed" matches
                            // "continuous" but not "dashed".
                            LinetypeTable acLineTbl = (LinetypeTable)tr.GetObject(currDB.LinetypeTableId, OpenMode.ForRead);
                            LinetypeTableRecord acLineTblRec = (LinetypeTableRecord)tr.GetObject(acLyrTblRec.LinetypeObjectId, OpenMode.ForRead);

                            if (!styles.Contains(acLineTblRec.Name.ToLower()) && !styles.Contains(acLineTblRec.AsciiDescription.ToLower()))
                            {
                                DataRow dr2 = objList.NewRow();
                                dr2["featuretype"] = "Layer";
                                dr2["featurelayer"] = acLyrTblRec.Name;
                                dr2["featurehandle"] = acLyrTblRec.Handle.Value;
                                dr2["flagtype"] = MyFlagTypes.GetItemByValue(3).Name;
                                dr2["flagtypeid"] = 3;
                                dr2["flagcategory"] = MyFlagTypes.GetItemByValue(3).Category;
                                objList.Rows.Add(dr2);

                                flaggedObjects++;
                            }
                        }
                    }
                }
            }
            pm.Stop();
            return flaggedObjects;

        }

        /// <summary>
        /// Checks every entity except block references against the table row for its layer. Flag 4
        /// marks a colour that is neither ByLayer nor the table colour. Flag 6 marks an explicit
        /// linetype outside style_dwg. Each check runs only while its flag type is enabled, and an
        /// entity whose layer has no row gets neither check, so one entity can add up to two rows.
        /// </summary>
        private int CheckFeaturesWithStandardLayers(bool skipFrozenLayers, bool skipOffLayers)
        {
            int flaggedObjects = 0;

            ProgressMeter pm = new ProgressMeter();

            pm.Start("کنترل عوارض با استاندارد");

            // Selects everything but INSERT, because block references are checked by CheckBlocks.
            SelectionFilter acSelFtr = new SelectionFilter(new[]{    new TypedValue((int)DxfCode.Operator, "<not"),
                                                                     new TypedValue((int)DxfCode.Start, "INSERT"),
                                                                     new TypedValue((int)DxfCode.Operator, "not>")});

            using (cadDoc.LockDocument())
            {
                // The selection runs inside the document lock but before the transaction starts. A
                // failed or empty selection stops the meter and returns 0.
                PromptSelectionResult selectionRes = ed.SelectAll(acSelFtr);
                if(selectionRes.Status != PromptStatus.OK) { pm.Stop(); return 0; }
                pm.SetLimit(selectionRes.Value.Count);

                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl = (LayerTable)tr.GetObject(currDB.LayerTableId, OpenMode.ForRead);

                    foreach (ObjectId obId in selectionRes.Value.GetObjectIds())
                    {
                        pm.MeterProgress();
                        System.Windows.Forms.Application.DoEvents();
                        Entity entity = (Entity)tr.GetObject(obId, OpenMode.ForRead);
                        string layer = entity.Layer;
                        string[] typs = entity.GetType().ToString().Split('.');
                        string typ = typs[typs.Length - 1];
                        // Finds the layer record by name through the layer table. It is used for
                        // the frozen and off skips and as the layer name on linetype rows.
                        LayerTableRecord acLyrTblRec = (LayerTableRecord)tr.GetObject(acLyrTbl[layer], OpenMode.ForRead);

                        //روشن و خاموش بودن لایه ها
                        if (skipFrozenLayers && acLyrTblRec.IsFrozen)
                        {
                            continue;
                        }

                        //روشن و خاموش بودن لایه ها
                        if (skipOffLayers && acLyrTblRec.IsOff)
                        {
                            continue;
                        }

                        //برای هاشور و متن باید پسوند لایه مربوطه حذف شود
                        if (entity.GetType().Equals(typeof(Hatch)))
                        {
                            // Uses an exact type test: only a Hatch loses a trailing _H, and only
                            // a DBText a trailing _T. So "Road_H" is looked up as "Road" for a
                            // hatch but as "Road_H" for a line. Unlike CheckLayersWithStandard,
                            // "_off" is not removed, so an entity on "Road_off" finds no row and
                            // skips both checks.
                            layer = System.Text.RegularExpressions.Regex.Replace(layer, "_H$", "");
                        }

                        if (entity.GetType().Equals(typeof(DBText)))
                            layer = System.Text.RegularExpressions.Regex.Replace(layer, "_T$", "");

                        System.Data.DataRow[] row = dataSet_standard.Tables["standard"].Select("Layer_DWG='" + layer.Replace("'", "''") + "'");

                        // flagTypes must hold a row with value 4, and one with value 6 for the
                        // linetype check. If Select returns none, indexing [0] throws. The colour
                        // passes when it is ByLayer (index 256) or equals the table colour;
                        // anything else is flagged.
                        if (Convert.ToBoolean(flagTypes.Select("value=4")[0]["enabled"]) && row.Length > 0)
                        {
                            //اگر عارضه ای قلمش از لایه استاندارد نباشد اشتباه است
                            if (entity.Color != Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, 256) && entity.Color != Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.None, Convert.ToInt16(row[0]["Color_DWG"])))
                            {
                                // Entities on the DIRECTION layer, in any letter case, are exempt
                                // from the colour flag.
                                if (entity.Layer.ToUpper() != "DIRECTION")
                                {
                                    DataRow dr1 = objList.NewRow();
                                    // featurelayer keeps the real layer name, not the stripped
                                    // lookup name.
                                    dr1["featuretype"] = typ;
                                    dr1["featurelayer"] = entity.Layer;
                                    dr1["featurehandle"] = entity.Handle.Value;
                                    dr1["flagtype"] = MyFlagTypes.GetItemByValue(4).Name;
                                    dr1["flagtypeid"] = 4;
                                    dr1["flagcategory"] = MyFlagTypes.GetItemByValue(4).Category;
                                    objList.Rows.Add(dr1);

                                    flaggedObjects++;
                                }
                            }
                        }

                        //تیپ پاد
                        if (Convert.ToBoolean(flagTypes.Select("value=6")[0]["enabled"]) && row.Length > 0 && typ != "Hatch" && typ != "DBText")
                        {
                            // Check the linetype of the current layer against the standad dataset
                            string[] allowedLinetypes = row[0]["style_dwg"].ToString().ToLower().Split(',');
                            // "ByLayer" is matched case-sensitively, and style_dwg is split on
                            // commas as in CheckLayersWithStandard, so any listed linetype passes.
                            if (entity.Linetype != "ByLayer" && !allowedLinetypes.Contains(entity.Linetype.ToLower()))
                            {
                                DataRow dr1 = objList.NewRow();
                                dr1["featuretype"] = typ;
                                dr1["featurelayer"] = acLyrTblRec.Name;
                                dr1["featurehandle"] = entity.Handle.Value;
                                dr1["flagtype"] = MyFlagTypes.GetItemByValue(6).Name;
                                dr1["flagtypeid"] = 6;
                                dr1["flagcategory"] = MyFlagTypes.GetItemByValue(6).Category;
                                objList.Rows.Add(dr1);

                                flaggedObjects++;
                            }
                        }
                    }
                }
            }
            pm.Stop();
            return flaggedObjects;

        }
    }
}
