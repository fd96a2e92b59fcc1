using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace CyroRio.Forms
{
    /// <summary>
    /// Shows the product's name, version, description and copyright, read from the assembly
    /// attributes.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            Assembly asm = typeof(AboutBox).Assembly;
            AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyProductAttribute));
            AssemblyDescriptionAttribute description = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyDescriptionAttribute));
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyCopyrightAttribute));
            string name = product != null && product.Product.Length > 0 ? product.Product : asm.GetName().Name;

            Text = "درباره " + name;
            RightToLeft = RightToLeft.Yes;
            RightToLeftLayout = true;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 170);

            Label info = new Label();
            info.Dock = DockStyle.Fill;
            info.Padding = new Padding(10);
            info.Text = name + Environment.NewLine
                + "نسخه " + asm.GetName().Version + Environment.NewLine
                + (description != null ? description.Description + Environment.NewLine : "")
                + (copyright != null ? copyright.Copyright : "");

            Button ok = new Button();
            ok.Text = "تأیید";
            ok.Dock = DockStyle.Right;
            ok.DialogResult = DialogResult.OK;
            Panel bottom = new Panel();
            bottom.Dock = DockStyle.Bottom;
            bottom.Height = 34;
            bottom.Padding = new Padding(4);
            bottom.Controls.Add(ok);

            Controls.Add(info);
            Controls.Add(bottom);
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
