// Stand-in of the CAD host's colours (Autodesk.AutoCAD.Colors): ACI colours, ByLayer and ByBlock.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByAci = 195, ByBlock = 193, ByLayer = 192, ByColor = 194, Foreground = 199, None = 200 }

    public sealed class Color
    {
        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public Color() : this(ColorMethod.ByLayer, 256) { }
        Color(ColorMethod method, short index) { ColorMethod = method; ColorIndex = index; }

        /// <summary>Index 256 is ByLayer and 0 ByBlock, whatever the method says, as the host does for ACI.</summary>
        public static Color FromColorIndex(ColorMethod method, short index)
        {
            if (index == 256) return new Color(ColorMethod.ByLayer, 256);
            if (index == 0) return new Color(ColorMethod.ByBlock, 0);
            return new Color(method == ColorMethod.None ? ColorMethod.None : ColorMethod.ByAci, index);
        }
        public static Color FromColorIndex(ColorMethod method, int index) => FromColorIndex(method, (short)index);
        public bool IsByLayer => ColorIndex == 256;
        public bool IsByBlock => ColorIndex == 0;
        public static bool operator ==(Color a, Color b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        public static bool operator !=(Color a, Color b) => !(a == b);
        /// <summary>
        /// Equality here compares ColorIndex only, so colours with the same index but different
        /// methods are equal; the host's Color compares the whole colour value.
        /// </summary>
        public override bool Equals(object obj) => obj is Color c && c.ColorIndex == ColorIndex;
        public override int GetHashCode() => ColorIndex;
        public override string ToString() => IsByLayer ? "BYLAYER" : IsByBlock ? "BYBLOCK" : ColorIndex.ToString();
    }
}
