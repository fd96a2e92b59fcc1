/*
 * Registers AutoCAD commands that load a table of drawing standards, open two tool palettes, draw
 * survey stations with elevation and name labels plus an optional coordinate table, and label
 * contour lines along a line the user draws. Construction calls LoadData, which fills tmpDS from
 * an Access database or from an XML copy of it in the first support folder. The station and
 * contour commands then look up layer color and linetype in its 'standard' table by the layer_dwg
 * column. Station commands collect points through a StationManager dialog and pass them to
 * DrawStationsFromList and, for basic stations, to DrawStationsTable. Two flags are set when a
 * palette opens and cleared by its close handler, so each palette is built only once at a time.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using Autodesk.AutoCAD.Windows;
using CyroRio.UI;
using System;
using CyroRio.Classes;

namespace CyroRio
{
    public partial class MyCommands 
    {
        /// <summary>
        /// Document, database and editor are read once, when the object is built, from the document
        /// active at that moment. The drawing methods below work on these and not on whatever
        /// document becomes active later.
        /// </summary>
        Autodesk.AutoCAD.ApplicationServices.Document caddoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Autodesk.AutoCAD.DatabaseServices.Database currDB = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
        /// <summary>
        /// Replaced by a typed data set in LoadData. After a successful load it holds the
        /// 'standard' table that the draw commands query.
        /// </summary>
        public DataSet tmpDS = new DataSet();

        /// <summary>
        /// Set by LoadData to the first folder of ACADPREFIX. The commands below read that variable
        /// again themselves rather than using this field.
        /// </summary>
        public  string supportPath;


        // Define a local variable in order to know wether the command has been triggered 
        bool TELBEVEXDrawPaletteIsOpen = false;
        // Define a local variable in order to know wether the command has been triggered
        bool TELBEVEXControlPaletteIsOpen = false;

        /// <summary>
        /// Loading happens here, so the standard table is in memory before any command of this
        /// object runs. A load failure only shows a message, and construction still completes.
        /// </summary>
        public MyCommands()
        {
            LoadData();

        }
        /// <summary>
        /// Fills tmpDS with the 'standard' table, using the XML file beside the database as a
        /// cache. The .mdb is opened only when the XML is absent, and its content is then written
        /// out as XML, so later loads read the XML alone and changes to the .mdb are not picked up
        /// while the XML exists. It then makes sure the table has a non-null integer 'favorite'
        /// column.
        /// </summary>
        private void LoadData()
        {
            // ACADPREFIX lists support folders separated by ';', and only the first is used. For a
            // value 'first;second' the path is 'first', and the data files are looked for there.
            string path = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            supportPath = path;



            tmpDS = new Data.MyDataSet();

           
            OleDbConnection ole = new OleDbConnection();
            ole.ConnectionString = "Provider = Microsoft.ACE.OLEDB.12.0;Data Source=" + path + "\\standard_ZAMINI.mdb;";

            // On a 32-bit operating system the connection string is switched to the Jet 4.0
            // provider. Otherwise the ACE 12.0 one set above stays, and both point at the same
            // standard_ZAMINI.mdb.
            if (!System.Environment.Is64BitOperatingSystem)
            {
                ole.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + "\\standard_ZAMINI.mdb;";
            }

            try
            {
                if (!System.IO.File.Exists(path + "\\standard_ZAMINI.xml"))
                {
                    ole.Open();
                    // All rows of the database's 'standard' table are read. Fill puts them into a
                    // table of the data set under the adapter's default name, not under
                    // 'standard'.
                    OleDbCommand oleCmd = new OleDbCommand("Select * From standard");
                    oleCmd.Connection = ole;
                    OleDbDataAdapter adapter = new OleDbDataAdapter(oleCmd);
                    adapter.Fill(tmpDS);
                    // Index 1 is renamed 'standard', the name by which this class looks the table
                    // up afterwards.
                    tmpDS.Tables[1].TableName = "standard";
                    ole.Close();
                    // The schema is written with the data, so ReadXml restores the column types
                    // and not just strings on the next load.
                    tmpDS.WriteXml(path + "\\standard_ZAMINI.xml", System.Data.XmlWriteMode.WriteSchema);
                }
                else
                {
                    tmpDS.ReadXml(path + "\\standard_ZAMINI.xml");
                }
            }
            catch (System.Exception ex)
            {
                ole.Close();
                System.Windows.Forms.MessageBox.Show(ex.Message,
                                                 "System Message",
                                                 System.Windows.Forms.MessageBoxButtons.OK,
                                                 System.Windows.Forms.MessageBoxIcon.Warning);
                // Without a loaded standard table there is no column to add.
                return;
            }

            // The column is added only if the loaded table lacks it. Rows get 0 and null is
            // refused, and the XML is rewritten so the next load already has the column and skips
            // this step.
            if (!tmpDS.Tables["standard"].Columns.Contains("favorite"))
            {
                System.Data.DataColumn dc = new System.Data.DataColumn("favorite", typeof(Int32));
                dc.DefaultValue = 0;
                dc.AllowDBNull = false;
                tmpDS.Tables["standard"].Columns.Add(dc);
                tmpDS.WriteXml(path + "\\standard_ZAMINI.xml", System.Data.XmlWriteMode.WriteSchema);

            }
            

        }

        #region General Commands

        /// <summary>
        /// Opens the help PDF in the first support folder through Process.Start, or shows a
        /// right-to-left warning box when the file is missing. Any exception is swallowed.
        /// </summary>
        [CommandMethod("CYRORIOHELP", CommandFlags.Modal)]
        public void CYRORIOHELP()
        {
            try
            {
                string path = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];

                if (!System.IO.File.Exists(path + "\\QuavaVexHelp.pdf")) System.Windows.Forms.MessageBox.Show("فایل راهنما یافت نشد!", "خطای سیستم",
                                                 System.Windows.Forms.MessageBoxButtons.OK,
                                                 System.Windows.Forms.MessageBoxIcon.Warning,
                                                 System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                                 System.Windows.Forms.MessageBoxOptions.RtlReading);
                else Process.Start(path + "\\QuavaVexHelp.pdf");
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Shows the about box modally, swallowing any error as the other commands here do.
        /// </summary>
        [CommandMethod("CYRORIOABOUT", CommandFlags.Modal)]
        public void CYRORIOABOUT()
        {
            try
            {
                Forms.AboutBox tempForm = new Forms.AboutBox();
                tempForm.ShowDialog();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Builds the drawing palette set only when the flag says none is open; a second call while
        /// it is open does nothing. The closed handler clears the flag, so the command can build a
        /// fresh set after the user closes it.
        /// </summary>
        [CommandMethod("TELBEVEXDrawPalette")]
        public void TELBEVEXDrawPalette()
        {
            try
            {
                //// if not already started
                if (!TELBEVEXDrawPaletteIsOpen)
                {
                    
                    MyCustomPaletteSet _ps = null;
                    _ps = new MyCustomPaletteSet("ابزار ترسیم استاندارد عوارض");
                    _ps.Visible = false;
                    //// Process when palette is going to close
                    _ps.PaletteSetClosed += new System.EventHandler(
                       this.TELBEVEXDraw_PaletteSetClosed);

                    //// Create a control (based on Sytem.Windows.Form.UserControl) to hold in
                    MyDrawPalette tmpForm = new MyDrawPalette();

                    // The user control fills the palette from the left, the set may dock only on
                    // the left side, and it will not shrink below 300 by 570.
                    tmpForm.Dock = System.Windows.Forms.DockStyle.Left;
                    _ps.DockEnabled = DockSides.Left;
                    _ps.MinimumSize = new System.Drawing.Size(300, 570);
                    _ps.Add("TELBEVEX Draw", tmpForm);
                    _ps.WindowState = Autodesk.AutoCAD.Windows.Window.State.Normal;
                    tmpForm.Refresh();
                    // The set is made visible while fully transparent, docked, and then made
                    // opaque. It is told not to keep keyboard focus.
                    _ps.Opacity = 0;
                    _ps.Visible = true;
                    _ps.Dock = DockSides.Left;
                    _ps.Opacity = 100;
                    _ps.KeepFocus = false;
                    // The flag is set only after every step above has succeeded. If any step
                    // throws, the catch swallows it and the flag stays false, so the command can
                    // be run again.
                    TELBEVEXDrawPaletteIsOpen = true;
                }
                else
                {
                }
            }
            catch (System.Exception) 
            {
            }

        }
        /// <summary>
        /// Called when the user closes the draw palette set. Clearing the flag lets
        /// TELBEVEXDrawPalette build a new one.
        /// </summary>
        private void TELBEVEXDraw_PaletteSetClosed(Object sender, System.EventArgs e)
        {
            MyCustomPaletteSet _ps = (MyCustomPaletteSet)sender;
            //// If closed, no more opened
            TELBEVEXDrawPaletteIsOpen = false;
        }


        /// <summary>
        /// Works like TELBEVEXDrawPalette but docks on the right. Being transparent, it can be
        /// started while another command is active.
        /// </summary>
        [CommandMethod("TELBEVEXControlPalette", CommandFlags.Transparent)]
        public void TELBEVEXControlPalette()
        {
            try
            {

                //// if not already started
                if (!TELBEVEXControlPaletteIsOpen)
                {

                    MyCustomPaletteSet _ps = null;
                    _ps = new MyCustomPaletteSet("ابزار کنترل نقشه");
                    _ps.Visible = false;
                    //// Process when palette is going to close
                    _ps.PaletteSetClosed +=
                       new System.EventHandler(this.TELBEVEXControl_PaletteSetClosed);

                    //// Create a control (based on Sytem.Windows.Form.UserControl) to hold in MyPalette
                    MyControlPalette tmpForm = new MyControlPalette();

                    tmpForm.Dock = System.Windows.Forms.DockStyle.Left;
                    _ps.DockEnabled = DockSides.Right;
                    _ps.MinimumSize = new System.Drawing.Size(300, 570);
                    _ps.Add("TELBEVEX Control", tmpForm);
                    _ps.WindowState = Autodesk.AutoCAD.Windows.Window.State.Normal;
                    tmpForm.Refresh();

                    _ps.Opacity = 0;
                    _ps.Visible = true;
                    _ps.Dock = DockSides.Right;
                    _ps.Opacity = 100;

                    // As with the draw palette, the flag is raised only when the whole build
                    // succeeded.
                    TELBEVEXControlPaletteIsOpen = true;
                    
                }
                else
                {
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Clears the control palette flag, so the next TELBEVEXControlPalette call builds a new
        /// set.
        /// </summary>
        private void TELBEVEXControl_PaletteSetClosed(Object sender, System.EventArgs e)
        {
            //// If closed, no more opened
            TELBEVEXControlPaletteIsOpen = false;
        }

        #endregion

        #region Draw Functions


        /// <summary>
        /// Draws one station block and two labels, elevation and name, for each row of points; the
        /// rows must hold name, x, y and z columns. Layer color and linetype come from the standard
        /// row whose layer_dwg is '&lt;type&gt;_STATION'. With no such row nothing is drawn and no
        /// error is raised. All sizes scale with the map scale setting divided by 1000.
        /// </summary>
        private void DrawStationsFromList(System.Data.DataTable points, STNTypes stnType)
        {
            try
            {
                string path = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];

                // A trailing backslash is dropped, so each file path built below gets exactly one
                // separator.
                path = path.TrimEnd('\\');

                Classes.CAD_Additions cad = new Classes.CAD_Additions();

                // For STNTypes.Main this gives block 'Telbevex_Main_STATION' and layer
                // 'Main_STATION'.
                string stnBlock = "Telbevex_" + stnType.ToString() + "_STATION";
                string stnlayer = stnType.ToString() + "_STATION";

                DataRow[] dr = tmpDS.Tables["standard"].Select("layer_dwg='" + stnType.ToString() + "_STATION'");
                if (dr.Length == 0) return;
                // Only the first matching row counts. color_dwg must convert to a 16-bit integer,
                // or the exception goes to the catch below.
                string strlineType = dr[0]["style_dwg"].ToString();
                int color = Convert.ToInt16(dr[0]["color_dwg"]);

                // For a map scale of 2000, maprefscale is 2 and the text is 5 units high. Blocks
                // are inserted at maprefscale on all three axes.
                double maprefscale = Properties.Settings.Default.CurrentMapScale / 1000.0;
                double txtsize = 2.5 * maprefscale;


                // The commands calling this run with CommandFlags.Session, so the document is
                // locked before its database is changed.
                using (caddoc.LockDocument())
                {
                    // Only the part of style_dwg before the first comma, semicolon, quote, period,
                    // slash or space names the linetype, so 'DASHED,0.5' becomes 'DASHED'.
                    strlineType = strlineType.Split(',', ';', '\'', '.', '/', ' ')[0];

                    // The linetype is loaded from TELBEVEX.lin in the support folder and the layer
                    // is created with that color and linetype. The layer is then made current, so
                    // later entities default to it.
                    ObjectId lineTypeId = cad.LoadLineTypeFromFile(strlineType, path + "\\TELBEVEX.lin");
                    cad.AddLayer(stnlayer, color, strlineType);
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("clayer", stnlayer);

                    // The station block definition is imported from Blocks\<block name>.dwg under
                    // the support folder before any insertion uses its name.
                    cad.ImportBlocks(path + "\\Blocks\\" + stnBlock + ".dwg");
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = currDB.TransactionManager.StartTransaction())
                    {
                        foreach (DataRow row in points.Rows)
                        {
                            string name = row["name"].ToString().Trim();
                            double x = Convert.ToDouble(row["x"]);
                            double y = Convert.ToDouble(row["y"]);
                            double z = Convert.ToDouble(row["z"]);

                            Point3d pBlock = new Point3d(x, y, z);

                            cad.InsertBlock(pBlock, stnBlock, stnlayer, maprefscale, maprefscale, maprefscale, 0, false);

                            ObjectId styleId = cad.AddNewTextStyle("Telbevex_ITALIC", "ITALICC.shx");

                            // The elevation is shown without its sign, to three decimals, with the
                            // decimal mark spaced out: 12.345 gives '12 . 345'. A '/' mark is
                            // turned into the same ' . '.
                            string strz = String.Format("{0:0.000}", Math.Abs(z));
                            strz = strz.Replace(".", " . ").Replace("/", " . ");


                            // The index of '.' minus one counts the characters before the mark.
                            // For '12 . 345' at text height 2.5, w = 2.5 × 1.3333 + 2 × 2.5 ≈
                            // 8.33, and the text starts that far left of the station, moved back
                            // by the fixed offset.
                            double w = (txtsize * 1.3333333333) + (strz.LastIndexOf('.') - 1) * txtsize;

                            Point3d pt = new Point3d(x - w + 0.47459716 * maprefscale, y - maprefscale * 0.120000 - txtsize / 3, z);
                            // Negative elevations get a '-' in front, and the text start moves a
                            // further 3.09381023 × maprefscale to the left.
                            if (z < 0)
                            {
                                pt = new Point3d(x - w + 0.47459716 * maprefscale - 3.09381023 * maprefscale, y - maprefscale * 0.120000 - txtsize / 3, z);
                                strz = "-" + strz;
                            }

                            // Color 256 is ByLayer, so the label takes the station layer's color.
                            // The rotation expression evaluates to 0.
                            cad.InsertText(strz, pt, txtsize, 45 * 0, stnlayer, 256,
                                  Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomLeft, styleId);

                            // The name label is roughly centred by its length. For 'ST1' at height
                            // 2.5, w ≈ 10.83, and the text starts w / 2.5 ≈ 4.33 left of the
                            // station. It sits 5.1 × maprefscale above the station, less a third
                            // of the text height.
                            w = (txtsize * 1.3333333333 + (name.Length * txtsize));

                            pt = new Point3d(x - w / 2.5, y + 3.4 * maprefscale * 1.5 - txtsize / 3, z);

                            cad.InsertText(name, pt, txtsize, 45 * 0, stnlayer, 256,
                                      AttachmentPoint.BottomLeft, styleId);

                        }
                        // Commit ends the transaction opened around the loop. An exception before
                        // this point leaves the transaction to be disposed, which aborts it.
                        tr.Commit();
                    }



                }
            }
            catch (System.Exception E)
            {
                // The failure is told on the command line and passed on, so the caller draws no
                // table for stations that were not drawn.
                ed.WriteMessage("\n" + E.Message);
                throw;
            }
        }

        /// <summary>
        /// Asks for basic stations in the StationManager dialog, and cancelling or an empty list
        /// ends the command. The coordinate table is drawn only when its box is checked.
        /// </summary>
        [CommandMethod("NCCDRAWBASICSTN", CommandFlags.Session | CommandFlags.Transparent)]
        public void NCCDRAWBASICSTN()
        {
            try
            {
                Forms.StationManager tmpFrm = new Forms.StationManager();
                tmpFrm.StationsType = STNTypes.Basic;

                System.Windows.Forms.DialogResult dg = tmpFrm.ShowDialog();

                if (dg != System.Windows.Forms.DialogResult.OK) return;

                if (tmpFrm.PointsList.Rows.Count == 0) return;

                DrawStationsFromList(tmpFrm.PointsList, STNTypes.Basic);
                if (tmpFrm.checkBox_table.Checked) DrawStationsTable(tmpFrm.PointsList);

            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Draws a four-column table of the points (STATION, EASTING, NORTHING, ELEVATION) below a
        /// top-left corner the user picks, on layer 0 in color 7. With s = map scale / 1000,
        /// columns start at 0, 65, 165 and 265 × s and end at 330 × s. Every row, the header
        /// included, is 32.5 × s tall.
        /// </summary>
        private void DrawStationsTable(System.Data.DataTable points)
        {
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            ObjectId styleId = cad.AddNewTextStyle("Telbevex_Italic", "italicc.shx");

            double s = Properties.Settings.Default.CurrentMapScale / 1000.0;
            cad.ZoomExtents();

            using (caddoc.LockDocument()) 
            {
                PromptPointOptions opt = new PromptPointOptions("\nلطفاً محل ترسیم گوشه بالا و چپ جدول مختصات ایستگاهها را انتخاب نمایید:");
                opt.AllowNone = false;

                // Escape or any answer that is not a point ends the method with nothing drawn.
                // AllowNone refuses a bare Enter.
                PromptPointResult pRes = ed.GetPoint(opt);
                if (pRes.Status != PromptStatus.OK) return;
                Point2d pInsert = new Point2d(pRes.Value.X, pRes.Value.Y);

                //Draw Line from bottom to top
                cad.Draw2DPolyline(new Point2dCollection(new Point2d[] { pInsert, new Point2d(pInsert.X + 330 * s, pInsert.Y) }), "0", 7);
                // This is the line under the header row, 32.5 × s below the corner.
                cad.Draw2DPolyline(new Point2dCollection(new Point2d[] { new Point2d(pInsert.X, pInsert.Y - 32.5 * s), new Point2d(pInsert.X + 330 * s, pInsert.Y - 32.5 * s) }), "0", 7);
                // The left border and each column line run the full height of (rows + 1) × 32.5 ×
                // s. For 3 points at s = 1 that is 130.
                cad.Draw2DPolyline(new Point2dCollection(new Point2d[] { pInsert, new Point2d(pInsert.X, pInsert.Y - 32.5 * s * (points.Rows.Count + 1)) }), "0", 7);
                cad.Draw2DPolyline(new Point2dCollection(new Point2d[] { new Point2d(pInsert.X + 65 * s, pInsert.Y), new Point2d(pInsert.X + 65 * s, pInsert.Y - 32.5 * s * (points.Rows.Count + 1)) }), "0", 7);
                cad.Draw2DPolyline(new Point2dCollection(new Point2d[] { new Point2d(pInsert.X + 165 * s, pInsert.Y), new Point2d(pInsert.X + 165 * s, pInsert.Y - 32.5 * s * (points.Rows.Count + 1)) }), "0", 7);
                cad.Draw2DPolyline(new Point2dCollection(new Point2d[] { new Point2d(pInsert.X + 265 * s, pInsert.Y), new Point2d(pInsert.X + 265 * s, pInsert.Y - 32.5 * s * (points.Rows.Count + 1)) }), "0", 7);
                cad.Draw2DPolyline(new Point2dCollection(new Point2d[] { new Point2d(pInsert.X + 330 * s, pInsert.Y), new Point2d(pInsert.X + 330 * s, pInsert.Y - 32.5 * s * (points.Rows.Count + 1)) }), "0", 7);


                //Draw Text Header
                Point3d txtLocation = new Point3d(pInsert.X + 32.5 * s, pInsert.Y - 32.5 * s / 2, 0);
                // Each header text sits in the middle of its column, at 32.5, 115, 215 and 297.5 ×
                // s from the left edge, half a row down.
                cad.InsertText("STATION", txtLocation, 6.5 * s, 0, "0", 7, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.MiddleCenter,styleId);
                txtLocation = new Point3d(pInsert.X + 115 * s, pInsert.Y - 32.5 * s / 2, 0);
                cad.InsertText("EASTING", txtLocation, 6.5 * s, 0, "0", 7, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.MiddleCenter, styleId);
                txtLocation = new Point3d(pInsert.X + 215 * s, pInsert.Y - 32.5 * s / 2, 0);
                cad.InsertText("NORTHING", txtLocation, 6.5 * s, 0, "0", 7, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.MiddleCenter, styleId);
                txtLocation = new Point3d(pInsert.X + 297.5 * s, pInsert.Y - 32.5 * s / 2, 0);
                cad.InsertText("ELEVATION", txtLocation, 6.5 * s, 0, "0", 7, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.MiddleCenter, styleId);

                // Row i has its bottom line (i + 2) × 32.5 × s below the corner and its text half
                // a row above that. At s = 1 the first point's line is 65 below the corner and its
                // text 48.75 below.
                for (int i = 0; i < points.Rows.Count; i++)
                {
                    DataRow row = points.Rows[i];

                    cad.Draw2DPolyline(new Point2dCollection(new Point2d[] { new Point2d(pInsert.X, pInsert.Y - (i + 2) * 32.5 * s), new Point2d(pInsert.X + 330 * s, pInsert.Y - (i + 2) * 32.5 * s) }), "0", 7);
                    //Draw Text Station
                    txtLocation = new Point3d(pInsert.X + 32.5 * s, pInsert.Y - (i + 1) * 32.5 * s - 32.5 * s / 2, 0);
                    cad.InsertText(row["name"].ToString(), txtLocation, 6.5 * s, 0, "0", 7, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.MiddleCenter, styleId);
                    txtLocation = new Point3d(pInsert.X + 115 * s, pInsert.Y - (i + 1) * 32.5 * s - 32.5 * s / 2, 0);
                    // Coordinates are written to three decimals. A value that does not convert to
                    // double throws out of this method.
                    cad.InsertText(String.Format("{0:0.000}", Convert.ToDouble(row["x"])), txtLocation, 6.5 * s, 0, "0", 7, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.MiddleCenter, styleId);
                    txtLocation = new Point3d(pInsert.X + 215 * s, pInsert.Y - (i + 1) * 32.5 * s - 32.5 * s / 2, 0);
                    cad.InsertText(String.Format("{0:0.000}", Convert.ToDouble(row["y"])), txtLocation, 6.5 * s, 0, "0", 7, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.MiddleCenter, styleId);
                    txtLocation = new Point3d(pInsert.X + 297.5 * s, pInsert.Y - (i + 1) * 32.5 * s - 32.5 * s / 2, 0);
                    cad.InsertText(String.Format("{0:0.000}", Convert.ToDouble(row["z"])), txtLocation, 6.5 * s, 0, "0", 7, Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.MiddleCenter, styleId);
                }
            }


        }

        /// <summary>
        /// Same flow as NCCDRAWBASICSTN for main stations, without the coordinate table.
        /// </summary>
        [CommandMethod("NCCDRAWMAINSTN", CommandFlags.Session | CommandFlags.Transparent)]
        public void NCCDRAWMAINSTN()
        {
            try
            {
                Forms.StationManager tmpFrm = new Forms.StationManager();
                tmpFrm.StationsType = STNTypes.Main;
                System.Windows.Forms.DialogResult dg = tmpFrm.ShowDialog();
                if (dg != System.Windows.Forms.DialogResult.OK) return;
                if (tmpFrm.PointsList.Rows.Count == 0) return;
                DrawStationsFromList(tmpFrm.PointsList, STNTypes.Main);

            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Same flow for STNTypes.Auxilary stations, again without a table.
        /// </summary>
        [CommandMethod("NCCDRAWAUXILARYSTN", CommandFlags.Session | CommandFlags.Transparent)]
        public void NCCDRAWAUXILARYSTN()
        {
            try
            {
                Forms.StationManager tmpFrm = new Forms.StationManager();
                tmpFrm.StationsType = STNTypes.Auxilary;
                System.Windows.Forms.DialogResult dg = tmpFrm.ShowDialog();
                if (dg != System.Windows.Forms.DialogResult.OK) return;
                if (tmpFrm.PointsList.Rows.Count == 0) return;
                DrawStationsFromList(tmpFrm.PointsList, STNTypes.Auxilary);


            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Labels contour crossings along a line the user draws. After a start point and a jigged
        /// end point, each qualifying contour polyline in the window spanned by the two points is
        /// tested against a temporary line between them. Each crossing gets the contour's elevation
        /// as MText, and the temporary line is erased.
        /// </summary>
        [CommandMethod("NCCDRAWMULTICONTOURLABELS")]
        public void NCCDRAWMULTICONTOURLABELS()
        {

            CAD_Additions cad = new CAD_Additions();
            using (DocumentLock lk = caddoc.LockDocument())
            {
                PromptPointResult startResult = ed.GetPoint("\nنقطه شروع را انتخاب نمایید:\n");
                if (startResult.Status != PromptStatus.OK) return;

                Point3d ptStart = startResult.Value;

                Point3d ptEnd;

                // LineJigger.Jig lets the user drag the end point. LineJigger.NoPoint comes back
                // when no point is chosen, and the command ends.
                ptEnd = Classes.LineJigger.Jig(ptStart, false);

                if (ptEnd.Equals(LineJigger.NoPoint))
                {
                    return;
                }

                // Only the color of the Major_Contour_Line standard row is used, for a label layer
                // with the suffix '_T'. Without that row the command stops.
                DataRow[] dr = tmpDS.Tables["standard"].Select("layer_dwg='Major_Contour_Line'");

                if (dr.Length == 0) return;

                double maprefscale = Properties.Settings.Default.CurrentMapScale / 1000.0;

                cad.AddLayer("Major_Contour_Line_T", System.Convert.ToInt16(dr[0]["color_dwg"]));
                ObjectId styleId = cad.AddNewTextStyle("Telbevex_ContourLabel", "romanc.shx");

                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = currDB.TransactionManager.StartTransaction())
                {
                    // Keeps LWPOLYLINE or POLYLINE entities on the Major_Contour_Line layer,
                    // except those whose group 70 flags share a bit with 88 (3D polyline, 3D
                    // mesh, polyface mesh).
                    TypedValue[] filter = new TypedValue[]  { new TypedValue((int)DxfCode.Operator ,"<and"),
                                                                   new TypedValue((int)DxfCode.Operator ,"<and"),
                                                                   new TypedValue((int)DxfCode.Operator ,"<or"),
                                    new TypedValue((int)DxfCode.Start,"LWPOLYLINE"),
                                    new TypedValue((int)DxfCode.Start,"POLYLINE"),
                                        new TypedValue((int)DxfCode.Operator ,"or>"),
                                                              new TypedValue((int)DxfCode.Operator ,"<and"),
                                    new TypedValue((int)DxfCode.Operator ,"<not"),
                                new TypedValue((int)DxfCode.Operator ,"&"),
                                new TypedValue((int)DxfCode.Int16, 88),
                                new TypedValue((int)DxfCode.Operator ,"not>"),
                                                       new TypedValue((int)DxfCode.Operator ,"and>"),
                                        new TypedValue((int)DxfCode.Operator ,"and>"),
                                                     new TypedValue((int)DxfCode.Operator ,"<or"),
                                            new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"),
                                            new TypedValue((int)DxfCode.LayerName, "Major_Contour_Line"),
                                     new TypedValue((int)DxfCode.Operator ,"or>"),
                                                                    new TypedValue((int)DxfCode.Operator ,"and>")};

                    // The two points are corners of a crossing window, so polylines anywhere in
                    // that rectangle are selected. Which of them actually meet the line is decided
                    // later by IntersectWith.
                    PromptSelectionResult sResult = ed.SelectCrossingWindow(ptStart, ptEnd, new SelectionFilter(filter));
                    if (sResult.Status != PromptStatus.OK) return;


                    // get temp polyline entity
                    foreach (ObjectId id in sResult.Value.GetObjectIds())
                    {
                        double tempElevation = 0;

                        Entity contourEnt = tr.GetObject(id, OpenMode.ForRead) as Entity;

                        // A Polyline2d is copied into a new lightweight Polyline, so elevation and
                        // tangent are read the same way for both kinds. A Polyline is used as it
                        // is.
                        Polyline contourPline = new Polyline();
                        if (contourEnt is Polyline) contourPline = (Polyline)contourEnt;
                        else if (contourEnt is Polyline2d)
                        {
                            Polyline2d pol2d = (Polyline2d)contourEnt;
                            contourPline.ConvertFrom(pol2d, false);
                        }

                        tempElevation = contourPline.Elevation;

                        // The temporary line is drawn at the contour's own elevation, so the two
                        // lie in the same plane and their crossings are found. One line is drawn
                        // and erased per contour.
                        ObjectId objid = cad.Drawline(new Point3d(ptStart.X, ptStart.Y, tempElevation), new Point3d(ptEnd.X, ptEnd.Y, tempElevation));
                        Entity ln = tr.GetObject(objid, OpenMode.ForWrite) as Entity;



                        Point3dCollection intersections = new Point3dCollection();
                        Point3dCollection labelledPoints = new Point3dCollection();
                        contourEnt.IntersectWith(ln, Intersect.OnBothOperands, intersections, System.IntPtr.Zero, System.IntPtr.Zero);
                        //for all intersect points draw agent
                        foreach (Point3d p in intersections)
                        {
                            // A point reported more than once for the same contour gets only one
                            // label.
                            if (labelledPoints.Contains(p)) continue;
                            else labelledPoints.Add(p);
                            // When the tangent is known, the label follows the contour if it is
                            // within 100 degrees of the preferred direction, or is turned by PI
                            // otherwise, measured the short way round the circle. Example: ang 0.1
                            // and myRotation 6.28 are 0.1 apart, so the rotation becomes 0.1; ang
                            // 3.24 and myRotation 0.1 are 3.14 apart, more than 1.745, so it becomes
                            // 6.38. NaN keeps the preferred direction.
                            double ang = cad.GetPolylineTangentRotationAtPoint(contourPline, p, 10 * maprefscale);
                            double myRotation = (3 * System.Math.PI / 2) + new MyDrawPalette().GetLabelOrientation(p);
                            if (!Double.IsNaN(ang))
                            {
                                if (System.Math.Abs(System.Math.IEEERemainder(ang - myRotation, 2 * System.Math.PI)) < System.Math.PI / 180 * 100) myRotation = ang;
                                else
                                    myRotation = ang + System.Math.PI;
                            }
                            // The label text is the elevation to two decimals, 2 × maprefscale
                            // high, centred on the crossing, on the '_T' layer with ByLayer color.
                            cad.InsertMText(string.Format("{0:0.00}", tempElevation), p, 2 * maprefscale, myRotation,
                                                "Major_Contour_Line_T", 256, styleId, AttachmentPoint.MiddleCenter);

                        }
                        //delete the temp control entity
                        ln.Erase();

                    }
                    // Committing keeps the labels and the erasure of each temporary line.
                    // Returning at the selection check above leaves without a commit.
                    tr.Commit();
                }
            }
        }

        #endregion
    }


}
