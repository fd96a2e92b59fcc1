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
            // A missing or empty product attribute falls back to the assembly's simple name.
            string name = product != null && product.Product.Length > 0 ? product.Product : asm.GetName().Name;

            DialogStyle.Apply(this, "درباره " + name, new Size(320, 170), true);

            Label info = new Label();
            info.Dock = DockStyle.Fill;
            info.Padding = new Padding(10);
            info.Text = name + Environment.NewLine
                + "نسخه " + asm.GetName().Version + Environment.NewLine
                + (description != null ? description.Description + Environment.NewLine : "")
                + (copyright != null ? copyright.Copyright : "");

            Button ok = new Button();
            // With DialogResult set, clicking the button closes the dialog with OK without a click
            // handler.
            ok.DialogResult = DialogResult.OK;
            Controls.Add(info);
            Controls.Add(DialogStyle.ButtonStrip(this, ok, null, null));
        }
    }
}
