/*
 * Builds a small scale dialog with controls at fixed positions. Every text change re-parses the
 * text, enables OK only for a valid scale, and stores the parsed value in customScale, which the
 * CustomScale getter returns. The constructor fills the box with the current scale, and that runs
 * the same parse, so customScale starts equal to it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace CyroRio.Forms
{
    /// <summary>
    /// Asks for a map scale denominator (the 2500 of 1:2500). OK is enabled only while the text
    /// is a positive number.
    /// </summary>
    public class CustomScaleForm : Form
    {
        private readonly TextBox textScale = new TextBox();
        private readonly Button buttonOK = new Button();
        /// <summary>
        /// Written only by the parse in the TextChanged handler. When the text fails the check, it
        /// holds whatever TryParse left (0 or the refused number), but OK is disabled then.
        /// </summary>
        private double customScale;

        public CustomScaleForm(double currentScale)
        {
            DialogStyle.Apply(this, "مقیاس دلخواه", new Size(280, 110), true);

            Label current = new Label();
            current.Text = "مقیاس فعلی: 1:" + currentScale.ToString(CultureInfo.InvariantCulture);
            current.AutoSize = true;
            current.Location = new Point(10, 10);

            Label caption = new Label();
            caption.Text = "مقیاس جدید   1 :";
            caption.AutoSize = true;
            caption.Location = new Point(10, 42);

            textScale.Location = new Point(120, 38);
            textScale.Width = 140;
            textScale.RightToLeft = RightToLeft.No;
            // For example, typing "2500" enables OK with customScale 2500, while "-5" or "abc"
            // disables it.
            textScale.TextChanged += (s, e) => buttonOK.Enabled = TryParseScale(textScale.Text, out customScale);

            buttonOK.Text = "تأیید";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new Point(10, 74);
            Button buttonCancel = new Button();
            buttonCancel.Text = "انصراف";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(95, 74);

            Controls.Add(current);
            Controls.Add(caption);
            Controls.Add(textScale);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;

            CustomScale = currentScale;
        }

        /// <summary>The scale denominator typed, or set before the dialog opens.</summary>
        public double CustomScale
        {
            get { return customScale; }
            // The setter writes the text, not the field; the field follows through TextChanged.
            // Setting 2500 gives the text "2500", which parses back to 2500.
            set { textScale.Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        // '.', ',' and '/' are all taken as the decimal separator.
        private static bool TryParseScale(string text, out double value)
        {
            // For example, "1,5" and "1/5" both become "1.5", which gives 1.5.
            string s = text.Trim().Replace(',', '.').Replace('/', '.');
            // NumberStyles.Float also accepts exponents, so "2.5e3" gives 2500. A value too large
            // for a double can come back as infinity, and that is refused.
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value > 0
                && !double.IsInfinity(value);
        }
    }
}
