/*
 * Runs the palette's feature error list and its run button. Clicking a row's first cell zooms the
 * drawing to the flagged layer or object. Clicking its second cell opens a context menu whose
 * items are enabled according to the row's flag type. Export and import save and restore both the
 * error table and the drawing-properties table as an XML .fel file. The run button takes settings
 * from a dialog, clears objList and runs the chosen checks in a fixed order, each adding rows to
 * objList. In step-by-step mode it asks after any step that found new errors whether to go on, and
 * each of its return paths rebinds featDV and re-enables the control.
 */
#region NameSpaces
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;


using CyroRio.Forms;
using CyroRio.Classes;
using CyroRio.Properties;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;


#endregion
namespace CyroRio.UI
{
    public partial class MyControlPalette : UserControl
    {
        /// <summary>
        /// Single-click handler for the error grid. A click in column 0 zooms to the row's feature,
        /// a click in column 1 opens the fix/remove menu, and clicks in any other column do
        /// nothing.
        /// </summary>
        private void dataGridView_featlist_CellMouseClick(
            object sender, 
            DataGridViewCellMouseEventArgs e)
        {
            // Row index -1 is the column header row, which has no bound DataRowView, so the casts
            // below would fail on it.
            if (e.RowIndex == -1) return;

            if (e.ColumnIndex == 0)
            {
                // DataBoundItem is a DataRowView because the grid's DataSource is featDV, a
                // DataView over objList.
                DataRowView drv = (DataRowView)dataGridView_featlist.Rows[e.RowIndex].DataBoundItem ;
                // Rows whose featurehandle is DBNull carry no drawing object; for them the else
                // branch clears the editor's selection instead of zooming.
                if (!(drv["featurehandle"] == System.DBNull.Value))
                {
                    // The handle column holds a number that Handle wraps as a 64-bit value, so it
                    // can be resolved against the current database. The layer branch below builds
                    // it but zooms by layer name instead.
                    Handle featH = new Handle(Convert.ToInt64(drv["featurehandle"]));
                    // Layer rows are located by the name in featurelayer rather than by handle,
                    // and the zoom covers that layer as a whole.
                    if ("Layer".Equals(drv["featuretype"]))
                    {
                        CAD_Additions CADObj = new CAD_Additions();
                        CADObj.ZoomToLayer(drv["featurelayer"].ToString(), true);
                        // UpdateScreen makes the editor redraw at once, so the new view shows
                        // without waiting for further input in the drawing.
                        ed.UpdateScreen();
                    }
                    else
                    {
                        // Passing false as the first argument only looks the handle up in currDB;
                        // no new ObjectId is created for a handle the database does not know.
                        ObjectId OID = currDB.GetObjectId(false, featH, 0);
                        CAD_Additions CADObj = new CAD_Additions();
                        // Uses the same ZoomToObject arguments as the double-click handler, so
                        // both gestures give the same view.
                        CADObj.ZoomToObject(OID, true, 0.8);
                        ed.UpdateScreen();
                    }
                }
                else
                {
                    // An empty implied selection followed by SelectImplied leaves nothing selected
                    // in the editor, so a row with no handle clears any earlier pick.
                    ed.SetImpliedSelection(new ObjectId[0]);
                    ed.SelectImplied();
                    ed.UpdateScreen();
                }
            }

            // Column 1 is the cell that the selection handler fills with the wand image, so
            // clicking it opens the per-row menu.
            if (e.ColumnIndex == 1)
            {
                DataRowView drv = (DataRowView)dataGridView_featlist.Rows[e.RowIndex].DataBoundItem;

                // The unboxing cast needs flagtypeid to hold a boxed Int32, which the checks and
                // the import both give it.
                int rowflag = (int)drv["flagtypeid"];
                // The flag type looked up from the row's id supplies three switches: Fixable,
                // AllFixable and Removable. Each one enables or disables one menu item.
                MyFlagTypes cft = MyFlagTypes.GetItemByValue(rowflag);
                toolStripMenuItem_fix.Enabled = cft.Fixable;
                toolStripMenuItem_fixall.Enabled = cft.AllFixable;
                toolStripMenuItem_remove.Enabled = cft.Removable;
                // The clicked DataRowView is stored on the menu's Tag before the menu shows, so
                // the row stays attached to the menu after this handler returns.
                contextMenuStrip1.Tag = drv;
                // MousePosition is in screen coordinates, which is what
                // ContextMenuStrip.Show(Point) expects, so the menu opens at the cursor.
                contextMenuStrip1.Show(MousePosition);
            }

        }
        /// <summary>
        /// Double-click zooms to the row's object from any column. Unlike the single click, it has
        /// no layer case, so every row with a handle is resolved as an object.
        /// </summary>
        private void dataGridView_featlist_CellMouseDoubleClick(
            object sender, 
            DataGridViewCellMouseEventArgs e)
        {
            // Header double-clicks are ignored for the same reason as in the click handler.
            if (e.RowIndex == -1) return;
            DataRowView drv = (DataRowView)dataGridView_featlist.Rows[e.RowIndex].DataBoundItem;
            // Rows without a handle do nothing here; the single click clears the selection in that
            // case instead.
            if (drv["featurehandle"] == System.DBNull.Value) return;
            Handle featH = new Handle(Convert.ToInt64(drv["featurehandle"]));
            ObjectId OID = currDB.GetObjectId(false, featH, 0);
            CAD_Additions CADObj = new CAD_Additions();
            // No UpdateScreen call follows this zoom, unlike the single-click path.
            CADObj.ZoomToObject(OID, true, 0.8);
        }

