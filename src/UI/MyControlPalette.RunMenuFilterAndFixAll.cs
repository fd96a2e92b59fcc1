/*
 * Runs drawing checks picked from the palette's menus, lists the flag rows they produce in a grid,
 * filters that grid by flag type, and applies bulk fixes to every unfixed row of one flag type. A
 * run clears the shared objList table, unbinds the grid, calls one or more Check methods that add
 * rows to objList, and reports how many rows were found. It then rebinds the grid to featDV and
 * calls UpdateFilterDropdownItems followed by UpdateDataviewFilter. The filter menu is rebuilt
 * from the distinct flagtype values in objList, and its checked items become an OR clause on
 * flagtypeid in featDV.RowFilter, joined with fixed, ignored and removed being false whenever at
 * least one item is checked. The fix-all handler takes the flag type from the DataRowView stored
 * in the context menu's Tag, asks for confirmation, fixes each matching row, stores the outcome in
 * the row's fixed column and rebuilds the filter menu.
 */
using System;
using System.Data;
using System.Windows.Forms;
using CyroRio.Classes;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System.Linq;
using System.Data.SqlClient;
using NetTopologySuite.Geometries;
using Autodesk.AutoCAD.GraphicsInterface;
using Microsoft.Win32;
using Autodesk.AutoCAD.Windows;
using SelectionFilter = Autodesk.AutoCAD.EditorInput.SelectionFilter;

