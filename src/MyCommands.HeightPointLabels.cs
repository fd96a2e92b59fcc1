/*
 * Three AutoCAD commands work with spot-height labels. NCCCONVERTHEIGHTPOINTS reads every POINT on
 * layer Spot_Height and writes a text label of its elevation on layer Spot_Text. It takes the
 * layer's colour and linetype from the Spot_Text row of the "standard" table in tmpDS.
 * NCCDECREASEHEIGHTPOINTS and NCCDECREASEHEIGHTPOINTS2 thin out crowded labels: each asks for a
 * density factor, turns it into an enlargement of a label's extent, and moves labels lying near a
 * kept one onto layer Spot_Text_off rather than erasing them. The first thinning command tests
 * neighbours with on-screen crossing selections and one transaction per label, while the second
 * compares stored extents in a DataTable and writes every layer change in one transaction.
 */
using System;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CyroRio.Classes;
using System.Windows.Forms;
using CyroRio.Properties;
using System.Threading;
using Autodesk.AutoCAD.Colors;

namespace CyroRio
{
    public partial class MyCommands
    {
        [CommandMethod("NCCCONVERTHEIGHTPOINTS")]
        public void NCCCONVERTHEIGHTPOINTS()
        {
            // The first entry of ACADPREFIX, the ';'-separated support path list, is taken without
            // its trailing backslash as the folder that holds TELBEVEX.lin.
            string Project_Path = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            Project_Path = Project_Path.TrimEnd('\\');

            CAD_Additions cAD_Additions = new CAD_Additions();
            // Label style and colour come from the "standard" row whose Layer_DWG is Spot_Text; if
            // there is no such row, rw[0] throws IndexOutOfRangeException.
            DataRow[] rw = tmpDS.Tables["standard"].Select("Layer_DWG='Spot_Text'");
            string Spot_Style=rw[0]["style_dwg"].ToString();
                // Only the text before the first comma, semicolon, quote, dot, slash or space is
                // kept as the linetype name, e.g. "DASHED,2" gives "DASHED".
                Spot_Style = Spot_Style.Split(',' , ';' , '\'' , '.' , '/' , ' ')[0];
            ObjectId LT = cAD_Additions.LoadLineTypeFromFile(Spot_Style, Project_Path + "\\TELBEVEX.lin");
            // The layer gets the table's colour and the linetype just loaded, so labels inserted
            // below with colour 256 (ByLayer) take both from the layer.
            cAD_Additions.AddLayer("Spot_Text", Convert.ToInt16(rw[0]["Color_DWG"]), Spot_Style);
            cAD_Additions.ZoomToLayer("Spot_Height");
                ProgressMeter pm= new ProgressMeter();
                ObjectId textstyle = cAD_Additions.AddNewTextStyle("Telbevex_Spot_Text" , "romans.shx");
            // scale1 is the map scale in thousands, e.g. 2000 gives 2; label size and offsets
            // below grow in proportion to it.
            double scale1 = Settings.Default.CurrentMapScale / 1000;

            // The document is locked before the transaction opens, because the command writes
            // entities into currDB.
            using (caddoc.LockDocument())
            {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    LayerTable acLyrTbl = (LayerTable)tr.GetObject(currDB.LayerTableId, OpenMode.ForRead);
                    // The layer is tested inside the transaction, so this early return disposes
                    // the transaction without committing it.
                    if (!acLyrTbl.Has("Spot_Height"))
                    {
                        MessageBox.Show("لایه Spot_Height وجود ندارد!\r\nدوباره تلاش کنید.", "پیام سیستم", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                        return;
                    }
                   // The filter requires both entity type POINT and layer Spot_Height, and
                   // SelectAll applies it to the whole drawing.
                   TypedValue[] typedValue=new TypedValue[4];
                    typedValue[0] = new TypedValue((int)DxfCode.Start, "POINT");
                    typedValue[1] = new TypedValue((int)DxfCode.Operator, "<and");
                    typedValue[2] = new TypedValue((int)DxfCode.LayerName, "Spot_Height");
                    typedValue[3] = new TypedValue((int)DxfCode.Operator, "and>");
                    SelectionFilter fltr = new SelectionFilter(typedValue);
                    PromptSelectionResult res = ed.SelectAll(fltr);
                    
                    // SelectAll gives a non-OK status when nothing matches, and that case is
                    // reported to the user here.
                    if (res.Status != PromptStatus.OK)
                    {
                        MessageBox.Show("هیچ نقطه ای در لایه Spot_Height وجود ندارد!\r\nدوباره تلاش کنید.", "پیام سیستم", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                        return;
                    }


                    // The meter is sized to the point count and advanced once per point; DoEvents
                    // lets Windows process pending messages so the meter keeps redrawing during
                    // the loop.
                    pm.SetLimit(res.Value.Count);
                    pm.Start("در حال تبدیل نقاط به متن نقطه ارتفاعی");

                    foreach (ObjectId pointId in res.Value.GetObjectIds())
                    {
                        pm.MeterProgress();
                        System.Windows.Forms.Application.DoEvents();



                        DBPoint dBPoint = (DBPoint)tr.GetObject(pointId, OpenMode.ForRead);
                        double x = dBPoint.Position.X;
                        double y = dBPoint.Position.Y;
                        double z = dBPoint.Position.Z;


                        // Label height is 1.5 drawing units per thousand of map scale, e.g. 3 at
                        // scale 2000.
                        double textsize = 1.5 * scale1;
                        string decimalSep = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToString();
                        // Math.Abs drops the sign, which is added back below; the format forces
                        // six integer digits (5.2 gives "000005.20") and uses the current culture,
                        // so that culture's decimal separator is replaced by "." before the split.
                        string heightString = string.Format("{0:000000.00}", Math.Abs(z)).Replace(decimalSep, ".");
                        
                        // Splitting on '/' as well as '.' still divides the whole and fractional
                        // parts if a slash remains in the string.
                        string[] heightParts = heightString.Split(new char[] { '.', '/' }, StringSplitOptions.RemoveEmptyEntries);
                        // Only the last two digits of the whole part are kept. For example, z =
                        // 1234.567 formats as "001234.57", heightParts[0] is "001234",
                        // Substring(4, 2) is "34", and the label reads "34.57". A height of 5 keeps
                        // its leading zero and becomes "05.00".
                        string intPart = heightParts[0].Substring(4, 2);
                        // The text is placed about 2.14 label heights left of the point and 0.38
                        // heights below it; NCCDECREASEHEIGHTPOINTS adds the same 2.14285714
                        // factor back when probing from a label's position.
                        Point3d insertPoint = new Point3d(x - 2.14285714 * textsize, y - 0.38094953 * textsize, z);
                        // For a negative height a minus sign is prefixed and the text moves a
                        // further 1.856463154 × scale1 to the left, e.g. z = -12.3 gives "-12.30"
                        // shifted by that extra step.
                        if (z < 0)
                        {
                            intPart = "-" + intPart;
                            insertPoint = new Point3d(x - 2.14285714 * textsize - (1.856463154*scale1), y - 0.38094953 * textsize, z);
                        }

                        // heightParts[1] holds the two fraction digits, already rounded by the
                        // format string.
                        string fracPart = heightParts[1];

                        heightString = intPart + "." + fracPart;


                        // Colour 256 is ByLayer, and the attachment is BottomLeft, so insertPoint
                        // is the lower-left corner of the label.
                        cAD_Additions.InsertText(heightString , insertPoint , textsize,0, "Spot_Text", 256, AttachmentPoint.BottomLeft, textstyle);
                    }
                    pm.Stop();
                    // The commit comes after the meter stops; both early returns above leave this
                    // transaction uncommitted.
                    tr.Commit();

                }
            }
        }

        [CommandMethod("NCCDECREASEHEIGHTPOINTS")]
        public void NCCDECREASEHEIGHTPOINTS()
        {
            string Project_Path = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            Project_Path = Project_Path.TrimEnd('\\');

            CAD_Additions cAD_Additions = new CAD_Additions();

            double scale1 = Properties.Settings.Default.CurrentMapScale / 1000;

            ProgressMeter pm = new ProgressMeter();

            using (caddoc.LockDocument())
            {
                CAD_Additions cAD = new CAD_Additions();
                // The view is moved to the labels before anything is selected.
                cAD.ZoomToLayer("Spot_Text");
                DataRow[] rw = tmpDS.Tables["standard"].Select("Layer_DWG='Spot_Text'");
                string Spot_Style = rw[0]["style_dwg"].ToString();
                Spot_Style = Spot_Style.Split(',' , ';' , '\'' , '.' , '/' , ' ')[0];
                ObjectId LT = cAD_Additions.LoadLineTypeFromFile(Spot_Style, Project_Path + "\\TELBEVEX.lin");
                // Labels that are thinned out are moved to Spot_Text_off, colour 6, with the same
                // linetype as Spot_Text; they are never erased.
                cAD_Additions.AddLayer("Spot_Text_off" , 6 , Spot_Style); 
                TypedValue[] typedValue1 = new TypedValue[4];
                // filter1 matches TEXT on Spot_Text; it drives both the full selection and each
                // neighbour search.
                typedValue1[0] = new TypedValue((int)DxfCode.Operator, "<and");
                typedValue1[1] = new TypedValue((int)DxfCode.Start, "TEXT");
                typedValue1[2] = new TypedValue((int)DxfCode.LayerName, "Spot_Text");
                typedValue1[3] = new TypedValue((int)DxfCode.Operator, "and>");
                var filter1 = new SelectionFilter(typedValue1);

                TypedValue[] typedValue2 = new TypedValue[4];
                typedValue2[0] = new TypedValue((int)DxfCode.Operator, "<and");
                typedValue2[1] = new TypedValue((int)DxfCode.Start, "POINT");
                typedValue2[2] = new TypedValue((int)DxfCode.LayerName, "Spot_Height");
                typedValue2[3] = new TypedValue((int)DxfCode.Operator, "and>");
                var filter2 = new SelectionFilter(typedValue2);

                TypedValue[] typedValue3 = new TypedValue[3];
                // filter3 matches any entity that is not a POINT, text included.
                typedValue3[0] = new TypedValue((int)DxfCode.Operator, "<not");
                typedValue3[1] = new TypedValue((int)DxfCode.Start, "POINT");
                typedValue3[2] = new TypedValue((int)DxfCode.Operator, "not>");
                var filter3 = new SelectionFilter(typedValue3);

                // Only labels that are on Spot_Text at this moment are candidates for thinning.
                PromptSelectionResult sel = ed.SelectAll(filter1);

                if (sel.Status != PromptStatus.OK)
                {
                    MessageBox.Show("عوارض معتبری یافت نشد." , "پیام سیستم" , MessageBoxButtons.OK , MessageBoxIcon.Warning ,
                        MessageBoxDefaultButton.Button1 , MessageBoxOptions.RightAlign);
                   return;
                }

                pm.SetLimit(sel.Value.Count);

                double failpercent = 1;

                double tolerance = 0;

                // Pressing Enter accepts the default of 1; zero is allowed by the prompt but is
                // raised to 1 by the clamp below.
                PromptDoubleOptions pdo = new PromptDoubleOptions("\nلطفاً ضریب کاهش تراکم را وارد کنید (بین 1 تا 100) (مقدار پیشفرض:1)");
                pdo.AllowNegative = false;
                pdo.AllowNone = true;
                pdo.AllowZero = true;
                pdo.DefaultValue = 1;
                pdo.UseDefaultValue = true;
                var pdr = ed.GetDouble(pdo);
                if (pdr.Status == PromptStatus.OK)
                {
                    if (pdr.Value < 1)
                    {
                        tolerance = 1;
                    }
                    else if(pdr.Value > 100)
                    {
                        tolerance = 100;
                    }
                    else
                    {
                        tolerance = pdr.Value;
                    }

                    // A factor f in 1..100 becomes tolerance = (f − 1) × 100, so 1 gives 0, 2
                    // gives 100 and 100 gives 9900.
                    tolerance = (tolerance - 1) * 10000 / 100;

                }
                else
                {
                    // Any status other than OK, such as a cancel, ends the command before any
                    // label is moved.
                    ed.WriteMessage("\nمقدار وارد شده معتبر نمی باشد.");
                    return;
                }

                pm.Start("در حال پردازش نقاط ارتفاعی");

                // Ordering by a fresh Guid for each id shuffles the labels, so which of two nearby
                // labels survives does not follow drawing order.
                var selids = sel.Value.GetObjectIds().OrderBy(x => Guid.NewGuid())
                                        .ToArray();

                
                foreach (var id in selids)
                {
                    pm.MeterProgress();
                    System.Windows.Forms.Application.DoEvents();
                    // Each label gets its own transaction, committed at the end of its iteration,
                    // so layer moves made for earlier labels are seen by later selections.
                    using (Transaction tr = currDB.TransactionManager.StartTransaction())
                    {
                        var item = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        // Labels moved off in earlier iterations are skipped; this continue
                        // disposes a transaction that has only read.
                        if(item.Layer.ToLower().Contains("spot_text_off") || item.Layer.ToLower().Contains("spot_height_off"))
                        {
                            continue;
                        }
                        var xtntz = item.Bounds.Value;
                        // Crossing-window selection only finds what lies in the current view, so
                        // the view is moved to the label before selecting around it.
                        cAD_Additions.ZoomToObject(id , false);
                        double w = xtntz.MaxPoint.X - xtntz.MinPoint.X;
                        double h = xtntz.MaxPoint.Y - xtntz.MinPoint.Y;
                        // The window grows on each side by tolerance/200 of the label's width and
                        // height, so its total size is (1 + tolerance/100) times the label; e.g.
                        // factor 3 gives tolerance 200, and a label 10 wide is searched 30 wide.
                        var result2 = ed.SelectCrossingWindow(new Point3d(xtntz.MaxPoint.X + (tolerance / 200) * w, xtntz.MaxPoint.Y + (tolerance / 200) * h, xtntz.MaxPoint.Z),
                            new Point3d(xtntz.MinPoint.X - (tolerance / 200) * w, xtntz.MinPoint.Y - (tolerance / 200) * h, xtntz.MinPoint.Z), filter1);
                        if (result2.Status == PromptStatus.OK)
                        {

                            foreach (var item2 in result2.Value.GetObjectIds())
                            {
                                // The label itself always crosses its own window and is never
                                // moved by this test.
                                if (!item2.Equals(item.ObjectId))
                                {
                                    DBText txt = (DBText)tr.GetObject(item2, OpenMode.ForWrite);
                                    var txt_xtnztz = txt.Bounds.Value;
                                    // po lies 2.14285714 heights right of and 0.0476162 heights
                                    // above the neighbour's position; a square of side 0.01 ×
                                    // scale1 centred on po is then tested for non-point entities.
                                    Point3d po = new Point3d(txt.Position.X + (2.14285714) * txt.Height, txt.Position.Y + (0.0476162) * txt.Height, txt.Position.Z);
                                    var result3 = ed.SelectCrossingWindow(new Point3d(po.X - 0.005 * scale1, po.Y - 0.005 * scale1, po.Z),
                                        new Point3d(po.X + 0.005 * scale1, po.Y + 0.005 * scale1, po.Z), filter3);
                                    // If anything other than a point crosses that square, the
                                    // neighbour keeps its layer; it is moved to Spot_Text_off only
                                    // when nothing does.
                                    if (result3.Status == PromptStatus.OK)
                                    {
                                        continue;
                                    }
                                    txt.Layer = "Spot_Text_off";
                               }
                            }

                        }
                        tr.Commit();

                    }
                    // Redrawing after each label lets the user see the moves while the loop runs.
                    ed.UpdateScreen();
                }

                pm.Stop();
                // The view is returned to the whole drawing, because the loop leaves it zoomed on
                // the last label.
                cAD_Additions.ZoomExtents();
            }


        }

        [CommandMethod("NCCDECREASEHEIGHTPOINTS2")]
        public void NCCDECREASEHEIGHTPOINTS2()
        {
            // tmpDT holds one row per label: its id, its X and Y extent, and a visible flag that
            // the pairwise pass clears.
            DataTable tmpDT = new DataTable();
            tmpDT.Columns.Add("id", typeof(ObjectId));
            tmpDT.Columns.Add("minx", typeof(double));
            tmpDT.Columns.Add("miny", typeof(double));
            tmpDT.Columns.Add("maxx", typeof(double));
            tmpDT.Columns.Add("maxy", typeof(double));
            tmpDT.Columns.Add("visible", typeof(bool));

            double tolerance = 0;

            string Project_Path = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            Project_Path = Project_Path.TrimEnd('\\');

            CAD_Additions cAD_Additions = new CAD_Additions();

            double scale1 = Properties.Settings.Default.CurrentMapScale / 1000;

            ProgressMeter pm = new ProgressMeter();

            using (caddoc.LockDocument())
            {
                CAD_Additions cAD = new CAD_Additions();
                cAD.ZoomToLayer("Spot_Text");
                DataRow[] rw = tmpDS.Tables["standard"].Select("Layer_DWG='Spot_Text'");
                string Spot_Style = rw[0]["style_dwg"].ToString();
                Spot_Style = Spot_Style.Split(',', ';', '\'', '.', '/', ' ')[0];
                ObjectId LT = cAD_Additions.LoadLineTypeFromFile(Spot_Style, Project_Path + "\\TELBEVEX.lin");
                cAD_Additions.AddLayer("Spot_Text_off", 6, Spot_Style);
                TypedValue[] typedValue1 = new TypedValue[4];
                typedValue1[0] = new TypedValue((int)DxfCode.Operator, "<and");
                typedValue1[1] = new TypedValue((int)DxfCode.Start, "TEXT");
                typedValue1[2] = new TypedValue((int)DxfCode.LayerName, "Spot_Text");
                typedValue1[3] = new TypedValue((int)DxfCode.Operator, "and>");
                var filter1 = new SelectionFilter(typedValue1);

                TypedValue[] typedValue2 = new TypedValue[4];
                typedValue2[0] = new TypedValue((int)DxfCode.Operator, "<and");
                typedValue2[1] = new TypedValue((int)DxfCode.Start, "POINT");
                typedValue2[2] = new TypedValue((int)DxfCode.LayerName, "Spot_Height");
                typedValue2[3] = new TypedValue((int)DxfCode.Operator, "and>");
                var filter2 = new SelectionFilter(typedValue2);

                TypedValue[] typedValue3 = new TypedValue[3];
                typedValue3[0] = new TypedValue((int)DxfCode.Operator, "<not");
                typedValue3[1] = new TypedValue((int)DxfCode.Start, "POINT");
                typedValue3[2] = new TypedValue((int)DxfCode.Operator, "not>");
                var filter3 = new SelectionFilter(typedValue3);

                PromptSelectionResult sel = ed.SelectAll(filter1);

                if (sel.Status != PromptStatus.OK)
                {
                    MessageBox.Show("عوارض معتبری یافت نشد.", "پیام سیستم", MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                    return;
                }

                pm.SetLimit(sel.Value.Count);

                double failpercent = 1;

                tolerance = 0;

                PromptDoubleOptions pdo = new PromptDoubleOptions("\nلطفاً ضریب کاهش تراکم را وارد کنید (بین 1 تا 100) (مقدار پیشفرض:1)");
                pdo.AllowNegative = false;
                pdo.AllowNone = true;
                pdo.AllowZero = true;
                pdo.DefaultValue = 1;
                pdo.UseDefaultValue = true;
                var pdr = ed.GetDouble(pdo);
                if (pdr.Status == PromptStatus.OK)
                {
                    if (pdr.Value < 1)
                    {
                        tolerance = 1;
                    }
                    else if (pdr.Value > 100)
                    {
                        tolerance = 100;
                    }
                    else
                    {
                        tolerance = pdr.Value;
                    }

                    // This is the same clamp and conversion as in NCCDECREASEHEIGHTPOINTS, so
                    // tolerance runs from 0 to 9900.
                    tolerance = (tolerance - 1) * 10000 / 100;

                }
                else
                {
                    ed.WriteMessage("\nمقدار وارد شده معتبر نمی باشد.");
                    return;
                }

                pm.Start("در حال پردازش نقاط ارتفاعی");

                tmpDT.Rows.Clear();

                // This pass only reads extents and never commits its per-id transactions; labels
                // already on an _off layer get no row, so they can neither hide another label nor
                // be hidden.
                foreach (ObjectId id in sel.Value.GetObjectIds())
                {
                    pm.MeterProgress();
                    System.Windows.Forms.Application.DoEvents();

                    using (Transaction tr = currDB.TransactionManager.StartTransaction())
                    {
                        Entity txt = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        if (txt.Layer.ToLower().Contains("spot_text_off") || txt.Layer.ToLower().Contains("spot_height_off"))
                        {
                            continue;
                        }

                        DataRow row = tmpDT.NewRow();
                        row["id"] = id;
                        row["minx"] = txt.Bounds.Value.MinPoint.X;
                        row["miny"] = txt.Bounds.Value.MinPoint.Y;
                        row["maxx"] = txt.Bounds.Value.MaxPoint.X;
                        row["maxy"] = txt.Bounds.Value.MaxPoint.Y;
                        row["visible"] = true;
                        tmpDT.Rows.Add(row);
                    }
                    ed.UpdateScreen();
                }

                // Rows are sorted by minx and then reordered by random Guid keys, which replaces
                // the minx order, so the pass below visits labels in random order.
                var sorted = tmpDT.Select("", "minx asc");
                var rows = sorted.OrderBy(x => Guid.NewGuid())
                                        .ToArray();

                // Each still-visible row hides later visible rows that meet its enlarged box; a
                // hidden row is skipped both as keeper and as candidate, so a hidden label never
                // hides another.
                for (int i = 0; i < rows.Length; i++)
                {
                    var row1 = rows[i];
                    if (!(bool)row1["visible"])
                    {
                        continue;
                    }

                    // The enlarged box keeps the centre of the first label and grows only its
                    // width and height.
                    double firstx = ((double)row1["minx"] + (double)row1["maxx"]) / 2;
                    double firsty = ((double)row1["miny"] + (double)row1["maxy"]) / 2;
                    // The enlarged box is the extent times 1 + tolerance/100, as in
                    // NCCDECREASEHEIGHTPOINTS: a factor of 1 gives the text's own size, and 2
                    // gives twice its size.
                    double firstnewWidth = ((double)row1["maxx"] - (double)row1["minx"]) * (1 + tolerance / 100);
                    double firstnewHeight = ((double)row1["maxy"] - (double)row1["miny"]) * (1 + tolerance / 100);
                    double firstnewMinx = firstx - (firstnewWidth / 2);
                    double firstnewMinY = firsty - (firstnewHeight / 2);
                    double firstnewMaxx = firstx + (firstnewWidth / 2);
                    double firstnewMaxY = firsty + (firstnewHeight / 2);

                    for (int j = i + 1; j < rows.Length; j++)
                    {
                        var row2 = rows[j];
                        if (!(bool)row2["visible"])
                        {
                            continue;
                        }

                        double secondx = ((double)row2["minx"] + (double)row2["maxx"]) / 2;
                        double secondy = ((double)row2["miny"] + (double)row2["maxy"]) / 2;
                        double secondminx = (double)row2["minx"];
                        double secondminy = (double)row2["miny"];
                        double secondmaxx = (double)row2["maxx"];
                        double secondmaxy = (double)row2["maxy"];
                        double secondw = secondmaxx - secondminx;
                        double secondh = secondmaxy - secondminy;

                        // dis1 is the distance between centres and dis2 the mean of the enlarged
                        // first diagonal and the second label's diagonal; e.g. diagonals 10 and 5
                        // give 7.5, so centres 8 apart skip the corner test.
                        double dis1 = Math.Sqrt(Math.Pow(firstx - secondx, 2) + Math.Pow(firsty - secondy, 2));
                        double dis2 = (Math.Sqrt(Math.Pow(firstnewWidth, 2) + Math.Pow(firstnewHeight, 2)) + Math.Sqrt(Math.Pow(secondw, 2) + Math.Pow(secondh, 2))) / 2;

                        if (dis1 > dis2)
                        {
                            continue;
                        }

                        // The second label is hidden when any of its four corners lies inside the
                        // first label's enlarged box, edges included; only corners are tested.
                        if ((secondminx >= firstnewMinx && secondminx <= firstnewMaxx && secondminy >= firstnewMinY && secondminy <= firstnewMaxY) ||
                            (secondminx >= firstnewMinx && secondminx <= firstnewMaxx && secondmaxy >= firstnewMinY && secondmaxy <= firstnewMaxY) ||
                            (secondmaxx >= firstnewMinx && secondmaxx <= firstnewMaxx && secondmaxy >= firstnewMinY && secondmaxy <= firstnewMaxY) ||
                            (secondmaxx >= firstnewMinx && secondmaxx <= firstnewMaxx && secondminy >= firstnewMinY && secondminy <= firstnewMaxY))
                        {
                            row2["visible"] = false;
                        }
                    }
                }

                // All hidden labels are moved to Spot_Text_off in a single committed transaction
                // after the in-memory pass ends.
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    var result = tmpDT.Select("not visible");

                    foreach (var item in result)
                    {
                        ObjectId id = (ObjectId)item["id"];
                        Entity ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                        ent.Layer = "Spot_Text_off";
                    }
                    tr.Commit();
                }

                pm.Stop();
                // As in NCCDECREASEHEIGHTPOINTS, the command ends by showing the whole drawing.
                cAD_Additions.ZoomExtents();
            }
        }
    
    }
}
