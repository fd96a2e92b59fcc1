/*
 * Two AutoCAD commands on the partial MyCommands class, both using the document, editor and
 * database fields it shares (caddoc, ed, currDB) and a CAD_Additions helper.
 * NCCDRAWPROJECTBOUNDARY asks for a distance and has the helper fill its childsDT table from a
 * square around the drawing extents. It then draws a rectangle for each row at the smallest diag
 * value found. Those rectangles become regions that are united, turned into polylines and erased,
 * across four transactions run in that order under one document lock. NCCDRAWDIRECTION takes a
 * start point and a dragged direction and inserts a scaled, rotated direction block.
 */
using System;
using System.Linq;
using System.Data;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using System.Windows.Forms;
using CyroRio.Classes;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.GraphicsInterface;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace CyroRio
{    
    public partial class MyCommands
    {
        #region Project Boundary
        /// <summary>
        /// Builds the outer boundary from the tile rectangles that GetExtents leaves in childsDT,
        /// styled by the 'Boundary Limit' row of the standard table.
        /// </summary>
        [CommandMethod("NCCDRAWPROJECTBOUNDARY")]
        public void NCCDRAWPROJECTBOUNDARY_OLD() 
        {
            // ACADPREFIX holds a semicolon-separated list of support paths, and only the first is
            // used to find the linetype file.
            string myPath = Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];

            // The trailing backslash is dropped because "\\TELBEVEX.lin" is appended to this path
            // later.
            myPath = myPath.TrimEnd('\\');


            // The value must be positive, with 100 as the default, and it is passed as the last
            // argument to GetExtents. Cancelling the prompt ends the command.
            PromptDoubleOptions distanceOptions = new PromptDoubleOptions("\nمقدار حداقل بازه جستجو را وارد کنید:");
            distanceOptions.AllowZero = false;
            distanceOptions.AllowNegative = false;
            distanceOptions.AllowNone = false;
            distanceOptions.DefaultValue = 100;

            PromptDoubleResult distanceResult= ed.GetDouble(distanceOptions);
            if (distanceResult.Status != PromptStatus.OK) return;

            double dist = distanceResult.Value;

            


            CAD_Additions cad_tools = new CAD_Additions();
            // Cleared so that the table holds only the rows written by the GetExtents call below.
            cad_tools.childsDT.Rows.Clear();
            cad_tools.ZoomExtents();

            // The search area is a square whose side is the larger drawing dimension, centred on
            // the extents. For Extmin (0,0) and Extmax (800,500), cValue is 800, the centre is
            // (400,250) and the square runs from (0,-150) to (800,650).
            double cWidth = (currDB.Extmax.X - currDB.Extmin.X);
            double cHeigth = (currDB.Extmax.Y - currDB.Extmin.Y);
            double cValue = Math.Max(cWidth, cHeigth);
            Point3d cCenter = new Point3d((currDB.Extmax.X + currDB.Extmin.X) / 2, (currDB.Extmax.Y + currDB.Extmin.Y) / 2, 0);

            // The rows this leaves in childsDT supply the parrentid, diag and corner columns x1,
            // y1, x2 and y2 read below.
            cad_tools.GetExtents(0, new Extents3d(new Point3d(cCenter.X - cValue / 2, cCenter.Y - cValue / 2, 0), new Point3d(cCenter.X + cValue / 2, cCenter.Y + cValue / 2, 0)), dist);

            // Only rows with a nonzero parrentid are sorted by diag ascending, so the first row
            // gives the smallest diag level. If no such row exists, nothing is drawn.
            DataRow[] selectedChilds = cad_tools.childsDT.Select("not parrentid=0","diag asc");
            if (selectedChilds.Length == 0) return;
            short DIAG = Convert.ToInt16(selectedChilds[0]["diag"]);

            // This second filter does not exclude parrentid 0, so it takes every row whose diag
            // equals the chosen level.
            selectedChilds = cad_tools.childsDT.Select("diag=" + DIAG.ToString());
            // The regions made below from the tiles; regions already in the drawing are left alone.
            ObjectIdCollection newRegions = new ObjectIdCollection();

            using (caddoc.LockDocument())
            {
                using (Transaction transaction = currDB.TransactionManager.StartTransaction())
                {
                    
                    BlockTable blocktable;
                    blocktable = transaction.GetObject(currDB.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as BlockTable;

                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr;
                    btr = transaction.GetObject(blocktable[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                    DBObjectCollection dbCol = new DBObjectCollection();
               
                    if (selectedChilds.Length == 0)
                    {
                        return;
                    }

                    // Without a 'Boundary Limit' row the command stops here. The transaction is
                    // disposed without Commit, so nothing in it is saved.
                    DataRow[] dr = tmpDS.Tables["standard"].Select("English_Name='Boundary Limit'");

                    if (dr.Length == 0) return;

                    int telbevexLineColor = Convert.ToInt16(dr[0]["color_dwg"]);
                    string telbevexLineLayer = dr[0]["layer_dwg"].ToString();
                    string telbevexLineStyle = dr[0]["style_dwg"].ToString();

                    // Only the text before the first separator is used as the linetype name. For
                    // example, "DASHED,0.5" gives "DASHED".
                    telbevexLineStyle = telbevexLineStyle.Split(',', ';', '\'', '.', '/', ' ')[0];
                    ObjectId id2 = cad_tools.LoadLineTypeFromFile(telbevexLineStyle, myPath + "\\TELBEVEX.lin");
                    cad_tools.AddLayer(telbevexLineLayer, telbevexLineColor, telbevexLineStyle);
                    // The boundary layer stays current after the command ends.
                    Application.SetSystemVariable("clayer", telbevexLineLayer);

                    foreach (DataRow dr_sc in selectedChilds)
                    {
                        double v1_x = Convert.ToDouble(dr_sc["x1"]);
                        double v1_y = Convert.ToDouble(dr_sc["y1"]);
                        double v2_x = Convert.ToDouble(dr_sc["x2"]);
                        double v2_y = Convert.ToDouble(dr_sc["y2"]);
                        Point2dCollection ptCol = new Point2dCollection();
                        ptCol.Add(new Point2d(v1_x, v1_y));
                        // The corners are added in turn around the rectangle, so the closed
                        // polyline does not cross itself whichever of x1/x2 and y1/y2 is larger.
                        ptCol.Add(new Point2d(v1_x, v2_y));
                        ptCol.Add(new Point2d(v2_x, v2_y));
                        ptCol.Add(new Point2d(v2_x, v1_y));




                        ObjectId lpID = cad_tools.Draw2DPolyline(ptCol, telbevexLineLayer, telbevexLineColor, 0, true, true);
                        Entity ent = (Entity)transaction.GetObject(lpID, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                        dbCol.Add(ent);
                        // Each rectangle is erased from the drawing but kept in dbCol as input for
                        // the region build, so only regions remain from this step.
                        ent.Erase();


                    }



                    DBObjectCollection dbCol_gharzi = new DBObjectCollection();

                    // Each closed rectangle in dbCol yields one region. These separate, possibly
                    // overlapping regions are merged in the next transaction.
                    dbCol_gharzi = Region.CreateFromCurves(dbCol);

                    foreach (DBObject regionObject in dbCol_gharzi)
                    {

                        Region acRegion = (Region)regionObject;


                        acRegion.Layer = telbevexLineLayer;
                        acRegion.ColorIndex = telbevexLineColor;
                        // The ids are recorded so that the later steps touch only the regions made
                        // here.
                        newRegions.Add(btr.AppendEntity(acRegion));
                        transaction.AddNewlyCreatedDBObject(acRegion, true);
                    }
                    transaction.Commit();
                    

                }

                using (Transaction transaction = currDB.TransactionManager.StartTransaction())
                {
                    BlockTable blocktable;
                    blocktable = transaction.GetObject(currDB.BlockTableId, OpenMode.ForRead) as BlockTable;

                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr;
                    btr = transaction.GetObject(blocktable[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                    TypedValue[] acTypValAr = new TypedValue[1];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "REGION"), 0);

                    SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                   
                    PromptSelectionResult psr= ed.SelectAll(acSelFtr);

                    // The selection only checks that the drawing holds some region. The union
                    // works on newRegions, not on the selected ids.
                    if (psr.Status==PromptStatus.OK)
                    {
                        if (newRegions.Count > 1)
                        {
                            // Every other region made above is united into the first one. A region
                            // whose union throws is skipped, and the loop moves on.
                            Region sourceRegion = (Region)transaction.GetObject(newRegions[0], OpenMode.ForWrite);
                            for (int i = 1; i < newRegions.Count; i++)
                            {
                                try
                                {                    
                                    Region otherRegion = (Region)transaction.GetObject(newRegions[i], OpenMode.ForWrite);
                                    sourceRegion.BooleanOperation(BooleanOperationType.BoolUnite, otherRegion);
                                    otherRegion.Dispose();
                                }
                                catch { }
                            }

                            // With one region or fewer, nothing changes, and the transaction ends
                            // without Commit.
                            transaction.Commit();
                        }
                    }
                    
                }

                using (Transaction transaction = currDB.TransactionManager.StartTransaction())
                {
                    TypedValue[] acTypValAr = new TypedValue[1];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "REGION"), 0);

                    SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

                    PromptSelectionResult psr = ed.SelectAll(acSelFtr);

                    if (psr.Status == PromptStatus.OK)
                    {
                        

                        // Only the first region made above is turned into polylines, so the merged
                        // result is expected there.
                        Region acRegion = (Region)transaction.GetObject(newRegions[0], OpenMode.ForWrite);
                        // newRegions[0] is the region that received the unions, so its outline is
                        // the combined boundary.
                        cad_tools.ConvertRegiontoMultiplePolylines(acRegion,true);
                        // The converted region is erased, which leaves its polylines as the
                        // visible boundary.
                        acRegion.Erase();
                    }

                    transaction.Commit();
                }


                using (Transaction transaction = currDB.TransactionManager.StartTransaction())
                {
                    TypedValue[] acTypValAr = new TypedValue[1];
                    acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "REGION"), 0);

                    SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

                    PromptSelectionResult psr = ed.SelectAll(acSelFtr);

                    if (psr.Status == PromptStatus.OK)
                    {
                        // Any regions of this run still left are erased, including those already
                        // united into the first and those skipped after a failed union.
                        foreach (ObjectId lpID in psr.Value.GetObjectIds())
                        {
                            // Regions that were in the drawing before this command are skipped.
                            if (!newRegions.Contains(lpID)) continue;

                            Entity ent = (Entity)transaction.GetObject(lpID, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                            ent.Erase();
                        }
                    }

                    transaction.Commit();
                }

            }



        }

        #endregion


        /// <summary>
        /// Places a direction marker: the user picks a point, drags a line to set the bearing, and
        /// a block is inserted there.
        /// </summary>
        [CommandMethod("NCCDRAWDIRECTION")]
        public void NCCDRAWDIRECTION()
        {
            string myPath = Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            CAD_Additions cad_tools = new CAD_Additions();
            using (caddoc.LockDocument())
            {
                PromptPointResult p_Result = ed.GetPoint("\nنقطه شروع را انتخاب نمایید:\n");
                if (p_Result.Status != PromptStatus.OK) return;
                Point3d pointCenter = p_Result.Value;
                // LineJigger drags a line from the picked point. Receiving the LineJigger.NoPoint
                // value ends the command without inserting.
                Point3d directionPoint = LineJigger.Jig(pointCenter, false);
                if (directionPoint.Equals(LineJigger.NoPoint))
                {
                    return;
                }

                

                double anAngle = cad_tools.ReturnAzimuthInDegrees(pointCenter.X, pointCenter.Y, directionPoint.X, directionPoint.Y);
                // The block scale comes from the stored map scale divided by 1000. For example, a
                // CurrentMapScale of 2000 gives a factor of 2.0 on all three axes.
                double myMapScale= Properties.Settings.Default.CurrentMapScale/1000.0;

                Utils.SetFocusToDwgView();
                // The block definition is imported from the Blocks folder under the first support
                // path before the insert refers to it by name.
                cad_tools.ImportBlocks(myPath + "\\Blocks\\Telbevex_DIRECTION.dwg");
                // The rotation is the azimuth negated and converted to radians. For example, an
                // azimuth of 90 gives -π/2.
                cad_tools.InsertBlock(pointCenter, "Telbevex_DIRECTION", "Direction", myMapScale, myMapScale, myMapScale, -anAngle* Math.PI / 180, false);

            }
        }

        


    }
}
