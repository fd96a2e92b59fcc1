/*
 * Implements the NCCDRAWSHEETS command, which covers a picked polyline boundary with a grid of
 * rectangular sheet outlines, keeps the cells the selection against a simplified form of that
 * boundary returns, and labels them in reading order. Layer, colour and linetype come from the
 * single "Sheet" row of the standard table, and sheet size follows the current map scale. Sheets
 * already selected by crossing the picked boundary can be erased together with their labels;
 * otherwise numbering may continue after the highest existing label. The grid is drawn, pruned and
 * labelled in three transactions run in that order, linked by a table of handles so that only
 * cells drawn in this run are erased or labelled.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Filter;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using CyroRio.Properties;
using CyroRio.Classes;
using ConcaveBoundaryExample;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;
using NetTopologySuite.Densify;
using NetTopologySuite.Index.Quadtree;
using NetTopologySuite.Operation.Linemerge;

namespace CyroRio
{
    public partial class MyCommands
    {
        /// <summary>
        /// Command entry point; all work happens inline, calling the CAD_Additions helpers for
        /// selection, drawing and setup.
        /// </summary>
        [CommandMethod("NCCDRAWSHEETS")]
        public void NCCDRAWSHEETS()
        {
            // Receives a copy of the picked boundary's geometry, either cloned or converted from
            // an old-style 2D polyline, for the crossing selection of existing sheets.
            Polyline boundary = new Polyline();

            // ACADPREFIX holds a semicolon-separated list of support folders; only the first is
            // kept, and its trailing backslash is trimmed so appending "\\TELBEVEX.lin" later
            // gives a single separator.
            string root = AcAp.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            root = root.TrimEnd('\\');

            CAD_Additions cadAdd = new CAD_Additions();

            // Exactly one "Sheet" row must exist; with none or several the command returns
            // silently, before any prompt.
            DataRow[] layerSettings = tmpDS.Tables["standard"].Select("English_Name='Sheet'");
            if (layerSettings.Length != 1)
            {
                return;
            }
            TypedValue[] acTypValAr = new TypedValue[14];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 1);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<or"), 2);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 3);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "POLYLINE"), 4);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "or>"), 5);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 6);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<not"), 7);
            acTypValAr.SetValue(
              new TypedValue((int)DxfCode.Color, 8),
              8
            );
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "not>"), 9);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 10);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 11);
            acTypValAr.SetValue(
              new TypedValue((int)DxfCode.LayerName, "Boundary_Limit"),
              12
            );
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 13);

            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

            // Asks the user to pick the area to be sheeted; only polylines are accepted, and other
            // picks get the reject message.
            PromptEntityOptions Pr_opt = new PromptEntityOptions("\nلطفاً محدوده مورد نظر را انتخاب کنید:");
            Pr_opt.SetRejectMessage("محدوده غیر مجاز.");
            // Restrict the prompt to polylines only
            Pr_opt.AddAllowedClass(typeof(Polyline), true);
            Pr_opt.AddAllowedClass(typeof(Polyline2d), true);

            // Use the selection options defined above and ask user to 
            // select an entity
            PromptEntityResult Pr_Result = ed.GetEntity(Pr_opt);
            //if the prompt status is not ok, no boundary was selected
            if (Pr_Result.Status != PromptStatus.OK)
            {
                DialogResult selectboundResult = MessageBox.Show("محدوده ای شناسایی نشد.", "پیام سیستم",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.RtlReading);
            }
            else
            {
                using (Transaction tran = currDB.TransactionManager.StartTransaction())
                {
                    Entity ent = (Entity)tran.GetObject(Pr_Result.ObjectId, OpenMode.ForRead);
                    // Both polyline kinds are accepted. Either is read into a copy used only for
                    // its geometry, which stays readable once this transaction ends; an old-style
                    // 2D polyline is converted into a lightweight one.
                    if (ent is Polyline)
                    {
                        boundary = (Polyline)ent.Clone();
                    }
                    if (ent is Polyline2d)
                    {
                        Polyline2d poly2d = (Polyline2d)ent;
                        boundary.ConvertFrom(poly2d, false);
                    }
                }
                // Zooms to the picked boundary before the selections that use it.
                cadAdd.ZoomToObject(Pr_Result.ObjectId, false, 0.5);

                // The settings row supplies the sheet colour, the layer for outlines (labels go on
                // the same name plus "_T") and the linetype name.
                int sheetColor = Convert.ToInt16(layerSettings[0]["color_dwg"]);
                string sheetLayer = layerSettings[0]["layer_dwg"].ToString();
                string sheetStyle = layerSettings[0]["style_dwg"].ToString();

                // Filter for sheet outlines: a lightweight or old-style polyline, whose colour is
                // not 8, on the sheet layer. The same filter is rebuilt for the pruning and
                // labelling steps.
                acTypValAr = new TypedValue[14];
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 0);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 1);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<or"), 2);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 3);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "POLYLINE"), 4);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "or>"), 5);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 6);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<not"), 7);
                acTypValAr.SetValue(
                  new TypedValue((int)DxfCode.Color, 8),
                  8
                );
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "not>"), 9);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 10);
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 11);
                acTypValAr.SetValue(
                  new TypedValue((int)DxfCode.LayerName, sheetLayer),
                  12
                );
                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 13);

                acSelFtr = new SelectionFilter(acTypValAr);
                // Offset added to label numbers; it is only set on the path where no existing
                // sheets cross the boundary, so after erasing, numbering restarts at A001.
                int sheetMaxNumber = 0;
                // Existing sheet outlines returned by the crossing selection against the picked
                // boundary decide which path runs: confirm and erase them, or count existing
                // labels.
                PromptSelectionResult selres = cadAdd.SelectObjectsByCrossingPolyline(boundary, acSelFtr);
                //if the prompt status is ok, objects were selected
                if (selres.Status == PromptStatus.OK)
                {
                    DialogResult askResult = MessageBox.Show("شیت بندی موجود در محدوده انتخابی، پاک خواهد شد. آیا ادامه می دهید؟", "پیام سیستم",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.RtlReading);

                    // Any answer but Yes ends the command before anything is erased or drawn.
                    if (askResult != DialogResult.Yes)
                    {
                        return;
                    }

                    using (caddoc.LockDocument())
                    {
                        using (Transaction tran = currDB.TransactionManager.StartTransaction())
                        {
                            // Iterate through the objects collected, erasing each
                            foreach (ObjectId id in selres.Value.GetObjectIds())
                            {
                                // Each old sheet is opened for write, and the TEXT entities on the
                                // label layer that the selection by its own outline returns are
                                // erased first, then the outline itself.
                                Entity sheetToDel = (Entity)tran.GetObject(id, OpenMode.ForWrite);
                                acTypValAr = new TypedValue[4];
                                acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 0);
                                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 1);
                                acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, sheetLayer + "_T"),2);
                                acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 3);

                                acSelFtr = new SelectionFilter(acTypValAr);
                                // The helper overload is chosen by the runtime type, since the
                                // filter admits both polyline kinds.
                                PromptSelectionResult selres_txt = sheetToDel is Polyline2d ? cadAdd.SelectObjectsByPolyline((Polyline2d)sheetToDel, acSelFtr) : cadAdd.SelectObjectsByPolyline((Polyline)sheetToDel, acSelFtr);
                                if (selres_txt.Status == PromptStatus.OK)
                                {
                                    foreach (ObjectId id_txt in selres_txt.Value.GetObjectIds())
                                    {
                                        Entity txtToDel = (Entity)tran.GetObject(id_txt, OpenMode.ForWrite);
                                        txtToDel.Erase();
                                    }
                                }
                                sheetToDel.Erase();
                            }
                            tran.Commit();
                        }
                    }
                }
                else
                {
                    // This transaction only reads labels and is never committed, so nothing it
                    // opens is changed.
                    using (Transaction tran2 = currDB.TransactionManager.StartTransaction())
                    {
                        acTypValAr = new TypedValue[4];
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 0);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 1);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, sheetLayer + "_T"), 2);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 3);

                        acSelFtr = new SelectionFilter(acTypValAr);
                        selres = ed.SelectAll(acSelFtr);
                        if (selres.Status == PromptStatus.OK)
                        {
                            foreach (ObjectId id_txt in selres.Value.GetObjectIds())
                            {
                                DBText sheetTxt = (DBText)tran2.GetObject(id_txt, OpenMode.ForRead); 
                                // The first character of each label is dropped and the rest parsed
                                // as a number, e.g. "A045" gives 45; the largest value across all
                                // labels in the drawing becomes the offset.
                                int sheetNum = Convert.ToInt16(sheetTxt.TextString.Substring(1, sheetTxt.TextString.Length - 1));
                                if (sheetNum > sheetMaxNumber)
                                {
                                    sheetMaxNumber = sheetNum;
                                }
                            }
                            // Shown only when at least one label was found; answering No resets
                            // the offset so numbering starts again at 1.
                            DialogResult askResult = MessageBox.Show("آخرین شماره شیت موجود برابر " + sheetMaxNumber.ToString() + " است. \r\nآیا تمایل دارید شماره گذاری شیت ها از شماره بعدی ادامه داده شود؟", "پیام سیستم",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.RtlReading);
                            if (askResult != DialogResult.Yes)
                            {
                                sheetMaxNumber = 0;
                            }
                        }
                    }
                }


                // Loads the linetype named by style_dwg from TELBEVEX.lin in the first support
                // folder; the same name is passed to both AddLayer calls below.
                ObjectId linetypeid = cadAdd.LoadLineTypeFromFile(sheetStyle, root + "\\TELBEVEX.lin");

                // Outlines and labels get separate layers; the "_T" suffix is what the TEXT
                // filters above and the labelling below rely on.
                cadAdd.AddLayer(sheetLayer, sheetColor, sheetStyle);
                cadAdd.AddLayer(sheetLayer + "_T", sheetColor, sheetStyle);

                // Text style later passed to InsertText for every sheet label.
                ObjectId telbevex_sheettextstyleID = cadAdd.AddNewTextStyle("Telbevex_SheetName", "ITALICT.shx");

                // Map scale is expressed per thousand, so a scale of 500 gives 0.5 and sheets of
                // 400 by 300 drawing units; at 1000 they are 800 by 600.
                double scale = Settings.Default.CurrentMapScale / 1000d;
                double sheetWidht = 800 * scale;
                double sheetHeight = 600 * scale;
                // Holds the handle value, as a string, of every outline drawn in this run; pruning
                // and labelling skip any sheet-layer polyline not listed here, so older sheets are
                // neither erased nor renumbered.
                System.Data.DataTable sheetTable = new System.Data.DataTable();
                sheetTable.Columns.Add("plid", typeof(string));

                using (caddoc.LockDocument())
                {
                    using (Transaction tran = currDB.TransactionManager.StartTransaction())
                    {
                        // The picked entity is reopened for its extents and elevation; an
                        // old-style 2D polyline is converted into a new lightweight one.
                        Entity ent = (Entity)tran.GetObject(Pr_Result.ObjectId, OpenMode.ForRead);

                        Polyline poly = new Polyline();
                        if (ent is Polyline)
                        {
                            poly = (Polyline)ent;
                        }
                        else
                        {
                            Polyline2d poly2d = (Polyline2d)ent;
                            poly.ConvertFrom(poly2d, false);
                        }

                        Extents3d ext = poly.GeometricExtents;
                        // The 999999 bounds act only as ceilings; rows and columns end through the
                        // breaks below once the boundary's extents are covered.
                        for (int i = 0; i < 999999; i++)
                        {
                            for (int j = 0; j < 999999; j++)
                            {
                                Point2dCollection points = new Point2dCollection();
                                // The grid origin snaps outward to multiples of 100 × scale:
                                // minimum X is floored, maximum Y is ceiled, columns step right by
                                // the sheet width and rows step down by the sheet height. At scale
                                // 1, minX 1234 and maxY 5678 give an origin of (1200, 5700).
                                Point2d point = new Point2d((scale * 100) * Math.Floor(ext.MinPoint.X / (scale * 100)) + j * sheetWidht, (scale * 100) * Math.Ceiling(ext.MaxPoint.Y / (scale * 100)) - i * sheetHeight);

                                points.Add(point);
                                points.Add(new Point2d(point.X + sheetWidht, point.Y));
                                points.Add(new Point2d(point.X + sheetWidht, point.Y - sheetHeight));
                                points.Add(new Point2d(point.X, point.Y - sheetHeight));
                                // Each cell is drawn as four corners clockwise from the top-left,
                                // then closed and raised to the boundary's elevation so it lies in
                                // the same plane.
                                ObjectId sheetId = cadAdd.Draw2DPolyline(points, sheetLayer, 256, true);
                                Polyline sheetPline = (Polyline)tran.GetObject(sheetId, OpenMode.ForWrite);
                                sheetPline.Closed = true;
                                sheetPline.Elevation = poly.Elevation;
                                DataRow row = sheetTable.NewRow();
                                // The new outline's handle is recorded so the later steps can
                                // recognise it.
                                row["plid"] = sheetId.Handle.Value.ToString();
                                sheetTable.Rows.Add(row);
                                // Stops the row once the next cell's left edge would pass maximum
                                // X. With origin 1200, width 800 and maxX 2900, cells start at
                                // 1200, 2000 and 2800, and the check 3600 > 2900 ends the row
                                // after the third.
                                if ((scale * 100) * Math.Floor(ext.MinPoint.X / (scale * 100)) + (j + 1) * sheetWidht > ext.MaxPoint.X)
                                    break;
                            }
                            // Same test vertically: rows stop once the next row's top edge would
                            // fall below minimum Y.
                            if ((scale * 100) * Math.Ceiling(ext.MaxPoint.Y / (scale * 100)) - (i + 1) * sheetHeight < ext.MinPoint.Y)
                                break;
                        }
                        // Commits the full rectangular grid before pruning, so the selections in
                        // the next transaction can find the new outlines.
                        tran.Commit();
                    }
                    using (Transaction tran2 = currDB.TransactionManager.StartTransaction())
                    {
                        Entity ent = (Entity)tran2.GetObject(Pr_Result.ObjectId, OpenMode.ForRead);
                        Polyline limit = new Polyline();
                        if (ent is Polyline)
                        {
                            limit = (Polyline)ent;
                        }
                        else
                        {
                            Polyline2d poly2d = (Polyline2d)ent;
                            limit.ConvertFrom(poly2d, false);
                        }

                        ConcaveBoundaryCommand newCon = new ConcaveBoundaryCommand();
                        // The boundary is reduced through the NTS helper with one seventh of its
                        // vertex count, using integer division, so 70 vertices pass 10.
                        limit = newCon.SimplifyPolylineNTS(limit, limit.NumberOfVertices/7);

                        acTypValAr = new TypedValue[14];
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 0);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 1);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<or"), 2);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 3);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "POLYLINE"), 4);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "or>"), 5);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 6);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<not"), 7);
                        acTypValAr.SetValue(
                          new TypedValue((int)DxfCode.Color, 8),
                          8
                        );
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "not>"), 9);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 10);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 11);
                        acTypValAr.SetValue(
                          new TypedValue((int)DxfCode.LayerName, sheetLayer),
                          12
                        );
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 13);

                        SelectionFilter acSelFtr1 = new SelectionFilter(acTypValAr);

                        // All sheet outlines in the drawing, and those the crossing selection
                        // returns for the simplified boundary; a grid cell missing from the second
                        // set is erased.
                        PromptSelectionResult allResult = ed.SelectAll(acSelFtr1);
                        PromptSelectionResult limitResult = cadAdd.SelectObjectsByCrossingPolyline(limit, acSelFtr1);

                        // If either selection fails, the command returns here; the grid committed
                        // above stays, unpruned and unlabelled.
                        if (allResult.Status != PromptStatus.OK || limitResult.Status != PromptStatus.OK)
                        {
                            return;
                        }
                        foreach (ObjectId id in allResult.Value.GetObjectIds())
                        {
                            // Outlines not drawn in this run are skipped, whether or not they
                            // touch the boundary.
                            DataRow[] tmpSheetRow = sheetTable.Select("plid='" + id.Handle.Value.ToString() + "'");
                            if (tmpSheetRow.Length == 0)
                            {
                                continue;
                            }
                            // Membership is tested against the crossing result's ids with LINQ
                            // Contains.
                            if (!(limitResult.Value.GetObjectIds().Contains(id)))
                            {
                                Entity del = (Entity)tran2.GetObject(id, OpenMode.ForWrite);
                                del.Erase();
                            }
                        }
                        // Commits the erasures so the final SelectAll sees only the kept sheets.
                        tran2.Commit();
                    }
                    using (Transaction tran3 = currDB.TransactionManager.StartTransaction())
                    {
                        acTypValAr = new TypedValue[14];
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 0);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 1);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<or"), 2);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 3);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "POLYLINE"), 4);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "or>"), 5);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<and"), 6);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<not"), 7);
                        acTypValAr.SetValue(
                          new TypedValue((int)DxfCode.Color, 8),
                          8
                        );
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "not>"), 9);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 10);
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 11);
                        acTypValAr.SetValue(
                          new TypedValue((int)DxfCode.LayerName, sheetLayer),
                          12
                        );
                        acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "and>"), 13);

                        SelectionFilter acSelFtr1 = new SelectionFilter(acTypValAr);
                        PromptSelectionResult selres2 = ed.SelectAll(acSelFtr1);
                        //if the prompt status is ok, objects were selected
                        if (selres2.Status != PromptStatus.OK)
                        {
                            // No sheet outlines left means nothing to label.
                            return;
                        }

                        // One row per kept sheet: its id and the centre of its extents; the name
                        // column is never filled.
                        System.Data.DataTable sheetpoints = new System.Data.DataTable();
                        sheetpoints.Columns.Add("id", typeof(ObjectId));
                        sheetpoints.Columns.Add("x", typeof(double));
                        sheetpoints.Columns.Add("y", typeof(double));
                        sheetpoints.Columns.Add("name", typeof(string));

                        foreach (ObjectId id in selres2.Value.GetObjectIds())
                        {
                            Entity sheetEnt = (Entity)tran3.GetObject(id, OpenMode.ForRead);
                            DataRow[] tmpSheetRow = sheetTable.Select("plid='" + id.Handle.Value.ToString() + "'");
                            if (tmpSheetRow.Length==0)
                            {
                                continue;
                            }
                            DataRow row = sheetpoints.NewRow();
                            row["id"] = id;
                            // The centre is the midpoint of the outline's extents. The "Y" key
                            // reaches the "y" column because DataTable column lookup ignores case
                            // when no other name differs only by case.
                            row["x"] = (sheetEnt.GeometricExtents.MaxPoint.X + sheetEnt.GeometricExtents.MinPoint.X) / 2;
                            row["Y"] = (sheetEnt.GeometricExtents.MaxPoint.Y + sheetEnt.GeometricExtents.MinPoint.Y) / 2;
                            sheetpoints.Rows.Add(row);
                        }
                        DataView dv = new DataView(sheetpoints);
                        // Sorting by descending y, then ascending x orders sheets row by row from
                        // the top-left, matching the order the grid was drawn.
                        dv.Sort = "y desc , x asc";
                        sheetpoints = dv.ToTable();
                        for (int i = 0; i < sheetpoints.Rows.Count; i++)
                        {
                            double x = (double)sheetpoints.Rows[i]["x"];
                            double y = (double)sheetpoints.Rows[i]["y"];

                            // Labels read "A" plus a three-digit number continuing from the
                            // offset, e.g. an offset of 12 makes the first new label A013. Each
                            // label is centred on its sheet, 60 × scale high, on the "_T" layer
                            // with colour 256 (ByLayer).
                            cadAdd.InsertText(string.Format("A{0:000}",i+1+sheetMaxNumber), new Point3d(x, y, 0), 60 * scale, 0,
                                sheetLayer + "_T", 256, AttachmentPoint.MiddleCenter, telbevex_sheettextstyleID);
                        }
                        // Commits the labels; the outlines were already committed by the earlier
                        // transactions.
                        tran3.Commit();
                    }
                }
            }
        }
    }
}
