// Stand-in of the CAD host's editor (Autodesk.AutoCAD.EditorInput): prompts answered from an input
// queue (the host fills it from standard input, a test fills it itself), selections evaluated on the
// drawing's real geometry and data, and jigs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using NetTopologySuite.Geometries;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// The numeric values here differ from AutoCAD's enumeration; only the names should be relied
    /// on, and casting to or from int can give a different member than the real library would.
    /// </summary>
    public enum PromptStatus { Cancel = -5002, None = 5000, Error = -5001, Keyword = -5005, OK = 5100, Modeless = 5027, Other = 5028 }

    /// <summary>The lines that answer prompts: queued ones first, then (in the host) standard input.</summary>
    public static class InputQueue
    {
        static readonly Queue<string> lines = new Queue<string>();
        /// <summary>Where more lines come from once the queue is empty; null (the default) means end of input.</summary>
        public static Func<string> ReadMore { get; set; }
        public static void Enqueue(params string[] answers) { foreach (var a in answers) lines.Enqueue(a); }
        /// <summary>Puts the lines before those already queued.</summary>
        public static void Push(params string[] answers) { var rest = lines.ToArray(); lines.Clear(); Enqueue(answers); Enqueue(rest); }
        public static void Clear() => lines.Clear();
        public static int Count => lines.Count;
        /// <summary>The next answer, or null at the end of input (taken as Escape).</summary>
        public static string Next() => lines.Count > 0 ? lines.Dequeue() : ReadMore?.Invoke();
    }

    public class PromptResult
    {
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; } = "";
        internal PromptResult(PromptStatus s, string str = "") { Status = s; StringResult = str ?? ""; }
    }
    public class PromptPointResult : PromptResult
    {
        public Point3d Value { get; }
        internal PromptPointResult(PromptStatus s, Point3d v, string str = "") : base(s, str) { Value = v; }
    }
    public class PromptDoubleResult : PromptResult
    {
        public double Value { get; }
        internal PromptDoubleResult(PromptStatus s, double v, string str = "") : base(s, str) { Value = v; }
    }
    public class PromptEntityResult : PromptResult
    {
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
        internal PromptEntityResult(PromptStatus s, ObjectId id, Point3d p, string str = "") : base(s, str) { ObjectId = id; PickedPoint = p; }
    }
    public class PromptSelectionResult
    {
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
        internal PromptSelectionResult(IEnumerable<ObjectId> ids, PromptStatus? status = null)
        {
            var l = ids?.Distinct().ToList() ?? new List<ObjectId>();
            Status = status ?? (l.Count > 0 ? PromptStatus.OK : PromptStatus.Error);
            Value = Status == PromptStatus.OK ? new SelectionSet(l) : null;
        }
    }

    public class SelectedObject
    {
        public ObjectId ObjectId { get; }
        internal SelectedObject(ObjectId id) { ObjectId = id; }
    }

    public class SelectionSet : IEnumerable<SelectedObject>
    {
        readonly List<ObjectId> ids;
        internal SelectionSet(List<ObjectId> ids) { this.ids = ids; }
        public int Count => ids.Count;
        public ObjectId[] GetObjectIds() => ids.ToArray();
        public SelectedObject this[int index] => new SelectedObject(ids[index]);
        public IEnumerator<SelectedObject> GetEnumerator() => ids.Select(i => new SelectedObject(i)).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Keyword
    {
        public string GlobalName { get; }
        public string LocalName { get; }
        public string DisplayName { get; }
        internal Keyword(string g, string l, string d) { GlobalName = g; LocalName = l; DisplayName = d; }
    }

    public class KeywordCollection : List<Keyword>
    {
        public string Default { get; set; }
        public void Add(string globalName) => Add(globalName, globalName, globalName);
        public void Add(string globalName, string localName) => Add(globalName, localName, localName);
        public void Add(string globalName, string localName, string displayName) => base.Add(new Keyword(globalName, localName, displayName));
        /// <summary>
        /// The visible and enabled flags are ignored in this stub, so every keyword is listed and
        /// can be matched; AutoCAD hides keywords that are not visible and refuses those that are
        /// not enabled.
        /// </summary>
        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled) => Add(globalName, localName, displayName);
        /// <summary>The keyword that the answer names: whole or a unique prefix, either name, any case.</summary>
        internal string Match(string s)
        {
            var exact = this.FirstOrDefault(k => string.Equals(k.GlobalName, s, StringComparison.OrdinalIgnoreCase) || string.Equals(k.LocalName, s, StringComparison.OrdinalIgnoreCase));
            if (exact != null) return exact.GlobalName;
            var pre = this.Where(k => k.GlobalName.StartsWith(s, StringComparison.OrdinalIgnoreCase) || k.LocalName.StartsWith(s, StringComparison.OrdinalIgnoreCase)).ToList();
            return pre.Count == 1 ? pre[0].GlobalName : null;
        }
    }

    public abstract class PromptOptions
    {
        public string Message { get; set; } = "";
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AllowNone { get; set; }
        protected PromptOptions(string message) { Message = message ?? ""; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseDashedLine { get; set; }
        public bool LimitsChecked { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public abstract class PromptNumericalOptions : PromptOptions
    {
        protected PromptNumericalOptions(string message) : base(message) { }
        public bool AllowZero { get; set; } = true;
        public bool AllowNegative { get; set; } = true;
        public bool UseDefaultValue { get; set; }
    }

    public class PromptDoubleOptions : PromptNumericalOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
        public string DefaultValue { get; set; } = "";
        public bool UseDefaultValue { get; set; }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal readonly List<(Type, bool)> Allowed = new List<(Type, bool)>();
        internal string Reject = "";
        public PromptEntityOptions(string message) : base(message) { }
        /// <summary>
        /// Nothing reads this in this stub, and GetEntity makes no layer-lock check at all; AutoCAD
        /// refuses an object on a locked layer unless this is set.
        /// </summary>
        public bool AllowObjectOnLockedLayer { get; set; }
        public void SetRejectMessage(string message) => Reject = message;
        public void AddAllowedClass(Type type, bool exactMatch) => Allowed.Add((type, exactMatch));
        internal bool Accepts(Entity e) => Allowed.Count == 0 || Allowed.Any(a => a.Item2 ? e.GetType() == a.Item1 : a.Item1.IsInstanceOfType(e));
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects:";
        /// <summary>
        /// AllowDuplicates, AllowSubSelections and the keywords are not read in this stub, and the
        /// result always drops repeated ids.
        /// </summary>
        public bool AllowDuplicates { get; set; }
        public bool AllowSubSelections { get; set; }
        public bool SingleOnly { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    /// <summary>A selection filter: DXF group codes tested on each entity's data, joined by the
    /// `&lt;and`, `&lt;or`, `&lt;not` and `&lt;xor` operators (-4); the top level is an "and". The
    /// relational `&amp;` (-4) makes the next group 70 a bit test: the flags and it share a bit.</summary>
    public class SelectionFilter
    {
        readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value ?? new TypedValue[0]; }

        internal bool Accepts(Entity e)
        {
            int i = 0;
            return Group(e, ref i, "and", null);
        }

        bool Group(Entity e, ref int i, string op, string close)
        {
            var results = new List<bool>();
            while (i < values.Length)
            {
                var tv = values[i++];
                if (tv.TypeCode == -4)
                {
                    string s = (tv.Value ?? "").ToString().Trim().ToLowerInvariant();
                    if (s.StartsWith("<")) { results.Add(Group(e, ref i, s.Substring(1), s.Substring(1) + ">")); continue; }
                    if (s.EndsWith(">")) break;
                    // Only the `&` test against group 70 is applied in this stub; any other
                    // relational string under -4 is skipped, and the group after it gets its usual
                    // test, where AutoCAD applies the operator.
                    if (s == "&" && i < values.Length) { var mask = values[i++]; results.Add(mask.TypeCode == 70 && (DxfNames.Flags(e) & Convert.ToInt32(mask.Value, CultureInfo.InvariantCulture)) != 0); }
                    continue;
                }
                results.Add(Test(e, tv));
            }
            switch (op)
            {
                case "or": return results.Any(r => r);
                case "not": return !results.All(r => r);
                case "xor": return results.Count(r => r) == 1;
                default: return results.All(r => r);
            }
        }

        static bool Test(Entity e, TypedValue tv)
        {
            string v = tv.Value?.ToString() ?? "";
            switch (tv.TypeCode)
            {
                case 0: return Wildcard.Match(DxfNames.Of(e), v);
                case 8: return Wildcard.Match(e.Layer, v);
                case 6: return Wildcard.Match(e.Linetype, v);
                case 2: return e is BlockReference br && Wildcard.Match(br.Name, v);
                case 1: return Wildcard.Match(e is DBText t ? t.TextString : e is MText m ? m.Contents : "", v);
                case 62: return e.ColorIndex == Convert.ToInt32(tv.Value, CultureInfo.InvariantCulture);
                case 70: return DxfNames.Flags(e) == Convert.ToInt32(tv.Value, CultureInfo.InvariantCulture);
                // Every entity counts as being in model space here, so group 67 matches only 0 and
                // group 410 only names matching "Model"; AutoCAD compares each entity's real space
                // and layout.
                case 67: return Convert.ToInt32(tv.Value) == 0;
                case 410: return Wildcard.Match("Model", v);
                // Any other group code matches every entity in this stub, unlike AutoCAD, which
                // tests the entity's value for that code.
                default: return true;
            }
        }
    }

    internal static class DxfNames
    {
        public static string Of(Entity e)
        {
            switch (e)
            {
                case Polyline _: return "LWPOLYLINE";
                case Polyline2d _: case Polyline3d _: return "POLYLINE";
                case Line _: return "LINE";
                case Arc _: return "ARC";
                case Circle _: return "CIRCLE";
                case Spline _: return "SPLINE";
                case DBPoint _: return "POINT";
                case DBText _: return "TEXT";
                case MText _: return "MTEXT";
                case BlockReference _: return "INSERT";
                case Hatch _: return "HATCH";
                case Region _: return "REGION";
                default: return e.GetType().Name.ToUpperInvariant();
            }
        }
        public static int Flags(Entity e)
        {
            switch (e)
            {
                case Polyline p: return (p.Closed ? 1 : 0) | (p.Plinegen ? 128 : 0);
                case Polyline2d p: return (p.Closed ? 1 : 0) | (p.PolyType == Poly2dType.FitCurvePoly ? 2 : p.PolyType == Poly2dType.SimplePoly ? 0 : 4);
                case Polyline3d p: return 8 | (p.Closed ? 1 : 0);
                default: return 0;
            }
        }
    }

    public enum SelectionMode { Window, Crossing }

    public class Editor
    {
        readonly Document doc;
        internal Editor(Document d) { doc = d; }
        public Document Document => doc;
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        ObjectId[] implied = new ObjectId[0];
        public ViewTableRecord CurrentView { get; private set; } = new ViewTableRecord { Height = 100, Width = 100 };

        Database Db => doc.Database;

        public void WriteMessage(string message, params object[] parameter)
        {
            // Messages go to standard output here, not to a command line window as in AutoCAD.
            Console.Write(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));
            Console.Out.Flush();
        }
        /// <summary>
        /// UpdateScreen and Regen do nothing in this stub; AutoCAD redraws and regenerates the
        /// display.
        /// </summary>
        public void UpdateScreen() { }
        public void Regen() { }
        public void SetCurrentView(ViewTableRecord value) => CurrentView = value;
        public ViewTableRecord GetCurrentView() => CurrentView;
        public void SetImpliedSelection(ObjectId[] selectedObjects) => implied = selectedObjects ?? new ObjectId[0];
        public void SetImpliedSelection(SelectionSet selectionSet) => implied = selectionSet?.GetObjectIds() ?? new ObjectId[0];
        public PromptSelectionResult SelectImplied() => new PromptSelectionResult(implied.Where(i => !i.IsErased));
        /// <summary>
        /// No command runs in this stub: the result is already complete and its continuation runs
        /// at once, while AutoCAD runs the given command before the await resumes.
        /// </summary>
        public CommandResult CommandAsync(params object[] parameter) => new CommandResult();

        string Ask(string message)
        {
            WriteMessage("\n" + (message ?? "").TrimStart('\n') + " ");
            return InputQueue.Next();
        }

        internal static bool TryPoint(string s, out Point3d p)
        {
            p = Point3d.Origin;
            var parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var d = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d[i])) return false;
            p = new Point3d(d[0], d[1], d[2]);
            return true;
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                string s = Ask(options.Message);
                if (s == null || s.Trim() == "*cancel*") return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                s = s.Trim();
                if (s == "") return new PromptPointResult(PromptStatus.None, Point3d.Origin);
                if (TryPoint(s, out var p)) return new PromptPointResult(PromptStatus.OK, p);
                var k = options.Keywords.Match(s);
                if (k != null) return new PromptPointResult(PromptStatus.Keyword, Point3d.Origin, k);
                WriteMessage("\nInvalid point.");
            }
        }

        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));
        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            while (true)
            {
                string s = Ask(options.Message + (options.UseDefaultValue ? " <" + options.DefaultValue.ToString(CultureInfo.InvariantCulture) + ">" : ""));
                if (s == null || s.Trim() == "*cancel*") return new PromptDoubleResult(PromptStatus.Cancel, 0);
                s = s.Trim();
                if (s == "") return options.UseDefaultValue ? new PromptDoubleResult(PromptStatus.OK, options.DefaultValue) : new PromptDoubleResult(PromptStatus.None, 0);
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                {
                    if (d == 0 && !options.AllowZero) { WriteMessage("\nValue must be nonzero."); continue; }
                    if (d < 0 && !options.AllowNegative) { WriteMessage("\nValue must be positive."); continue; }
                    return new PromptDoubleResult(PromptStatus.OK, d);
                }
                var k = options.Keywords.Match(s);
                if (k != null) return new PromptDoubleResult(PromptStatus.Keyword, 0, k);
                WriteMessage("\nRequires numeric value.");
            }
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));
        public PromptResult GetString(PromptStringOptions options)
        {
            string s = Ask(options.Message);
            if (s == null || s.Trim() == "*cancel*") return new PromptResult(PromptStatus.Cancel);
            if (s == "" && options.UseDefaultValue) return new PromptResult(PromptStatus.OK, options.DefaultValue);
            return new PromptResult(s == "" ? PromptStatus.None : PromptStatus.OK, s);
        }

        public PromptResult GetKeywords(string message, params string[] globalKeywords)
        {
            var o = new PromptKeywordOptions(message);
            foreach (var k in globalKeywords) o.Keywords.Add(k);
            return GetKeywords(o);
        }
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            string msg = options.Message;
            if (options.Keywords.Count > 0) msg += " [" + string.Join("/", options.Keywords.Select(k => k.DisplayName)) + "]" + (options.Keywords.Default != null ? " <" + options.Keywords.Default + ">" : "");
            while (true)
            {
                string s = Ask(msg);
                if (s == null || s.Trim() == "*cancel*") return new PromptResult(PromptStatus.Cancel);
                s = s.Trim();
                if (s == "")
                {
                    if (options.Keywords.Default != null) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    return new PromptResult(PromptStatus.None);
                }
                var k = options.Keywords.Match(s);
                if (k != null) return new PromptResult(PromptStatus.OK, k);
                if (options.AllowArbitraryInput) return new PromptResult(PromptStatus.OK, s);
                WriteMessage("\nInvalid option keyword.");
            }
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string s = Ask(options.Message);
                if (s == null || s.Trim() == "*cancel*") return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null, Point3d.Origin);
                s = s.Trim();
                if (s == "") return new PromptEntityResult(PromptStatus.None, ObjectId.Null, Point3d.Origin);
                var k = options.Keywords.Match(s);
                if (!TryPoint(s, out var p))
                {
                    if (k != null) return new PromptEntityResult(PromptStatus.Keyword, ObjectId.Null, Point3d.Origin, k);
                    WriteMessage("\nInvalid point.");
                    continue;
                }
                var e = Pick(p);
                if (e == null) { WriteMessage("\nMissed, try again."); continue; }
                if (!options.Accepts(e)) { WriteMessage("\n" + options.Reject); continue; }
                return new PromptEntityResult(PromptStatus.OK, e.ObjectId, p);
            }
        }

        /// <summary>How far from a point an entity may lie and still be picked: a small share of the drawing's size.</summary>
        internal double PickBox()
        {
            var a = Db.Extmin; var b = Db.Extmax;
            return Math.Max(1e-3, a.DistanceTo(b) * 0.01);
        }

        IEnumerable<Entity> Visible() => Db.ModelSpace.Live().Where(e =>
        {
            var l = Db.Layers.Has(e.Layer) ? (LayerTableRecord)Db.Layers[e.Layer].Object : null;
            return e.Visible && (l == null || (!l.IsOff && !l.IsFrozen));
        });

        internal Entity Pick(Point3d p)
        {
            var pt = Pieces.Factory.CreatePoint(new Coordinate(p.X, p.Y));
            double box = PickBox();
            Entity best = null; double bd = double.MaxValue;
            foreach (var e in Visible())
            {
                var g = e.Shape();
                if (g == null || g.IsEmpty) continue;
                double d = g.Distance(pt);
                if (d <= box && d < bd) { bd = d; best = e; }
            }
            return best;
        }

        IEnumerable<ObjectId> Filtered(IEnumerable<Entity> ents, SelectionFilter filter) =>
            ents.Where(e => filter == null || filter.Accepts(e)).Select(e => e.ObjectId);

        public PromptSelectionResult SelectAll() => SelectAll(null);
        public PromptSelectionResult SelectAll(SelectionFilter filter) => new PromptSelectionResult(Filtered(Db.ModelSpace.Live(), filter));

        static NetTopologySuite.Geometries.Geometry Box(Point3d a, Point3d b) =>
            Pieces.Factory.ToGeometry(new Envelope(a.X, b.X, a.Y, b.Y));
        static NetTopologySuite.Geometries.Geometry PolygonOf(Point3dCollection pts)
        {
            var c = pts.Cast<Point3d>().Select(p => new Coordinate(p.X, p.Y)).ToList();
            if (c.Count < 3) return Pieces.Factory.CreatePolygon();
            c.Add(c[0]);
            var poly = Pieces.Factory.CreatePolygon(c.ToArray());
            return poly.IsValid ? (NetTopologySuite.Geometries.Geometry)poly : poly.Buffer(0);
        }

        internal IEnumerable<ObjectId> Inside(NetTopologySuite.Geometries.Geometry area, bool crossing, SelectionFilter filter)
        {
            var hits = Visible().Where(e =>
            {
                var g = e.Shape();
                if (g == null || g.IsEmpty) return false;
                // The host finds a text by its characters' strokes, not the blank between them; with no font
                // here, a window smaller than a tenth of the text height both ways falls between the strokes.
                if (crossing && e is DBText t && area.EnvelopeInternal.Width < t.Height / 10 && area.EnvelopeInternal.Height < t.Height / 10) return false;
                return crossing ? area.Intersects(g) : area.Covers(g);
            });
            return Filtered(hits, filter);
        }

        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2) => SelectWindow(pt1, pt2, null);
        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2, SelectionFilter filter) => new PromptSelectionResult(Inside(Box(pt1, pt2), false, filter));
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2) => SelectCrossingWindow(pt1, pt2, null);
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter) => new PromptSelectionResult(Inside(Box(pt1, pt2), true, filter));
        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon) => SelectCrossingPolygon(polygon, null);
        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon, SelectionFilter filter) => new PromptSelectionResult(Inside(PolygonOf(polygon), true, filter));
        public PromptSelectionResult SelectWindowPolygon(Point3dCollection polygon) => SelectWindowPolygon(polygon, null);
        public PromptSelectionResult SelectWindowPolygon(Point3dCollection polygon, SelectionFilter filter) => new PromptSelectionResult(Inside(PolygonOf(polygon), false, filter));

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);
        /// <summary>Picks (x,y), windows (W p1 p2), crossings (C p1 p2) or ALL, one a line, until an empty line.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            var ids = new List<ObjectId>();
            while (true)
            {
                string s = Ask(options.MessageForAdding);
                if (s == null || s.Trim() == "*cancel*") return new PromptSelectionResult(null, PromptStatus.Cancel);
                s = s.Trim();
                if (s == "") break;
                var parts = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string verb = parts[0].ToUpperInvariant();
                if (verb == "ALL") ids.AddRange(SelectAll(filter).Value?.GetObjectIds() ?? new ObjectId[0]);
                else if ((verb == "W" || verb == "C") && parts.Length == 3 && TryPoint(parts[1], out var a) && TryPoint(parts[2], out var b))
                    ids.AddRange(Inside(Box(a, b), verb == "C", filter));
                else if (TryPoint(s, out var p))
                {
                    var e = Pick(p);
                    if (e != null && (filter == null || filter.Accepts(e))) ids.Add(e.ObjectId);
                    else WriteMessage("\n0 found");
                }
                else WriteMessage("\nInvalid selection.");
                if (options.SingleOnly && ids.Count > 0) break;
            }
            return new PromptSelectionResult(ids);
        }

        /// <summary>The smallest closed area formed by the drawing's curves around the point, as a closed polyline.</summary>
        public DBObjectCollection TraceBoundary(Point3d seedPoint, bool detectIslands)
        {
            var result = new DBObjectCollection();
            var pt = Pieces.Factory.CreatePoint(new Coordinate(seedPoint.X, seedPoint.Y));
            var faces = Areas.Faces(Visible().Where(e => e is Curve || e is Region));
            var face = faces.Where(f => f.Contains(pt)).OrderBy(f => f.Area).FirstOrDefault();
            if (face == null) return result;
            result.Add(Ring((LineString)face.ExteriorRing));
            if (detectIslands) foreach (LineString hole in face.InteriorRings) result.Add(Ring(hole));
            return result;
        }

        static Polyline Ring(LineString ring)
        {
            var pl = new Polyline();
            var c = ring.Coordinates;
            for (int i = 0; i < c.Length - 1; i++) pl.AddVertexAt(i, new Point2d(c[i].X, c[i].Y), 0, 0, 0);
            pl.Closed = true;
            return pl;
        }

        /// <summary>Hands the next answer to the jig's sampler and update, as one move and click of the mouse would.</summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            var status = jig.RunSampler(prompts);
            if (prompts.Last == null) return new PromptResult(PromptStatus.Cancel);
            if (prompts.Last.Status == PromptStatus.OK && status != SamplerStatus.Cancel) jig.RunUpdate();
            return new PromptResult(status == SamplerStatus.Cancel ? PromptStatus.Cancel : prompts.Last.Status, prompts.Last.StringResult);
        }

        internal PromptPointResult AskPoint(JigPromptPointOptions o)
        {
            var p = new PromptPointOptions(o.Message) { AllowNone = (o.UserInputControls & UserInputControls.NullResponseAccepted) != 0 };
            foreach (var k in o.Keywords) p.Keywords.Add(k.GlobalName, k.LocalName, k.DisplayName);
            return GetPoint(p);
        }
    }

    public class CommandResult
    {
        public bool IsCompleted => true;
        public CommandResult GetAwaiter() => this;
        public void GetResult() { }
        public void OnCompleted(Action continuation) => continuation();
    }

    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }
    [Flags]
    public enum UserInputControls
    {
        GovernedByUCSDetect = 0, NullResponseAccepted = 8, DontEchoCancelForCtrlC = 4, DontUpdateLastPoint = 16,
        NoZeroResponseAccepted = 64, NoNegativeResponseAccepted = 128, Accept3dCoordinates = 256, AcceptMouseUpAsPoint = 512,
        AnyBlankTerminatesInput = 1024, InitialBlankTerminatesInput = 2048, AcceptOtherInputString = 4096, NoDwgLimitsChecking = 2,
        UseBasePointElevation = 32, GovernedByOrthoMode = 1
    }

    public class JigPromptPointOptions
    {
        public JigPromptPointOptions() { }
        public JigPromptPointOptions(string message) { Message = message; }
        public string Message { get; set; } = "";
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public UserInputControls UserInputControls { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public class JigPrompts
    {
        readonly Editor ed;
        internal PromptResult Last;
        internal JigPrompts(Editor e) { ed = e; }
        public PromptPointResult AcquirePoint(JigPromptPointOptions options) { var r = ed.AskPoint(options); Last = r; return r; }
        public PromptPointResult AcquirePoint(string message) => AcquirePoint(new JigPromptPointOptions(message));
    }

    public abstract class Jig
    {
        internal abstract SamplerStatus RunSampler(JigPrompts prompts);
        internal abstract void RunUpdate();
    }

    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        public Entity Entity { get; }
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        protected abstract bool Update();
        public Entity GetEntity() => Entity;
        internal override SamplerStatus RunSampler(JigPrompts prompts) => Sampler(prompts);
        internal override void RunUpdate() => Update();
    }
}