        /// <summary>
        /// Keeps the wand image on the selected row only. The image marks the column 1 cell that
        /// opens the menu.
        /// </summary>
        private void dataGridView_featlist_SelectionChanged(object sender, EventArgs e)
        {
            // A change that leaves nothing selected keeps the icons as they are.
            if (dataGridView_featlist.SelectedRows.Count == 0) return;
            if (dataGridView_featlist.SelectedRows[0].Index == -1) return;
            // Every row's column 1 is cleared first, so the icon moves rather than piling up. This
            // costs one pass over all rows on each selection change.
            foreach (DataGridViewRow row in dataGridView_featlist.Rows)
            {
                row.Cells[1].Value = DBNull.Value;
            }
            // Only SelectedRows[0] gets the icon. If several rows are selected, the rest stay
            // blank.
            dataGridView_featlist.SelectedRows[0].Cells[1].Value = Resources.MajicWand_16;

        }
        /// <summary>
        /// Writes objList and dwgProps together into one XML .fel file chosen by the user.
        /// </summary>
        private void toolStripButton_exportlist_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Feature Error List (*.fel)|*.fel";
            DialogResult dr = sfd.ShowDialog();
            // Any result but OK, such as Cancel, writes nothing.
            if (dr != System.Windows.Forms.DialogResult.OK) return;

            try
            {
                // Copies are added because a DataTable can belong to only one DataSet. Adding
                // objList or dwgProps themselves would tie them to this temporary set, or fail if
                // they already belong to another.
                DataSet ds = new DataSet("tempDS");
                // objList goes in first and dwgProps second, the same order in which the import
                // builds its empty clones.
                ds.Tables.Add(objList.Copy());
                ds.Tables.Add(dwgProps.Copy());
                // WriteSchema keeps the column types, so on import ReadXml rebuilds the same typed
                // columns instead of inferring strings.
                ds.WriteXml(sfd.FileName, XmlWriteMode.WriteSchema);
            }
            catch (System.Exception ex)
            {
                // Any failure, such as a write error on the chosen path, is shown as a message box
                // and not rethrown; the tables in memory are untouched.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Replaces objList and dwgProps with the contents of a .fel file and rebinds the grid to
        /// the restored list.
        /// </summary>
        private void toolStripButton_importlist_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Feature Error List (*.fel)|*.fel";
            DialogResult dr = ofd.ShowDialog();
            if (dr != System.Windows.Forms.DialogResult.OK) return;

            try
            {
                // The file is read into empty copies of both tables, so a list saved with or
                // without its schema gets the same typed columns (flagtypeid an int, fixed a
                // bool); any schema in the file is ignored.
                DataSet ds = new DataSet("tempDS");
                // Clone copies only the columns and constraints, not the rows, so the file's data
                // is the only content of the restored tables.
                ds.Tables.Add(objList.Clone());
                ds.Tables.Add(dwgProps.Clone());
                // With IgnoreSchema, ReadXml fills the existing tables by matching element names
                // to their table and column names. Data that does not fit that schema is discarded
                // rather than added as new tables or columns.
                ds.ReadXml(ofd.FileName, XmlReadMode.IgnoreSchema);
                // Both tables written on export are restored. Copy detaches each table from the
                // temporary DataSet so it can be bound on its own.
                objList = ds.Tables[0].Copy();
                // objList and dwgProps are only replaced after ReadXml returns, so a file that
                // fails to read leaves the earlier tables and grid in place.
                dwgProps = ds.Tables[1].Copy();

                // A new view is built because objList is now a different table and the old featDV
                // still views the previous one. The filter dropdown and view filter are then
                // rebuilt from the restored rows.
                featDV = new DataView(objList);
                // The grid must be rebound to the new view; leaving the old DataSource would keep
                // showing the previous table's rows.
                dataGridView_featlist.DataSource = featDV;
                // The dropdown is rebuilt before the filter is applied, so the filter works from
                // the restored rows.
                UpdateFilterDropdownItems();
                UpdateDataviewFilter();
            }
            catch (System.Exception ex)
            {
                // Read errors such as malformed XML end here as a message box, with nothing
                // rethrown.
                MessageBox.Show(ex.Message);
            }
        }

