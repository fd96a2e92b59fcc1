// Stand-in of the CAD host's run-time class information.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public class RXClass
    {
        public string Name { get; }
        public string DxfName { get; }
        RXClass(string name, string dxf) { Name = name; DxfName = dxf; }
        internal static RXClass GetClass(Type t) => new RXClass("AcDb" + t.Name, t.Name.ToUpperInvariant());
    }

    public static class RXObject
    {
        public static RXClass GetClass(Type type) => RXClass.GetClass(type);
    }
}
