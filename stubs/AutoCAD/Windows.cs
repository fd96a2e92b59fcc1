// Stand-in of the CAD host's palette set (Autodesk.AutoCAD.Windows): a real window that hosts the
// controls added to it.
using System;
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
            Form = new Form { Text = name, Size = new Size(320, 600), StartPosition = FormStartPosition.Manual, ShowInTaskbar = false };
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
            return control;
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
        public Size MinimumSize { get => Form.MinimumSize; set { Form.MinimumSize = value; Form.Size = value; } }
        public Size Size { get => Form.Size; set => Form.Size = value; }
        public Window.State WindowState { get; set; }
        public int Opacity { get => (int)(Form.Opacity * 100); set => Form.Opacity = value / 100.0; }
        public bool KeepFocus { get; set; }
        public string Text { get => Form.Text; set => Form.Text = value; }
        public void Close() => Visible = false;
        public void Dispose() => Form.Dispose();
    }
}
