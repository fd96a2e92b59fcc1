/*
 * Two AutoCAD commands draw a project boundary around drawing content. Each shows the AutoBoundary
 * dialog and, according to its check boxes, gathers 2D coordinates from spot-height points,
 * non-contour polylines, sampled contour lines and block insertion points. NCCDRAWPROJECTBOUNDARY
 * passes these points to ConcaveBoundaryCommand.DrawConcaveBoundary, which returns one entity. The
 * _ALPHASHAPEMETHOD variant computes a NetTopologySuite alpha shape and draws its parts, and
 * optionally its holes, as closed polylines itself. Both read the "Boundary Limit" row of the
 * standard table in tmpDS for layer, color and linetype, and restyle the drawn entities in a final
 * transaction using the class's caddoc, ed, currDB, tmpDS and supportPath members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows;
using CyroRio.Forms;
using CyroRio.Classes;
using CyroRio.Properties;
using NetTopologySuite.Geometries;
using System.Windows.Forms;
using System.Data;

namespace CyroRio
{
    public partial class MyCommands
    {
		//--------------------------------------------------------------------
        [CommandMethod("NCCDRAWPROJECTBOUNDARY", CommandFlags.Modal)]
        public void NCCDRAWPROJECTBOUNDARY() // This method can have any name
        {

            // ShowDialog only hides the form when it closes, so the check boxes, track bars and
            // numeric box read later in this method still hold the user's choices.
            var autoBoundaryForm = new AutoBoundary();
            DialogResult dr= autoBoundaryForm.ShowDialog();
            // Any result other than OK, such as Cancel or closing the window, ends the command
            // before the drawing is touched.
            if (!(dr == DialogResult.OK)) return;
            // Points from every enabled source accumulate here as X/Y only, so elevations are
            // dropped, and duplicates coming from different sources are kept.
            List<Coordinate> coordList = new List<Coordinate>();
            //------------ Preparing 
            CAD_Additions CADAx = new CAD_Additions();
            CADAx.ZoomExtents();
            // The lock covers all the selections and writes below and is released when the using
            // block ends, including on the early returns inside it.
            using (caddoc.LockDocument())
            {
                //Add Spot Heights
                if (autoBoundaryForm.checkBox_spotheight.Checked)
                {
                    // Matches POINT entities whose layer is Spot_Height, and both tests must hold.
                    TypedValue[] tpvArr = new TypedValue[]
                    {
                        new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Start, "POINT"),
                        new TypedValue((int)DxfCode.LayerName, "Spot_Height"),
                        new TypedValue((int)DxfCode.Operator, "and>"),
                    };
                    SelectionFilter flter = new SelectionFilter(tpvArr);
                    // SelectAll searches the drawing without prompting the user; when nothing
                    // matches, the status is not OK and this source adds no points.
                    var spt = ed.SelectAll(flter);
                    if (spt.Status == PromptStatus.OK)
                    {
                        // The transaction only opens entities for read and is never committed, so
                        // disposing it leaves the drawing unchanged.
                        using (Transaction trans = currDB.TransactionManager.StartTransaction())
                        {
                            foreach (ObjectId objectId in spt.Value.GetObjectIds())
                            {
                                DBPoint spotPoint = (DBPoint)trans.GetObject(objectId, OpenMode.ForRead);
                                coordList.Add(new Coordinate(spotPoint.Position.X, spotPoint.Position.Y));
                            }
                        }
                    }
                }
                //Add PLines
                if (autoBoundaryForm.checkBox_polylines.Checked)
                {
                    // Selects lightweight and old-style polylines that are on neither contour
                    // layer. 3D polylines and meshes (flag 8, 16 or 64) are left out.
                    TypedValue[] tpvArr = new TypedValue[14];
                    tpvArr[0] = new TypedValue((int)DxfCode.Operator, "<or");
                    tpvArr[1] = new TypedValue((int)DxfCode.Start, "LWPOLYLINE");
                    tpvArr[2] = new TypedValue((int)DxfCode.Start, "POLYLINE");
                    tpvArr[3] = new TypedValue((int)DxfCode.Operator, "or>");
                    tpvArr[4] = new TypedValue((int)DxfCode.Operator, "<not");
                    tpvArr[5] = new TypedValue((int)DxfCode.Operator, "<or");
                    tpvArr[6] = new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line");
                    tpvArr[7] = new TypedValue((int)DxfCode.LayerName, "Minor_Contour_Line");
                    tpvArr[8] = new TypedValue((int)DxfCode.Operator, "or>");
                    tpvArr[9] = new TypedValue((int)DxfCode.Operator, "not>");
                    tpvArr[10] = new TypedValue((int)DxfCode.Operator, "<not");
                    // The "&" operator tests the next group 70 value bitwise: it holds when the
                    // entity's flags share any bit with 88 (8+16+64), and the enclosing not
                    // inverts it. Lightweight polyline flags 1 and 128 don't overlap 88, so
                    // LWPOLYLINE entities pass.
                    tpvArr[11] = new TypedValue((int)DxfCode.Operator, "&");
                    tpvArr[12] = new TypedValue((int)DxfCode.Int16, 88);
                    tpvArr[13] = new TypedValue((int)DxfCode.Operator, "not>");
                    SelectionFilter flter = new SelectionFilter(tpvArr);
                    var spt = ed.SelectAll(flter);
                    if (spt.Status == PromptStatus.OK)
                    {
                        using (Transaction trans = currDB.TransactionManager.StartTransaction())
                        {
                            foreach (ObjectId objectId in spt.Value.GetObjectIds())
                            {
                                var oEnt = (Entity)trans.GetObject(objectId, OpenMode.ForRead);
                                Polyline plyLine = new Polyline();
                                // An old-style 2D polyline is copied into a new in-memory
                                // lightweight Polyline so both kinds are read through one API.
                                // ConvertFrom with false does not take over the source's object
                                // id, so the database entity stays as it is. The flag test lets
                                // only Polyline2d through from the POLYLINE type.
                                if ((oEnt).GetType().Name.ToLower().Equals("polyline2d"))
                                {
                                    Polyline2d poly = (Polyline2d)oEnt;
                                    plyLine.ConvertFrom(poly, false);
                                }
                                else { 
                                   plyLine = (Polyline)oEnt; 
                                }

                                // Only vertices are taken, so an arc segment contributes just its
                                // two ends and the bulge between them is not sampled.
                                for (int i = 0; i < plyLine.NumberOfVertices; i++)
                                {                                   
                                    coordList.Add(new Coordinate(plyLine.GetPoint2dAt(i).X, plyLine.GetPoint2dAt(i).Y));
                                }
                            }
                        }
                    }
                }
				//Add Contours
				if (autoBoundaryForm.checkBox_contours.Checked)
                {
                    // Uses the same type and flag tests as the polyline filter, but here the layer
                    // must be one of the two contour layers; the and group around the layer or
                    // makes that a positive condition.
                    TypedValue[] tpvArr = new TypedValue[14];
                    tpvArr[0] = new TypedValue((int)DxfCode.Operator, "<or");
                    tpvArr[1] = new TypedValue((int)DxfCode.Start, "LWPOLYLINE");
                    tpvArr[2] = new TypedValue((int)DxfCode.Start, "POLYLINE");
                    tpvArr[3] = new TypedValue((int)DxfCode.Operator, "or>");
                    tpvArr[4] = new TypedValue((int)DxfCode.Operator, "<and");
                    tpvArr[5] = new TypedValue((int)DxfCode.Operator, "<or");
                    tpvArr[6] = new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line");
                    tpvArr[7] = new TypedValue((int)DxfCode.LayerName, "Minor_Contour_Line");
                    tpvArr[8] = new TypedValue((int)DxfCode.Operator, "or>");
                    tpvArr[9] = new TypedValue((int)DxfCode.Operator, "and>");
                    tpvArr[10] = new TypedValue((int)DxfCode.Operator, "<not");
                    tpvArr[11] = new TypedValue((int)DxfCode.Operator, "&");
                    tpvArr[12] = new TypedValue((int)DxfCode.Int16, 88);
                    tpvArr[13] = new TypedValue((int)DxfCode.Operator, "not>");
                    SelectionFilter flter = new SelectionFilter(tpvArr);
                    var spt = ed.SelectAll(flter);
                    if (spt.Status == PromptStatus.OK)
                    {
                        using (Transaction trans = currDB.TransactionManager.StartTransaction())
                        {
                            foreach (ObjectId objectId in spt.Value.GetObjectIds())
                            {
                                var oEnt = (Entity)trans.GetObject(objectId, OpenMode.ForRead);
                                Polyline plyLine = new Polyline();
                                if ((oEnt).GetType().Name.ToLower().Equals("polyline2d"))
                                {
                                    Polyline2d poly = (Polyline2d)oEnt;
                                    plyLine.ConvertFrom(poly, false);
                                }
                                else
                                {
                                    plyLine = (Polyline)oEnt;
                                }

                                // Both ends are added for every contour whatever the step, so even
                                // a contour shorter than one step contributes points.
                                coordList.Add(new Coordinate(plyLine.StartPoint.X, plyLine.StartPoint.Y));
                                coordList.Add(new Coordinate(plyLine.EndPoint.X, plyLine.EndPoint.Y));

                                int stepInverse = Convert.ToInt16(Math.Round((1.0 / Convert.ToDouble(autoBoundaryForm.trackBar_vertexstep.Value)) * 100));
                                // The track bar value is used as a distance in drawing units.
                                // Example: a contour of length 25 with a step of 10 yields points
                                // at distances 10 and 20, plus the start (0) and end (25) added
                                // above. A distance equal to the length is not sampled again
                                // because the test is strict.
                                var curStep = Convert.ToDouble(autoBoundaryForm.trackBar_vertexstep.Value);
                                var step = curStep;
                                while (curStep < plyLine.Length)
                                {
                                    // GetPointAtDist measures along the curve, so arc segments are
                                    // sampled on the arc itself, unlike the vertex-only polylines
                                    // above.
                                    var pnt = plyLine.GetPointAtDist(curStep);
                                    coordList.Add(new Coordinate(pnt.X, pnt.Y));
                                    curStep += step;
                                }
                            }
                        }
                    }
                }
                //Add Block Refs
				if (autoBoundaryForm.checkBox_blocks.Checked)
				{ 
					// Every block reference matches, on any layer, and only its insertion point is
					// used, not the extent of its geometry.
					TypedValue[] tpvArr = new TypedValue[1];
					tpvArr[0] = new TypedValue((int)DxfCode.Start, "INSERT");
					SelectionFilter flter = new SelectionFilter(tpvArr);
					var spt = ed.SelectAll(flter);
					if (spt.Status == PromptStatus.OK)
					{
						using (Transaction trans = currDB.TransactionManager.StartTransaction())
						{
							foreach (ObjectId objectId in spt.Value.GetObjectIds())
							{
								var blkRef = (BlockReference)trans.GetObject(objectId, OpenMode.ForRead);
								coordList.Add(new Coordinate(blkRef.Position.X, blkRef.Position.Y));
							}
						}
					}
				}
				try
                {
					// DrawConcaveBoundary returns the ObjectId of the entity it produces, which is
					// opened as an Entity below. The precision track bar value goes in as a
					// double, and the list is passed as collected, even if no source was enabled
					// or nothing matched.
					ConcaveBoundaryExample.ConcaveBoundaryCommand calcBoundary = new ConcaveBoundaryExample.ConcaveBoundaryCommand();
					var bndryID = calcBoundary.DrawConcaveBoundary(coordList, Convert.ToDouble(autoBoundaryForm.trackBar_precision.Value));
					if (bndryID.Equals(ObjectId.Null))
					{
						ed.WriteMessage("\n" + "خطا در ترسیم خط محدوه پروژه");
					}
					// DataTable.Select filters the "standard" table, and only the first matching
					// row is used. Here the boundary has already been drawn, so with no matching
					// row it keeps whatever layer and style DrawConcaveBoundary gave it.
					var rows = tmpDS.Tables["standard"].Select("English_Name='Boundary Limit'");
					//look if there's any row with the predicate above...
					if (rows.Length == 0) return;
					//Get Variables from standards table
					Int16 objColor = Convert.ToInt16(rows[0]["color_dwg"]);
					string objlayer = rows[0]["layer_dwg"].ToString();
					string objstyle = rows[0]["style_dwg"].ToString();
					// Keeps the text before the first separator as the linetype name, e.g.
					// "DASHED,0.5" becomes "DASHED"; with no separator the whole value is kept.
					objstyle = objstyle.Split(new[] { ',', ';', '\'', '.', '/', ' ' })[0];
					//Set Layer and Style----------------
					var lineTypeId = CADAx.LoadLineTypeFromFile(objstyle, supportPath + "\\TELBEVEX.lin");
					// The layer has to exist before the entity's Layer property is set to its
					// name, since AutoCAD rejects a name missing from the layer table.
					CADAx.AddLayer(objlayer, objColor, objstyle);
					using (Transaction transaction = currDB.TransactionManager.StartTransaction())
					{
						Entity ent = (Entity)transaction.GetObject(bndryID, OpenMode.ForWrite);
						ent.Layer = objlayer;
						ent.LinetypeId = lineTypeId;
						// 256 is ByLayer, so the boundary shows the color from the table row
						// through its layer, while its linetype stays the one set explicitly
						// above.
						ent.ColorIndex = 256;
						// Linetype scale follows the map scale: a CurrentMapScale of 2000 gives
						// 2.0, and 500 gives 0.5.
						ent.LinetypeScale = Settings.Default.CurrentMapScale / 1000.0;
						// Without this commit the transaction is aborted on dispose and the
						// property changes are lost.
						transaction.Commit();
					}
				}
                catch (System.Exception ex)
                {
                    // Errors from the boundary calculation, table lookup, linetype loading or
                    // styling end the command with only their message on the command line.
                    ed.WriteMessage("\n" + ex.Message);
                }
            }
        }
		[CommandMethod("NCCDRAWPROJECTBOUNDARY_ALPHASHAPEMETHOD", CommandFlags.Modal)]
		public void NCCDRAWPROJECTBOUNDARY_ALPHASHAPEMETHOD() // This method can have any name
		{
			// Everything up to the try block repeats the first command's point collection line for
			// line, so a change to the selection rules must be made in both commands.
			var autoBoundaryForm = new AutoBoundary();
			DialogResult dr = autoBoundaryForm.ShowDialog();
			if (!(dr == DialogResult.OK)) return;
			List<Coordinate> coordList = new List<Coordinate>();
			//------------ Preparing 
			CAD_Additions CADAx = new CAD_Additions();
			CADAx.ZoomExtents();
			using (caddoc.LockDocument())
			{
				//Add Spot Heights
				if (autoBoundaryForm.checkBox_spotheight.Checked)
				{
					TypedValue[] tpvArr = new TypedValue[]
					{
						new TypedValue((int)DxfCode.Operator, "<and"),
						new TypedValue((int)DxfCode.Start, "POINT"),
						new TypedValue((int)DxfCode.LayerName, "Spot_Height"),
						new TypedValue((int)DxfCode.Operator, "and>"),
					};
					SelectionFilter flter = new SelectionFilter(tpvArr);
					var spt = ed.SelectAll(flter);
					if (spt.Status == PromptStatus.OK)
					{
						using (Transaction trans = currDB.TransactionManager.StartTransaction())
						{
							foreach (ObjectId objectId in spt.Value.GetObjectIds())
							{
								DBPoint spotPoint = (DBPoint)trans.GetObject(objectId, OpenMode.ForRead);
								coordList.Add(new Coordinate(spotPoint.Position.X, spotPoint.Position.Y));
							}
						}
					}
				}
				//Add PLines
				if (autoBoundaryForm.checkBox_polylines.Checked)
				{
					TypedValue[] tpvArr = new TypedValue[14];
					tpvArr[0] = new TypedValue((int)DxfCode.Operator, "<or");
					tpvArr[1] = new TypedValue((int)DxfCode.Start, "LWPOLYLINE");
					tpvArr[2] = new TypedValue((int)DxfCode.Start, "POLYLINE");
					tpvArr[3] = new TypedValue((int)DxfCode.Operator, "or>");
					tpvArr[4] = new TypedValue((int)DxfCode.Operator, "<not");
					tpvArr[5] = new TypedValue((int)DxfCode.Operator, "<or");
					tpvArr[6] = new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line");
					tpvArr[7] = new TypedValue((int)DxfCode.LayerName, "Minor_Contour_Line");
					tpvArr[8] = new TypedValue((int)DxfCode.Operator, "or>");
					tpvArr[9] = new TypedValue((int)DxfCode.Operator, "not>");
					// 3D polylines and meshes (flag 8, 16 or 64) are left out.
					tpvArr[10] = new TypedValue((int)DxfCode.Operator, "<not");
					tpvArr[11] = new TypedValue((int)DxfCode.Operator, "&");
					tpvArr[12] = new TypedValue((int)DxfCode.Int16, 88);
					tpvArr[13] = new TypedValue((int)DxfCode.Operator, "not>");
					SelectionFilter flter = new SelectionFilter(tpvArr);
					var spt = ed.SelectAll(flter);
					if (spt.Status == PromptStatus.OK)
					{
						using (Transaction trans = currDB.TransactionManager.StartTransaction())
						{
							foreach (ObjectId objectId in spt.Value.GetObjectIds())
							{
								var oEnt = (Entity)trans.GetObject(objectId, OpenMode.ForRead);
								Polyline plyLine = new Polyline();
								if ((oEnt).GetType().Name.ToLower().Equals("polyline2d"))
								{
									Polyline2d poly = (Polyline2d)oEnt;
									plyLine.ConvertFrom(poly, false);
								}
								else
								{
									plyLine = (Polyline)oEnt;
								}

								// Vertices only, as in the first command, so arcs contribute just
								// their end points.
								for (int i = 0; i < plyLine.NumberOfVertices; i++)
								{
									coordList.Add(new Coordinate(plyLine.GetPoint2dAt(i).X, plyLine.GetPoint2dAt(i).Y));
								}
							}
						}
					}
				}
				//Add Contours
				if (autoBoundaryForm.checkBox_contours.Checked)
				{
					TypedValue[] tpvArr = new TypedValue[14];
					tpvArr[0] = new TypedValue((int)DxfCode.Operator, "<or");
					tpvArr[1] = new TypedValue((int)DxfCode.Start, "LWPOLYLINE");
					tpvArr[2] = new TypedValue((int)DxfCode.Start, "POLYLINE");
					tpvArr[3] = new TypedValue((int)DxfCode.Operator, "or>");
					tpvArr[4] = new TypedValue((int)DxfCode.Operator, "<and");
					tpvArr[5] = new TypedValue((int)DxfCode.Operator, "<or");
					tpvArr[6] = new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line");
					tpvArr[7] = new TypedValue((int)DxfCode.LayerName, "Minor_Contour_Line");
					tpvArr[8] = new TypedValue((int)DxfCode.Operator, "or>");
					tpvArr[9] = new TypedValue((int)DxfCode.Operator, "and>");
					// 3D polylines and meshes (flag 8, 16 or 64) are left out.
					tpvArr[10] = new TypedValue((int)DxfCode.Operator, "<not");
					tpvArr[11] = new TypedValue((int)DxfCode.Operator, "&");
					tpvArr[12] = new TypedValue((int)DxfCode.Int16, 88);
					tpvArr[13] = new TypedValue((int)DxfCode.Operator, "not>");
					SelectionFilter flter = new SelectionFilter(tpvArr);
					var spt = ed.SelectAll(flter);
					if (spt.Status == PromptStatus.OK)
					{
						using (Transaction trans = currDB.TransactionManager.StartTransaction())
						{
							foreach (ObjectId objectId in spt.Value.GetObjectIds())
							{
								var oEnt = (Entity)trans.GetObject(objectId, OpenMode.ForRead);
								Polyline plyLine = new Polyline();
								if ((oEnt).GetType().Name.ToLower().Equals("polyline2d"))
								{
									Polyline2d poly = (Polyline2d)oEnt;
									plyLine.ConvertFrom(poly, false);
								}
								else
								{
									plyLine = (Polyline)oEnt;
								}

								coordList.Add(new Coordinate(plyLine.StartPoint.X, plyLine.StartPoint.Y));
								coordList.Add(new Coordinate(plyLine.EndPoint.X, plyLine.EndPoint.Y));

								int stepInverse = Convert.ToInt16(Math.Round((1.0 / Convert.ToDouble(autoBoundaryForm.trackBar_vertexstep.Value)) * 100));
								var curStep = Convert.ToDouble(autoBoundaryForm.trackBar_vertexstep.Value);
								var step = curStep;
								// Samples along each contour at the track bar distance, exactly as
								// the first command does.
								while (curStep < plyLine.Length)
								{
									var pnt = plyLine.GetPointAtDist(curStep);
									coordList.Add(new Coordinate(pnt.X, pnt.Y));
									curStep += step;
								}
							}
						}
					}
				}
				//Add Block Refs
				if (autoBoundaryForm.checkBox_blocks.Checked)
				{
					TypedValue[] tpvArr = new TypedValue[1];
					tpvArr[0] = new TypedValue((int)DxfCode.Start, "INSERT");
					SelectionFilter flter = new SelectionFilter(tpvArr);
					var spt = ed.SelectAll(flter);
					if (spt.Status == PromptStatus.OK)
					{
						using (Transaction trans = currDB.TransactionManager.StartTransaction())
						{
							foreach (ObjectId objectId in spt.Value.GetObjectIds())
							{
								var blkRef = (BlockReference)trans.GetObject(objectId, OpenMode.ForRead);
								coordList.Add(new Coordinate(blkRef.Position.X, blkRef.Position.Y));
							}
						}
					}
				}
				try
				{
					//Get Variables from standards table
					var rows = tmpDS.Tables["standard"].Select("English_Name='Boundary Limit'");
					// Unlike the first command, this lookup comes before any drawing, so without a
					// "Boundary Limit" row nothing is drawn at all.
					if (rows.Length == 0) return;
					Int16 objColor = Convert.ToInt16(rows[0]["color_dwg"]);
					string objlayer = rows[0]["layer_dwg"].ToString();
					string objstyle = rows[0]["style_dwg"].ToString();
					objstyle = objstyle.Split(new[] { ',', ';', '\'', '.', '/', ' ' })[0];
					//Set Layer and Style----------------
					var lineTypeId = CADAx.LoadLineTypeFromFile(objstyle, supportPath + "\\TELBEVEX.lin");
					CADAx.AddLayer(objlayer, objColor, objstyle);

					// Collects the id of every polyline drawn in the branches below so the last
					// transaction can style them together. If no branch draws, it stays empty and
					// the styling loop does nothing.
					ObjectIdCollection objIdColl = new ObjectIdCollection();
					// The precision track bar value is handed to the alpha-shape engine as its
					// parameter, and a null result means no shape was built.
					GeometryCollection alphaShape = AlphaShapeEngine.CreateAlphaShapeCollection(coordList, Convert.ToDouble(autoBoundaryForm.trackBar_precision.Value));

					if (alphaShape == null)
					{
						ed.WriteMessage("\nAlpha shape could not be generated.");
						return;
					}
					ed.WriteMessage("\nAlpha shape successfully built.");
					GeometryCollection geometryCollection = alphaShape;
					if (geometryCollection == null)
					{
						ed.WriteMessage("\nInvalid resulting geometry.");
						return;
					}
					if ((geometryCollection).Geometries.Count() == 0)
					{
						ed.WriteMessage("\nInvalid resulting geometry.");
						return;
					}
					else if ((geometryCollection).Geometries.Count() == 1)
					{
						//---Draw Polygon
						using (Transaction transaction = currDB.TransactionManager.StartTransaction())
						{
							// For a single geometry, every coordinate it reports goes into one
							// polyline in NetTopologySuite order. For a polygon, the outer ring
							// comes first, followed by the rings of any holes.
							Geometry curGeom = geometryCollection.Geometries[0];
							Point2dCollection pointCollection = new Point2dCollection();
							foreach (var curCord in curGeom.Coordinates)
							{
								pointCollection.Add(new Point2d(curCord.X, curCord.Y));
							}
							// The layer "0" and color 256 passed here are replaced in the final
							// styling transaction.
							objIdColl.Add(CADAx.Draw2DPolyline(pointCollection, "0", 256, true));
							transaction.Commit();
						}
					}
					else if ((geometryCollection).Geometries.Count() > 1)
					{
						// Sorting by area makes the largest polygon the starting geometry for the
						// merge below.
						var geoms = (geometryCollection).Geometries.OrderByDescending(g => g.Area).ToList();
						using (Transaction transaction = currDB.TransactionManager.StartTransaction())
						{
							Geometry curGeom = geoms[0];
							// Union() with no argument is a unary union of the largest geometry
							// alone, which normalizes the starting shape before the others are
							// merged in.
							curGeom = curGeom.Union();
							Point2dCollection pointCollection = new Point2dCollection();
								for (int geomIndex = 1; geomIndex < geoms.Count; geomIndex++)
							{
								Geometry multiG = geoms[geomIndex];
								// All parts are merged into one geometry. Each separate part of it
								// is then written out as its own polyline along its outer ring.
								curGeom = curGeom.Union(multiG);
							}
							
							// NumGeometries is 1 for a single Polygon, whose GetGeometryN(0) is
							// the polygon itself, and the part count for a MultiPolygon. Example:
							// three shapes where two overlap merge into two parts and so give two
							// polylines. Only exterior rings are drawn here.
							for (int partIndex = 0; partIndex < curGeom.NumGeometries; partIndex++)
							{
								pointCollection = new Point2dCollection();
								foreach (var curCord in ((NetTopologySuite.Geometries.Polygon)curGeom.GetGeometryN(partIndex)).ExteriorRing.Coordinates)
								{
									pointCollection.Add(new Point2d(curCord.X, curCord.Y));

								}
								objIdColl.Add(CADAx.Draw2DPolyline(pointCollection, "0", 256, true));
							}
							//Holes?-----------------
							if (autoBoundaryForm.checkBox_holes.Checked)
							{								
								// Holes come from the alpha shape's original geometries, not from
								// the merged shape, and are drawn only in this branch; a
								// single-geometry result never reaches it.
								for (int geomIndex = 0; geomIndex < geometryCollection.Count; geomIndex++)
								{
									// Geometries whose type name lacks POLYGON, such as lines or
									// points, have no holes and are skipped.
									if (!geometryCollection.Geometries[geomIndex].GeometryType.ToString().ToUpper().Contains("POLYGON")) continue;
									NetTopologySuite.Geometries.Polygon curPolyGon = (NetTopologySuite.Geometries.Polygon)geometryCollection.Geometries[geomIndex];
									var holes = curPolyGon.Holes;
									foreach (var hole in holes)
									{
										// The test uses the hole's bounding-box area, not its true
										// area. A hole fitting a 3 by 4 box counts as 12 even if
										// its real area is smaller, so with a minimum of 10 it is
										// drawn.
										if ((hole).Envelope.Area< Convert.ToDouble(autoBoundaryForm.numericUpDown_minarea.Value)) continue;
										pointCollection = new Point2dCollection();
										foreach (var curCord in hole.Coordinates)
										{
											pointCollection.Add(new Point2d(curCord.X, curCord.Y));
										}
										// Each kept hole becomes its own polyline and later gets
										// the same styling as the outer boundary.
										objIdColl.Add(CADAx.Draw2DPolyline(pointCollection, "0", 256, true));
									}
								}
							}
							transaction.Commit();
						}
					}
					// A separate transaction applies layer, linetype, ByLayer color and the
					// map-scaled linetype scale to every collected id, the same styling the first
					// command applies to its single entity.
					using (Transaction transaction = currDB.TransactionManager.StartTransaction())
					{
						foreach (ObjectId ID in objIdColl)
						{
							Entity ent = (Entity)transaction.GetObject(ID, OpenMode.ForWrite);
							ent.Layer = objlayer;
							ent.LinetypeId = lineTypeId;
							ent.ColorIndex = 256;
							ent.LinetypeScale = Settings.Default.CurrentMapScale / 1000.0;
						}
						transaction.Commit();
					}
				}
				catch (System.Exception ex)
                {
                    ed.WriteMessage("\n" + ex.Message);
                }
            }
        }
		/// <summary>
		/// Appends a lightweight polyline through the ring's coordinates to btr. btr must be open
		/// for write and a transaction must already be running.
		/// </summary>
		void AddPolylineFromRing(LineString ring, BlockTableRecord btr)
		{
			var myJtsCoordinates = ring.Coordinates;
			var pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
			// Layer, color, linetype and similar properties start from the working database's
			// current settings, since the polyline is not yet in any database.
			pline.SetDatabaseDefaults();
			for (int i = 0; i < myJtsCoordinates.Length; i++)
				pline.AddVertexAt(i, new Point2d(myJtsCoordinates[i].X, myJtsCoordinates[i].Y), 0, 0, 0);
			// A closed ring repeats its first coordinate at the end, so the last vertex lies on
			// the first and the closing segment has zero length.
			pline.Closed = true;
			btr.AppendEntity(pline);
			// TopTransaction is the innermost running transaction. Registering the polyline with
			// it keeps the polyline in the drawing when that transaction commits and discards it
			// if it aborts.
			btr.Database.TransactionManager.TopTransaction.AddNewlyCreatedDBObject(pline, true);
		}
	}
}
