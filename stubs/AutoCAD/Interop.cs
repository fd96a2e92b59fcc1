// Stand-in of the CAD host's COM objects: the application's active document (SendCommand feeds the
// host's command line) and the display preferences.
namespace Autodesk.AutoCAD.Interop
{
    public class AcadApplication
    {
        public AcadDocument ActiveDocument { get; } = new AcadDocument();
        public AcadPreferences Preferences { get; } = new AcadPreferences();
    }

    public class AcadDocument
    {
        public void SendCommand(string command) => Autodesk.AutoCAD.ApplicationServices.Application.RunCommand?.Invoke(command);
    }

    public class AcadPreferences
    {
        public AcadPreferencesDisplay Display { get; } = new AcadPreferencesDisplay();
    }

    public class AcadPreferencesDisplay
    {
        /// <summary>The model space background as an OLE colour (black).</summary>
        public uint GraphicsWinModelBackgrndColor { get; set; } = 0;
    }
}

namespace Autodesk.AutoCAD.Interop.Common
{
    /// <summary>Present so that the namespace the code imports exists; the code uses none of it.</summary>
    public static class CommonNamespace { }
}
