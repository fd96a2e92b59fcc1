/*
 * Builds the map-check settings dialog. It shows the scale box on top, and below it either the
 * tree of checks or the list of flag categories; both fill the same space, and FillTree decides
 * which one is visible. Setting ControlsList rebuilds the tree from the table's rows, and each
 * node keeps its DataRow in Tag. OK writes every node's tick back into that row, so the caller's
 * own table is edited in place. The flag list's ticks stay on the public CheckedListBox for the
 * caller to read.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CyroRio.Classes;

namespace CyroRio.Forms
{
    /// <summary>
    /// Settings asked before a map check: the map scale, and which checks run. When ControlsList
    /// is set, its rows are shown as a tree of checks; otherwise the flag categories are shown in
    /// checkedListBox_flagtypes. OK writes the ticks back (ischecked).
    /// </summary>
    public class ControlSettings : Form
    {
        /// <summary>
        /// The caller's table itself, not a copy; ButtonOK_Click writes into its rows.
        /// </summary>
        private DataTable controlsList;
        public CheckedListBox checkedListBox_flagtypes = new CheckedListBox();
        private readonly TreeView treeControls = new TreeView();
        private readonly NumericUpDown numericScale = new NumericUpDown();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();

        public ControlSettings()
        {
            DialogStyle.Apply(this, "تنظیمات کنترل نقشه", new Size(400, 460), false);

            Label scaleLabel = new Label();
            scaleLabel.Text = "مقیاس نقشه   1 :";
            scaleLabel.AutoSize = true;
            scaleLabel.Dock = DockStyle.Left;
            numericScale.Minimum = 1;
            numericScale.Maximum = 10000000;
            numericScale.Value = 1000;
            numericScale.Width = 120;
            numericScale.Dock = DockStyle.Left;
            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = 30;
            top.Padding = new Padding(4);
            top.Controls.Add(numericScale);
            top.Controls.Add(scaleLabel);

            checkedListBox_flagtypes.Dock = DockStyle.Fill;
            checkedListBox_flagtypes.CheckOnClick = true;
            // Each category appears once even when several flag types share it, and every category
            // starts ticked.
            foreach (MyFlagTypes ft in MyFlagTypes.GetValues())
                if (!checkedListBox_flagtypes.Items.Contains(ft.Category))
                    checkedListBox_flagtypes.Items.Add(ft.Category, true);

            treeControls.Dock = DockStyle.Fill;
            treeControls.CheckBoxes = true;
            treeControls.RightToLeftLayout = true;
            treeControls.Visible = false;
            treeControls.AfterCheck += TreeControls_AfterCheck;

            buttonOK.Click += ButtonOK_Click;
            // Fill controls are added first. WinForms docks the last-added controls first, so the
            // top panel and button strip take their edges and the list or tree fills what is left.
            Controls.Add(checkedListBox_flagtypes);
            Controls.Add(treeControls);
            Controls.Add(top);
            Controls.Add(DialogStyle.ButtonStrip(this, buttonOK, buttonCancel, null));
        }

        /// <summary>The map scale denominator shown and edited in the dialog.</summary>
        public double CurrentMapScale
        {
            get { return (double)numericScale.Value; }
            set
            {
                // The value is rounded to a whole number and clamped to the box's 1 to 10,000,000
                // range, because NumericUpDown throws on a value outside it. For example, 2500.6
                // becomes 2501, and 0 becomes 1.
                decimal v = (decimal)Math.Round(value);
                numericScale.Value = Math.Max(numericScale.Minimum, Math.Min(numericScale.Maximum, v));
            }
        }

        /// <summary>
        /// The checks (columns id, name, parrentid, ischecked, index). Top-level rows have
        /// parrentid -1; the others hang under the row whose id is their parrentid.
        /// </summary>
        public DataTable ControlsList
        {
            get { return controlsList; }
            set
            {
                controlsList = value;
                FillTree();
            }
        }

        private void FillTree()
        {
            treeControls.Nodes.Clear();
            // A null table hides the tree and shows the flag list instead.
            bool show = controlsList != null;
            treeControls.Visible = show;
            checkedListBox_flagtypes.Visible = !show;
            if (!show) return;

            // Only two levels are built: rows with parrentid -1 and their direct children, each
            // level sorted by index. Deeper rows are not shown.
            foreach (DataRow parent in controlsList.Select("parrentid=-1", "index asc"))
            {
                TreeNode node = NewNode(parent);
                // The parent's id is written into the filter text, so each group costs one Select
                // over the whole table.
                foreach (DataRow child in controlsList.Select("parrentid=" + parent["id"], "index asc"))
                    node.Nodes.Add(NewNode(child));
                treeControls.Nodes.Add(node);
            }
            treeControls.ExpandAll();
        }

        private static TreeNode NewNode(DataRow row)
        {
            TreeNode node = new TreeNode(row["name"].ToString());
            node.Tag = row;
            // A DBNull ischecked counts as unticked.
            node.Checked = row["ischecked"] != DBNull.Value && (bool)row["ischecked"];
            return node;
        }

        // Ticking a group ticks or clears all of its checks.
        private void TreeControls_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Unknown means the tick was set from code, as in the loop below, so cascading to the
            // children does not recurse. Nodes ticked in NewNode are not in the tree yet and raise
            // no event.
            if (e.Action == TreeViewAction.Unknown) return;
            // Ticking or clearing a group overwrites every child's own tick.
            foreach (TreeNode child in e.Node.Nodes) child.Checked = e.Node.Checked;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            if (controlsList != null)
            {
                // Both levels are written back through the DataRow kept in each node's Tag; rows
                // not shown in the tree keep their value.
                foreach (TreeNode node in treeControls.Nodes)
                {
                    ((DataRow)node.Tag)["ischecked"] = node.Checked;
                    foreach (TreeNode child in node.Nodes)
                        ((DataRow)child.Tag)["ischecked"] = child.Checked;
                }
            }
            // The OK button has no DialogResult of its own, so it is set here after the rows are
            // updated; this closes the modal dialog.
            DialogResult = DialogResult.OK;
        }
    }
}
