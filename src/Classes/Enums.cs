using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace CyroRio.Classes
{
    /// <summary>
    /// This class contains enumarated values specific to Cartography Plugin usage
    /// </summary>
    public class Enums
    {
        /// <summary>
        /// Parameterless and empty; the class declares no values or other members.
        /// </summary>
        public Enums()
        {

        }
    }
}
