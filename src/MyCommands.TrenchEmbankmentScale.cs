/*
 * Draws slope hatching for a trench or an embankment, and lets the user change the map scale that
 * sets the hatching spacing. Both drawing commands lock the document and do all their work in one
 * transaction. The user picks a top line and one or two bottom lines, and each pick is copied into
 * a new flat lightweight polyline. Ticks are then stepped along the top copy at map scale / 1000
 * and cut where they meet a bottom copy, every other tick stopping halfway, and the copies are
 * erased before commit. The drawing commands read Settings.Default.CurrentMapScale when they
 * start, while the scale command shows a dialog and stores the chosen value in
 * GlobalSettings.Instance.CurrentScale.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using CyroRio.Classes;
using System;
using System.Windows.Forms;
using CyroRio.Properties;
using CyroRio.Forms;
using Overlay = NetTopologySuite.Operation.Overlay;
using NetTopologySuite.Geometries;
using CyroRio.UI;

namespace CyroRio
{
    public partial class MyCommands
    {
        /// <summary>
        /// Hatches the strip between one picked top line and one picked bottom line. A cancelled or
        /// empty pick at either prompt ends the command with a message before anything is added to
        /// the drawing.
        /// </summary>
        [CommandMethod("NCCDRAWTRENCH")]
        public void NCCDRAWTRENCH()
        {
            // Spacing is fixed when the command starts: at a scale of 2000, samples along the top
            // line are 2 drawing units apart.
            double MapScale = Settings.Default.CurrentMapScale;

            double tickSpacing = (MapScale / 1000);     //خطا در ترسیم

            CAD_Additions TELBEVEXFunctions = new CAD_Additions();

            // The lock is taken because the command writes to the database. Every early return
            // leaves the transaction disposed without Commit, so a failed pick changes nothing.
            using (this.caddoc.LockDocument())
            {
                using (Transaction currTrans = caddoc.Database.TransactionManager.StartTransaction())
                {
                    TypedValue[] PolyTypedValue = new TypedValue[5];

                    PolyTypedValue.SetValue(new TypedValue((int)DxfCode.Operator, "<or"), 0);
                    PolyTypedValue.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 1);
                    PolyTypedValue.SetValue(new TypedValue((int)DxfCode.Start, "POLYLINE"), 2);
                    PolyTypedValue.SetValue(new TypedValue((int)DxfCode.Start, "LINE"), 3);
                    PolyTypedValue.SetValue(new TypedValue((int)DxfCode.Operator, "or>"), 4);

                    SelectionFilter PolyFilter = new SelectionFilter(PolyTypedValue);

                    PromptEntityResult Per;

                    PromptEntityOptions PeO = new PromptEntityOptions("\nیک خط به عنوان بالای ترانشه انتخاب کنید:");

                    // AllowNone lets Enter end the prompt with status None, which the status check
                    // below treats the same as a cancel.
                    PeO.AllowNone = true;
                    PeO.AllowObjectOnLockedLayer = false;
                    PeO.SetRejectMessage("\n\nنوع عارضه انتخاب شده معتبر نیست!");

                    // The true flag makes each class match exactly, so only lightweight polylines,
                    // 2D polylines and lines are accepted; any other pick shows the reject message
                    // and the prompt repeats.
                    PeO.AddAllowedClass(typeof(Polyline), true);
                    PeO.AddAllowedClass(typeof(Polyline2d), true);
                    PeO.AddAllowedClass(typeof(Line), true);

                    Per = ed.GetEntity(PeO);

                    if (Per.Status != PromptStatus.OK) 
                    {
                        ed.WriteMessage("\n\nخطا در ورود اطلاعات!"); return;
                    }

                    // Picked entities are only read here; their vertices are copied, and the
                    // originals are left as they are.
                    Entity ent1 = (Entity)currTrans.GetObject(Per.ObjectId, OpenMode.ForRead);

                    // The same options object is reused with a new message, so the bottom pick has
                    // the same class limits and reject message.
                    PeO.Message = "\nیک خط به عنوان پایین ترانشه انتخاب کنید:";
                    Per = ed.GetEntity(PeO);

                    if (Per.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\n\nخطا در ورود اطلاعات!"); return;
                    }

                    Entity ent2 = (Entity)currTrans.GetObject(Per.ObjectId, OpenMode.ForRead);

                    //انواع الاینمنت 

                    Point2dCollection pts = new Point2dCollection();

                    // pl_top and pl_bottom hold each pick as a lightweight polyline, while pl2_top
                    // and pl2_bottom are the working copies that the tick loop walks and
                    // intersects.
                    Polyline pl_top = new Polyline();
                    Polyline pl2_top = new Polyline();
                    Polyline pl_bottom = new Polyline();
                    Polyline pl2_bottom = new Polyline();

                    // Both accepted polyline class names contain POLY, so a pick that fails this
                    // test is the Line class.
                    if (ent1.GetType().Name.ToUpper().Contains("POLY"))
                    {
                        if (ent1.GetType().Name.ToLower().Equals("polyline2d"))
                        {
                            Polyline2d pl2 = (Polyline2d)ent1;

                            // A 2D polyline is first converted to a lightweight polyline so its
                            // vertices can be read with GetPoint2dAt, the same way as in the
                            // lightweight case.
                            pl_top.ConvertFrom(pl2, false);


                        }
                        else
                        {
                            pl_top = (Polyline)ent1;
                        }

                        // Vertices are copied with zero bulge and zero widths, so any arc segment
                        // of the pick becomes a straight chord in the working copy; a 4-vertex
                        // pick gives 3 straight segments.
                        for (int i = 0; i < pl_top.NumberOfVertices; i++)
                        {
                            pl2_top.AddVertexAt(pl2_top.NumberOfVertices, pl_top.GetPoint2dAt(i), 0, 0, 0);
                        }
                    }
                    else
                    {
                        Line ln = (Line)ent1;


                        // A line becomes a two-vertex polyline and its Z values are dropped, so
                        // lines and polylines go through the same tick loop.
                        pl2_top.AddVertexAt(0, new Point2d(ln.StartPoint.X, ln.StartPoint.Y), 0, 0, 0);
                        pl2_top.AddVertexAt(1, new Point2d(ln.EndPoint.X, ln.EndPoint.Y), 0, 0, 0);
                    }

                    if (ent2.GetType().Name.ToUpper().Contains("POLY"))
                    {
                        if (ent2.GetType().Name.ToLower().Equals("polyline2d"))
                        {
                            Polyline2d pl2 = (Polyline2d)ent2;

                            pl_bottom.ConvertFrom(pl2, false);


                        }
                        else
                        {
                            pl_bottom = (Polyline)ent2;
                        }

                        for (int i = 0; i < pl_bottom.NumberOfVertices; i++)
                        {
                            pl2_bottom.AddVertexAt(pl2_bottom.NumberOfVertices, pl_bottom.GetPoint2dAt(i), 0, 0, 0);
                        }
                    }
                    else
                    {
                        Line ln = (Line)ent2;

                        pl2_bottom.AddVertexAt(0, new Point2d(ln.StartPoint.X, ln.StartPoint.Y), 0, 0, 0);
                        pl2_bottom.AddVertexAt(1, new Point2d(ln.EndPoint.X, ln.EndPoint.Y), 0, 0, 0);

                    }

                    // Both copies lie at elevation 0, so the sample points and the tick ends built
                    // at Z 0 share one plane when IntersectWith runs.
                    pl2_top.Elevation = 0;
                    pl2_bottom.Elevation = 0;

                    BlockTable cadBlkTbl;
                    BlockTableRecord cadBlkTblrec;

                    // Model space is opened for write to take the working copies; they exist only
                    // inside this transaction until they are erased at the end.
                    cadBlkTbl = (BlockTable)currTrans.GetObject(currDB.BlockTableId, OpenMode.ForWrite);
                    cadBlkTblrec = (BlockTableRecord)currTrans.GetObject(cadBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    cadBlkTblrec.AppendEntity(pl2_top);
                    currTrans.AddNewlyCreatedDBObject(pl2_top, true);

                    cadBlkTblrec.AppendEntity(pl2_bottom);
                    currTrans.AddNewlyCreatedDBObject(pl2_bottom, true);

                    // The linetype comes from TELBEVEX.lin in the support folder and is given to
                    // the new layer. Ticks are put on that layer by name in the loop, so the layer
                    // is set up first.
                    ObjectId nccltypeid1 = TELBEVEXFunctions.LoadLineTypeFromFile("Telbevex_0", this.supportPath.TrimEnd('\\') + "\\" + "TELBEVEX.lin");

                    //ایجاد لایه

                    TELBEVEXFunctions.AddLayer("Trench", 30, nccltypeid1);

                    // ترسیم عمود ها به طور یکی در میان

                    int k = 0;

                    // pldist is the distance along the whole top copy of the next sample and is
                    // never reset per segment, so a leftover carries over. At spacing 2, a first
                    // segment 5 units long gets samples at 0, 2 and 4, and the next segment starts
                    // at 6, one unit past its start. k counts drawn ticks across the whole top
                    // line.
                    double pldist = 0;

                    // There is one pass per top segment. NumberOfVertices - 1 is the segment
                    // count, so a copy with fewer than two vertices draws no ticks.
                    for (int i = 0; i < pl2_top.NumberOfVertices - 1; i++)
                    {
                        Point3d BasePoint = pl2_top.GetPoint3dAt(i);
                        Point3d SecondPoint = pl2_top.GetPoint3dAt(i + 1);


                        // The azimuth comes from the segment's end vertices. Every tick on this
                        // segment starts out at that azimuth plus a quarter turn, square to the
                        // segment.
                        double angle = TELBEVEXFunctions.ReturnAzimuthInRadians(BasePoint.X, BasePoint.Y, SecondPoint.X, SecondPoint.Y);

                        Point3d ProfilePNT = BasePoint;
                        // GetDistanceAtParameter(i + 1) is the length along the copy up to this
                        // segment's end vertex. If a carried-over pldist already passes that end,
                        // dist is zero or negative and the segment gets no samples.
                        double dist = pl2_top.GetDistanceAtParameter(i + 1) - pldist;

                        // dist is what is left of this segment past pldist, counted down one
                        // step per pass, so the loop equals dist > 0. pldist runs along the whole
                        // top line, so each segment takes the samples that fall on it, with its
                        // own angle. For a 25.5-unit first segment at step 1 it runs 26 times.
                        while (dist + tickSpacing > tickSpacing)
                        {
                            try
                            {
                                // GetPointAtDist throws past the end of the polyline, which the
                                // loop above never reaches.
                                ProfilePNT = pl2_top.GetPointAtDist(pldist);
                            }
                            catch { break; }

                            // The 10-unit length only fixes the tick's direction; its end is
                            // replaced once the bottom line is found.
                            Point3d PntBot = TELBEVEXFunctions.GetPolarPointByAzimuth(ProfilePNT, 10, angle + Math.PI / 2);

                            // Drawline returns the ObjectId of the new line, which is opened for
                            // write so its layer, color and end can be set. ColorIndex 256 is
                            // ByLayer, so ticks take the layer's color.
                            Line currLine = ((Line)currTrans.GetObject(TELBEVEXFunctions.Drawline(ProfilePNT, PntBot), OpenMode.ForWrite));
                            currLine.Layer = "Trench"; currLine.ColorIndex = 256;

                            Point3dCollection pts1 = new Point3dCollection();
                            // ExtendArgument treats the tick as an infinite line both ways while
                            // the bottom copy keeps its own extent. A bottom line on either side
                            // of the top line is found, even though the tick was drawn 10 units to
                            // one side.
                            pl2_bottom.IntersectWith(currLine, Intersect.ExtendArgument, pts1, IntPtr.Zero, IntPtr.Zero);

                            // If the square line misses the bottom copy, for example beyond the
                            // bottom line's end, that sample gets no tick. The spacing still
                            // advances but k does not, so the long/short pattern counts drawn
                            // ticks only.
                            if (pts1.Count == 0)
                            {
                                currLine.Erase();
                                pldist += tickSpacing;
                                dist -= tickSpacing;
                                continue;
                            }

                            int p = 0;

                            // p is k mod 2.
                            Math.DivRem(k, 2, out p);

                            // Even-numbered ticks stop halfway to the bottom line and odd ones
                            // reach it. For a sample at (0,0) with its hit at (0,-6), an even tick
                            // ends at (0,-3). When the bottom line is crossed more than once, only
                            // the first point in pts1 is used.
                            if (p == 0)
                            {
                                double midX = (ProfilePNT.X + pts1[0].X) / 2;
                                double midY = (ProfilePNT.Y + pts1[0].Y) / 2;

                                currLine.EndPoint = new Point3d(midX, midY, 0);
                            } else
                            {
                                currLine.EndPoint = pts1[0];
                            }

                            k++;
                            pldist += tickSpacing;
                            dist -= tickSpacing;
                        }

                    }

                    // Only the ticks stay in the drawing; the working copies are erased before
                    // commit.
                    pl2_top.Erase(); pl2_bottom.Erase();

                    currTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Uses the same tick method as the trench command, run twice along the top line: once
        /// against a first bottom line and once against a second, so both slopes get hatching.
        /// </summary>
        [CommandMethod("NCCDRAWEMBANKMENT")]
        public void NCCDRAWEMBANKMENT()
        {
            double MapScale = Settings.Default.CurrentMapScale;

            double tickSpacing = (MapScale / 1000);     //خطا در ترسیم

            CAD_Additions TELBEVEXFunctions = new CAD_Additions();

            using (this.caddoc.LockDocument())
            {
                using (Transaction currTrans = caddoc.Database.TransactionManager.StartTransaction())
                {
                    TypedValue[] PolyTypedValue = new TypedValue[5];

                    PolyTypedValue.SetValue(new TypedValue((int)DxfCode.Operator, "<or"), 0);
                    PolyTypedValue.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 1);
                    PolyTypedValue.SetValue(new TypedValue((int)DxfCode.Start, "POLYLINE"), 2);
                    PolyTypedValue.SetValue(new TypedValue((int)DxfCode.Start, "LINE"), 3);
                    PolyTypedValue.SetValue(new TypedValue((int)DxfCode.Operator, "or>"), 4);

                    SelectionFilter PolyFilter = new SelectionFilter(PolyTypedValue);

                    PromptEntityResult Per;

                    PromptEntityOptions PeO = new PromptEntityOptions("\nیک خط به عنوان بالای خاکریز انتخاب کنید:");

                    PeO.AllowNone = true;
                    PeO.AllowObjectOnLockedLayer = false;
                    PeO.SetRejectMessage("\n\nنوع عارضه انتخاب شده معتبر نیست!");

                    PeO.AddAllowedClass(typeof(Polyline), true);
                    PeO.AddAllowedClass(typeof(Polyline2d), true);
                    PeO.AddAllowedClass(typeof(Line), true);

                    Per = ed.GetEntity(PeO);

                    if (Per.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\n\nخطا در ورود اطلاعات!"); return;
                    }

                    Entity ent1 = (Entity)currTrans.GetObject(Per.ObjectId, OpenMode.ForRead);

                    
                    // Each of the two bottom picks is checked like the top pick; a cancel at any
                    // of the three prompts ends the command with nothing drawn.
                    PeO.Message = "\nخط اول پایین خاکریز را انتخاب کنید:";
                    Per = ed.GetEntity(PeO);

                    if (Per.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\n\nخطا در ورود اطلاعات!"); return;
                    }

                    Entity ent2 = (Entity)currTrans.GetObject(Per.ObjectId, OpenMode.ForRead);

                    PeO.Message = "\nخط دوم پایین خاکریز را انتخاب کنید:";
                    Per = ed.GetEntity(PeO);

                    if (Per.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\n\nخطا در ورود اطلاعات!"); return;
                    }

                    Entity ent3 = (Entity)currTrans.GetObject(Per.ObjectId, OpenMode.ForRead);

                    //انواع الاینمنت 

                    Point2dCollection pts = new Point2dCollection();

                    // These have the same roles as in the trench command: one converted pick and
                    // one working copy for the top and for each bottom line.
                    Polyline pl_top = new Polyline();
                    Polyline pl_bottom1 = new Polyline();
                    Polyline pl_bottom2 = new Polyline();

                    Polyline pl2_top = new Polyline();
                    Polyline pl2_bottom1 = new Polyline();
                    Polyline pl2_bottom2 = new Polyline();


                    if (ent1.GetType().Name.ToUpper().Contains("POLY"))
                    {
                        if (ent1.GetType().Name.ToLower().Equals("polyline2d"))
                        {
                            Polyline2d pl2 = (Polyline2d)ent1;

                            pl_top.ConvertFrom(pl2, false);


                        }
                        else
                        {
                            pl_top = (Polyline)ent1;
                        }

                        for (int i = 0; i < pl_top.NumberOfVertices; i++)
                        {
                            pl2_top.AddVertexAt(pl2_top.NumberOfVertices, pl_top.GetPoint2dAt(i), 0, 0, 0);
                        }
                    }
                    else
                    {
                        Line ln = (Line)ent1;


                        pl2_top.AddVertexAt(0, new Point2d(ln.StartPoint.X, ln.StartPoint.Y), 0, 0, 0);
                        pl2_top.AddVertexAt(1, new Point2d(ln.EndPoint.X, ln.EndPoint.Y), 0, 0, 0);
                    }

                    if (ent2.GetType().Name.ToUpper().Contains("POLY"))
                    {
                        if (ent2.GetType().Name.ToLower().Equals("polyline2d"))
                        {
                            Polyline2d pl2 = (Polyline2d)ent2;

                            pl_bottom1.ConvertFrom(pl2, false);


                        }
                        else
                        {
                            pl_bottom1 = (Polyline)ent2;
                        }

                        for (int i = 0; i < pl_bottom1.NumberOfVertices; i++)
                        {
                            pl2_bottom1.AddVertexAt(pl2_bottom1.NumberOfVertices, pl_bottom1.GetPoint2dAt(i), 0, 0, 0);
                        }
                    }
                    else
                    {
                        Line ln = (Line)ent2;

                        pl2_bottom1.AddVertexAt(0, new Point2d(ln.StartPoint.X, ln.StartPoint.Y), 0, 0, 0);
                        pl2_bottom1.AddVertexAt(1, new Point2d(ln.EndPoint.X, ln.EndPoint.Y), 0, 0, 0);

                    }

                    if (ent3.GetType().Name.ToUpper().Contains("POLY"))
                    {
                        if (ent3.GetType().Name.ToLower().Equals("polyline2d"))
                        {
                            Polyline2d pl2 = (Polyline2d)ent3;

                            pl_bottom2.ConvertFrom(pl2, false);


                        }
                        else
                        {
                            pl_bottom2 = (Polyline)ent3;
                        }

                        for (int i = 0; i < pl_bottom2.NumberOfVertices; i++)
                        {
                            pl2_bottom2.AddVertexAt(pl2_bottom2.NumberOfVertices, pl_bottom2.GetPoint2dAt(i), 0, 0, 0);
                        }
                    }
                    else
                    {
                        Line ln = (Line)ent3;

                        pl2_bottom2.AddVertexAt(0, new Point2d(ln.StartPoint.X, ln.StartPoint.Y), 0, 0, 0);
                        pl2_bottom2.AddVertexAt(1, new Point2d(ln.EndPoint.X, ln.EndPoint.Y), 0, 0, 0);

                    }


                    // All three copies are flattened to elevation 0, so ticks built at Z 0 meet
                    // them in one plane.
                    pl2_top.Elevation = 0; pl2_bottom1.Elevation = 0; pl2_bottom2.Elevation = 0;

                    BlockTable cadBlkTbl;
                    BlockTableRecord cadBlkTblrec;

                    cadBlkTbl = (BlockTable)currTrans.GetObject(currDB.BlockTableId, OpenMode.ForWrite);
                    cadBlkTblrec = (BlockTableRecord)currTrans.GetObject(cadBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    cadBlkTblrec.AppendEntity(pl2_top);
                    currTrans.AddNewlyCreatedDBObject(pl2_top, true);

                    cadBlkTblrec.AppendEntity(pl2_bottom1);
                    currTrans.AddNewlyCreatedDBObject(pl2_bottom1, true);

                    cadBlkTblrec.AppendEntity(pl2_bottom2);
                    currTrans.AddNewlyCreatedDBObject(pl2_bottom2, true);

                    // Ticks from both passes go to this layer by name, so it is set up before
                    // either pass.
                    ObjectId nccltypeid1 = TELBEVEXFunctions.LoadLineTypeFromFile("Telbevex_0", this.supportPath.TrimEnd('\\') + "\\" + "TELBEVEX.lin");

                    //ایجاد لایه

                    TELBEVEXFunctions.AddLayer("Embankment", 42, nccltypeid1);
                 
                    // ترسیم عمود ها به طور یکی در میان



                    double pldist;

                    // First pass: ticks run from the top line to the first bottom line.
                    pldist = 0;

                    for (int i = 0; i < pl2_top.NumberOfVertices - 1; i++)
                    {
                        Point3d BasePoint = pl2_top.GetPoint3dAt(i);
                        Point3d SecondPoint = pl2_top.GetPoint3dAt(i + 1);


                        double angle = TELBEVEXFunctions.ReturnAzimuthInRadians(BasePoint.X, BasePoint.Y, SecondPoint.X, SecondPoint.Y);

                        Point3d ProfilePNT = BasePoint;
                        // z is declared inside the segment loop, so the long/short count restarts
                        // on each top segment and the first drawn tick of every segment is half
                        // length. The trench command's k does not restart.
                        int z = 0;
                        double dist = pl2_top.GetDistanceAtParameter(i + 1) - pldist;
                        

                        while (dist + tickSpacing > tickSpacing)
                        {
                            try
                            {
                                ProfilePNT = pl2_top.GetPointAtDist(pldist);
                            }
                            catch { break; }

                            Point3d PntBot = TELBEVEXFunctions.GetPolarPointByAzimuth(ProfilePNT, 10, angle + Math.PI / 2);

                            Line currLine = ((Line)currTrans.GetObject(TELBEVEXFunctions.Drawline(ProfilePNT, PntBot), OpenMode.ForWrite));
                            currLine.Layer = "Embankment"; currLine.ColorIndex = 256;

                            Point3dCollection pts1 = new Point3dCollection();
                            // This pass measures only against the first bottom copy; a sample that
                            // misses it gets no tick in this pass.
                            pl2_bottom1.IntersectWith(currLine, Intersect.ExtendArgument, pts1, IntPtr.Zero, IntPtr.Zero);

                            if (pts1.Count == 0)
                            {
                                currLine.Erase();
                                pldist += tickSpacing;
                                dist -= tickSpacing;
                                continue;
                            }

                            int p = 0;

                            Math.DivRem(z, 2, out p);

                            if (p == 0)
                            {
                                double midX = (ProfilePNT.X + pts1[0].X) / 2;
                                double midY = (ProfilePNT.Y + pts1[0].Y) / 2;

                                currLine.EndPoint = new Point3d(midX, midY, 0);
                            }
                            else
                            {
                                currLine.EndPoint = pts1[0];
                            }

                            z++;
                            pldist += tickSpacing;
                            dist -= tickSpacing;
                        }

                    }

   
                    // pldist is reset so the second pass samples the same points along the top
                    // line as the first, and ticks toward both bottom lines start from matching
                    // points.
                    pldist = 0;

                    for (int i = 0; i < pl2_top.NumberOfVertices - 1; i++)
                    {
                        Point3d BasePoint = pl2_top.GetPoint3dAt(i);
                        Point3d SecondPoint = pl2_top.GetPoint3dAt(i + 1);

                        double angle = TELBEVEXFunctions.ReturnAzimuthInRadians(BasePoint.X, BasePoint.Y, SecondPoint.X, SecondPoint.Y);

                        Point3d ProfilePNT = BasePoint;

                        int z = 0;

                        double dist = pl2_top.GetDistanceAtParameter(i + 1) - pldist;

                        while (dist + tickSpacing > tickSpacing)
                        {
                            try { ProfilePNT = pl2_top.GetPointAtDist(pldist); } catch { break; }

                            Point3d PntBot = TELBEVEXFunctions.GetPolarPointByAzimuth(ProfilePNT, 10, angle + Math.PI / 2);

                            Line currLine = ((Line)currTrans.GetObject(TELBEVEXFunctions.Drawline(ProfilePNT, PntBot), OpenMode.ForWrite));
                            currLine.Layer = "Embankment"; currLine.ColorIndex = 256;

                            Point3dCollection pts1 = new Point3dCollection();
                            // The second pass measures only against the second bottom copy, using
                            // the same sampling, direction and alternation as the first.
                            pl2_bottom2.IntersectWith(currLine, Intersect.ExtendArgument, pts1, IntPtr.Zero, IntPtr.Zero);

                            if (pts1.Count == 0)
                            {
                                currLine.Erase();
                                pldist += tickSpacing;
                                dist -= tickSpacing;
                                continue;
                            }

                            int p = 0;

                            Math.DivRem(z, 2, out p);

                            if (p == 0)
                            {
                                double midX = (ProfilePNT.X + pts1[0].X) / 2;
                                double midY = (ProfilePNT.Y + pts1[0].Y) / 2;

                                currLine.EndPoint = new Point3d(midX, midY, 0);
                            } else
                            {
                                currLine.EndPoint = pts1[0];
                            }
                            z++;
                            pldist += tickSpacing;
                            dist -= tickSpacing;
                        }

                    }

                    // All three working copies are erased, so only the ticks from both passes are
                    // committed.
                    pl2_top.Erase(); pl2_bottom1.Erase(); pl2_bottom2.Erase();

                    currTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Asks for a new map scale in a dialog and stores it for later drawing commands. Ticks
        /// already drawn stay as they are.
        /// </summary>
        [CommandMethod("NCCCHANGESCALE")]
        public void NCCCHANGESCALE()
        {
           // mscale keeps the starting scale for the comparison at the end, and prevscale is
           // reused to hold the new value.
           double prevscale = Settings.Default.CurrentMapScale; double mscale = prevscale;

           // The palette is created only to lend its font to the dialog.
           MyDrawPalette NDkeyPlt = new MyDrawPalette();

           CustomScaleForm checkfrm = new CustomScaleForm(prevscale);
           checkfrm.Font = NDkeyPlt.Font;

           checkfrm.CustomScale = mscale;
           DialogResult dr = checkfrm.ShowDialog();
           // The dialog is done with once it closes; the typed scale stays readable.
           checkfrm.Dispose();

            // Any result other than OK leaves the stored scale as it was.
            if (dr != DialogResult.OK) { return; }

            // The new value is stored even when it equals the old one; only the notice below
            // depends on a change.
            prevscale = checkfrm.CustomScale;

                //ذخیره در تنظیمات در متغبر عمومی
                GlobalSettings.Instance.CurrentScale = prevscale;


                //تغییرات مقیاس

            if (mscale != prevscale)
            {
                // Shown right-to-left and only when the scale changed, telling the user that
                // existing drawings keep their scale and the new one applies to later drawings.
                DialogResult thisdr = MessageBox
                    .Show("توجه داشته باشید که مقیاس ترسیمات پیشین تغییر نمی کند و مقیاس جدید فقط برای ترسیمات آتی مورد استفاده قرار خواهد گرفت.", "پیام سیستم", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
            }
        }

    }

    
}
