using CyroRio.Classes;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MyApplication = Autodesk.AutoCAD.ApplicationServices.Application;

namespace CyroRio.UI
{
    public partial class MyControlPalette : UserControl
    {
        /// <summary>
        /// Runs the contour checks in a fixed order: the state of the three layers, closure on the
        /// major and minor layers, then the label layer's contents and values. The order matters
        /// because later checks are skipped based on rows the earlier checks add to objList.
        /// Returns the number of rows added.
        /// </summary>
        private int CheckContours()
        {
            // The separator is read once and reused for every label at the parse step.
            String decimalMark = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToString(); // check the decimal point in the current culture info.
            int iErrorCount = 0;
            // One meter is shared by every phase. Each phase calls Start with its own caption and
            // limit, and Stop is called once at the end.
            var pm = new Autodesk.AutoCAD.Runtime.ProgressMeter();
                
                // Calls made from a palette run outside a command, so the document is locked
                // before its database is read. The using blocks release the lock and the
                // transaction even when an exception is thrown.
                using (cadDoc.LockDocument())
            {
                using (var trans = currDB.TransactionManager.StartTransaction())
                {
                    // Major_Contour_Line layer
                    // هر چهار شیء سراسری لایه منحنی نباید خاموش یا منجمد باشند
                    Autodesk.AutoCAD.DatabaseServices.LayerTable lt;
                        // Open the Layer table for read
                        lt = trans.GetObject(currDB.LayerTableId,Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTable;
                    // A missing layer is recorded as flag 43. The closed-line check for this layer
                    // later runs only when no row in objList has flagtypeid 43, and that includes
                    // rows already present before this call.
                    if (lt.Has("Major_Contour_Line"))
                    {
                        var dbLayer = trans.GetObject(lt["Major_Contour_Line"], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTableRecord;
                        // isHidden is true when the layer is frozen or turned off, which is the
                        // state that gets flagged.
                        var isHidden = dbLayer.IsFrozen || dbLayer.IsOff; // Check for frozen or off layer.
                        if (isHidden) // فعال نبودن لایه منحنی میزان اصلی
                        {
                            var dr = objList.NewRow();
                            dr["featuretype"] = "Layer";
                            dr["featurelayer"] = "Major_Contour_Line";
                            // Handle.Value is the layer's numeric handle. Rows for a missing layer
                            // store DBNull instead, so the featurehandle column must accept nulls.
                            dr["featurehandle"] = dbLayer.Handle.Value;
                            // The same id appears three times in each row: flagtype, flagtypeid
                            // and flagcategory. All three must change together, or the row's name
                            // and category describe a different flag than its id.
                            dr["flagtype"] = MyFlagTypes.GetItemByValue(31).Name; // 	فعال |  نبودن لایه منحنی میزان اصلی | غیر فعال بودن لایه
                            dr["flagtypeid"] = 31;
                            dr["flagcategory"] = MyFlagTypes.GetItemByValue(31).Category;
                            objList.Rows.Add(dr);
                            // Every row added is paired with one increment, so the returned count
                            // equals the number of rows this call adds.
                            iErrorCount += 1;

                        }

                    }
                    else // اگر لایه نباشد
                    {
                        var dr = objList.NewRow();
                        dr["featuretype"] = "Layer";
                        dr["featurelayer"] = "Major_Contour_Line";
                        dr["featurehandle"] = DBNull.Value;
                        dr["flagtype"] = MyFlagTypes.GetItemByValue(43).Name; // 		نبودن لایه منحنی میزان اصلی
                        dr["flagtypeid"] = 43;
                        dr["flagcategory"] = MyFlagTypes.GetItemByValue(43).Category;
                        objList.Rows.Add(dr);
                        iErrorCount += 1;
                    }

                    // Major_Contour_Line_T label layer
                    if (lt.Has("Major_Contour_Line_T"))
                    {
                        // A missing label layer is recorded as flag 44, and that row alone decides
                        // whether the label checks further down run.
                        var dbLayer2 = trans.GetObject(lt["Major_Contour_Line_T"], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTableRecord;
                        var isHidden = dbLayer2.IsFrozen || dbLayer2.IsOff; // Check for frozen or off layer.
                        if (isHidden) // فعال نبودن لایه برچسب منحنی میزان اصلی
                        {
                            var dr = objList.NewRow();
                            dr["featuretype"] = "Layer";
                            dr["featurelayer"] = "Major_Contour_Line_T";
                            dr["featurehandle"] = dbLayer2.Handle.Value;
                            dr["flagtype"] = MyFlagTypes.GetItemByValue(32).Name; // 		فعال |  نبودن لایه برچسب منحنی میزان اصلی | غیر فعال بودن لایه
                            dr["flagtypeid"] = 32;
                            dr["flagcategory"] = MyFlagTypes.GetItemByValue(32).Category;
                            objList.Rows.Add(dr);
                            iErrorCount += 1;

                        }

                    }
                    else // اگر لایه نباشد
                    {
                        var dr = objList.NewRow();
                        dr["featuretype"] = "Layer";
                        dr["featurelayer"] = "Major_Contour_Line_T";
                        dr["featurehandle"] = DBNull.Value;
                        dr["flagtype"] = MyFlagTypes.GetItemByValue(44).Name; // 		نبودن لایه برچسب منحنی میزان اصلی
                        dr["flagtypeid"] = 44;
                        dr["flagcategory"] = MyFlagTypes.GetItemByValue(44).Category;
                        objList.Rows.Add(dr);
                        iErrorCount += 1;
                    }

                    // Minor_Contour_Line layer
                    if (lt.Has("Minor_Contour_Line"))
                    {
                        // A missing minor layer is recorded as flag 45, which gates the minor
                        // closed-line check. No label layer is checked for minor contours.
                        var dbLayer = trans.GetObject(lt["Minor_Contour_Line"], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTableRecord;
                        var isHidden = dbLayer.IsFrozen || dbLayer.IsOff; // Check for frozen or off layer.
                        if (isHidden) // فعال نبودن لایه منحنی میزان فرعی
                        {
                            var dr = objList.NewRow();
                            dr["featuretype"] = "Layer";
                            dr["featurelayer"] = "Minor_Contour_Line";
                            dr["featurehandle"] = dbLayer.Handle.Value;
                            dr["flagtype"] = MyFlagTypes.GetItemByValue(33).Name; // 		فعال |  نبودن لایه منحنی میزان فرعی | غیر فعال بودن لایه
                            dr["flagtypeid"] = 33;
                            dr["flagcategory"] = MyFlagTypes.GetItemByValue(33).Category;
                            objList.Rows.Add(dr);
                            iErrorCount += 1;

                        }

                    }
                    else // اگر لایه نباشد
                    {
                        var dr = objList.NewRow();
                        dr["featuretype"] = "Layer";
                        dr["featurelayer"] = "Minor_Contour_Line";
                        dr["featurehandle"] = DBNull.Value;
                        dr["flagtype"] = MyFlagTypes.GetItemByValue(45).Name; // 		نبودن لایه منحنی میزان فرعی
                        dr["flagtypeid"] = 45;
                        dr["flagcategory"] = MyFlagTypes.GetItemByValue(45).Category;
                        objList.Rows.Add(dr);
                        iErrorCount += 1;
                    }

                    // بسته بودن خطوط Major_Contour_Line
                    // As a filter condition, "<and" and its matching "and>" may either discard or pass objects.
                    // A starting "<and" encountered during filter processing discards objects that do not match 
                    // the enclosed value list. A starting "<and" followed by a "<not" discards objects that 
                    // match the relevant value list and allows all other objects. An "and>" encountered ends the 
                    // current "and" operation.
                    // ("<and",(-4 . "<or"),(0 . "LWPOLYLINE"),(0 . "POLYLINE"),(-4 . "or>"),(-4 . "<and"),(-4 . "<not"),(-4 . "&"),(70 . 88),(-4 . "not>"),(-4 . "and>"),(-4 . "<and"),(8 . "Major_Contour_Line"),(-4 . "and>"))
                    if (objList.Select("flagtypeid=43").Length == 0) 
                    {
                        // This filter passes objects on Major_Contour_Line that are not LWPOLYLINE
                        // or POLYLINE, or whose group 70 has bit 8, 16 or 64 set (a 3D polyline,
                        // open or closed, or a mesh). The top-level items are joined by an
                        // implicit and. Every object that passes is flagged 25.
                        var tvs = new[]
                        {
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue (-4, "<or"),
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<not"), // closed polylines
                           new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<or"), // or pline
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "POLYLINE"), // обычная
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "or>"),     // or pline
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "not>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "&"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.PolylineFlag,88), // 3D polyline or mesh
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "or>"),
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<and"),
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, "Major_Contour_Line"),
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "and>"),
                    };
                        var sf = new Autodesk.AutoCAD.EditorInput.SelectionFilter(tvs);
                        var selection = ed.SelectAll(sf); // get all objects that passed the criteria.
                        if (selection.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK) // number of objects that passed the criteria, is greater than 0
                        {
                            pm.Start("کنترل نوع عوارض لایه منحنی میزان اصلی ");
                            // The limit equals the selection count and MeterProgress is called
                            // once per object, so the meter reaches its end with the last object.
                            pm.SetLimit(selection.Value.Count);  // use for progressmeter.
                            // DoEvents lets the palette process pending window messages while the
                            // loop runs, so the progress meter can repaint.
                            Application.DoEvents();
                            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objId in selection.Value.GetObjectIds())
                            {
                                pm.MeterProgress();
                                Application.DoEvents();
                                var dbObject = trans.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                string[] objType = dbObject.GetType().ToString().Split('.');
                                var dr = objList.NewRow();
                                // featuretype is the last segment of the .NET type name; for
                                // example, "Autodesk.AutoCAD.DatabaseServices.Line" gives "Line".
                                // Layer-level rows use fixed strings such as "Layer", "Polyline"
                                // or "TEXT" instead.
                                dr["featuretype"] = objType[objType.Length - 1];
                                dr["featurelayer"] = dbObject.Layer;
                                dr["featurehandle"] = dbObject.Handle.Value;
                                dr["flagtype"] = MyFlagTypes.GetItemByValue(25).Name;
                                dr["flagtypeid"] = 25;
                                dr["flagcategory"] = MyFlagTypes.GetItemByValue(25).Category;
                                objList.Rows.Add(dr);
                                iErrorCount += 1;

                            }

                        }
                        // بسته بودن خطوط Major_Contour_Line
                        // As a filter condition, "<and" and its matching "and>" may either discard or pass objects.
                        // A starting "<and" encountered during filter processing discards objects that do not match 
                        // the enclosed value list. A starting "<and" followed by a "<not" discards objects that 
                        // match the relevant value list and allows all other objects. An "and>" encountered ends the 
                        // current "and" operation.
                        // This enables to filter entity types as well as properties.
                        // (<and, (-4.<and), (-4.<or), (0.LWPOLYLINE), (0.POLYLINE), (-4.or>), (-4.<and), (-4.<not), (-4.&), (70.88), (-4.not>), (-4.and>), (-4.and>), (8.Major_Contour_Line), (-4.and>))
                        tvs = new[]
                       {
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue (-4, "<and"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue (-4, "<and"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue (-4, "<or"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "POLYLINE"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "or>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<and"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<not"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "&"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.PolylineFlag,88), // 3D polyline or mesh
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "not>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "and>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "and>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, "Major_Contour_Line"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "and>")
                        };
                        // The second filter passes LWPOLYLINE and POLYLINE objects on
                        // Major_Contour_Line that are no 3D polyline or mesh. Only
                        // the case where none pass is recorded, as a single layer-level flag 47
                        // with no handle.
                        sf = new Autodesk.AutoCAD.EditorInput.SelectionFilter(tvs);
                        selection = ed.SelectAll(sf); // get all objects that passed the criteria.
                        // SelectAll returns a non-OK status when nothing matches, so an empty
                        // result is detected here through the status rather than through a count.
                        if (selection.Status !=Autodesk.AutoCAD.EditorInput.PromptStatus.OK) // no objects passed the criteria
                        {
                            var dr = objList.NewRow();
                            dr["featuretype"] = "Polyline";
                            dr["featurelayer"] = "Major_Contour_Line";
                            dr["featurehandle"] = DBNull.Value;
                            dr["flagtype"] = MyFlagTypes.GetItemByValue(47).Name; // 		عدم حضور خطوط بسته در لایه منحنی میزان اصلی
                            dr["flagtypeid"] = 47;
                            dr["flagcategory"] = MyFlagTypes.GetItemByValue(47).Category;
                            objList.Rows.Add(dr);
                            iErrorCount += 1;
                        }
                    }

                    // بسته بودن خطوط Minor_Contour_Line
                    if (objList.Select("flagtypeid=45").Length == 0)
                    {
                        // This is the same filter as for the major layer, applied to
                        // Minor_Contour_Line. It runs only when no row with flagtypeid 45 exists.
                        var tvs = new[]
                        {
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue (-4, "<or"),
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<not"), // closed polylines
                           new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<or"), // or pline
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "POLYLINE"), // обычная
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "or>"),     // or pline
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "not>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "&"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.PolylineFlag,88), // 3D polyline or mesh
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "or>"),
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<and"),
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, "Minor_Contour_Line"),
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "and>"),
                    };
                        var sf = new Autodesk.AutoCAD.EditorInput.SelectionFilter(tvs);
                        var selection = ed.SelectAll(sf); // get all objects that passed the criteria.
                        if (selection.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK) // number of objects that passed the criteria, is greater than 0
                        {
                            //       عوارض غیر بسته در لایه منحنی میزان فرعی
                            pm.Start("کنترل نوع عوارض لایه منحنی میزان اصلی و فرعی");
                            pm.SetLimit(selection.Value.Count);  // use for progressmeter.
                            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objId in selection.Value.GetObjectIds())
                            {
                                pm.MeterProgress();
                                Application.DoEvents();
                                var dbObject = trans.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                string[] objType = dbObject.GetType().ToString().Split('.');
                                var dr = objList.NewRow();
                                dr["featuretype"] = objType[objType.Length - 1];
                                dr["featurelayer"] = dbObject.Layer;
                                dr["featurehandle"] = dbObject.Handle.Value;
                                // Open objects on the minor layer reuse flag 25, the same id as on
                                // the major layer. Only featurelayer tells them apart.
                                dr["flagtype"] = MyFlagTypes.GetItemByValue(25).Name; // 		عوارض غیر بسته در لایه منحنی میزان فرعی
                                dr["flagtypeid"] = 25;
                                dr["flagcategory"] = MyFlagTypes.GetItemByValue(25).Category;
                                objList.Rows.Add(dr);
                                iErrorCount += 1;
                            }
                        }
                        // Check for closed Minor Contour Line (this filter will pass objects that don't match inner conditions)
                        // As a filter condition, "<and" and its matching "and>" may either discard or pass objects.
                        // A starting "<and" encountered during filter processing discards objects that do not match 
                        // the enclosed value list. A starting "<and" followed by a "<not" discards objects that 
                        // match the relevant value list and allows all other objects. An "and>" encountered ends the 
                        // current "and" operation.
                        // This enables to filter entity types as well as properties
                        // (<and, (-4.<and), (-4.<or), (0.LWPOLYLINE), (0.POLYLINE), (-4.or>), (-4.<and), (-4.<not), (-4.&), (70.88), (-4.not>), (-4.and>), (-4.and>), (8.Minor_Contour_Line), (-4.and>))
                        tvs = new[]
                       {
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue (-4, "<and"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue (-4, "<and"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue (-4, "<or"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "POLYLINE"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "or>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<and"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<not"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "&"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.PolylineFlag,88), // 3D polyline or mesh
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "not>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "and>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "and>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, "Minor_Contour_Line"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "and>")
                        };
                        sf = new Autodesk.AutoCAD.EditorInput.SelectionFilter(tvs);
                        sf = new Autodesk.AutoCAD.EditorInput.SelectionFilter(tvs);
                        selection = ed.SelectAll(sf); // get all objects that passed the criteria.
                        // Flag 48 is the minor-layer counterpart of 47. It is added at most once
                        // and without a handle.
                        if (selection.Status !=Autodesk.AutoCAD.EditorInput.PromptStatus.OK) // عدم حضور خطوط بسته در لایه منحنی میزان فرعی
                        {
                            var dr = objList.NewRow();
                            dr["featuretype"] = "Polyline";
                            dr["featurelayer"] = "Minor_Contour_Line";
                            dr["featurehandle"] = DBNull.Value;
                            dr["flagtype"] = MyFlagTypes.GetItemByValue(48).Name;
                            dr["flagtypeid"] = 48;
                            dr["flagcategory"] = MyFlagTypes.GetItemByValue(48).Category;
                            objList.Rows.Add(dr);
                            iErrorCount += 1;
                        }
                    }

                    // چسبیدن برچسب های متن رقم ارتفاعات به منحنی های میزان اصلی
                    // Major_Contour_Line_T label layer. Make sure all contours have labels.
                    // check for label texts that are alone in the drawing and not snapped to contours.
                    if (objList.Select("flagtypeid=44").Length == 0)
                    {

                        // Passes every object on Major_Contour_Line_T that is neither TEXT nor
                        // MTEXT; each one is flagged 34.
                        var tvs = new[]
                        {
                        new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<not"), // selecting objects on the Major_Contour_Line_T layer that are not text labels.
                          new Autodesk.AutoCAD.DatabaseServices.TypedValue (-4, "<or"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "TEXT"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "MTEXT"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "or>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "not>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<and"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, "Major_Contour_Line_T"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "and>")
                    };
                        var sf = new Autodesk.AutoCAD.EditorInput.SelectionFilter(tvs);
                        var selection = ed.SelectAll(sf);
                        if (selection.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK) // عوانص غیر متن در لایه برچسب منحنی میزان اصلی
                        {
                            pm.Start("کنترل نوع عوارض لایه برچسب منحنی میزان اصلی");
                            pm.SetLimit(selection.Value.Count);  // use for progressmeter.
                            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objId in selection.Value.GetObjectIds())
                            {
                                pm.MeterProgress();
                                Application.DoEvents();
                                var dbObject = trans.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                string[] objType = dbObject.GetType().ToString().Split('.');
                                var dr = objList.NewRow();
                                dr["featuretype"] = objType[objType.Length - 1];
                                dr["featurelayer"] = dbObject.Layer;
                                dr["featurehandle"] = dbObject.Handle.Value;
                                dr["flagtype"] = MyFlagTypes.GetItemByValue(34).Name; // عوانص غیر متن در لایه برچسب منحنی میزان اصلی
                                dr["flagtypeid"] = 34;
                                dr["flagcategory"] = MyFlagTypes.GetItemByValue(34).Category;
                                objList.Rows.Add(dr);
                                iErrorCount += 1;
                            }
                        }
                        // Major_Contour_Line_T label layer.Make sure all contours have labels.
                        // check for label texts that are alone in the drawing and not snapped to contours.
                        tvs = new[]
                       {
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<and"), // selecting only text labels.
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "<or"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "TEXT"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "MTEXT"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "or>"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, "Major_Contour_Line_T"),
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(-4, "and>")
                        };
                        // Selects only TEXT and MTEXT on the label layer. These are the labels
                        // whose value, orientation and elevation are checked below.
                        sf = new Autodesk.AutoCAD.EditorInput.SelectionFilter(tvs);
                        selection = ed.SelectAll(sf); // get all objects that passed the criteria.
                        if (selection.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                        {
                            // Flag 28 here is the same layer-level row the else branch adds when
                            // the selection status is not OK.
                            if (selection.Value.Count == 0) // عدم حضور متن در لایه برچسب منحنی میزان اصلی
                            {
                                var dr = objList.NewRow();
                                dr["featuretype"] = "TEXT";
                                dr["featurelayer"] = "Major_Contour_Line_T";
                                dr["featurehandle"] = DBNull.Value;
                                dr["flagtype"] = MyFlagTypes.GetItemByValue(28).Name;
                                dr["flagtypeid"] = 28;
                                dr["flagcategory"] = MyFlagTypes.GetItemByValue(28).Category;
                                objList.Rows.Add(dr);
                                iErrorCount += 1;
                            }
                            pm.Start("کنترل مقدار و جهت برچسب منحنی میزان اصلی");
                            pm.SetLimit(selection.Value.Count);  // use for progressmeter.
                            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objId in selection.Value.GetObjectIds())
                            {
                                pm.MeterProgress();
                                Application.DoEvents();
                                var dbObject = trans.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                // textValue is always reassigned below, since the selection passes
                                // only TEXT and MTEXT.
                                string textValue = "";
                                // get label text.
                                if (dbObject is Autodesk.AutoCAD.DatabaseServices.DBText)
                                {
                                    var dbText = trans.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBText;
                                    textValue = dbText.TextString.Trim();
                                }
                                else
                                {
                                    // Anything that is not DBText is read as MText, which holds
                                    // because the filter passes only these two types. MText.Text
                                    // returns the content without formatting codes, so those codes
                                    // do not reach the parse step.
                                    var dbText = trans.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.MText;
                                    textValue = dbText.Text.Trim();
                                }

                                // try convert value to numeric.
                                string[] objType = dbObject.GetType().ToString().Split('.');
                                try
                                {
                                    // Both "." and "/" are turned into the culture's decimal
                                    // separator before parsing with the current culture. With a
                                    // "," separator, "1250.5" and "1250/5" both become "1250,5"
                                    // and parse as 1250.5. An empty label fails to parse and is
                                    // flagged 30. The parsed value is discarded; only whether
                                    // parsing succeeds matters here.
                                    var labelValue = Convert.ToDouble(textValue.Replace(".", decimalMark).Replace("/", decimalMark));
                                }

                                catch
                                {
                                    // if not numeric, then skip to the next label.
                                    // "متن" غیر عددی برچسب منحنی میزان اصلی
                                    {
                                        var dr = objList.NewRow();
                                        dr["featuretype"] = objType[objType.Length - 1];
                                        dr["featurelayer"] = dbObject.Layer;
                                        dr["featurehandle"] = dbObject.Handle.Value;
                                        dr["flagtype"] = MyFlagTypes.GetItemByValue(30).Name; // "متن" غیر عددی برچسب منحنی میزان اصلی
                                        dr["flagtypeid"] = 30;
                                        dr["flagcategory"] = MyFlagTypes.GetItemByValue(30).Category;
                                        objList.Rows.Add(dr);
                                        iErrorCount += 1;
                                    }
                                    // A non-numeric label skips the orientation and elevation
                                    // checks, so it gets exactly one row, flag 30.
                                    continue;
                                }

                                //    Only numeric label texts here. Next, determine if label text alignment
                                //    is correct.
                                var customLabel = new CustomContourLabel(objId);
                                // Orientation and elevation are checked independently, so one
                                // numeric label can add two rows, 29 and then 30.
                                if (!customLabel.CheckLabelOrientation())
                                {
                                    // عدم رعایت جهت عمومی منحنی میزان
                                    var dr = objList.NewRow();
                                    dr["featuretype"] = objType[objType.Length - 1];
                                    dr["featurelayer"] = dbObject.Layer;
                                    dr["featurehandle"] = dbObject.Handle.Value;
                                    dr["flagtype"] = MyFlagTypes.GetItemByValue(29).Name; // 	عدم رعایت جهت عمومی منحنی میزان
                                    dr["flagtypeid"] = 29;
                                    dr["flagcategory"] = MyFlagTypes.GetItemByValue(29).Category;
                                    objList.Rows.Add(dr);
                                    iErrorCount += 1;

                                }

                                //       Only numeric label texts here. Make sure the curve elevation value and 
                                //       label value match
                                if (!customLabel.CheckLabelElevationValue())
                                {
                                    //  "متن" غیر عددی برچسب منحنی میزان اصلی
                                    var dr = objList.NewRow();
                                    // A failed elevation check is recorded with flag 30, the same
                                    // id used for a non-numeric label. The two cases share
                                    // flagtypeid, flagtype and category.
                                    dr["featuretype"] = objType[objType.Length - 1];
                                    dr["featurelayer"] = dbObject.Layer;
                                    dr["featurehandle"] = dbObject.Handle.Value;
                                    dr["flagtype"] = MyFlagTypes.GetItemByValue(30).Name; //  "متن" غیر عددی برچسب منحنی میزان اصلی
                                    dr["flagtypeid"] = 30;
                                    dr["flagcategory"] = MyFlagTypes.GetItemByValue(30).Category;
                                    objList.Rows.Add(dr);
                                    iErrorCount += 1;
                                }
                            }
                        }
                        else
                        {
                            // عدم حضور متن در لایه برچسب منحنی میزان اصلی
                            var dr = objList.NewRow();
                            dr["featuretype"] = "TEXT";
                            dr["featurelayer"] = "Major_Contour_Line_T";
                            dr["featurehandle"] = DBNull.Value;
                            dr["flagtype"] = MyFlagTypes.GetItemByValue(28).Name;
                            dr["flagtypeid"] = 28;
                            dr["flagcategory"] = MyFlagTypes.GetItemByValue(28).Category;
                            objList.Rows.Add(dr);
                            iErrorCount += 1;
                        }
                    }
                    // All objects are opened for read, so committing ends the transaction without
                    // changing the drawing.
                    trans.Commit();
                }
            }
            // Stop runs after the lock and transaction are released and closes the meter for every
            // phase above.
            pm.Stop();
            // The result counts only rows added by this call, not rows that were already in
            // objList.
            return iErrorCount;
        }
    }
}
