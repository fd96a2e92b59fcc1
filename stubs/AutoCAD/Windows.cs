// Stand-in of the CAD host's palette set (Autodesk.AutoCAD.Windows): a real window that hosts the
// controls added to it.
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    [Flags] public enum DockSides { None = 0, Left = 0x1000, Right = 0x2000, Top = 0x4000, Bottom = 0x8000 }

    public class Window
    {
        public IntPtr Handle { get; set; }
        public enum State { Normal = 0, Minimized = 1, Maximized = 2, Hidden = 3 }
    }

    public enum StateEventIndex { Show = 0, Hide = 1 }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public StateEventIndex NewState { get; }
        public PaletteSetStateEventArgs(StateEventIndex s) { NewState = s; }
    }
    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    public class PaletteSet : IDisposable
    {
        /// <summary>The window the set shows in; closing it hides the set, as the host's close button does.</summary>
        protected readonly Form Form;
        public PaletteSet(string name)
        {
            Name = name;
            Form = new Form { Text = name, Size = new Size(460, 720), StartPosition = FormStartPosition.Manual, ShowInTaskbar = false };
            Form.FormClosing += (s, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Visible = false; }
            };
        }
        public PaletteSet(string name, Guid toolID) : this(name) { }
        public string Name { get; set; }
        public int Count => Form.Controls.Count;
        public event PaletteSetStateEventHandler StateChanged;

        public bool Visible
        {
            get => Form.Visible;
            set
            {
                if (value == Form.Visible) return;
                if (value) Form.Show(); else Form.Hide();
                StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
            }
        }
        public Control Add(string name, Control control)
        {
            if (control.Dock == DockStyle.None || control.Dock == DockStyle.Left) control.Dock = DockStyle.Fill;
            Form.Controls.Add(control);
            Grids(control);
            // .NET's toolstrip overflow lends its owner's BindingContext to the controls it hosts;
            // Mono's has none, so a bound combo box that a narrow set moves there would stay empty.
            foreach (var strip in Strips(control))
                foreach (var host in strip.Items.OfType<ToolStripControlHost>())
                {
                    host.Control.BindingContext = Form.BindingContext;
                    // Mono lays a toolstrip text box out with no width; it gets at least .NET's default of 100.
                    if (host is ToolStripTextBox box) box.TextBox.MinimumSize = new Size(Math.Max(box.Width, 100), 0);
                }
            return control;
        }
        static System.Collections.Generic.IEnumerable<ToolStrip> Strips(Control c) =>
            c.Controls.Cast<Control>().SelectMany(Strips).Concat(c is ToolStrip s ? new[] { s } : new ToolStrip[0]);
        /// <summary>The host's .NET shows a grid cell's NullValue (its column's, as styles inherit there) for a
        /// null or DBNull value; Mono converts the value instead and fails on an image column, so the set's
        /// grids are given .NET's formatting.</summary>
        static void Grids(Control control)
        {
            if (control is DataGridView grid)
                grid.CellFormatting += (s, e) =>
                {
                    if (e.Value != null && e.Value != DBNull.Value) return;
                    e.Value = grid.Columns[e.ColumnIndex].InheritedStyle.NullValue;
                    e.FormattingApplied = true;
                };
            foreach (Control child in control.Controls) Grids(child);
        }
        public DockSides DockEnabled { get; set; }
        public DockSides Dock
        {
            get => dock;
            set
            {
                dock = value;
                var area = Screen.PrimaryScreen.WorkingArea;
                Form.Location = value == DockSides.Right ? new Point(area.Right - Form.Width, area.Top) : new Point(area.Left, area.Top);
            }
        }
        DockSides dock;
        public Size MinimumSize { get => Form.MinimumSize; set => Form.MinimumSize = value; }
        public Size Size { get => Form.Size; set => Form.Size = value; }
        public Window.State WindowState { get; set; }
        public int Opacity { get => (int)(Form.Opacity * 100); set => Form.Opacity = value / 100.0; }
        public bool KeepFocus { get; set; }
        public string Text { get => Form.Text; set => Form.Text = value; }
        public void Close() => Visible = false;
        public void Dispose() => Form.Dispose();
    }
}