namespace CyroRio.UI
{
    public partial class MyControlPalette : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Handles a pick from the run split button's menu. The picked item's Tag selects which
        /// checks run, and every branch follows the same pattern: unbind the grid, run the checks,
        /// show the objList row count in a message box, then fall through to the shared rebinding
        /// and filter steps after the switch.
        /// </summary>
        private void toolStripSplitButton_run_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            CAD_Additions cad = new CAD_Additions();
            // The view is zoomed to the drawing's extents before any check runs, so every check
            // starts from the same full view.
            cad.ZoomExtents();
            // Rows from the previous run are discarded here. Because of this, the count shown
            // after the checks covers only this run. If a branch runs several checks, that count
            // is their combined total.
            objList.Rows.Clear();
            ToolStripMenuItem m = (ToolStripMenuItem)e.ClickedItem;
            // Disabling the palette stops further clicks while the checks run on the UI thread.
            // Refresh repaints it at once in its disabled state.
            Enabled = false;
            Refresh();
            // The dropdown is closed first. Sleep(1) and DoEvents then let the pending close and
            // repaint messages be processed before the long, blocking check starts; otherwise the
            // menu could stay drawn over the drawing.
            toolStripSplitButton_run.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            System.Windows.Forms.Application.DoEvents();
            // Tag must hold a boxed int, or this cast throws. A value with no matching case runs
            // no check, but the code after the switch still rebinds the grid and rebuilds the
            // filters.
            switch ((int)m.Tag)
            {
                // The all-rules pick runs three checks in a row, and each one adds to objList:
                // feature layers, polyline linetype scale, and hatches. The message title uses
                // only flag type 0's category, even though rows from all three checks are counted.
                case 0: //all rules!
                    // The grid is detached from its data view while the checks add rows. It is
                    // bound back to featDV after the switch.
                    dataGridView_featlist.DataSource = null;

                    // Each check gets the negation of the ControlFrozenLayers and ControlOffLayers
                    // settings. For example, with ControlFrozenLayers set to true, the first
                    // argument passed is false.
                    CheckFeaturesWithStandardLayers(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);
                    CheckPolylinesLinetypeScale(!Properties.Settings.Default.ControlFrozenLayers,
                            !Properties.Settings.Default.ControlOffLayers);
                    CheckHatchesWithStandard(!Properties.Settings.Default.ControlFrozenLayers,
                            !Properties.Settings.Default.ControlOffLayers);

                    // A count above zero gives a warning box that includes the number. Zero gives
                    // an information box instead. Both use right-to-left reading and take their
                    // title from the flag type's Category.
                    if (objList.Rows.Count > 0)
                    {
                        DialogResult res =
                            MessageBox.Show(
                                "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                                MyFlagTypes.GetItemByValue(0).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        DialogResult res =
                            MessageBox.Show(
                                " کنترل بدون شناسایی خطا، به پایان رسید. ",
                                MyFlagTypes.GetItemByValue(0).Category, MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }

                    break;
                // Runs only the layer-against-standard check, with the same settings handling and
                // flag type 1 for the message title. toolStripMenuItem_checklayers_Click below
                // performs the same work from the start button.
                case 1: //check layers with standard
                    dataGridView_featlist.DataSource = null;

                    CheckLayersWithStandard(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);

                    if (objList.Rows.Count > 0)
                    {
                        DialogResult res =
                            MessageBox.Show(
                                "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                                MyFlagTypes.GetItemByValue(1).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        DialogResult res =
                            MessageBox.Show(
                                " کنترل بدون شناسایی خطا، به پایان رسید. ",
                                MyFlagTypes.GetItemByValue(1).Category, MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }

                    break;
                // Block check. The message title comes from flag type 17.
                case 17: //check blocks scale
                    dataGridView_featlist.DataSource = null;

                    CheckBlocks(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);

                    if (objList.Rows.Count > 0)
                    {
                        DialogResult res =
                            MessageBox.Show(
                                "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                                MyFlagTypes.GetItemByValue(17).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        DialogResult res =
                            MessageBox.Show(
                                " کنترل بدون شناسایی خطا، به پایان رسید. ",
                                MyFlagTypes.GetItemByValue(17).Category, MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }

                    break;
                case 19: //check heightpoints
                    dataGridView_featlist.DataSource = null;

                    // This check receives only the negated ControlFrozenLayers setting; the
                    // off-layer setting is not passed.
                    CheckHeightPoints(!Properties.Settings.Default.ControlFrozenLayers);

                    if (objList.Rows.Count > 0)
                    {
                        DialogResult res =
                            MessageBox.Show(
                                "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                                MyFlagTypes.GetItemByValue(19).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        DialogResult res =
                            MessageBox.Show(
                                " کنترل بدون شناسایی خطا، به پایان رسید. ",
                                MyFlagTypes.GetItemByValue(19).Category, MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }

                    break;
                // The dialog title comes from the FlagTypeIDs enum member for ownership
                // boundaries, cast to int, not from a literal id.
                case 7: //check buildings
                    dataGridView_featlist.DataSource = null;

                    CheckOwnershipBounaryLayer(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);

                    if (objList.Rows.Count > 0)
                    {
                        DialogResult res =
                            MessageBox.Show(
                                "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                                MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_ownership_bounadry_not_in_standard).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        DialogResult res =
                            MessageBox.Show(
                                " کنترل بدون شناسایی خطا، به پایان رسید. ",
                                MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_ownership_bounadry_not_in_standard).Category, MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }

                    break;
                case 25: //check contour layer
                    dataGridView_featlist.DataSource = null;

                    // CheckContours takes no settings arguments, so the frozen and off layer
                    // options do not reach it.
                    CheckContours();

                    if (objList.Rows.Count > 0)
                    {
                        DialogResult res =
                            MessageBox.Show(
                                "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                                MyFlagTypes.GetItemByValue(25).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        DialogResult res =
                            MessageBox.Show(
                                " کنترل بدون شناسایی خطا، به پایان رسید. ",
                                MyFlagTypes.GetItemByValue(25).Category, MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }

                    break;
                // Contour intersection check. It takes no settings, and its title comes from the
                // FlagTypeIDs member for contour intersection or overshoot.
                case 54: //contour intersects
                    dataGridView_featlist.DataSource = null;

                    CheckContoursIntersections();

                    if (objList.Rows.Count > 0)
                    {
                        DialogResult res =
                            MessageBox.Show(
                                "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                                MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        DialogResult res =
                            MessageBox.Show(
                                " کنترل بدون شناسایی خطا، به پایان رسید. ",
                                MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_contour_with_intersection_or_overshoot).Category, MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }

                    break;
                case 35: //check stations with requisition list and on map
                    dataGridView_featlist.DataSource = null;

                    // Two checks run in sequence: stations against the list, then stations on the
                    // map. Rows from both collect in objList before the single count is shown.
                    CheckStationsWithList(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);

                    CheckStationsOnMap(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);

                    if (objList.Rows.Count > 0)
                    {
                        DialogResult res =
                            MessageBox.Show(
                                "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                                MyFlagTypes.GetItemByValue(35).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        DialogResult res =
                            MessageBox.Show(
                                " کنترل بدون شناسایی خطا، به پایان رسید. ",
                                MyFlagTypes.GetItemByValue(35).Category, MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }

                    break;
                case 56: //check sheet fullness
                    dataGridView_featlist.DataSource = null;

                    // Sheet check with no settings arguments. The title comes from flag type 56.
                    CheckSheets();

                    if (objList.Rows.Count > 0)
                    {
                        DialogResult res =
                            MessageBox.Show(
                                "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                                MyFlagTypes.GetItemByValue(56).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        DialogResult res =
                            MessageBox.Show(
                                " کنترل بدون شناسایی خطا، به پایان رسید. ",
                                MyFlagTypes.GetItemByValue(56).Category, MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }

                    break;
                case 71: //check contoured stations
                    dataGridView_featlist.DataSource = null;

                    // Station check against contours, passed both negated settings. The title
                    // comes from flag type 71.
                    CheckStationsWithContours(!Properties.Settings.Default.ControlFrozenLayers,
                        !Properties.Settings.Default.ControlOffLayers);

                    if (objList.Rows.Count > 0)
                    {
                        DialogResult res =
                            MessageBox.Show(
                                "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                                MyFlagTypes.GetItemByValue(71).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        DialogResult res =
                            MessageBox.Show(
                                " کنترل بدون شناسایی خطا، به پایان رسید. ",
                                MyFlagTypes.GetItemByValue(71).Category, MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }

                    break;
                case 73: // height points and blocks controls
                    dataGridView_featlist.DataSource = null;

                    // Two checks run here. The building-vertex check takes no settings, while the
                    // block check gets both negated settings. Their rows are counted together,
                    // under the title of the FlagTypeIDs member for height with building.
                    CheckHeightPointsWithBuildingVertices();

                    CheckHeightPointsWithBlocks(!Properties.Settings.Default.ControlFrozenLayers, 
                        !Properties.Settings.Default.ControlOffLayers);

                    if (objList.Rows.Count > 0)
                    {
                        DialogResult res =
                            MessageBox.Show(
                                "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                                MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_height_with_building).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        DialogResult res =
                            MessageBox.Show(
                                " کنترل بدون شناسایی خطا، به پایان رسید. ",
                                MyFlagTypes.GetItemByValue((int)MyFlagTypes.FlagTypeIDs.ft_height_with_building).Category, MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
                    }

                    break;
            }

            // The grid is rebound to featDV only after the message box is closed, so the results
            // appear once the user has seen the count.
            dataGridView_featlist.DataSource = featDV;

            // The filter menu must be rebuilt before UpdateDataviewFilter runs. That filter is
            // built from whichever menu items exist and are checked, so building it from the
            // previous run's items would filter on stale flag types.
            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            // The palette is enabled again. Sleep(1) and DoEvents then flush the resulting repaint
            // before control returns to the caller.
            Enabled = true;
            System.Threading.Thread.Sleep(1);
            System.Windows.Forms.Application.DoEvents();
        }

        private void dataGridView_featlist_DataSourceChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the filter dropdown so that it holds one checked item for each distinct
        /// flagtype text in objList's default view. It then resets featDV's filter to hide rows
        /// that are fixed, ignored or removed, without restricting the flag type.
        /// </summary>
        private void UpdateFilterDropdownItems()
        {
            toolStripDropDownButton_filter.DropDownItems.Clear();
            // ToTable with distinct set to true returns one row per flagtype value. For example,
            // five rows spread over two flag types give exactly two menu items.
            var list = objList.DefaultView.ToTable(true, "flagtype");
            foreach (DataRow f in list.Rows)
            {
                ToolStripMenuItem m = new ToolStripMenuItem(f["flagtype"].ToString());
                // Each item's Tag is set from a lookup by the flagtype text, so every flagtype
                // value in objList must be a name that MyFlagTypes.GetItemByName can resolve.
                m.Tag = MyFlagTypes.GetItemByName(f["flagtype"].ToString()).Value;
                m.Checked = true;
                // CheckOnClick stays false because
                // toolStripDropDownButton_filter_DropDownItemClicked toggles Checked itself. With
                // automatic toggling as well, each click would flip the state twice and leave the
                // item unchanged.
                m.CheckOnClick = false;
                toolStripDropDownButton_filter.DropDownItems.Add(m);
            }

            // With every item checked, this filter shows the same rows that UpdateDataviewFilter
            // would show, so callers such as the fix-all handler can stop here.
            featDV.RowFilter = "fixed=false and ignored=false and removed=false";
            dataGridView_featlist.Refresh();
        }

        /// <summary>
        /// Builds featDV.RowFilter from the checked filter items. Each checked item adds a
        /// flagtypeid equality, found by looking up the item's Text rather than its Tag, and the
        /// equalities are joined with or.
        /// </summary>
        private void UpdateDataviewFilter()
        {
            int n = 0;
            string filterstring = "(";
            // The loop casts every dropdown entry to ToolStripMenuItem. That holds because
            // UpdateFilterDropdownItems adds only menu items.
            foreach (ToolStripMenuItem m in toolStripDropDownButton_filter.DropDownItems)
            {
                if (m.Checked)
                {
                    filterstring = filterstring + "flagtypeid=" +
                                   MyFlagTypes.GetItemByName(m.Text).Value.ToString() + " or ";
                    n++;
                }
            }

            // When nothing is checked, the filter is set to a single fixed flagtypeid value
            // instead of being left empty, because an empty RowFilter would show every row.
            if (n == 0)
            {
                featDV.RowFilter = "flagtypeid = 9999";
            }
            else
            {
                // Trimming space, then 'r', then 'o', then space strips the trailing " or ". For
                // example, "(flagtypeid=0 or flagtypeid=3 or " becomes "(flagtypeid=0 or
                // flagtypeid=3", and the closing parenthesis is then added.
                filterstring = filterstring.TrimEnd(' ').TrimEnd('r').TrimEnd('o').TrimEnd(' ') + ")";
                // The status clause is added after the closing parenthesis, so it applies to every
                // type term. With ids 0 and 3 checked, the result is "(flagtypeid=0 or
                // flagtypeid=3) and fixed=false and ignored=false and removed=false".
                filterstring += " and fixed=false and ignored=false and removed=false";
                if (filterstring.StartsWith("() and"))
                {
                    filterstring = filterstring.Replace("() and fixed", "fixed");
                }


                featDV.RowFilter = filterstring;
            }
        }

        /// <summary>
        /// Toggles one flag type in the filter and reapplies the view filter at once. The dropdown
        /// is closed and messages are flushed first, so one click equals one toggle.
        /// </summary>
        private void toolStripDropDownButton_filter_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            toolStripDropDownButton_filter.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            System.Windows.Forms.Application.DoEvents();
            ToolStripMenuItem m = (ToolStripMenuItem)e.ClickedItem;
            m.Checked = !m.Checked;
            UpdateDataviewFilter();
        }

        private void toolStripMenuItem_fixall_Click(object sender, EventArgs e)
        {
            // contextMenuStrip1.Tag must hold a DataRowView, or the cast throws. Only that row's
            // flagtypeid is used: the fix is then applied to every unfixed row in objList that has
            // the same flag type, not only to this row.
            DataRowView r = (DataRowView)contextMenuStrip1.Tag;
            int flag = (int)r["flagtypeid"];

            switch (flag)
            {                
                case 0: //incorrect color for layers
                    string fl = r["featurelayer"].ToString();
                    // Select returns every row of this flag type whose fixed value is false. The
                    // count of those rows is shown in the confirmation prompt.
                    DataRow[] dw = objList.Select("flagtypeid=" + flag.ToString() + " and not fixed");
                    DialogResult resa = MessageBox.Show(
                        "رنگ تعداد " + dw.Length.ToString() +
                        " لایه به رنگ اسناندارد تغییر داده می شود. " + "\r\n" + "آیا ادامه می دهید؟", "پیام سیستم",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                    // Choosing anything other than Yes returns before UpdateFilterDropdownItems,
                    // so the grid and filter menu stay as they were.
                    if (resa != DialogResult.Yes) return;
                    foreach (DataRow rr in dw)
                    {
                        // The layer name is read from each selected row, so the value read before
                        // the loop from the clicked row is not the one used in the fix.
                        fl = rr["featurelayer"].ToString();
                        CustomCADLayer l = new CustomCADLayer(fl);
                        // The fixed column takes the value returned by the fix. Rows whose fixed
                        // value stays false still pass the fixed=false filter, so they remain
                        // listed.
                        rr["fixed"] = l.MatchColorWithStandard(dataSet_standard.Tables["standard"], false);
                    }

                    break;
                case 3: //incorrect linetype for layers
                    // Same per-layer loop as the colour case, but the layer's linetype is matched
                    // against the standard table instead of its colour.
                    fl = r["featurelayer"].ToString();
                    dw = objList.Select("flagtypeid=" + flag.ToString() + " and not fixed");
                    resa = MessageBox.Show(
                        "نوع خط تعداد " + dw.Length.ToString() +
                        " لایه به نوع خط لایه اسناندارد تغییر داده می شود. " + "\r\n" + "آیا ادامه می دهید؟",
                        "پیام سیستم",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                    if (resa != DialogResult.Yes) return;
                    foreach (DataRow rr in dw)
                    {
                        fl = rr["featurelayer"].ToString();
                        CustomCADLayer l = new CustomCADLayer(fl);
                        rr["fixed"] = l.MatchLinetypeWithStandard(dataSet_standard.Tables["standard"], false);
                    }

                    break;
                case 4: //entity has color(not bylayer)
                    // Entity-level fixes rebuild each entity from the featurehandle column,
                    // converted with Convert.ToInt64. The column must therefore hold a value that
                    // converts to a 64-bit integer.
                    dw = objList.Select("flagtypeid=" + flag.ToString() + " and not fixed");
                    resa = MessageBox.Show(
                        "رنگ تعداد " + dw.Length.ToString() +
                        " عارضه به ByLayer تغییر داده می شود. " + "\r\n" + "آیا ادامه می دهید؟", "پیام سیستم",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                    if (resa != DialogResult.Yes) return;
                    foreach (DataRow rr in dw)
                    {
                        CustomEntity ent = new CustomEntity(Convert.ToInt64(rr["featurehandle"]));
                        rr["fixed"] = ent.SetEntityColorToByLayer(false);
                    }

                    break;
                case 6: //entity has linetype(not bylayer)
                    // Same loop as the colour case, but here each entity's linetype is set to
                    // ByLayer.
                    dw = objList.Select("flagtypeid=" + flag.ToString() + " and not fixed");
                    resa = MessageBox.Show(
                        "نوع خط تعداد " + dw.Length.ToString() +
                        " عارضه به ByLayer تغییر داده می شود. " + "\r\n" + "آیا ادامه می دهید؟", "پیام سیستم",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                    if (resa != DialogResult.Yes) return;
                    foreach (DataRow rr in dw)
                    {
                        CustomEntity ent = new CustomEntity(Convert.ToInt64(rr["featurehandle"]));
                        rr["fixed"] = ent.SetEntityLinetypeToByLayer(false);
                    }

                    break;
                case 16: //wrong linetyepscale for polylines
                    // The prompt shows CurrentMapScale divided by 1000 with one decimal place, so
                    // a scale of 2000 is shown as 2.0. The entity method, however, receives the
                    // undivided CurrentMapScale.
                    dw = objList.Select("flagtypeid=" + flag.ToString() + " and not fixed");
                    resa = MessageBox.Show(
                        "مقیاس نوع خط تعداد " + dw.Length.ToString() +
                        " عارضه به " + string.Format("{0:0.0}", CurrentMapScale / 1000) + " تغییر داده می شود. " +
                        "\r\n" + "آیا ادامه می دهید؟", "پیام سیستم",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                    if (resa != DialogResult.Yes) return;
                    foreach (DataRow rr in dw)
                    {
                        CustomEntity ent = new CustomEntity(Convert.ToInt64(rr["featurehandle"]));
                        rr["fixed"] = ent.MatchEntityLinetypeScaleWith(CurrentMapScale, false);
                    }

                    break;
                case 79: //wrong hatchscale
                    // Hatch scale fix. Like the linetype scale case, the prompt shows the scale
                    // divided by 1000, while MatchHatchScaleWith receives the undivided value.
                    dw = objList.Select("flagtypeid=" + flag.ToString() + " and not fixed");
                    resa = MessageBox.Show(
                        "مقیاس تعداد " + dw.Length.ToString() + " هاشور به " +
                        string.Format("{0:0.0}", CurrentMapScale / 1000) + " تغییر داده می شود. " + "\r\n" +
                        "آیا ادامه می دهید؟", "پیام سیستم",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                    if (resa != DialogResult.Yes) return;
                    foreach (DataRow rr in dw)
                    {
                        CustomEntity ent = new CustomEntity(Convert.ToInt64(rr["featurehandle"]));
                        rr["fixed"] = ent.MatchHatchScaleWith(CurrentMapScale, false);
                    }

                    break;
                case 18: //incorrect blockscale
                    dw = objList.Select("flagtypeid=" + flag.ToString() + " and not fixed");
                    resa = MessageBox.Show(
                        "مقیاس تعداد " + dw.Length.ToString() + " نماد به " +
                        string.Format("{0:0.0}", CurrentMapScale / 1000) + " تغییر داده می شود. " + "\r\n" +
                        "آیا ادامه می دهید؟", "پیام سیستم",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                    if (resa != DialogResult.Yes) return;
                    foreach (DataRow rr in dw)
                    {
                        CustomBlock bb = new CustomBlock(Convert.ToInt64(rr["featurehandle"]));
                        // Unlike the linetype and hatch fixes, the block fix receives the already
                        // divided value CurrentMapScale / 1000, so with a scale of 2000 the value
                        // passed is the same as the 2.0 shown in the prompt.
                        rr["fixed"] = bb.SetBlockScaleTo(CurrentMapScale / 1000, false);
                    }

                    break;
                case 81: //incorrect block layer
                    // Block layer fix. Each block is matched against the standard table rather
                    // than the map scale.
                    dw = objList.Select("flagtypeid=" + flag.ToString() + " and not fixed");
                    resa = MessageBox.Show(
                        "لایه تعداد " + dw.Length.ToString() + "نماد مطابق با استاندارد " +
                        " تغییر داده می شود. " + "\r\n" + "آیا ادامه می دهید؟", "پیام سیستم",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                    if (resa != DialogResult.Yes) return;
                    foreach (DataRow rr in dw)
                    {
                        CustomBlock bb = new CustomBlock(Convert.ToInt64(rr["featurehandle"]));
                        rr["fixed"] = bb.MatchBlockLayerWithStandard(dataSet_standard.Tables["standard"], false);
                    }

                    break;
                case 29: //incorrect label orientation in polylines
                    dw = objList.Select("flagtypeid=" + flag.ToString() + " and not fixed");
                    resa = MessageBox.Show(
                        "جهت تعداد " + dw.Length.ToString() + " برچسب منحنی میزان تغییر داده می شود." + "\r\n" +
                        "آیا ادامه می دهید؟", "پیام سیستم",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                    if (resa != DialogResult.Yes) return;
                    foreach (DataRow rr in dw)
                    {
                        // Contour label fixes turn the stored handle into an ObjectId through
                        // currDB.GetObjectId, with createIfNotFound set to false so that no new id
                        // is created for an unknown handle.
                        Handle h = new Handle(Convert.ToInt64(rr["featurehandle"]));
                        CustomContourLabel ll = new CustomContourLabel(currDB.GetObjectId(false, h, 0));
                        rr["fixed"] = ll.FixLabelOrientation();
                    }

                    break;
                case 30: //incorrect text value in polylines
                    // Same handle-to-ObjectId lookup as the orientation case, but the label's
                    // elevation text is corrected instead of its direction.
                    dw = objList.Select("flagtypeid=" + flag.ToString() + " and not fixed");
                    resa = MessageBox.Show(
                        "مقدار ارتفاع تعداد " + dw.Length.ToString() + " برچسب منحنی میزان تغییر داده می شود." + "\r\n" +
                        "آیا ادامه می دهید؟", "پیام سیستم",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading);
                    if (resa != DialogResult.Yes) return;
                    foreach (DataRow rr in dw)
                    {
                        Handle h = new Handle(Convert.ToInt64(rr["featurehandle"]));
                        CustomContourLabel ll = new CustomContourLabel(currDB.GetObjectId(false, h, 0));
                        rr["fixed"] = ll.FixLabelElevationValue();
                    }

                    break;
            }

            // Rebuilding the filter menu resets featDV to its status-only filter, so rows now
            // marked fixed drop out of the grid and any flag type with no unfixed rows left
            // disappears from the menu.
            UpdateFilterDropdownItems();
        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Runs the layer-against-standard check from the start button. It performs the same steps
        /// as the run menu's flag type 1 branch, but closes toolStripSplitButton_start's dropdown
        /// instead.
        /// </summary>
        private void toolStripMenuItem_checklayers_Click(object sender, EventArgs e)
        {
            CAD_Additions cad = new CAD_Additions();
            cad.ZoomExtents();
            objList.Rows.Clear();
            Enabled = false;
            Refresh();
            toolStripSplitButton_start.DropDown.Close();
            System.Threading.Thread.Sleep(1);
            System.Windows.Forms.Application.DoEvents();
            dataGridView_featlist.DataSource = null;

            CheckLayersWithStandard(!Properties.Settings.Default.ControlFrozenLayers,
                !Properties.Settings.Default.ControlOffLayers);

            if (objList.Rows.Count > 0)
            {
                DialogResult res =
                    MessageBox.Show(
                        "تعداد " + objList.Rows.Count.ToString() + " خطا در این مرحله شناسایی شد. ",
                        MyFlagTypes.GetItemByValue(1).Category, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
            }
            else
            {
                DialogResult res =
                    MessageBox.Show(
                        " کنترل بدون شناسایی خطا، به پایان رسید. ",
                        MyFlagTypes.GetItemByValue(1).Category, MessageBoxButtons.OK, MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading);
            }


            // As in the run handler, the grid is rebound and the filter menu is rebuilt before the
            // view filter, and only then is the palette enabled again.
            dataGridView_featlist.DataSource = featDV;

            UpdateFilterDropdownItems();
            UpdateDataviewFilter();
            Enabled = true;
            System.Threading.Thread.Sleep(1);
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
