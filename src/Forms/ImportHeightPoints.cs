/*
 * Previews a delimited point file and maps its columns to X, Y, Z and a point code. When the form
 * loads, it reads up to 20 non-blank lines, splits them on commas, spaces and tabs, and shows them
 * as text in a read-only grid. The X, Y and Z combos list the columns; the code combo lists "no
 * code" first, so its index is one more than the column index. LoadPreview makes a first guess at
 * the mapping. OK refuses any column chosen twice, then copies the choices into the public index
 * fields; otherwise those fields keep their defaults 0, 1, 2 and -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace CyroRio.Forms
{
    /// <summary>
    /// Shows the first lines of a delimited text file and lets the user choose which column holds
    /// X, Y, Z and the point code. Set dataFileName before ShowDialog; after OK the zero-based
    /// column indexes are in xIndex, yIndex, zIndex and nameIndex (-1: no code column).
    /// </summary>
    public class ImportHeightPoints : Form
    {
        /// <summary>
        /// Read in OnLoad, so it must be set before ShowDialog. A missing or nonexistent file gives
        /// an empty preview with three columns.
        /// </summary>
        public string dataFileName;
        public int xIndex = 0;
        public int yIndex = 1;
        public int zIndex = 2;
        public int nameIndex = -1;

        private const int PreviewLines = 20;
        /// <summary>
        /// Empty entries are dropped when splitting, so runs of separators count as one. For
        /// example, "1, 2" and "1\t\t2" both give two fields.
        /// </summary>
        private static readonly char[] Separators = { ',', ' ', '\t' };

        private readonly DataGridView grid = new DataGridView();
        private readonly ComboBox comboX = new ComboBox();
        private readonly ComboBox comboY = new ComboBox();
        private readonly ComboBox comboZ = new ComboBox();
        private readonly ComboBox comboName = new ComboBox();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();

        public ImportHeightPoints()
        {
            DialogStyle.Apply(this, "ورود نقاط ارتفاعی از فایل", new Size(520, 380), false);

            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;

            TableLayoutPanel choices = new TableLayoutPanel();
            choices.Dock = DockStyle.Bottom;
            // One table column per choice: the captions go in row 0 and the combos in row 1.
            choices.ColumnCount = 4;
            choices.RowCount = 2;
            choices.Height = 56;
            AddChoice(choices, 0, "ستون X", comboX);
            AddChoice(choices, 1, "ستون Y", comboY);
            AddChoice(choices, 2, "ستون Z", comboZ);
            AddChoice(choices, 3, "ستون کد نقطه", comboName);

            buttonOK.Click += ButtonOK_Click;
            Controls.Add(grid);
            Controls.Add(choices);
            Controls.Add(DialogStyle.ButtonStrip(this, buttonOK, buttonCancel, null));
        }

        private static void AddChoice(TableLayoutPanel panel, int column, string caption, ComboBox combo)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            // DropDownList allows only the listed columns, never typed text.
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.Dock = DockStyle.Fill;
            panel.Controls.Add(label, column, 0);
            panel.Controls.Add(combo, column, 1);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The preview is built at load time rather than in the constructor, because
            // dataFileName is set after construction.
            LoadPreview();
        }

        private void LoadPreview()
        {
            List<string[]> rows = new List<string[]>();
            int columns = 0;
            if (!string.IsNullOrEmpty(dataFileName) && File.Exists(dataFileName))
            {
                using (StreamReader reader = new StreamReader(dataFileName))
                {
                    string line;
                    // The count is checked before ReadLine, so reading stops once 20 rows are
                    // kept; blank lines are skipped and do not count.
                    while (rows.Count < PreviewLines && (line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().Length == 0) continue;
                        string[] fields = line.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
                        rows.Add(fields);
                        // Rows can have different lengths; the grid gets as many columns as the
                        // widest row.
                        columns = Math.Max(columns, fields.Length);
                    }
                }
            }
            // At least three columns are offered, so X, Y and Z can always be chosen.
            columns = Math.Max(columns, 3);

            DataTable table = new DataTable();
            for (int c = 0; c < columns; c++) table.Columns.Add(ColumnName(c), typeof(string));
            foreach (string[] fields in rows)
            {
                DataRow r = table.NewRow();
                // A shorter row leaves its last cells DBNull, which the grid shows blank.
                for (int c = 0; c < fields.Length; c++) r[c] = fields[c];
                table.Rows.Add(r);
            }
            grid.DataSource = table;

            foreach (ComboBox combo in new[] { comboX, comboY, comboZ })
            {
                combo.Items.Clear();
                for (int c = 0; c < columns; c++) combo.Items.Add(ColumnName(c));
            }
            comboName.Items.Clear();
            comboName.Items.Add("بدون کد");
            // Item 0 is "no code", so item c + 1 stands for column c.
            for (int c = 0; c < columns; c++) comboName.Items.Add(ColumnName(c));

            // A first column that is not a number is taken for the point code: code, X, Y, Z.
            bool codeFirst = rows.Count > 0 && columns >= 4 && !IsNumber(rows[0][0]);
            int first = codeFirst ? 1 : 0;
            comboX.SelectedIndex = first;
            comboY.SelectedIndex = first + 1;
            comboZ.SelectedIndex = first + 2;
            comboName.SelectedIndex = codeFirst ? 1 : 0;
        }

        private static string ColumnName(int index)
        {
            return "ستون " + (index + 1);
        }

        private static bool IsNumber(string s)
        {
            double d;
            // A comma counts as a decimal point, so "12,5" is a number. Float also allows
            // surrounding spaces and exponents.
            return double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            int x = comboX.SelectedIndex, y = comboY.SelectedIndex, z = comboZ.SelectedIndex;
            // Subtracting one turns "no code" (item 0) into -1 and item c + 1 into column c.
            int name = comboName.SelectedIndex - 1;
            // Since -1 never equals a column index, "no code" never clashes with X, Y or Z.
            if (x == y || x == z || y == z || name == x || name == y || name == z)
            {
                MessageBox.Show("هر ستون را فقط برای یک مقدار انتخاب کنید.", Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign);
                return;
            }
            // The fields change only on a valid OK; Cancel leaves them at their earlier values.
            xIndex = x;
            yIndex = y;
            zIndex = z;
            nameIndex = name;
            DialogResult = DialogResult.OK;
        }
    }
}
