// Stand-in of the CAD host's graphics interface: font descriptors for text styles.
namespace Autodesk.AutoCAD.GraphicsInterface
{
    public struct FontDescriptor
    {
        public string TypeFace { get; }
        public bool Bold { get; }
        public bool Italic { get; }
        public int CharacterSet { get; }
        public int PitchAndFamily { get; }
        public FontDescriptor(string typeface, bool bold, bool italic, int characterSet, int pitchAndFamily)
        {
            TypeFace = typeface; Bold = bold; Italic = italic; CharacterSet = characterSet; PitchAndFamily = pitchAndFamily;
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>Gives the drawing window the focus; the stand-in has no drawing window.</summary>
        public static void SetFocusToDwgView() { }
    }
}

namespace Autodesk.AutoCAD.Filter
{
    /// <summary>Present so that the namespace the code imports exists; the code uses none of it.</summary>
    public static class FilterNamespace { }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    /// <summary>Present so that the namespace the code imports exists; the code uses none of it.</summary>
    public static class FiltersNamespace { }
}