        private void dataGridView_featlist_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Runs the checks the user ticks in ControlSettings against the open drawing and collects
        /// every error found as rows in objList.
        /// </summary>
        private void toolStripSplitButton_run_ButtonClick(
            object sender,
            EventArgs e)
        {

            // The dialog is seeded with the current map scale, and the value the user leaves in it
            // is copied back only after OK.
            ControlSettings cs = new ControlSettings();
            cs.CurrentMapScale = CurrentMapScale;
            DialogResult dr = cs.ShowDialog();
            // Cancelling leaves the error list, the map scale and the grid binding as they were.
            if (dr != System.Windows.Forms.DialogResult.OK) return;
            // Disabling the control keeps the user from clicking grid rows or buttons while checks
            // are adding to objList.
            this.Enabled = false;
            this.Refresh();
            System.Threading.Thread.Sleep(1);
            // Refresh, the short Sleep and DoEvents let the disabled state paint before the long
            // checks hold the UI thread.
            System.Windows.Forms.Application.DoEvents();
            CAD_Additions cadObj = new CAD_Additions();
            cadObj.ZoomExtents();
            // Earlier results are discarded even if the run is later stopped at a prompt. featDV
            // views objList, so the view empties too.
            objList.Rows.Clear();
            CurrentMapScale = cs.CurrentMapScale;
            // The grid is unbound while the checks append rows and is rebound on every way out of
            // this method.
            dataGridView_featlist.DataSource = null;

            // len counts the rows already reported by earlier steps, so each prompt shows Count -
            // len as the new errors. For example, if the layer step finds 5 rows, len becomes 5;
            // if the feature step then brings Count to 8, its prompt shows 3 and len becomes 8.
            int len = 0;

            //Layer
            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_layer_not_in_standard)).Category))
            {
                // Each check receives the negation of the ControlFrozenLayers and ControlOffLayers
                // settings, so a setting of false is passed as true.
                CheckLayersWithStandard(
                    !Settings.Default.ControlFrozenLayers,
                    !Settings.Default.ControlOffLayers);
                // A step that adds no rows neither prompts nor changes len, since Count still
                // equals len.
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        // len is still 0 at this first step, so the total row count equals this
                        // step's new errors. RtlReading lays the Persian text out right to left,
                        // and the flag type's category is the caption.
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ " ,
                        MyFlagTypes.GetItemByValue((int)(MyFlagTypes.FlagTypeIDs.ft_layer_not_in_standard)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        // Any answer but Yes stops the run. The rows found so far stay in objList
                        // and show again, but the filter dropdown and view filter are not rebuilt
                        // on this path.
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    // len advances so the next step's prompt counts only its own rows.
                    len = objList.Rows.Count;
                }
            }

            // A step runs when the category of its flag type is among the checked items. The
            // feature, polyline linetype-scale and hatch steps all test the category of
            // ft_feature_not_in_standard, so ticking that one item runs all three.
            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_feature_not_in_standard)).Category))
            {
                // Runs second, after the layer step, so its errors are counted from len.
                CheckFeaturesWithStandardLayers(
                    !Settings.Default.ControlFrozenLayers,
                    !Settings.Default.ControlOffLayers);
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_feature_not_in_standard)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }
            }

            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_feature_not_in_standard)).Category))
            {
                // Shares the category gate of the step above; its new rows are counted separately
                // and may raise their own prompt.
                CheckPolylinesLinetypeScale(
                    !Settings.Default.ControlFrozenLayers,
                    !Settings.Default.ControlOffLayers);
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_feature_not_in_standard)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }
            }
            //Hatch
            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_feature_not_in_standard)).Category))
            {
                // Shares the same gate again; its prompt shows only the rows added since the
                // linetype-scale step.
                CheckHatchesWithStandard(
                    !Settings.Default.ControlFrozenLayers,
                    !Settings.Default.ControlOffLayers);
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_feature_not_in_standard)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }
            }

            //Block
            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_block_with_name_of_category)).Category))
            {
                // Gated by the category of ft_block_with_name_of_category, checked independently
                // of the feature steps.
                CheckBlocks(
                    !Settings.Default.ControlFrozenLayers,
                    !Settings.Default.ControlOffLayers);
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_block_with_name_of_category)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }
            }
            //PointShow
            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_height_point_wrong_format)).Category))
            {
                // CheckHeightPoints is given only the frozen-layer argument, so the off-layer
                // setting plays no part in this step.
                CheckHeightPoints(
                    !Settings.Default.ControlFrozenLayers);
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_height_point_wrong_format)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }
            }
            //Polygon
            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_ownership_bounadry_not_in_standard)).Category))
            {
                // Uses both layer-state arguments, like most of the steps above.
                CheckOwnershipBounaryLayer(
                    !Settings.Default.ControlFrozenLayers,
                    !Settings.Default.ControlOffLayers);
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_ownership_bounadry_not_in_standard)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }
            }
            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_contour_wrong_format)).Category))
            {
                // CheckContours, CheckContoursIntersections, CheckSheets and
                // CheckHeightPointsWithBuildingVertices take no arguments, so the frozen and off
                // settings are not passed to them.
                CheckContours();
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_contour_wrong_format)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }
            }
            //Intersection
            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot)).Category))
            {
                // Runs after CheckContours, with its own category gate and its own prompt.
                CheckContoursIntersections();
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }
            }

            //Station
            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_station_label_wrong_layer)).Category))
            {
                // The station category runs two checks with a prompt after each. Answering No
                // after the first skips CheckStationsOnMap.
                CheckStationsWithList(
                    !Settings.Default.ControlFrozenLayers,
                    !Settings.Default.ControlOffLayers);
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue((int)(MyFlagTypes.FlagTypeIDs.ft_station_label_wrong_layer)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }

                // Its prompt subtracts the len set after CheckStationsWithList, so the two station
                // checks report their counts separately.
                CheckStationsOnMap(
                    !Settings.Default.ControlFrozenLayers,
                    !Settings.Default.ControlOffLayers);
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue((int)(MyFlagTypes.FlagTypeIDs.ft_station_label_wrong_layer)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }
            }
            //Sheets

            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_sheet_number_wrong_format)).Category))
            {
                // Gated by the category of ft_sheet_number_wrong_format.
                CheckSheets();
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue((int)(MyFlagTypes.FlagTypeIDs.ft_sheet_number_wrong_format)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }
            }
            //Height over Stations
            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_station_has_height_label)).Category))
            {
                // Uses both layer-state arguments and prompts under the category of
                // ft_station_has_height_label.
                CheckStationsWithContours(
                    !Settings.Default.ControlFrozenLayers,
                    !Settings.Default.ControlOffLayers);
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue((int)(MyFlagTypes.FlagTypeIDs.ft_station_has_height_label)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    len = objList.Rows.Count;
                }
            }

            //Height With Building
            if (cs.checkedListBox_flagtypes.CheckedItems.Contains(
                MyFlagTypes.GetItemByValue(
                    (int)(MyFlagTypes.FlagTypeIDs.ft_height_with_building)).Category))
            {
                // Both height-with-building checks run before a single prompt, so the count shown
                // covers the rows added by both.
                CheckHeightPointsWithBuildingVertices();
                CheckHeightPointsWithBlocks(
                    !Settings.Default.ControlFrozenLayers,
                    !Settings.Default.ControlOffLayers);
                if (objList.Rows.Count > len)
                {
                    //askToContinue
                    if (Settings.Default.StepByStepControl)
                    {
                        DialogResult dr1 = MessageBox.Show(
                        "تعداد " + (objList.Rows.Count - len).ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                        MyFlagTypes.GetItemByValue((int)(MyFlagTypes.FlagTypeIDs.ft_height_with_building)).Category,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                        if (dr1 != System.Windows.Forms.DialogResult.Yes)
                        {
                            dataGridView_featlist.DataSource = featDV;
                            this.Enabled = true;
                            System.Threading.Thread.Sleep(1);
                            System.Windows.Forms.Application.DoEvents();
                            return;
                        }
                    }
                    // This is the last step, so len is not read again after this point.
                    len = objList.Rows.Count;
                }
            }

            // Normal end: the grid is rebound, then the filter dropdown and view filter are
            // rebuilt from the new rows. Unlike the early stops, this path applies the filters.
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            // The control is re-enabled only after rebinding, so the user never interacts with an
            // unbound grid.
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            System.Windows.Forms.Application.DoEvents();

        }
    }
}
