/*
 * Runs quality checks on the open drawing from the palette's start split button and its dropdown
 * menu, then reports how many problems each run found. Each single-check menu handler follows the
 * same sequence: zoom the drawing to its extents, empty objList, disable the palette and pump
 * pending messages, unbind the grid, run one or more Check methods, report objList's row count in
 * a right-to-left message box, then rebind the grid to featDV, rebuild the filter dropdown and the
 * view filter, and re-enable the palette. The split button first lets the user choose controls in
 * a settings dialog. It then walks the checked rows of controlsList in index order, handing each
 * id to RunProperControlCommand, which maps an id to its Check calls and sums the counts they
 * return. Clicks on dropdown items go through TriggerDropDownItemClick to the same mapper for one
 * id. Many checks receive the ControlFrozenLayers and ControlOffLayers settings negated as their
 * arguments.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace CyroRio.UI
{
    partial class MyControlPalette
    {
        /// <summary>
        /// Runs the three feature checks as one pass and reports the number of rows left in objList
        /// rather than the counts the checks return; the report title comes from the flag type with
        /// value 0.
        /// </summary>
        private void toolStripMenuItem_checkfeatures_Click(object sender, EventArgs e)
        {
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            // The drawing is zoomed through CAD_Additions before objList is touched, and the same
            // instance is not used again in this handler.
            cad.ZoomExtents();
            // objList is emptied first so the count reported afterwards covers only this run; rows
            // left from an earlier run would otherwise be counted again.
            objList.Rows.Clear();
            // The palette is disabled so input is ignored while the checks run, and Refresh
            // repaints it at once in that state, because the checks run synchronously on the UI
            // thread and nothing else would repaint it until they finish.
            this.Enabled = false;
            this.Refresh();
            //ایجاد وقفه کرد تا امکان رفرش کردن صفحه وجود داشته باشد
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            // DoEvents processes the queued messages, including the closing of the dropdown,
            // before the long synchronous checks block the message loop.
            Application.DoEvents();
            // The grid stays unbound while the checks run and is bound to featDV again only after
            // the report box has closed.
            dataGridView_featlist.DataSource = null;
            // Both settings are passed negated; the three checks run in this order and their
            // return values are discarded, since the report uses objList instead.
            CheckFeaturesWithStandardLayers(!Properties.Settings.Default.ControlFrozenLayers, !Properties.Settings.Default.ControlOffLayers);
            CheckPolylinesLinetypeScale(!Properties.Settings.Default.ControlFrozenLayers, !Properties.Settings.Default.ControlOffLayers);
            CheckHatchesWithStandard(!Properties.Settings.Default.ControlFrozenLayers, !Properties.Settings.Default.ControlOffLayers);
            // Example: if the three checks leave 4 rows in objList, the warning box reports 4;
            // with 0 rows the information box appears instead.
            if (objList.Rows.Count > 0)
            {
                // RtlReading gives the Persian text right-to-left reading order; the title is the
                // Category of the flag type found for value 0, and the returned result is not
                // used.
                DialogResult tmpres = MessageBox.Show(String.Concat("تعداد ", objList.Rows.Count.ToString(), " خطا در این مرحله شناسایی شد. "),
                                                        Classes.MyFlagTypes.GetItemByValue(0).Category,
                                                        MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1, 
                                                        MessageBoxOptions.RtlReading);
            }
            else
            {
                DialogResult tmpres = MessageBox.Show(" کنترل بدون شناسایی خطا، به پایان رسید. ",
                                                        Classes.MyFlagTypes.GetItemByValue(0).Category,
                                                        MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                        MessageBoxOptions.RtlReading);
            }
            // The grid is rebound to featDV before the filter dropdown items and then the data
            // view filter are rebuilt.
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            // Re-enabling is followed by another short sleep and DoEvents, so the repaint queued
            // by the change is processed before the handler returns.
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
        }
        /// <summary>
        /// Runs only CheckBlocks and labels the report with flag type value 17, the same id that
        /// RunProperControlCommand maps to CheckBlocks.
        /// </summary>
        private void toolStripMenuItem_checkblocks_Click(object sender, EventArgs e)
        {
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            cad.ZoomExtents();
            objList.Rows.Clear();
            this.Enabled = false;
            this.Refresh();
            //ایجاد وقفه کرد تا امکان رفرش کردن صفحه وجود داشته باشد
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            dataGridView_featlist.DataSource = null;
            CheckBlocks(!Properties.Settings.Default.ControlFrozenLayers, !Properties.Settings.Default.ControlOffLayers);
            // objList's row count, not the value CheckBlocks returns, decides which of the two
            // boxes appears.
            if (objList.Rows.Count > 0)
            {
                DialogResult tmpres = MessageBox.Show(String.Concat("تعداد ", objList.Rows.Count.ToString(), " خطا در این مرحله شناسایی شد. "),
                                                        Classes.MyFlagTypes.GetItemByValue(17).Category,
                                                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                                                        MessageBoxOptions.RtlReading);
            }
            else
            {
                DialogResult tmpres = MessageBox.Show(" کنترل بدون شناسایی خطا، به پایان رسید. ",
                                                    Classes.MyFlagTypes.GetItemByValue(17).Category,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading);
            }
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
        }
        /// <summary>
        /// Runs CheckContours, which takes no settings arguments, and reports under flag type value
        /// 25, the id that case 25 of RunProperControlCommand also maps to CheckContours.
        /// </summary>
        private void toolStripMenuItem_checkcontours_Click(object sender, EventArgs e)
        {
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            cad.ZoomExtents();
            objList.Rows.Clear();
            this.Enabled = false;
            this.Refresh();
            //ایجاد وقفه کرد تا امکان رفرش کردن صفحه وجود داشته باشد
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            dataGridView_featlist.DataSource = null;
            CheckContours();
            if (objList.Rows.Count > 0)
            {
                DialogResult tmpres = MessageBox.Show(String.Concat("تعداد ", objList.Rows.Count.ToString(), " خطا در این مرحله شناسایی شد. "),
                                                    Classes.MyFlagTypes.GetItemByValue(25).Category,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading);
            }
            else
            {
                DialogResult tmpres = MessageBox.Show(" کنترل بدون شناسایی خطا، به پایان رسید. ",
                                                    Classes.MyFlagTypes.GetItemByValue(25).Category,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading);
            }
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
        }
        /// <summary>
        /// Runs CheckContoursIntersections; the report title comes from the
        /// ft_contour_with_intersection_or_overshoot flag id cast to int instead of a literal
        /// number.
        /// </summary>
        private void toolStripMenuItem_checkcontoursintersections_Click(object sender, EventArgs e)
        {
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            cad.ZoomExtents();
            objList.Rows.Clear();
            this.Enabled = false;
            this.Refresh();
            //ایجاد وقفه کرد تا امکان رفرش کردن صفحه وجود داشته باشد
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            dataGridView_featlist.DataSource = null;
            CheckContoursIntersections();
            if (objList.Rows.Count > 0)
            {
                DialogResult tmpres = MessageBox.Show(String.Concat("تعداد ", objList.Rows.Count.ToString(), " خطا در این مرحله شناسایی شد. "),
                                                    Classes.MyFlagTypes.GetItemByValue((int)Classes.MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                                    MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
            }
            else
            {
                DialogResult tmpres = MessageBox.Show(" کنترل بدون شناسایی خطا، به پایان رسید. ",
                                                    Classes.MyFlagTypes.GetItemByValue((int)Classes.MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot).Category,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
            }
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
        }
        /// <summary>
        /// Runs the two station checks, the list check and then the map check, and reports their
        /// combined rows in objList under flag type value 35, matching case 35 of
        /// RunProperControlCommand.
        /// </summary>
        private void toolStripMenuItem_checkstations_Click(object sender, EventArgs e)
        {
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            cad.ZoomExtents();
            objList.Rows.Clear();
            this.Enabled = false;
            this.Refresh();
            //ایجاد وقفه کرد تا امکان رفرش کردن صفحه وجود داشته باشد
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            dataGridView_featlist.DataSource = null;
            CheckStationsWithList(!Properties.Settings.Default.ControlFrozenLayers, !Properties.Settings.Default.ControlOffLayers);
            CheckStationsOnMap(!Properties.Settings.Default.ControlFrozenLayers, !Properties.Settings.Default.ControlOffLayers);
            if (objList.Rows.Count > 0)
            {
                DialogResult tmpres = MessageBox.Show(String.Concat("تعداد ", objList.Rows.Count.ToString(), " خطا در این مرحله شناسایی شد. "),
                                                   Classes.MyFlagTypes.GetItemByValue(35).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                                   MessageBoxDefaultButton.Button1,
                                                   MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
            }
            else
            {
                DialogResult tmpres = MessageBox.Show(" کنترل بدون شناسایی خطا، به پایان رسید. ",
                                                    Classes.MyFlagTypes.GetItemByValue(35).Category,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
            }
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
        }
        /// <summary>
        /// Runs CheckStationsWithContours with both negated settings and reports under flag type
        /// value 71.
        /// </summary>
        private void toolStripMenuItem_checkstationswithcontours_Click(object sender, EventArgs e)
        {
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            cad.ZoomExtents();
            objList.Rows.Clear();
            this.Enabled = false;
            this.Refresh();
            //ایجاد وقفه کرد تا امکان رفرش کردن صفحه وجود داشته باشد
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            dataGridView_featlist.DataSource = null;
            CheckStationsWithContours(!Properties.Settings.Default.ControlFrozenLayers, !Properties.Settings.Default.ControlOffLayers);
            if (objList.Rows.Count > 0)
            {
                DialogResult tmpres = MessageBox.Show(String.Concat("تعداد ", objList.Rows.Count.ToString(), " خطا در این مرحله شناسایی شد. "),
                                                    Classes.MyFlagTypes.GetItemByValue(71).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                                    MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
            }
            else
            {
                DialogResult tmpres = MessageBox.Show(" کنترل بدون شناسایی خطا، به پایان رسید. ",
                                                    Classes.MyFlagTypes.GetItemByValue(71).Category,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
            }
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
        }
        /// <summary>
        /// Runs CheckHeightPoints and reports under flag type value 19.
        /// </summary>
        private void toolStripMenuItem_checkheightpoints_Click(object sender, EventArgs e)
        {
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            cad.ZoomExtents();
            objList.Rows.Clear();
            this.Enabled = false;
            this.Refresh();
            //ایجاد وقفه کرد تا امکان رفرش کردن صفحه وجود داشته باشد
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            dataGridView_featlist.DataSource = null;
            // Only the negated frozen-layer setting is passed here, unlike the other checks that
            // take settings arguments.
            CheckHeightPoints(!Properties.Settings.Default.ControlFrozenLayers);
            if (objList.Rows.Count > 0)
            {
                DialogResult tmpres = MessageBox.Show(String.Concat("تعداد ", objList.Rows.Count.ToString(), " خطا در این مرحله شناسایی شد. "),
                                                    Classes.MyFlagTypes.GetItemByValue(19).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                                    MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
            }
            else
            {
                DialogResult tmpres = MessageBox.Show(" کنترل بدون شناسایی خطا، به پایان رسید. ",
                                                    Classes.MyFlagTypes.GetItemByValue(19).Category, MessageBoxButtons.OK, MessageBoxIcon.Information,
                                                    MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading);
            }
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
        }
        /// <summary>
        /// Runs the building-vertex check, which takes no arguments, then the block check with both
        /// negated settings; the report title comes from the ft_height_with_building flag id.
        /// </summary>
        private void toolStripMenuItem_checkpointswithfeatures_Click(object sender, EventArgs e)
        {
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            cad.ZoomExtents();
            objList.Rows.Clear();
            this.Enabled = false;
            this.Refresh();
            //ایجاد وقفه کرد تا امکان رفرش کردن صفحه وجود داشته باشد
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            dataGridView_featlist.DataSource = null;
            CheckHeightPointsWithBuildingVertices();
            CheckHeightPointsWithBlocks(!Properties.Settings.Default.ControlFrozenLayers, !Properties.Settings.Default.ControlOffLayers);
            if (objList.Rows.Count > 0)
            {
                DialogResult tmpres = MessageBox.Show(String.Concat("تعداد ", objList.Rows.Count.ToString(), " خطا در این مرحله شناسایی شد. "),
                                                     Classes.MyFlagTypes.GetItemByValue((int)Classes.MyFlagTypes.FlagTypeIDs.ft_height_with_building).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                                     MessageBoxDefaultButton.Button1,
                                                     MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
            }
            else
            {
                DialogResult tmpres = MessageBox.Show(" کنترل بدون شناسایی خطا، به پایان رسید. ",
                                                    Classes.MyFlagTypes.GetItemByValue((int)Classes.MyFlagTypes.FlagTypeIDs.ft_height_with_building).Category, MessageBoxButtons.OK, MessageBoxIcon.Information,
                                                    MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading);
            }
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();

        }
        /// <summary>
        /// Runs CheckOwnershipBounaryLayer with both negated settings and titles the report with
        /// the ft_ownership_bounadry_not_in_standard flag id.
        /// </summary>
        private void toolStripMenuItem_checkcadastre_Click(object sender, EventArgs e)
        {
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            cad.ZoomExtents();
            objList.Rows.Clear();
            this.Enabled = false;
            this.Refresh();
            //ایجاد وقفه کرد تا امکان رفرش کردن صفحه وجود داشته باشد
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            dataGridView_featlist.DataSource = null;
            CheckOwnershipBounaryLayer(!Properties.Settings.Default.ControlFrozenLayers, !Properties.Settings.Default.ControlOffLayers);
            if (objList.Rows.Count > 0)
            {
                DialogResult tmpres = MessageBox.Show(String.Concat("تعداد ", objList.Rows.Count.ToString(), " خطا در این مرحله شناسایی شد. "),
                                                    Classes.MyFlagTypes.GetItemByValue((int)Classes.MyFlagTypes.FlagTypeIDs.ft_ownership_bounadry_not_in_standard).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                                    MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading);
            }
            else
            {
                DialogResult tmpres = MessageBox.Show(" کنترل بدون شناسایی خطا، به پایان رسید. ",
                                                    Classes.MyFlagTypes.GetItemByValue((int)Classes.MyFlagTypes.FlagTypeIDs.ft_ownership_bounadry_not_in_standard).Category,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading);
            }
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();

        }
        /// <summary>
        /// Runs CheckSheets with no arguments and reports under flag type value 56.
        /// </summary>
        private void toolStripMenuItem_checksheets_Click(object sender, EventArgs e)
        {
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            cad.ZoomExtents();
            objList.Rows.Clear();
            this.Enabled = false;
            this.Refresh();
            //ایجاد وقفه کرد تا امکان رفرش کردن صفحه وجود داشته باشد
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            dataGridView_featlist.DataSource = null;
            CheckSheets();
            if (objList.Rows.Count > 0)
            {
                DialogResult tmpres = MessageBox.Show(String.Concat("تعداد ", objList.Rows.Count.ToString(), " خطا در این مرحله شناسایی شد. "),
                                                    Classes.MyFlagTypes.GetItemByValue(56).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                                    MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
            }
            else
            {
                DialogResult tmpres = MessageBox.Show(" کنترل بدون شناسایی خطا، به پایان رسید. ",
                                                    Classes.MyFlagTypes.GetItemByValue(56).Category,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                    MessageBoxOptions.RtlReading);
            }
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
        }
        /// <summary>
        /// Lets the user pick controls and a map scale in ControlSettings, then runs every checked
        /// control in controlsList in index order and reports the sum of the counts the checks
        /// return.
        /// </summary>
        private void toolStripSplitButton_start_ButtonClick(object sender, EventArgs e)
        {
            // The dialog is given the current scale and controlsList before it is shown, so it
            // starts from the present values.
            Forms.ControlSettings settings = new Forms.ControlSettings();
            settings.CurrentMapScale = CurrentMapScale;
            settings.ControlsList = controlsList;
            DialogResult res = settings.ShowDialog();
            // Any result other than OK leaves controlsList and the map scale unchanged and runs
            // nothing. A modal dialog is not disposed when it closes, so it is disposed here and
            // after its values are read below.
            if (res != DialogResult.OK) { settings.Dispose(); return; }
            // The loop below reads controlsList, so the selection made in the dialog applies to
            // this run.
            controlsList = settings.ControlsList;
            // Unlike the single-check handlers, the palette is disabled and repainted before the
            // zoom and before objList is cleared, and no dropdown is closed here.
            this.Enabled = false;
            this.Refresh();
            //ایجاد وقفه کرد تا امکان رفرش کردن صفحه وجود داشته باشد
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            Classes.CAD_Additions cad = new Classes.CAD_Additions();
            cad.ZoomExtents();
            objList.Rows.Clear();

            // The scale is read back from the dialog only now, right before the dialog is
            // disposed.
            CurrentMapScale = settings.CurrentMapScale;
            settings.Dispose();
            dataGridView_featlist.DataSource = null;
            // totalErrorsCount sums the values returned by RunProperControlCommand, not objList's
            // row count; controlsStopped carries a stop out of the inner child loop so the outer
            // loop can end as well.
            int totalErrorsCount = 0;
            bool controlsStopped = false;
            // DataTable.Select keeps rows whose ischecked is true and sorts them by index
            // ascending, so controls run in index order whatever their position in the table.
            foreach (DataRow dr in controlsList.Select("ischecked=true",
                    "index asc"))
            {
                // Only top-level rows, those with parrentid -1, are handled; a checked child runs
                // only through its parent, so a child whose parent is unchecked never runs.
                if ((int)dr["parrentid"] == -1)
                {
                    // This test counts children whether checked or not: a parent with any children
                    // acts as a group and is not run itself. Example: a parent with children 17
                    // (checked) and 19 (unchecked) runs only id 17, and if neither were checked
                    // the group would run nothing.
                    if (controlsList.Select("parrentid=" + dr["id"].ToString()).Length > 0)
                    {
                        foreach (DataRow dr1 in controlsList.Select("ischecked=true and parrentid=" + dr["id"].ToString(),
                            "index asc"))
                        {
                            // Each checked child runs in index order, and its returned count is
                            // added to the total before any prompt.
                            int res1 = RunProperControlCommand((int)dr1["id"]);
                            totalErrorsCount += res1;
                            // In step-by-step mode the user is asked after each step whether to
                            // continue; the box title comes from the parent row's id, not the
                            // child's.
                            if (Properties.Settings.Default.StepByStepControl)
                            {
                                // Cancel is only a starting value, because one of the two branches
                                // below always replaces it.
                                DialogResult res2 = DialogResult.Cancel;
                                if (res1 > 0)
                                {
                                    res2 = MessageBox.Show("تعداد " + res1.ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                                                                            Classes.MyFlagTypes.GetItemByValue((int)dr["id"]).Category,
                                                                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                                                                            MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
                                }
                                else
                                {
                                    res2 = MessageBox.Show("هیچ خطایی در این مرحله شناسایی نشد. به مرحله بعدی ادامه داده شود؟",
                                                                            Classes.MyFlagTypes.GetItemByValue((int)dr["id"]).Category,
                                                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                                                                            MessageBoxOptions.RtlReading);
                                }
                                // Any answer other than Yes stops the run: the grid is rebound,
                                // the palette is re-enabled, controlsStopped is set and the child
                                // loop ends.
                                if (res2 != DialogResult.Yes)
                                {
                                    dataGridView_featlist.DataSource = featDV;
                                    this.Enabled = true;
                                    System.Threading.Thread.Sleep(1);
                                    Application.DoEvents();
                                    controlsStopped = true;
                                    break;
                                }
                            }
                        }
                        // Ends the outer loop after a stopped child step, so no later top-level
                        // rows run.
                        if (controlsStopped) break;
                    }
                    else
                    {

                        // A top-level row with no children is run by its own id.
                        int res1 = RunProperControlCommand((int)dr["id"]);
                        totalErrorsCount += res1;
                        if (Properties.Settings.Default.StepByStepControl)
                        {
                            DialogResult res2 = DialogResult.Cancel;
                            if (res1 > 0)
                            {
                                res2 = MessageBox.Show("تعداد " + res1.ToString() + " خطا در این مرحله شناسایی شد. به مرحله بعدی ادامه داده شود؟ ",
                                                                        Classes.MyFlagTypes.GetItemByValue((int)dr["id"]).Category,
                                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                                                                        MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
                            }
                            else
                            {
                                res2 = MessageBox.Show("هیچ خطایی در این مرحله شناسایی نشد. به مرحله بعدی ادامه داده شود؟",
                                                                        Classes.MyFlagTypes.GetItemByValue((int)dr["id"]).Category,
                                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                                                                        MessageBoxOptions.RtlReading);
                            }
                            // Here the break leaves the outer loop directly, since this branch has
                            // no inner loop, so no flag is needed.
                            if (res2 != DialogResult.Yes)
                            {
                                dataGridView_featlist.DataSource = featDV;
                                this.Enabled = true;
                                System.Threading.Thread.Sleep(1);
                                Application.DoEvents();
                                break;
                            }
                        }

                    }
                }
            }
            // The summary box appears whether the loop finished or was stopped, showing the total
            // gathered up to that point. Example: steps returning 3 and 0 give a warning that
            // reports 3.
            if (totalErrorsCount > 0)
            {
                DialogResult tmpres = MessageBox.Show("تعداد " + totalErrorsCount.ToString() + " خطا شناسایی شد.",
                                                      "پایان یافتن فرایند کنترل",
                                                      MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                                                      MessageBoxOptions.RtlReading); //در صورت راست چین بودن باید این پارامتر ارسال گردد
            }
            else
            {
                DialogResult tmpres = MessageBox.Show("کنترل بدون شناسایی خطا به پایان رسید.",
                                                      "پایان یافتن فرایند کنترل",
                                                      MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                                      MessageBoxOptions.RtlReading);
            }

            // Rebinding and the filter updates run on every path, including after a stop, where
            // the grid was already rebound inside the loop.
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();

        }
        /// <summary>
        /// Maps a control id, from a controlsList row or a menu item's Tag, to its Check calls and
        /// returns the sum of the counts they return; an id with no case runs nothing and returns
        /// 0.
        /// </summary>
        private int RunProperControlCommand(int commandID)
        {
            int errorsCount = 0;
            switch (commandID)
            {
                case 0: //لایه های پایه
                    // Case 0 calls CheckLayersWithStandard, which none of the single-check menu
                    // handlers in this class call.
                    errorsCount = CheckLayersWithStandard(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);
                    break;
                // Case 1 runs the same three checks as the features menu handler, but here their
                // returned counts are summed: for example 2, 0 and 5 give 7.
                case 1: //عوارض پایه
                    errorsCount = CheckFeaturesWithStandardLayers(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);
                    errorsCount += CheckPolylinesLinetypeScale(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);
                    errorsCount += CheckHatchesWithStandard(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);
                    break;
                case 17: //بلاک پایه
                    errorsCount = CheckBlocks(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);
                    break;
                case 19: //کنترل پوینت ارتفاع
                    // Only the negated frozen-layer setting is passed to CheckHeightPoints.
                    errorsCount = CheckHeightPoints(!Properties.Settings.Default.ControlFrozenLayers);
                    break;
                case 7: //کنترل وجود لایه کاداستر
                    errorsCount = CheckOwnershipBounaryLayer(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);
                    break;
                // Cases 25, 54 and 56 call checks that take no settings arguments, so the
                // frozen-layer and off-layer settings do not reach them.
                case 25:
                    errorsCount = CheckContours(); //کنترل منحنی های میزان
                    break;
                case 54:
                    errorsCount = CheckContoursIntersections(); //کنترل تقاطع منحنی های میزان
                    break;
                case 35:
                    // The list check's count is assigned and the map check's count is added, so
                    // case 35 returns their sum.
                    errorsCount = CheckStationsWithList(!Properties.Settings.Default.ControlFrozenLayers,
                                        !Properties.Settings.Default.ControlOffLayers); //نقاط بدون ارتفاع با لیست
                    errorsCount += CheckStationsOnMap(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers); //نقاط بدون ارتفاع برروی نقشه
                    break;
                case 56:
                    errorsCount = CheckSheets(); //کنترل رعایت استاندارد در شماره شیتها
                    break;
                case 71:
                    errorsCount = CheckStationsWithContours(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers); //کنترل اختلاف ارتفاع حداقل نقطه منحنی با ارتفاع ایستگاه
                    break;
                case 73:
                    // The building-vertex check takes no arguments, while the block check that
                    // follows receives both negated settings.
                    errorsCount = CheckHeightPointsWithBuildingVertices(); //کنترل نقاط رئوس ساختمان با ارتفاع
                    errorsCount += CheckHeightPointsWithBlocks(!Properties.Settings.Default.ControlFrozenLayers, !Properties.Settings.Default.ControlOffLayers);
                    break;
                case 75:
                    // Case 75 sums the watercourse and other-feature intersection checks; among
                    // the callers here, only the split-button run and TriggerDropDownItemClick can
                    // reach it.
                    errorsCount = CheckContoursIntersectionsWithWatercources(); //کنترل تقاطع منحنی های میزان با آبنماها
                    errorsCount += CheckContoursIntersectionsWithOtherFeatures(); //کنترل تقاطع منحنی های میزان با عوارض دیگر
                    break;
                default:
                    break;
            }
            return errorsCount;
        }
        /// <summary>
        /// Runs one control chosen from the start dropdown, identified by the item's Tag, and
        /// reports its returned count under the flag type of that id.
        /// </summary>
        void TriggerDropDownItemClick(ToolStripMenuItem item)
        {
            // An item with sub-items only opens its submenu, so only leaf items run a check.
            if (item.DropDownItems.Count != 0) return;
            // The dropdown is closed and pending messages are processed so the menu disappears
            // before the synchronous check blocks the UI thread.
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
            // Unlike the other runners, the palette is not disabled here, although it is set
            // enabled at the end.
            objList.Rows.Clear();
            dataGridView_featlist.DataSource = null;
            // The Tag is used twice: as text in the id filter that finds the row supplying the box
            // title, and converted to a 16-bit integer for the command. Example: a Tag of 25
            // selects the row with id 25 and runs case 25.
            DataRow[] dr = controlsList.Select("id=" + item.Tag.ToString());
            int res = RunProperControlCommand(System.Convert.ToInt16(item.Tag));
            // The returned count decides which box appears, because objList was cleared just
            // before the check ran.
            if (res > 0)
            {
                DialogResult tmpres =
                    MessageBox.Show("تعداد " + res.ToString() + " خطا در این مرحله شناسایی شد.",
                                                        Classes.MyFlagTypes.GetItemByValue((int)dr[0]["id"]).Category,
                                                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                                                        MessageBoxOptions.RtlReading);
                //در صورت راست چین بودن باید این پارامتر ارسال گردد
            }
            else
            {
                DialogResult tmpres = MessageBox.Show(" کنترل بدون شناسایی خطا، به پایان رسید. ",
                                    Classes.MyFlagTypes.GetItemByValue((int)dr[0]["id"]).Category,
                                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.RtlReading);
            }
            // The same tail as the other runners: rebind featDV, rebuild the filter dropdown and
            // the view filter, then re-enable and pump messages.
            dataGridView_featlist.DataSource = featDV;
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            this.Enabled = true;
            System.Threading.Thread.Sleep(1);
            Application.DoEvents();
        }
        /// <summary>
        /// Forwards each click on a direct dropdown item of the start split button; the cast
        /// requires every such item to be a ToolStripMenuItem.
        /// </summary>
        private void toolStripSplitButton_start_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem dropDownItem = (ToolStripMenuItem)e.ClickedItem;
            TriggerDropDownItemClick(dropDownItem);
        }
        /// <summary>
        /// Disposes the components container only when called with disposing true, as from Dispose
        /// rather than a finalizer, then lets the base class release the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        }
    
}
