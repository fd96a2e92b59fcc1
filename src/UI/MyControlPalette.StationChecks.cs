/*
 * Checks survey station features in the open drawing and records each problem as a row in objList,
 * with a flag id whose name and category come from MyFlagTypes. CheckStationsWithList matches
 * station name texts on the three station layers against pointsList. For each match it finds the
 * station block near the listed point, compares its XY and Z, and reads a nearby elevation text.
 * It then checks the reverse: that every listed point has some station text near it.
 * CheckStationsOnMap works from the drawing alone, checking that each station block's insertion
 * point is at its symbol's centre and that a numeric text lies nearby. Each method locks the
 * document, opens its own read-only transaction, drives a progress meter, sizes its searches from
 * CurrentMapScale and returns the number of rows it added.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using CyroRio.UI;
using System.Data;
using CyroRio.Classes;
using CyroRio.Forms;

namespace CyroRio.UI
{
    public partial class MyControlPalette : UserControl
    {
       
        /// <summary>
        /// Returns how many flag rows it added to objList. One station text can add up to three
        /// (36, 40 and 42), while 38 or 39 end the checks for that text. pointsList rows are read
        /// as name, x, y and z, and their found column is written. The skip flags apply only to the
        /// first loop: they drop a text whose layer is frozen or off before any lookup, so nothing
        /// on such a layer is flagged there.
        /// </summary>
        private int CheckStationsWithList(bool skipFrozenLayers, bool skipOffLayers)
        {
            string decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToString();
            // Incremented once for each row added to objList, so the returned count and the rows
            // added by this call agree.
            int error_count = 0;
            // With an empty list the user may fill it through StationManager, but the check goes
            // on whatever the answer. If the list is still empty, every non-numeric station text
            // is flagged 38 and the reverse check has no rows to visit.
            if (pointsList.Rows.Count == 0)
            {
                DialogResult res = MessageBox.Show("لیست ایستگاهها خالی است. آیا تمایل دارید ایستگاهها را وارد کنید؟", MyFlagTypes.GetItemByValue(35).Category, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);

                if (res != DialogResult.Yes)
                {
                    MessageBox.Show(" امکان بررسی مختصات ایستگاهها با لیست مختصات وجود ندارد و برای کلیه ایستگاهها خطای عدم انطباق منظور خواهد شد. ", MyFlagTypes.GetItemByValue(35).Category, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                }
                else
                {
                    // The dialog edits a copy, so cancelling leaves pointsList as it was; its rows
                    // are merged back only on OK.
                    StationManager sm = new StationManager();
                    sm.PointsList = pointsList.Copy();
                    DialogResult r = sm.ShowDialog();
                    if (r != DialogResult.OK)
                    {
                        MessageBox.Show(" امکان بررسی مختصات ایستگاهها با لیست مختصات وجود ندارد و برای کلیه ایستگاهها خطای عدم انطباق منظور خواهد شد. ", MyFlagTypes.GetItemByValue(35).Category, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        pointsList.Merge(sm.PointsList);
                    }

                }

            }

            // The meter's limit is set once the station texts are counted. Each text advances it
            // by one, and it is stopped before the method returns.
            ProgressMeter pm;
            pm = new ProgressMeter();
            pm.Start("کنترل نقشه با لیست ایستگاهها");

            CAD_Additions cadA;
            cadA = new CAD_Additions();

            // Locks the document, which palette code running outside a command needs before it
            // reads the database. Nothing is written to the drawing, so the transaction is never
            // committed and simply ends when disposed.
            using (cadDoc.LockDocument())
            {

                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    // Matches single-line TEXT entities on any of the three station layers, with
                    // the names exactly as spelt here, Auxilary included. MTEXT is a different
                    // entity type and is not selected.
                    TypedValue[] filList = new TypedValue[8];
                    filList[0] = new TypedValue((int)DxfCode.Operator, "<and");
                    filList[1] = new TypedValue((int)DxfCode.Start, "TEXT");
                    filList[2] = new TypedValue((int)DxfCode.Operator, "<or");
                    filList[3] = new TypedValue((int)DxfCode.LayerName, "Basic_STATION");
                    filList[4] = new TypedValue((int)DxfCode.LayerName, "Auxilary_STATION");
                    filList[5] = new TypedValue((int)DxfCode.LayerName, "Main_STATION");
                    filList[6] = new TypedValue((int)DxfCode.Operator, "or>");
                    filList[7] = new TypedValue((int)DxfCode.Operator, "and>");
                    var filter = new SelectionFilter(filList);

                    PromptSelectionResult acSSPrompt2 = ed.SelectAll(filter);
                    // When the drawing has no station texts, the per-text loop has nothing to
                    // visit, but the reverse check over pointsList still runs.
                    ObjectId[] stationTexts = acSSPrompt2.Status == PromptStatus.OK ? acSSPrompt2.Value.GetObjectIds() : new ObjectId[0];
                    // The meter counts every station text, including those later skipped for their
                    // layer state or for being numeric.
                    pm.SetLimit(stationTexts.Length);

                    foreach (ObjectId oid in stationTexts)
                    {
                        pm.MeterProgress();
                        // Lets pending window messages run so the palette and meter repaint during
                        // a long scan; other UI events can also run between texts.
                        System.Windows.Forms.Application.DoEvents();
                        DBText txtS;
                        // The filter admits only TEXT entities, so the cast to DBText holds.
                        txtS = (DBText)tr.GetObject(oid, OpenMode.ForRead);
                        string _stationName;
                        _stationName = txtS.TextString;

                        LayerTableRecord ltr;
                        ltr = (LayerTableRecord)tr.GetObject(txtS.LayerId, OpenMode.ForRead);

                        if (skipFrozenLayers && ltr.IsFrozen)
                        {
                            continue;
                        }
                        if (skipOffLayers && ltr.IsOff)
                        {
                            continue;
                        }

                        try
                        {
                            // A text whose first character, after any minus sign, parses as a
                            // digit is taken as an elevation label ("-2 . 000" below sea level),
                            // not a station name, and is skipped. A station name that begins with
                            // a digit is therefore never looked up. An empty text makes Substring
                            // throw, so it falls through to the lookup by name.
                            Convert.ToInt16(txtS.TextString.Trim().TrimStart('-').Substring(0, 1));
                            continue;
                        }
                        catch { }

                        DataRow[] dr;
                        // The name is trimmed and each single quote is doubled so it fits inside
                        // the quoted DataTable expression: a text A'1 becomes name='A''1'. If the
                        // list holds the name twice, only the first match's coordinates are used
                        // below.
                        dr = pointsList.Select("name='" + txtS.TextString.Trim().Replace("'", "''") + "'");

                        if (dr.Length == 0)
                        {//ایستگاهی در لیست ایستگاهها نشده‌است
                            // Flag 38: the text names a station that is not in the list. The row
                            // carries the text's handle so the text can be located in the drawing.
                            DataRow rw = objList.NewRow();
                            rw["featuretype"] = "Station";
                            rw["featurelayer"] = txtS.Layer;
                            rw["featurehandle"] = txtS.Handle.Value;
                            rw["flagtype"] = MyFlagTypes.GetItemByValue(38).Name;
                            rw["flagtypeid"] = 38;
                            rw["flagcategory"] = MyFlagTypes.GetItemByValue(38).Category;

                            objList.Rows.Add(rw);
                            error_count += 1;
                        }
                        else
                        {//متن ایستگاهی است که در لیست ایستگاهها آمده‌است
                         //دنبال نقطه تلاقی می‌گردیم
                            filList = new TypedValue[8];
                            // The same three layers, now for INSERT entities, that is, the station
                            // block references.
                            filList[0] = new TypedValue((int)DxfCode.Operator, "<and");
                            filList[1] = new TypedValue((int)DxfCode.Start, "INSERT");
                            filList[2] = new TypedValue((int)DxfCode.Operator, "<or");
                            filList[3] = new TypedValue((int)DxfCode.LayerName, "Basic_STATION");
                            filList[4] = new TypedValue((int)DxfCode.LayerName, "Auxilary_STATION");
                            filList[5] = new TypedValue((int)DxfCode.LayerName, "Main_STATION");
                            filList[6] = new TypedValue((int)DxfCode.Operator, "or>");
                            filList[7] = new TypedValue((int)DxfCode.Operator, "and>");
                            filter = new SelectionFilter(filList);

                            double X;
                            double Y;
                            double Z;
                            // These listed coordinates are the reference that both the block and
                            // the elevation text are measured against.
                            X = Convert.ToDouble(dr[0]["x"]);
                            Y = Convert.ToDouble(dr[0]["y"]);
                            Z = Convert.ToDouble(dr[0]["z"]);
                            Point3d stPoint;
                            stPoint = new Point3d(X, Y, Z);

                            double sc;
                            // With CurrentMapScale 2000, sc is 2 and the block window below is
                            // ±0.1, a 0.2-unit square around the listed point.
                            sc = CurrentMapScale / 1000;//رنج جستجو را بر اساس مقیاس نقشه تنظیم می‌کنیم

                            PromptSelectionResult acSSPrompt;
                            // A crossing selection finds any block whose geometry touches the
                            // square, not only one whose insertion point lies in it.
                            acSSPrompt = ed.SelectCrossingWindow(new Point3d(X - 0.05 * sc, Y - 0.05 * sc, Z), new Point3d(X + 0.05 * sc, Y + 0.05 * sc, Z), filter);
                            if (acSSPrompt.Status != PromptStatus.OK)
                            {//نقطه تلاقی پیدا نشده‌است
                                // Flag 39: the text is listed, but no station block lies at its
                                // listed point. The remaining checks need that block, so they are
                                // skipped for this text.
                                DataRow rw = objList.NewRow();
                                rw["featuretype"] = "Station";
                                rw["featurelayer"] = txtS.Layer;
                                rw["featurehandle"] = txtS.Handle.Value;
                                rw["flagtype"] = MyFlagTypes.GetItemByValue(39).Name;
                                rw["flagtypeid"] = 39;
                                rw["flagcategory"] = MyFlagTypes.GetItemByValue(39).Category;
                                objList.Rows.Add(rw);
                                error_count += 1;
                            }
                            else
                            {//نقطه تلاقی پیدا شده‌است
                             //زوایا را کنترل می‌کنیم
                                BlockReference br;
                                // If several blocks cross the square, only the first id is
                                // checked. A block found by its outline but inserted further away
                                // is caught below as 36.
                                br = (BlockReference)tr.GetObject(acSSPrompt.Value.GetObjectIds()[0], OpenMode.ForRead);

                                double dist;
                                // Only X and Y enter this distance. With sc = 2, a block at
                                // (100.015, 200.015) for a listed (100, 200) is about 0.0212 away,
                                // which is over 0.02, so it is flagged 36.
                                dist = Math.Sqrt(Math.Pow((br.Position.X - X), 2) + Math.Pow((br.Position.Y - Y), 2));
                                if (dist > 0.01 * sc)
                                {//X و Y با مختصات تطبیق ندارند
                                    // Flags 36 and 40 are filed against the block, not the text,
                                    // and both can be raised for the same station.
                                    DataRow rw = objList.NewRow();
                                    rw["featuretype"] = "Station";
                                    rw["featurelayer"] = br.Layer;
                                    rw["featurehandle"] = br.Handle.Value;
                                    rw["flagtype"] = MyFlagTypes.GetItemByValue(36).Name;
                                    rw["flagtypeid"] = 36;
                                    rw["flagcategory"] = MyFlagTypes.GetItemByValue(36).Category;
                                    objList.Rows.Add(rw);
                                    error_count += 1;
                                }

                                //مختصات Z را کنترل می‌کنیم
                                dist = Math.Sqrt(Math.Pow((br.Position.Z - Z), 2));
                                // The Z difference has the same limit as the XY one: with sc = 2,
                                // any |dz| above 0.02 is flagged 40.
                                if (dist > 0.01 * sc)
                                {//Z با مختصات تطبیق ندارد
                                    DataRow rw = objList.NewRow();
                                    rw["featuretype"] = "Station";
                                    rw["featurelayer"] = br.Layer;
                                    rw["featurehandle"] = br.Handle.Value;
                                    rw["flagtype"] = MyFlagTypes.GetItemByValue(40).Name;
                                    rw["flagtypeid"] = 40;
                                    rw["flagcategory"] = MyFlagTypes.GetItemByValue(40).Category;
                                    objList.Rows.Add(rw);
                                    error_count += 1;
                                }

                                //مقدار ارتفاع نقطه را کنترل می کنیم
                                filList = new TypedValue[8];
                                // The same TEXT filter as at the top, with the layer names in
                                // another order, which makes no difference inside the OR.
                                filList[0] = new TypedValue((int)DxfCode.Operator, "<and");
                                filList[1] = new TypedValue((int)DxfCode.Start, "TEXT");
                                filList[2] = new TypedValue((int)DxfCode.Operator, "<or");
                                filList[3] = new TypedValue((int)DxfCode.LayerName, "Basic_STATION");
                                filList[4] = new TypedValue((int)DxfCode.LayerName, "Main_STATION");
                                filList[5] = new TypedValue((int)DxfCode.LayerName, "Auxilary_STATION");
                                filList[6] = new TypedValue((int)DxfCode.Operator, "or>");
                                filList[7] = new TypedValue((int)DxfCode.Operator, "and>");
                                filter = new SelectionFilter(filList);

                                // The elevation label is searched in a ±0.25 * sc square around
                                // the listed point, wider than the ±0.05 * sc used for the symbol.
                                // Only one text is read: the station's own name text may lie in
                                // the square too, so it is taken last. When no text is found,
                                // nothing is flagged. Flags from here are filed against the block,
                                // not the text.
                                acSSPrompt = ed.SelectCrossingWindow(new Point3d(stPoint.X - 0.25 * sc, stPoint.Y - 0.25 * sc, stPoint.Z), new Point3d(stPoint.X + 0.25 * sc, stPoint.Y + 0.25 * sc, stPoint.Z), filter);
                                if (acSSPrompt.Status == PromptStatus.OK)
                                {
                                    DBText txt;
                                    // OrderBy on a bool puts false before true and otherwise keeps
                                    // the selection order, so the first text that is not the
                                    // station's name is read. If the name text is the only one
                                    // found, it is read as the elevation and is flagged 42 unless
                                    // it parses as a number.
                                    txt = (DBText)tr.GetObject(acSSPrompt.Value.GetObjectIds().OrderBy(id => id == oid).First(), OpenMode.ForRead);

                                    try
                                    {
                                        double h;

                                        //حذف فاصله های مابین اعداد
                                        h = Convert.ToDouble(txt.TextString.Trim().Replace(" ", "").Replace(".", decimalSeparator).Replace("/", decimalSeparator));
                                        // The label must equal the listed z to within 0.001, a
                                        // fixed tolerance that does not follow the map scale.
                                        // Against 125.4005 a label of 125.4 passes; against
                                        // 125.402 it is flagged 42.
                                        if (Math.Abs(h - Z) > 0.001)
                                        {
                                            DataRow rw = objList.NewRow();
                                            rw["featuretype"] = "Station";
                                            rw["featurelayer"] = br.Layer;
                                            rw["featurehandle"] = br.Handle.Value;
                                            rw["flagtype"] = MyFlagTypes.GetItemByValue(42).Name;
                                            rw["flagtypeid"] = 42;
                                            rw["flagcategory"] = MyFlagTypes.GetItemByValue(42).Category;
                                            objList.Rows.Add(rw);
                                            error_count += 1;
                                        }

                                    }
                                    catch
                                    {
                                        // A label that cannot be read as a number gets the same
                                        // flag 42 as a wrong value, so the flag alone does not
                                        // tell the two apart.
                                        DataRow rw = objList.NewRow();
                                        rw["featuretype"] = "Station";
                                        rw["featurelayer"] = br.Layer;
                                        rw["featurehandle"] = br.Handle.Value;
                                        rw["flagtype"] = MyFlagTypes.GetItemByValue(42).Name;
                                        rw["flagtypeid"] = 42;
                                        rw["flagcategory"] = MyFlagTypes.GetItemByValue(42).Category;
                                        objList.Rows.Add(rw);
                                        error_count += 1;
                                    }
                                }

                            }
                        }

                    }

                    // Reverse check: every listed station needs at least one text on a station
                    // layer within a fixed ±10 drawing units of its coordinates. This window
                    // does not follow the map scale. "found" is reset to false here and is not set
                    // back to true in this method.
                    foreach (DataRow rst in pointsList.Rows)
                    {
                        rst["found"] = false;
                        TypedValue[] filList2 = new TypedValue[8];
                        filList2[0] = new TypedValue((int)DxfCode.Operator, "<and");
                        filList2[1] = new TypedValue((int)DxfCode.Start, "TEXT");
                        filList2[2] = new TypedValue((int)DxfCode.Operator, "<or");
                        filList2[3] = new TypedValue((int)DxfCode.LayerName, "Basic_STATION");
                        filList2[4] = new TypedValue((int)DxfCode.LayerName, "Main_STATION");
                        filList2[5] = new TypedValue((int)DxfCode.LayerName, "Auxilary_STATION");
                        filList2[6] = new TypedValue((int)DxfCode.Operator, "or>");
                        filList2[7] = new TypedValue((int)DxfCode.Operator, "and>");
                        // At sc = 2 the ±10 window below is 100 times wider than the ±0.1 block
                        // window used above.
                        double X2 = Convert.ToDouble(rst["x"]);
                        double Y2 = Convert.ToDouble(rst["y"]);
                        double Z2 = Convert.ToDouble(rst["z"]);

                        // Any text on a station layer counts, whether it is this station's name,
                        // its elevation or another station's label. The frozen and off flags are
                        // not applied here.
                        acSSPrompt2 = ed.SelectCrossingWindow(new Point3d(X2 - 10, Y2 - 10, Z2), new Point3d(X2 + 10, Y2 + 10, Z2), new SelectionFilter(filList2));
                        if (acSSPrompt2.Status != PromptStatus.OK)
                        {
                            // Flag 55 has no entity to point at, so the handle is left as DBNull
                            // and the featurelayer column carries the listed station name instead
                            // of a layer.
                            DataRow rw = objList.NewRow();
                            rw["featuretype"] = "Station";
                            rw["featurelayer"] = rst["name"].ToString();
                            rw["featurehandle"] = DBNull.Value;
                            rw["flagtype"] = MyFlagTypes.GetItemByValue(55).Name;
                            rw["flagtypeid"] = 55;
                            rw["flagcategory"] = MyFlagTypes.GetItemByValue(55).Category;
                            objList.Rows.Add(rw);
                            error_count += 1;
                        }
                    }
                }
            }

            // Reached on every path, as this method has no early return.
            pm.Stop();

            return error_count;
        }

       
        /// <summary>
        /// Works from the drawing only, without pointsList. Each station block is checked for a
        /// symbol centred on its insertion point and for a numeric text near it. Returns the number
        /// of rows added to objList, or 0 at once when the drawing has no station blocks.
        /// </summary>
        private int CheckStationsOnMap(bool skipFrozenLayers, bool skipOffLayers)
        {
            string decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToString();
            int error_count = 0;
            ProgressMeter pm;
            pm = new ProgressMeter();
            pm.Start("کنترل ایستگاههای موجود در نقشه");

            CAD_Additions cadA;
            cadA = new CAD_Additions();

            using (cadDoc.LockDocument())
            {

                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    TypedValue[] filList = new TypedValue[8];
                    filList[0] = new TypedValue((int)DxfCode.Operator, "<and");
                    filList[1] = new TypedValue((int)DxfCode.Start, "INSERT");
                    filList[2] = new TypedValue((int)DxfCode.Operator, "<or");
                    filList[3] = new TypedValue((int)DxfCode.LayerName, "Basic_STATION");
                    filList[4] = new TypedValue((int)DxfCode.LayerName, "Auxilary_STATION");
                    filList[5] = new TypedValue((int)DxfCode.LayerName, "Main_STATION");
                    filList[6] = new TypedValue((int)DxfCode.Operator, "or>");
                    filList[7] = new TypedValue((int)DxfCode.Operator, "and>");
                    var filter = new SelectionFilter(filList);

                    PromptSelectionResult acSSPrompt2 = ed.SelectAll(filter);
                    // The meter is stopped before this early return so that it does not stay on
                    // screen.
                    if (acSSPrompt2.Status != PromptStatus.OK) { pm.Stop(); return 0; }
                    // The limit counts every station block, including those skipped below for
                    // their layer state.
                    pm.SetLimit(acSSPrompt2.Value.Count);

                    foreach (ObjectId oid in acSSPrompt2.Value.GetObjectIds())
                    {
                        pm.MeterProgress();
                        System.Windows.Forms.Application.DoEvents();
                        BlockReference br;
                        // The filter admits only INSERT entities, so each id opens as a
                        // BlockReference.
                        br = (BlockReference)tr.GetObject(oid, OpenMode.ForRead);
                        LayerTableRecord ltr;
                        ltr = (LayerTableRecord)tr.GetObject(br.LayerId, OpenMode.ForRead);

                        if (skipFrozenLayers && ltr.IsFrozen)
                        {
                            continue;
                        }
                        if (skipOffLayers && ltr.IsOff)
                        {
                            continue;
                        }

                        double X;
                        X = br.Position.X;
                        double Y;
                        Y = br.Position.Y;
                        double Z;
                        Z = br.Position.Z;
                        Point3d pt;
                        pt = new Point3d(X, Y, Z);

                        double sc;
                        // sc is the same for every block; with CurrentMapScale 2000 it is 2.
                        sc = CurrentMapScale / 1000;//رنج جستجو را بر اساس مقیاس نقشه تنظیم می‌کنیم

                        //مرکز نقشه را پیدا می‌کنیم
                        Point3d insertionPoint;
                        insertionPoint = br.Position;
                        Point3d symbolCentre;
                        // The insertion point must sit at the centre of the symbol's extents to
                        // within 0.001, a fixed tolerance that does not follow the map scale. Only
                        // for the block named telbevex_basic_station (compared case-insensitively)
                        // is that centre expected 1.155 * sc above the insertion point. With sc =
                        // 2, 2.31 is taken off the centre's Y before the comparison.
                        if (br.Name.ToLower() != "telbevex_basic_station")
                        {
                            // The centre is the midpoint of the block's extents. Extents from (9,
                            // 19) to (11, 21) give (10, 20), which matches an insertion point at
                            // (10, 20).
                            symbolCentre = new Point3d(((br.GeometricExtents.MaxPoint.X + br.GeometricExtents.MinPoint.X) / 2), ((br.GeometricExtents.MaxPoint.Y + br.GeometricExtents.MinPoint.Y) / 2), ((br.GeometricExtents.MaxPoint.Z + br.GeometricExtents.MinPoint.Z) / 2));
                        }
                        else
                        {
                            symbolCentre = new Point3d(((br.GeometricExtents.MaxPoint.X + br.GeometricExtents.MinPoint.X) / 2), ((br.GeometricExtents.MaxPoint.Y + br.GeometricExtents.MinPoint.Y) / 2) - (sc * 1.155), ((br.GeometricExtents.MaxPoint.Z + br.GeometricExtents.MinPoint.Z) / 2));
                        }

                        double dist;
                        // Only X and Y enter this distance, so a Z offset between the symbol and
                        // its insertion point is not flagged here.
                        dist = Math.Sqrt(Math.Pow((symbolCentre.X - insertionPoint.X), 2) + Math.Pow((symbolCentre.Y - insertionPoint.Y), 2));
                        if (dist > 0.001)
                        {//بلوک ایستگاه بر مرکز خط تطبیق ندارد
                            // Flag 37 is the only row these checks file with featuretype Block
                            // rather than Station.
                            DataRow rw = objList.NewRow();
                            rw["featuretype"] = "Block";
                            rw["featurelayer"] = br.Layer;
                            rw["featurehandle"] = br.Handle.Value;
                            rw["flagtype"] = MyFlagTypes.GetItemByValue(37).Name;
                            rw["flagtypeid"] = 37;
                            rw["flagcategory"] = MyFlagTypes.GetItemByValue(37).Category;
                            objList.Rows.Add(rw);
                            error_count += 1;
                        }

                        filList = new TypedValue[8];
                        // The same TEXT filter as in CheckStationsWithList, rebuilt for each
                        // block.
                        filList[0] = new TypedValue((int)DxfCode.Operator, "<and");
                        filList[1] = new TypedValue((int)DxfCode.Start, "TEXT");
                        filList[2] = new TypedValue((int)DxfCode.Operator, "<or");
                        filList[3] = new TypedValue((int)DxfCode.LayerName, "Basic_STATION");
                        filList[4] = new TypedValue((int)DxfCode.LayerName, "Auxilary_STATION");
                        filList[5] = new TypedValue((int)DxfCode.LayerName, "Main_STATION");
                        filList[6] = new TypedValue((int)DxfCode.Operator, "or>");
                        filList[7] = new TypedValue((int)DxfCode.Operator, "and>");
                        filter = new SelectionFilter(filList);

                        PromptSelectionResult acSSPrompt;
                        // With sc = 2 this looks ±1 drawing unit around the insertion point. Any
                        // text on the station layers counts, but only one is parsed: the station's
                        // name may lie in the window too, so a text that reads as a number is
                        // taken first.
                        acSSPrompt = ed.SelectCrossingWindow(new Point3d(X - 0.5 * sc, Y - 0.5 * sc, Z), new Point3d(X + 0.5 * sc, Y + 0.5 * sc, Z), filter);
                        if (acSSPrompt.Status != PromptStatus.OK)
                        {//متن ایستگاه نیامده است
                            // Flag 41: no text on a station layer crosses the ±0.5 * sc window
                            // around the block.
                            DataRow rw = objList.NewRow();
                            rw["featuretype"] = "Station";
                            rw["featurelayer"] = br.Layer;
                            rw["featurehandle"] = br.Handle.Value;
                            rw["flagtype"] = MyFlagTypes.GetItemByValue(41).Name;
                            rw["flagtypeid"] = 41;
                            rw["flagcategory"] = MyFlagTypes.GetItemByValue(41).Category;
                            objList.Rows.Add(rw);
                            error_count += 1;
                        }
                        else
                        {//متن ایستگاه پیدا شده است
                            DBText txt;
                            txt = (DBText)tr.GetObject(acSSPrompt.Value.GetObjectIds().OrderBy(id => !double.TryParse(
                                ((DBText)tr.GetObject(id, OpenMode.ForRead)).TextString.Trim().Replace(" ", "").Replace(".", decimalSeparator).Replace("/", decimalSeparator), out _)).First(), OpenMode.ForRead);
                            string z = txt.TextString;

                            ltr = (LayerTableRecord)tr.GetObject(txt.LayerId, OpenMode.ForRead);

                            try
                            {
                                //حذف فاصله های مابین اعداد
                                Convert.ToDouble(txt.TextString.Trim().Replace(" ", "").Replace(".", decimalSeparator).Replace("/", decimalSeparator));
                            }
                            catch
                            {
                                DataRow rw = objList.NewRow();
                                rw["featuretype"] = "Station";
                                rw["featurelayer"] = br.Layer;
                                rw["featurehandle"] = br.Handle.Value;
                                rw["flagtype"] = MyFlagTypes.GetItemByValue(42).Name;
                                rw["flagtypeid"] = 42;
                                rw["flagcategory"] = MyFlagTypes.GetItemByValue(42).Category;
                                objList.Rows.Add(rw);
                                error_count += 1;
                            }
                        }
                    }
                }
            }

            // Stops the meter on the normal path; the empty-drawing case stops it before its early
            // return.
            pm.Stop();

            return error_count;
        }
    }
}
