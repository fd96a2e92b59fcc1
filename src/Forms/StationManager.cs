/*
 * Edits stations in a grid of text cells filled from PointsList. OK parses every non-empty row
 * into a new table cloned from the one handed in, so its columns, including a found column if
 * present, are kept. Only then does it replace pointsList and close. A bad coordinate stops OK
 * with a message and puts the cursor on that row's X cell, and pointsList stays as it was.
 * StationsType changes only the title, and checkBox_table is public for the caller to read.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using CyroRio.Classes;

namespace CyroRio.Forms
{
    /// <summary>
    /// Lets the user type or edit a list of stations (name, x, y, z). OK returns the edited list
    /// in PointsList.
    /// </summary>
    public class StationManager : Form
    {
        /// <summary>
        /// Basic is the default, but the title shows the type only once StationsType is set.
        /// </summary>
        private STNTypes stationsType = STNTypes.Basic;
        private DataTable pointsList;
        private readonly DataGridView grid = new DataGridView();
        public CheckBox checkBox_table = new CheckBox();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();

        public StationManager()
        {
            DialogStyle.Apply(this, "مدیریت ایستگاهها", new System.Drawing.Size(460, 360), false);

            // The grid holds text; the numbers are read from it on OK.
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = true;
            grid.AllowUserToDeleteRows = true;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.Columns.Add("name", "نام ایستگاه");
            grid.Columns.Add("x", "X");
            grid.Columns.Add("y", "Y");
            grid.Columns.Add("z", "Z");

            checkBox_table.Text = "ترسیم جدول مختصات ایستگاهها";
            checkBox_table.AutoSize = true;
            checkBox_table.Dock = DockStyle.Left;

            buttonOK.Click += ButtonOK_Click;
            Controls.Add(grid);
            Controls.Add(DialogStyle.ButtonStrip(this, buttonOK, buttonCancel, checkBox_table));

            // Runs the setter, so pointsList is never null: it starts as an empty name, x, y, z
            // table.
            PointsList = null;
        }

        /// <summary>The kind of station edited; shown in the title.</summary>
        public STNTypes StationsType
        {
            get { return stationsType; }
            set
            {
                stationsType = value;
                Text = "مدیریت ایستگاهها - " + TypeTitle(value);
            }
        }

        /// <summary>
        /// The stations: columns name (string), x, y, z (double), and found (bool) when the list
        /// handed in has it. Setting it fills the grid; OK replaces it with the edited list, in
        /// the same columns.
        /// </summary>
        public DataTable PointsList
        {
            get { return pointsList; }
            set
            {
                // A null value gives a new table with no found column.
                pointsList = value ?? NewPointsTable();
                grid.Rows.Clear();
                foreach (DataRow r in pointsList.Rows)
                {
                    // Rows marked deleted are skipped, because reading their fields would throw.
                    if (r.RowState == DataRowState.Deleted) continue;
                    // Fields are read by name, so a table handed in needs name, x, y and z
                    // columns.
                    grid.Rows.Add(r["name"].ToString(), NumberText(r["x"]), NumberText(r["y"]), NumberText(r["z"]));
                }
            }
        }

        private static DataTable NewPointsTable()
        {
            DataTable t = new DataTable("pointsList");
            t.Columns.Add("name", typeof(string));
            t.Columns.Add("x", typeof(double));
            t.Columns.Add("y", typeof(double));
            t.Columns.Add("z", typeof(double));
            return t;
        }

        private static string TypeTitle(STNTypes t)
        {
            switch (t)
            {
                case STNTypes.Main: return "ایستگاههای اصلی";
                case STNTypes.Auxilary: return "ایستگاههای کمکی";
                default: return "ایستگاههای مبنا";
            }
        }

        private static string NumberText(object value)
        {
            // "R" gives round-trip text, so a number saved unchanged through OK parses back to the
            // same double, for example 0.1 shows as "0.1". A DBNull coordinate shows blank, and OK
            // then refuses the row unless the whole row is blank.
            return value == DBNull.Value ? "" : Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture);
        }

        // '.', ',' and '/' are all taken as the decimal separator.
        private static bool TryParseNumber(object cell, out double value)
        {
            // A null cell becomes "" and fails to parse. For example, "35,7" and "35/7" both give
            // 35.7.
            string s = (cell ?? "").ToString().Trim().Replace(',', '.').Replace('/', '.');
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static bool IsBlank(object cell)
        {
            return cell == null || cell.ToString().Trim().Length == 0;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // EndEdit commits the cell being typed in, so its text is in Value before the rows are
            // read.
            grid.EndEdit();
            // Clone copies the columns only, not the rows; the old table is left untouched.
            DataTable result = pointsList.Clone();
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.IsNewRow) continue;
                object name = row.Cells["name"].Value, x = row.Cells["x"].Value, y = row.Cells["y"].Value, z = row.Cells["z"].Value;
                // A row left completely empty is dropped.
                if (IsBlank(name) && IsBlank(x) && IsBlank(y) && IsBlank(z)) continue;

                double dx, dy, dz;
                // The first bad coordinate stops the whole OK; a blank name is allowed.
                if (!TryParseNumber(x, out dx) || !TryParseNumber(y, out dy) || !TryParseNumber(z, out dz))
                {
                    MessageBox.Show("مختصات ردیف " + (row.Index + 1) + " کامل یا معتبر نیست.", Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign);
                    // The cursor goes to X even when Y or Z was the bad cell.
                    grid.CurrentCell = row.Cells["x"];
                    return;
                }
                DataRow r = result.NewRow();
                // A blank name is stored as an empty string, not DBNull.
                r["name"] = IsBlank(name) ? "" : name.ToString().Trim();
                r["x"] = dx;
                r["y"] = dy;
                r["z"] = dz;
                // The grid does not carry found, so every row written back gets found = false,
                // including rows that had true before.
                if (result.Columns.Contains("found")) r["found"] = false;
                result.Rows.Add(r);
            }
            // The caller must read the new table from PointsList; the table it handed in is not
            // changed.
            pointsList = result;
            DialogResult = DialogResult.OK;
        }
    }
}
