using System;
using Autodesk.AutoCAD.Windows;

namespace CyroRio.UI
{
    /// <summary>
    /// A palette set that tells when the user closes it.
    /// </summary>
    public class MyCustomPaletteSet : PaletteSet
    {
        public event EventHandler PaletteSetClosed;

        public MyCustomPaletteSet(string name) : base(name)
        {
            StateChanged += (sender, e) =>
            {
                if (e.NewState == StateEventIndex.Hide) PaletteSetClosed?.Invoke(this, EventArgs.Empty);
            };
        }
    }
}
