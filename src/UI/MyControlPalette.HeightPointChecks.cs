/*
 * Runs three quality checks on spot-height data in the current drawing and logs each problem as a
 * new row in the shared objList table, returning how many rows it added. The first check tests
 * whether the Spot_Height and Spot_Text layers exist and are visible, flags entities of the wrong
 * type on them, and then checks that every text on Spot_Text reads as two digits, a dot and two
 * digits. The other two checks look for a Spot_Height POINT near building polyline vertices and
 * near block insertion points, searching a radius of 0.05 × (CurrentMapScale / 1000). Each check
 * locks the document, reads through one transaction, and moves the view to the entity it is
 * testing while a ProgressMeter and Application.DoEvents keep the palette responsive.
 */
using System;
using System.Data;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using CyroRio.Classes;

using Exception = System.Exception;
using Application = System.Windows.Forms.Application;

namespace CyroRio.UI
    {
    public partial class MyControlPalette : UserControl
        {
        /// <summary>
        /// Checks the two spot-height layers, then the entity types on them, then the text format,
        /// and returns the number of rows it added to objList. The later steps are gated by rows
        /// the earlier steps wrote, so the order of the blocks below matters.
        /// </summary>
        private int CheckHeightPoints(bool skipFrozenLayers)
            {
            // Incremented once for each row added to objList, so one text can count twice if it
            // fails both the length test and the number test.
            int newAddedMistakeCount = 0;
            var pm = new ProgressMeter();
            double tolerance = CurrentMapScale / 1000;

            var cadAdditions = new CAD_Additions();
            string numberSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToString();

            // The document lock and a single transaction span all steps. Objects are opened for
            // read only, and the transaction is committed at the end.
            using (cadDoc.LockDocument())
                {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                    {
                    //check if height point symbom layer is frozen or off!
                    Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(currDB.LayerTableId, OpenMode.ForRead);
                    // An existing layer is flagged only when it is frozen or off, with flag 21. A
                    // missing layer gets flag 49 in the else branch below.
                    if (lt.Has("Spot_Height") == true)
                        {
                        var ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)tr.GetObject(lt["Spot_Height"], OpenMode.ForRead);
                        if (ltr.IsFrozen == true || ltr.IsOff == true)
                            {
                            // Every flag row fills the same six columns. The flag's name and
                            // category are looked up in MyFlagTypes by the same numeric id that
                            // goes into flagtypeid.
                            System.Data.DataRow newrwx = objList.NewRow();
                            newrwx["featuretype"] = "Layer";
                            newrwx["featurelayer"] = "Spot_Height";
                            // The handle is stored as its numeric Value, which keeps the row tied
                            // to the layer record in the drawing.
                            newrwx["featurehandle"] = ltr.Handle.Value;
                            newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(21).Name;
                            newrwx["flagtypeid"] = 21;
                            newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(21).Category;
                            objList.Rows.Add(newrwx);
                            newAddedMistakeCount++;
                            }
                        }
                    else
                        {
                        // No layer record exists to point to, so featurehandle is DBNull instead
                        // of a handle.
                        System.Data.DataRow newrwx = objList.NewRow();
                        newrwx["featuretype"] = "Layer";
                        newrwx["featurelayer"] = "Spot_Height";
                        newrwx["featurehandle"] = System.DBNull.Value;
                        newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(49).Name;
                        newrwx["flagtypeid"] = 49;
                        newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(49).Category;
                        objList.Rows.Add(newrwx);
                        newAddedMistakeCount++;
                        }
                    //check if height text layer is frozen or off!
                    if (lt.Has("Spot_Text") == true)
                        {
                        // This repeats the Spot_Height test for the text layer: frozen or off
                        // gives flag 22, and a missing layer gives flag 50.
                        var ltr = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)tr.GetObject(lt["Spot_Text"], OpenMode.ForRead);
                        if (ltr.IsFrozen == true || ltr.IsOff == true)
                            {
                            System.Data.DataRow newrwx = objList.NewRow();
                            newrwx["featuretype"] = "Layer";
                            newrwx["featurelayer"] = "Spot_Text";
                            newrwx["featurehandle"] = ltr.Handle.Value;
                            newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(22).Name;
                            newrwx["flagtypeid"] = 22;
                            newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(22).Category;
                            objList.Rows.Add(newrwx);
                            newAddedMistakeCount++;
                            }
                        }
                    else
                        {
                        // Flag 50 marks the missing Spot_Text layer. The type check and the format
                        // check further down both test for this id to decide whether to run.
                        System.Data.DataRow newrwx = objList.NewRow();
                        newrwx["featuretype"] = "Layer";
                        newrwx["featurelayer"] = "Spot_Text";
                        newrwx["featurehandle"] = System.DBNull.Value;
                        newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(50).Name;
                        newrwx["flagtypeid"] = 50;
                        newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(50).Category;
                        objList.Rows.Add(newrwx);
                        newAddedMistakeCount++;
                        }
                    //flags type mistakes in spot height point layer
                    if (objList.Select("flagtypeid=49").Length == 0)
                        {
                        if (objList.Select("flagtypeid=49").Length == 0)
                            {
                            // The filter matches entities that are on Spot_Height and are not
                            // POINT entities. Each match is logged below with flag 20.
                            var tvsx = new[] {
                        new TypedValue(-4, "<not"),
                        new TypedValue((int) DxfCode.Start, "POINT"),
                        new TypedValue(-4, "not>"),
                        new TypedValue (-4,"<and"),
                        new TypedValue((int) DxfCode.LayerName, "Spot_Height"),
                        new TypedValue (-4,"and>")};
                            var sfx = new SelectionFilter(tvsx);
                            // SelectAll searches the whole drawing regardless of the view. Its
                            // status is not OK when nothing matches, and then no progress meter is
                            // started.
                            var resx = ed.SelectAll(sfx);
                            if (resx.Status == PromptStatus.OK)
                                {
                                pm.Start("کنترل نوع عوارض لایه نقاط ارتفاعی");
                                // One progress step for each selected entity.
                                pm.SetLimit(resx.Value.Count);
                                foreach (ObjectId objid in resx.Value.GetObjectIds())
                                    {
                                    pm.MeterProgress();
                                    Application.DoEvents();
                                    var obj = (Entity)tr.GetObject(objid, OpenMode.ForRead);
                                    // The runtime type name is split on dots and its last part is
                                    // kept. For example, a line opens as
                                    // Autodesk.AutoCAD.DatabaseServices.Line, and "Line" is stored
                                    // as featuretype.
                                    string[] objclass = obj.GetType().ToString().Split('.');
                                    System.Data.DataRow newrwx = objList.NewRow();
                                    newrwx["featuretype"] = objclass[objclass.Length - 1];
                                    newrwx["featurelayer"] = obj.Layer;
                                    newrwx["featurehandle"] = obj.Handle.Value;
                                    newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(20).Name;
                                    newrwx["flagtypeid"] = 20;
                                    newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(20).Category;
                                    objList.Rows.Add(newrwx);
                                    newAddedMistakeCount++;
                                    }
                                pm.Stop();
                                }
                            }
                        //flags type mistakes in spot height point layer
                        var tvstext = new[] {
                        new TypedValue((int) DxfCode.Start, "POINT"),      
                        new TypedValue (-4,"<and"),
                        new TypedValue((int) DxfCode.LayerName, "Spot_Height"),
                        new TypedValue (-4,"and>")};
                        // The filter matches POINT entities on Spot_Height. A status other than OK
                        // means the layer has no points at all, which is logged once with flag 52
                        // and no handle.
                        var sftext = new SelectionFilter(tvstext);
                        var restext = ed.SelectAll(sftext);
                        if (restext.Status != PromptStatus.OK)
                            {
                            System.Data.DataRow newrwx = objList.NewRow();
                            newrwx["featuretype"] = "Point";
                            newrwx["featurelayer"] = "Spot_Height";
                            newrwx["featurehandle"] = System.DBNull.Value;
                            newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(52).Name;
                            newrwx["flagtypeid"] = 52;
                            newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(52).Category;
                            objList.Rows.Add(newrwx);
                            newAddedMistakeCount++;
                            }
                        }
                    // This mirrors the Spot_Height type check for Spot_Text, where the expected
                    // type is TEXT. Non-text entities get flag 19, and a layer with no TEXT gets
                    // flag 51.
                    if (objList.Select("flagtypeid=50").Length == 0)
                        {
                        if (objList.Select("flagtypeid=50").Length == 0)
                            {
                            // The filter matches entities on Spot_Text that are not TEXT.
                            var tvsx = new[] {
                        new TypedValue(-4, "<not"),
                        new TypedValue((int) DxfCode.Start, "TEXT"),               
                        new TypedValue(-4, "not>"),
                        new TypedValue (-4,"<and"),
                        new TypedValue((int) DxfCode.LayerName, "Spot_Text"),
                        new TypedValue (-4,"and>")};
                            var sfx = new SelectionFilter(tvsx);
                            var resx = ed.SelectAll(sfx);
                            if (resx.Status == PromptStatus.OK)
                                {
                                // This progress run is separate from the one for the point layer.
                                // Both can run one after the other within a single call.
                                pm.Start("کنترل نوع عوارض لایه متن نقاط ارتفاعی");
                                pm.SetLimit(resx.Value.Count);
                                foreach (ObjectId objid in resx.Value.GetObjectIds())
                                    {
                                    pm.MeterProgress();
                                    Application.DoEvents();
                                    var obj = (Entity)tr.GetObject(objid, OpenMode.ForRead);
                                    string[] objclass = obj.GetType().ToString().Split('.');
                                    System.Data.DataRow newrwx = objList.NewRow();
                                    newrwx["featuretype"] = objclass[objclass.Length - 1];
                                    newrwx["featurelayer"] = obj.Layer;
                                    newrwx["featurehandle"] = obj.Handle.Value;
                                    // Flag 19 is recorded for each non-text entity on Spot_Text,
                                    // with its real layer, handle and short type name.
                                    newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(19).Name;
                                    newrwx["flagtypeid"] = 19;
                                    newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(19).Category;
                                    objList.Rows.Add(newrwx);
                                    newAddedMistakeCount++;
                                    }
                                pm.Stop();
                                }
                            }
                        //flags type mistakes in spot height text layer
                        var tvstext = new[] {
                        new TypedValue((int) DxfCode.Start, "TEXT"),                      
                        new TypedValue (-4,"<and"),
                        new TypedValue((int) DxfCode.LayerName, "Spot_Text"),
                        new TypedValue (-4,"and>")};
                        // TEXT on Spot_Text. If nothing matches, one row with flag 51 and a DBNull
                        // handle is added.
                        var sftext = new SelectionFilter(tvstext);
                        var restext = ed.SelectAll(sftext);
                        if (restext.Status != PromptStatus.OK)
                            {
                            System.Data.DataRow newrwx = objList.NewRow();
                            newrwx["featuretype"] = "TEXT";
                            newrwx["featurelayer"] = "Spot_Text";
                            newrwx["featurehandle"] = System.DBNull.Value;
                            newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(51).Name;
                            newrwx["flagtypeid"] = 51;
                            newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(51).Category;
                            objList.Rows.Add(newrwx);
                            newAddedMistakeCount++;
                            }
                        }

            //only if both spot height layers exist
                    if (objList.Select("flagtypeid=49").Length == 0 && objList.Select("flagtypeid=50").Length == 0)
                        {
                        // This runs only when neither layer was logged as missing. It selects
                        // every single-line TEXT on Spot_Text and checks its contents.
                        var tvsx = new[] {
                        new TypedValue(-4, "<and"),
                        new TypedValue((int) DxfCode.Start, "TEXT"),                
                        new TypedValue((int) DxfCode.LayerName, "Spot_Text"),
                        new TypedValue (-4,"and>")};
                        var sfx = new SelectionFilter(tvsx);
                        var resx = ed.SelectAll(sfx);
                        if (resx.Status == PromptStatus.OK)
                            {
                            pm.Start("کنترل نقاط ارتفاعی");
                            // The limit is twice the text count because each iteration advances
                            // the meter twice, once at the top and once at the bottom.
                            pm.SetLimit(resx.Value.Count * 2);
                            foreach (ObjectId objid in resx.Value.GetObjectIds())
                                {
                                pm.MeterProgress();
                                Application.DoEvents();
                                // The filter admits only TEXT entities, and these open as DBText,
                                // so the cast matches what SelectAll returned.
                                DBText dbtx = (DBText)tr.GetObject(objid, OpenMode.ForRead);
                                // The view zooms to each text in turn with factor 0.2 as the check
                                // moves through the drawing.
                                cadAdditions.ZoomToObject(objid, false, 0.2);

                                // Spaces are removed first, and the text is then split on '.', so
                                // "12. 34" is checked as "12.34".
                                string[] strValue = dbtx.TextString.Replace(" ", "").Split('.');

                                // The dot must split the text into exactly two parts. "1234" gives
                                // one part and "1.2.3" gives three, and both are flagged here as
                                // wrong format.
                                if (strValue.Length != 2)
                                    {
                                    System.Data.DataRow newrwx = objList.NewRow();
                                    newrwx["featuretype"] = "DBText";
                                    newrwx["featurelayer"] = dbtx.Layer;
                                    newrwx["featurehandle"] = dbtx.Handle.Value;
                                    newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_height_point_wrong_format).Name;
                                    newrwx["flagtypeid"] = (int)MyFlagTypes.FlagTypeIDs.ft_height_point_wrong_format;
                                    newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_height_point_wrong_format).Category;
                                    objList.Rows.Add(newrwx);
                                    newAddedMistakeCount++;
                                    }
                                else
                                    {
                                    // Both parts must be exactly two characters long. "123.45" and
                                    // "12.3" are flagged here, while "12.34" passes.
                                    if (strValue[0].Length != 2 || strValue[1].Length != 2)
                                        {
                                        System.Data.DataRow newrwx = objList.NewRow();
                                        newrwx["featuretype"] = "DBText";
                                        newrwx["featurelayer"] = dbtx.Layer;
                                        newrwx["featurehandle"] = dbtx.Handle.Value;
                                        newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_height_point_wrong_format).Name;
                                        newrwx["flagtypeid"] = (int)MyFlagTypes.FlagTypeIDs.ft_height_point_wrong_format;
                                        newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_height_point_wrong_format).Category;
                                        objList.Rows.Add(newrwx);
                                        newAddedMistakeCount++;
                                        }
                                    // Each part must also parse as a 16-bit integer. This runs
                                    // even after the length test has failed, so "1a.5" is flagged
                                    // twice: once for length and once because "1a" does not parse.
                                    try
                                        {
                                        // The parsed values are discarded. Only a thrown exception
                                        // counts, and it is caught below.
                                        Convert.ToInt16(strValue[0]);
                                        Convert.ToInt16(strValue[1]);
                                        }
                                    catch
                                        {
                                        // Any exception from the conversion, such as "ab" or an
                                        // empty part from "12.", adds another wrong-format row for
                                        // the same text.
                                        System.Data.DataRow newrwx = objList.NewRow();
                                        newrwx["featuretype"] = "DBText";
                                        newrwx["featurelayer"] = dbtx.Layer;
                                        newrwx["featurehandle"] = dbtx.Handle.Value;
                                        newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_height_point_wrong_format).Name;
                                        newrwx["flagtypeid"] = (int)MyFlagTypes.FlagTypeIDs.ft_height_point_wrong_format;
                                        newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_height_point_wrong_format).Category;
                                        objList.Rows.Add(newrwx);
                                        newAddedMistakeCount++;
                                        }

                                    }
                                // This is the second progress step for the text, which matches the
                                // doubled limit set above.
                                pm.MeterProgress(); Application.DoEvents();
                                }
                            pm.Stop();
                            }
                        }

                    // Nothing was opened for write, so the commit only closes the transaction
                    // normally.
                    tr.Commit();
                    }
                }
            // The count covers layer, type and format rows from this call only. Rows that were
            // already in objList are not included.
            return newAddedMistakeCount;
            }

        /// <summary>
        /// For each layer listed in the standard table as a building layer, this checks the 2D
        /// polylines on it. A polyline is flagged when fewer than 75 percent of its vertices have a
        /// Spot_Height POINT within the search radius.
        /// </summary>
        private int CheckHeightPointsWithBuildingVertices()
            {
            var pm = new ProgressMeter();
            int newAddedMistakeCount = 0;
            // The search radius used below is 0.05 × tolerance. For example, CurrentMapScale 2000
            // gives a tolerance of 2 and a radius of 0.1 drawing units.
            double tolerance = CurrentMapScale / 1000;
            var cadAdditions = new CAD_Additions();
            // This filter finds a POINT on Spot_Height. It is passed to SelectObjectsByRadius for
            // each vertex.
            var SpotHeightValues = new[] {
                    new TypedValue (-4,"<and"),
                    new TypedValue((int) DxfCode.Start, "Point"),      
                    new TypedValue((int) DxfCode.LayerName, "Spot_Height"),
                    new TypedValue (-4,"and>")};
            var SpotHeightFilter = new SelectionFilter(SpotHeightValues);
            using (cadDoc.LockDocument())
                {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                    {
                    #region کنترل ساختمان ها که نطقه ارتفاعی ندارند
                    // Rows of the standard table with the fixed class value are selected. Each row
                    // names a drawing layer in its Layer_DWG column.
                    System.Data.DataRow[] result = dataSet_standard.Tables["standard"].Select("class='ساختمان'");
                    // Progress advances once per standard row, not once per polyline. Layers that
                    // have many buildings still count as a single step.
                    pm.SetLimit(result.Length);
                    Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(currDB.LayerTableId, OpenMode.ForRead);
                    pm.Start("کنترل نقاط ارتفاعی عوارض ساختمانی");
                    foreach (System.Data.DataRow row in result)
                        {
                        pm.MeterProgress();
                        Application.DoEvents();
                        string layername = row["Layer_DWG"].ToString();
                        // A layer listed in the standard table that is missing from the drawing is
                        // skipped without a flag.
                        if (lt.Has(layername) == true)
                            {
                            // Selects LWPOLYLINE or POLYLINE entities on the layer. The <not>
                            // tests the polyline flag's bits 8, 16 and 64, so it drops 3D
                            // polylines (open or closed) and meshes, which are no Polyline.
                            var BuildingFilter = new[] {
                        new TypedValue(-4, "<and"),
                        new TypedValue(-4, "<and"),
                        new TypedValue(-4, "<or"),
                        new TypedValue((int) DxfCode.Start, "LWPOLYLINE"),                       
                        new TypedValue((int) DxfCode.Start, "POLYLINE"),           
                        new TypedValue(-4, "or>"),                                    
                        new TypedValue(-4, "<and"),                    
                        new TypedValue(-4, "<not"),                    
                        new TypedValue(-4, "&"),
                        new TypedValue((int) DxfCode.PolylineFlag, 88),
                        new TypedValue(-4, "not>"),
                        new TypedValue(-4, "and>"),                    
                        new TypedValue(-4, "and>"),                    
                        new TypedValue(-4, "<and"),                    
                        new TypedValue((int) DxfCode.LayerName, layername),
                        new TypedValue(-4, "and>"),                    
                        new TypedValue(-4, "and>")};
                            // A layer with no matching polylines gives a status other than OK and
                            // moves on to the next standard row.
                            var BuildingResult = ed.SelectAll(new SelectionFilter(BuildingFilter));
                            if (BuildingResult.Status != PromptStatus.OK) continue;
                            foreach (ObjectId BuildingObjId in BuildingResult.Value.GetObjectIds())
                                {
                                var objBuilding = (Entity)tr.GetObject(BuildingObjId, OpenMode.ForRead);
                                // The view zooms to each building with factor 0.5 before its
                                // vertices are searched.
                                cadAdditions.ZoomToObject(BuildingObjId, false, 0.5);
                                // This is a new polyline that is not in the database. It is filled
                                // only when the building is an old-style 2D polyline.
                                var BuildingPolyLine = new Polyline();
                                // An old-style POLYLINE opens as Polyline2d. ConvertFrom copies it
                                // into the lightweight Polyline so that NumberOfVertices and
                                // GetPoint3dAt work the same way for both kinds.
                                if (objBuilding is Polyline2d)
                                    {
                                    BuildingPolyLine.ConvertFrom(objBuilding, false);
                                    }
                                else
                                    {
                                    // The unused in-memory polyline is disposed, as is the
                                    // converted copy after the vertex loop.
                                    BuildingPolyLine.Dispose();
                                    // An LWPOLYLINE already opens as Polyline, so the
                                    // transaction-owned entity is used directly and is not
                                    // disposed here.
                                    BuildingPolyLine = (Polyline)objBuilding;
                                    }
                                // For a closed lightweight polyline, the count is the number of
                                // stored vertices, and the closing vertex is not repeated.
                                int verticesCount = BuildingPolyLine.NumberOfVertices;
                                int verticesHasSpotHeightCount = 0;
                                for (int i = 0; i < verticesCount; i++)
                                    {
                                    var vertex = BuildingPolyLine.GetPoint3dAt(i);
                                    // A vertex counts as covered when the radius search around it
                                    // returns OK, which means at least one spot point was found.
                                    // Several points near one vertex still count as one.
                                    var result2 = cadAdditions.SelectObjectsByRadius(vertex, 0.05 * tolerance, SpotHeightFilter);
                                    if (result2.Status == PromptStatus.OK)
                                        {
                                        verticesHasSpotHeightCount++;
                                        }
                                    }
                                // Only the in-memory copy made by ConvertFrom is disposed. The
                                // entity opened through the transaction is left to the
                                // transaction.
                                if (objBuilding is Polyline2d) BuildingPolyLine.Dispose();
                                // The percentage uses integer division and truncates. For example,
                                // 3 of 4 vertices gives 75 and passes, 2 of 4 gives 50 and is
                                // flagged, and 5 of 7 gives 71 and is flagged.
                                if (verticesHasSpotHeightCount * 100 / verticesCount < 75)
                                    {
                                    System.Data.DataRow newrwx = objList.NewRow();
                                    newrwx["featuretype"] = "Polyline";
                                    newrwx["featurelayer"] = layername;
                                    // The stored handle is that of the database polyline, never
                                    // that of the in-memory copy.
                                    newrwx["featurehandle"] = objBuilding.Handle.Value;
                                    newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_height_with_building).Name;
                                    newrwx["flagtypeid"] = (int)MyFlagTypes.FlagTypeIDs.ft_height_with_building;
                                    newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_height_with_building).Category;
                                    objList.Rows.Add(newrwx);
                                    newAddedMistakeCount++;
                                    }
                                }
                            }
                        }
                    }
                #endregion
                }
            // The meter is stopped after the lock and the transaction have been released. The
            // transaction is never committed, and it only read objects.
            pm.Stop();
            return newAddedMistakeCount;
            }

        /// <summary>
        /// Flags block references that have no Spot_Height POINT within the search radius of their
        /// insertion point. Blocks on frozen or off layers can be left out through the two
        /// parameters.
        /// </summary>
        private int CheckHeightPointsWithBlocks(bool skipFrozenLayers, bool skipOffLayers)
            {
            int newAddedMistakeCount = 0;
            var pm = new ProgressMeter();
            double tolerance = CurrentMapScale / 1000;
            var cadAdditions = new CAD_Additions();
            // The filter is just INSERT with no layer condition, so every block reference in the
            // drawing is a candidate.
            var BlockValues = new[] { new TypedValue((int)DxfCode.Start, "INSERT") };
            var FilterBlock = new SelectionFilter(BlockValues);
            var SpotHeightValues = new[] {
                    new TypedValue (-4,"<and"),
                    new TypedValue((int) DxfCode.Start, "Point"),      
                    new TypedValue((int) DxfCode.LayerName, "Spot_Height"),
                    new TypedValue (-4,"and>")};
            // This is the same POINT-on-Spot_Height filter used by the building check, and it is
            // applied around each insertion point.
            var SpotHeightFilter = new SelectionFilter(SpotHeightValues);

            using (cadDoc.LockDocument())
                {
                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                    {
                    var res = ed.SelectAll(FilterBlock);
                    // When the drawing has no block references, the method returns 0 before any
                    // progress meter is started.
                    if (res.Status != PromptStatus.OK) return 0;
                    pm.SetLimit(res.Value.Count);
                    pm.Start("کنترل نقاط ارتفاعی و نمادها");
                    foreach (ObjectId BlockObjId in res.Value.GetObjectIds())
                        {
                        pm.MeterProgress();
                        Application.DoEvents();
                        BlockReference BlockRef = (BlockReference)tr.GetObject(BlockObjId, OpenMode.ForRead);
                        // The layer record of each block's own layer is read so the frozen and off
                        // states can be tested.
                        var lt = (LayerTable)tr.GetObject(currDB.LayerTableId, OpenMode.ForRead);
                        var ltr = (LayerTableRecord)tr.GetObject(lt[BlockRef.Layer], OpenMode.ForRead);
                        // && binds tighter than ||, so this reads as (skipFrozenLayers and frozen)
                        // or (skipOffLayers and off). With both parameters false, no block is
                        // skipped here.
                        if (skipFrozenLayers == true && ltr.IsFrozen == true || skipOffLayers == true && ltr.IsOff == true) continue;
                        // Names are compared after ToUpper, so these five block names are skipped
                        // whatever their case and are never tested for a spot point.
                        if (BlockRef.Name.ToUpper() == "TELBEVEX_TREE" || BlockRef.Name.ToUpper() == "TELBEVEX_DIRECTION" || BlockRef.Name.ToUpper() == "TELBEVEX_BASIC_STATION" || BlockRef.Name.ToUpper() == "TELBEVEX_MAIN_STATION" || BlockRef.Name.ToUpper() == "TELBEVEX_AUXILARY_STATION") continue;
                        cadAdditions.ZoomToObject(BlockObjId, false, 0.5);
                        // The search is centred on BlockRef.Position, the insertion point, with
                        // radius 0.05 × tolerance. With CurrentMapScale 2000, that radius is 0.1.
                        var result2 = cadAdditions.SelectObjectsByRadius(BlockRef.Position, 0.05 * tolerance, SpotHeightFilter);
                        if (result2.Status != PromptStatus.OK)
                            {
                            // Each block without a nearby spot point gets one row with flag 74,
                            // its own layer and its handle.
                            System.Data.DataRow newrwx = objList.NewRow();
                            newrwx["featuretype"] = "Block";
                            newrwx["featurelayer"] = BlockRef.Layer;
                            newrwx["featurehandle"] = BlockRef.Handle.Value;
                            newrwx["flagtype"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(74).Name;
                            newrwx["flagtypeid"] = 74;
                            newrwx["flagcategory"] = CyroRio.Classes.MyFlagTypes.GetItemByValue(74).Category;
                            objList.Rows.Add(newrwx);
                            newAddedMistakeCount++;
                            }


                        }
                    }
                }
            // Stop is reached only after the loop has run. The early return above skips it, and on
            // that path the meter was never started.
            pm.Stop();

            // Returns the number of blocks flagged in this call.
            return newAddedMistakeCount;
            }
        }
    }
