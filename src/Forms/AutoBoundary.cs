/*
 * Builds the boundary-options dialog. Its public check boxes, track bars and number box are read
 * by the caller after the dialog closes, and they start at the defaults set here: spot heights
 * ticked, step 10, alpha 100, least hole area 100. The controls are stacked top to bottom in a
 * FlowLayoutPanel. One shared handler keeps the captions above the two track bars showing their
 * current values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyroRio.Forms
{
    /// <summary>
    /// Options for drawing the project boundary around the drawing's objects: which objects give
    /// points, the sampling step along contours, the hull's precision (alpha, in drawing units)
    /// and the least area of a hole that is drawn.
    /// </summary>
    public class AutoBoundary : Form
    {
        /// <summary>
        /// Public so the caller can read the choices directly; only spot heights start ticked.
        /// </summary>
        public CheckBox checkBox_spotheight = new CheckBox();
        public CheckBox checkBox_polylines = new CheckBox();
        public CheckBox checkBox_contours = new CheckBox();
        public CheckBox checkBox_blocks = new CheckBox();
        public CheckBox checkBox_holes = new CheckBox();
        public TrackBar trackBar_vertexstep = new TrackBar();
        public TrackBar trackBar_precision = new TrackBar();
        public NumericUpDown numericUpDown_minarea = new NumericUpDown();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();

        public AutoBoundary()
        {
            DialogStyle.Apply(this, "ترسیم خودکار حد پروژه", new Size(380, 400), true);

            checkBox_spotheight.Text = "نقاط ارتفاعی";
            checkBox_spotheight.Checked = true;
            checkBox_polylines.Text = "پلی لاین ها (به جز منحنی های میزان)";
            checkBox_contours.Text = "منحنی های میزان";
            checkBox_blocks.Text = "نمادها (بلوک ها)";
            checkBox_holes.Text = "ترسیم حفره های داخل محدوده";

            // Sampling step along contours, in drawing units; never 0.
            trackBar_vertexstep.Minimum = 1;
            // The step runs from 1 to 100. LargeChange equals TickFrequency, so Page Up and Page
            // Down jump exactly one tick.
            trackBar_vertexstep.Maximum = 100;
            trackBar_vertexstep.Value = 10;
            trackBar_vertexstep.TickFrequency = 10;
            trackBar_vertexstep.LargeChange = 10;

            // Alpha: the largest circumradius of a triangle kept in the hull, in drawing units.
            trackBar_precision.Minimum = 1;
            // The arrow keys move alpha by 5, and Page keys move it by 50, one tick mark.
            trackBar_precision.Maximum = 1000;
            trackBar_precision.Value = 100;
            trackBar_precision.TickFrequency = 50;
            trackBar_precision.SmallChange = 5;
            trackBar_precision.LargeChange = 50;

            // Least hole area (of its bounding box), in square drawing units.
            numericUpDown_minarea.Minimum = 0;
            // The upper limit is 100,000,000. RightToLeft.No keeps the digits and spin buttons in
            // left-to-right order even inside the right-to-left dialog.
            numericUpDown_minarea.Maximum = 100000000;
            numericUpDown_minarea.Value = 100;
            numericUpDown_minarea.Increment = 10;
            numericUpDown_minarea.RightToLeft = RightToLeft.No;

            FlowLayoutPanel body = new FlowLayoutPanel();
            body.Dock = DockStyle.Fill;
            body.FlowDirection = FlowDirection.TopDown;
            body.WrapContents = false;
            body.Padding = new Padding(6);
            body.Controls.Add(Caption("نقاط مبنای محدوده:"));
            // The four point-source boxes get AutoSize so their long captions are not cut off.
            foreach (CheckBox cb in new[] { checkBox_spotheight, checkBox_polylines, checkBox_contours, checkBox_blocks })
            {
                cb.AutoSize = true;
                body.Controls.Add(cb);
            }
            // These captions start empty; showValues fills them with the current values.
            Label stepLabel = Caption("");
            body.Controls.Add(stepLabel);
            body.Controls.Add(trackBar_vertexstep);
            Label precisionLabel = Caption("");
            body.Controls.Add(precisionLabel);
            body.Controls.Add(trackBar_precision);
            checkBox_holes.AutoSize = true;
            body.Controls.Add(checkBox_holes);
            body.Controls.Add(Caption("کمترین مساحت حفره (متر مربع):"));
            body.Controls.Add(numericUpDown_minarea);
            // A chained assignment sets both track bars to 340 pixels wide.
            trackBar_vertexstep.Width = trackBar_precision.Width = 340;

            // One handler serves both bars and rewrites both captions, so it does not need to know
            // which bar changed.
            EventHandler showValues = (s, e) =>
            {
                stepLabel.Text = "فاصله نمونه برداری روی منحنی میزان: " + trackBar_vertexstep.Value;
                precisionLabel.Text = "دقت محدوده (آلفا): " + trackBar_precision.Value;
            };
            trackBar_vertexstep.ValueChanged += showValues;
            trackBar_precision.ValueChanged += showValues;
            // Called once by hand, because the Value settings above ran before the handler was
            // attached and raised no event for it.
            showValues(this, EventArgs.Empty);

            // A DialogResult on OK closes the dialog with OK without a click handler.
            buttonOK.DialogResult = DialogResult.OK;
            Controls.Add(body);
            Controls.Add(DialogStyle.ButtonStrip(this, buttonOK, buttonCancel, null));
        }

        /// <summary>
        /// Makes an auto-sized label, used for the section headings and the two value captions.
        /// </summary>
        private static Label Caption(string text)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            return label;
        }
    }
}
