/*
 * Adds an AutoCAD command that labels a major contour line with its elevation. It asks for a
 * point, reads the contour layer's colour from the "standard" table, ensures a label layer and
 * text style exist, then, inside one transaction, selects polylines on Major_Contour_Line near
 * that point. The nearest polyline is found by its closest point to the pick, and an MText showing
 * its elevation is placed there, turned along the line's local tangent. All sizes scale with the
 * current map scale divided by 1000.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Forms;
using System.Data;
using CyroRio.Classes;

namespace CyroRio
{
    public partial class MyCommands
    {
        //--------------------------------TELBEVEX Contour Labeling--------------------------------
        [CommandMethod("NCCDRAWCONTOURLABEL")]
        public void NCCDRAWCONTOURLABEL()
        {
            CAD_Additions cadAdd = new CAD_Additions();

            // The document is locked for the whole command because layers, a text style and an
            // MText are added to the database.
            using (DocumentLock docLock = caddoc.LockDocument())
            {

                PromptPointResult insPt = ed.GetPoint("\nنقطه برچسب گذاری را انتخاب نمایید:\n");
                // A cancelled or failed pick ends the command before anything is created.
                if (insPt.Status != PromptStatus.OK) return;

                Point3d insertPoint = insPt.Value;

                // The first matching row supplies the colour for the label layer; with no row the
                // command quietly stops.
                DataRow[] drs = tmpDS.Tables["standard"].Select("layer_dwg='Major_Contour_Line'");
                if (drs.Length == 0)
                {
                    return;
                }

                // Converts the map scale into drawing units per map millimetre, e.g. a scale of
                // 2000 gives 2.0, so the search radius is 10, the tangent sample 20 and the text
                // height 4.
                double MapMeter = Properties.Settings.Default.CurrentMapScale / 1000.0;

                /*****************************Layer Creation***********************************************/
                cadAdd.AddLayer("Major_Contour_Line_T", Convert.ToInt16(drs[0]["color_dwg"]));
                ObjectId labelStyleId = cadAdd.AddNewTextStyle("Telbevex_ContourLabel", "romanc.shx");

                using (Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    // Matches LWPOLYLINE or POLYLINE on Major_Contour_Line, but excludes entities
                    // whose group 70 flags share a bit with 88 (3D polyline, 3D mesh, polyface
                    // mesh). Only Polyline and Polyline2d are handled below.
                    TypedValue[] lnTypes =
                   {
                        new TypedValue((int)DxfCode.Operator, "<and"),   
                        new TypedValue((int)DxfCode.Operator, "<and"),      
                        new TypedValue((int)DxfCode.Operator, "<or"),       
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),  
                        new TypedValue((int)DxfCode.Start, "POLYLINE"),     
                        new TypedValue((int)DxfCode.Operator, "or>"),    
                        new TypedValue((int)DxfCode.Operator, "<and"),  
                        new TypedValue((int)DxfCode.Operator, "<not"),
                        new TypedValue((int)DxfCode.Operator, "&"),
                        new TypedValue((int)DxfCode.Int16, 88),
                        new TypedValue((int)DxfCode.Operator, "not>"),                              
                        new TypedValue((int)DxfCode.Operator, "and>"),                       
                        new TypedValue((int)DxfCode.Operator, "and>"),                
                        new TypedValue((int)DxfCode.Operator, "<or"),              
                        new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"),
                        new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"),
                        new TypedValue((int)DxfCode.Operator, "or>"),
                        new TypedValue((int)DxfCode.Operator, "and>")
                    };
                    SelectionFilter filter = new SelectionFilter(lnTypes);

                    /*****************************Selecting object***********************************************/
                    PromptSelectionResult res = cadAdd.SelectObjectsByRadius(insertPoint, 5 * MapMeter, filter);
                    // Nothing found within the radius ends the command, so dts below always has at
                    // least one row.
                    if (res.Status != PromptStatus.OK) return;

                    /****************************** finding closest polyline**********************************/
                    DataTable dtClst = new DataTable();
                    dtClst.Columns.Add("id", typeof(ObjectId));
                    dtClst.Columns.Add("dist", typeof(double));
                    dtClst.Columns.Add("point", typeof(Point3d));

                    // For each candidate, records its id, its closest point to the pick and that
                    // distance, so the rows can be sorted.
                    foreach (ObjectId id in res.Value.GetObjectIds())
                    {
                        Entity en = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        // A Polyline2d cannot answer directly, so it is copied into a fresh
                        // Polyline; a lightweight Polyline is used as opened.
                        Polyline pln = new Polyline();
                        if (en is Polyline)
                        {
                            pln = (Polyline)en;
                        }
                        if (en is Polyline2d)
                        {
                            Polyline2d pln2d = (Polyline2d)en;
                            pln.ConvertFrom(pln2d, false);
                        }

                        // Passing false measures to the polyline itself, without extending it past
                        // its ends.
                        Point3d cp = pln.GetClosestPointTo(insertPoint, false);
                        DataRow dr = dtClst.NewRow();

                        dr["id"] = id;
                        dr["dist"] = cadAdd.ReturnDistanceBetween(insertPoint, cp, false);
                        dr["point"] = cp;
                        dtClst.Rows.Add(dr);
                    }

                    // Sorting by ascending distance puts the nearest contour, and its closest
                    // point, in the first row.
                    DataRow[] dts = dtClst.Select("", "dist asc");

                    Point3d insPtLbl = (Point3d)dts[0]["point"];


                    /***********************************************************************************/

                    Entity selEnt = (Entity)tr.GetObject((ObjectId)dts[0]["id"], OpenMode.ForRead);
                    // The chosen entity is opened again and converted the same way, because the
                    // loop's converted copies are not kept.
                    Polyline selPln = new Polyline();
                    if (selEnt is Polyline)
                    {
                        selPln = (Polyline)selEnt;
                    }
                    if (selEnt is Polyline2d)
                    {
                        Polyline2d spln2d = (Polyline2d)selEnt;
                        selPln.ConvertFrom(spln2d, false);
                    }

                    // The tangent is measured at the label point over a span of 10 map
                    // millimetres; a NaN result keeps the fallback angle.
                    double tangentAngle = cadAdd.GetPolylineTangentRotationAtPoint(selPln, insPtLbl, 10 * MapMeter);
                    // The fallback angle adds three quarters of a turn to the orientation returned
                    // for the label point.
                    double labelAngle = (Math.PI * 1.5) + new UI.MyDrawPalette().GetLabelOrientation(insPtLbl);

                    if (!double.IsNaN(tangentAngle))
                    {
                        // The tangent fixes only the line's axis, so it and its reverse are both
                        // valid. Keep whichever lies within 100 degrees of the fallback angle so
                        // labels keep a consistent reading direction. The angles are compared
                        // the short way round the circle, so 0 and 2π count as equal.
                        if (Math.Abs(Math.IEEERemainder(tangentAngle - labelAngle, 2 * Math.PI)) < (Math.PI / 180.0) * 100)
                        {
                            // E.g. tangent 0.1 rad and fallback 0.5 rad differ by about 23
                            // degrees, so the tangent is kept as is.
                            labelAngle = tangentAngle;
                        }
                        else
                        {
                            // E.g. tangent 0.1 rad and fallback 3.0 rad differ by about 166
                            // degrees, so the label is turned to 0.1 + π.
                            labelAngle = tangentAngle + Math.PI;
                        }
                    }
                    //Probably PersainCAD and Windows in Persian language will conflict with decimal separator being ','
                    string decimalSep = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    // The elevation is shown with two decimals and the culture's separator is
                    // swapped for a point, e.g. 1234.5 becomes "1234,50" and then "1234.50"; the
                    // text height is 2 map millimetres.
                    cadAdd.InsertMText(string.Format("{0:0.00}", selPln.Elevation).Replace(decimalSep, "."), insPtLbl, 2 * (MapMeter), labelAngle, "Major_Contour_Line_T", 256, labelStyleId, AttachmentPoint.MiddleCenter);

                    // Committing writes the new MText; an early return inside the transaction
                    // leaves nothing from this transaction in the drawing.
                    tr.Commit();
                }
            }
        }
    }
}
