using System.Drawing;
using System.Windows.Forms;

namespace CyroRio.Forms
{
    /// <summary>
    /// The look the plug-in's dialogs share: right to left like the palettes, centred, without
    /// minimise, maximise or a task-bar button, and with their buttons in a strip along the bottom.
    /// </summary>
    internal static class DialogStyle
    {
        public static void Apply(Form form, string title, Size clientSize, bool fixedBorder)
        {
            form.Text = title;
            form.RightToLeft = RightToLeft.Yes;
            form.RightToLeftLayout = true;
            form.StartPosition = FormStartPosition.CenterScreen;
            if (fixedBorder) form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.ShowInTaskbar = false;
            form.ClientSize = clientSize;
        }

        /// <summary>
        /// The bottom strip: first the extra control (if any), then OK and Cancel docked to the right
        /// (the layout is mirrored, so they show on the left). OK is the accept button; Cancel (or OK
        /// when there is none) is the cancel button and closes with DialogResult.Cancel.
        /// </summary>
        public static Panel ButtonStrip(Form form, Button ok, Button cancel, Control extra)
        {
            Panel bottom = new Panel();
            bottom.Dock = DockStyle.Bottom;
            bottom.Height = 34;
            bottom.Padding = new Padding(4);
            if (extra != null) bottom.Controls.Add(extra);
            ok.Text = "تأیید";
            ok.Dock = DockStyle.Right;
            bottom.Controls.Add(ok);
            if (cancel != null)
            {
                cancel.Text = "انصراف";
                cancel.Dock = DockStyle.Right;
                cancel.DialogResult = DialogResult.Cancel;
                bottom.Controls.Add(cancel);
            }
            form.AcceptButton = ok;
            form.CancelButton = cancel ?? ok;
            return bottom;
        }
    }
}
