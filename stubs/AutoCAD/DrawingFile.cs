// The stand-in's drawing file: a plain text format, one record a line (stubs/README.md), read by
// OPEN and Database.ReadDwgFile, written by SAVEAS and printed by LIST.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public static class DrawingFile
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Read(Database db, string path)
        {
            if (!File.Exists(path)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.FileNotFound, path);
            BlockTableRecord target = db.ModelSpace;
            int n = 0;
            foreach (var raw in File.ReadAllLines(path))
            {
                n++;
                var line = raw.Trim();
                if (line == "" || line.StartsWith("#")) continue;
                try
                {
                    var (kind, f) = Parse(line);
                    switch (kind)
                    {
                        case "LAYER":
                            // A layer the drawing already has (such as 0) takes the record's settings.
                            var l = db.Layers.Has(f["name"]) ? (LayerTableRecord)db.Layers[f["name"]].Object : new LayerTableRecord { Name = f["name"] };
                            l.Color = Color.FromColorIndex(ColorMethod.ByAci, (short)Int(f, "color", 7));
                            l.IsOff = Int(f, "off", 0) != 0; l.IsFrozen = Int(f, "frozen", 0) != 0;
                            l.LineWeight = (LineWeight)Int(f, "lineweight", -3);
                            if (l.ObjectId.IsNull) db.Layers.Add(l);
                            var lt = f.TryGetValue("linetype", out var ltn) ? ltn : "Continuous";
                            if (!db.Linetypes.Has(lt)) db.Linetypes.Add(new LinetypeTableRecord { Name = lt });
                            l.LinetypeObjectId = db.Linetypes[lt];
                            break;
                        case "LTYPE":
                            if (!db.Linetypes.Has(f["name"])) db.Linetypes.Add(new LinetypeTableRecord { Name = f["name"], AsciiDescription = Str(f, "description", "") });
                            break;
                        case "STYLE":
                            if (!db.TextStyles.Has(f["name"])) db.TextStyles.Add(new TextStyleTableRecord { Name = f["name"], FileName = Str(f, "font", ""), TextSize = Dbl(f, "height", 0) });
                            break;
                        case "BLOCK":
                            var b = new BlockTableRecord { Name = f["name"], Origin = Pt(f, "base") };
                            db.Blocks.Add(b);
                            target = b;
                            break;
                        case "ENDBLOCK":
                            target = db.ModelSpace;
                            break;
                        default:
                            var e = Make(db, kind, f);
                            // The names resolve in the drawing being read, not in the working one.
                            var working = HostApplicationServices.WorkingDatabase;
                            HostApplicationServices.WorkingDatabase = db;
                            try { Look(db, e, f); } finally { HostApplicationServices.WorkingDatabase = working; }
                            target.AppendEntity(e);
                            break;
                    }
                }
                catch (System.Exception ex) when (!(ex is Autodesk.AutoCAD.Runtime.Exception))
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, path + ":" + n + ": " + ex.Message);
                }
            }
        }

        public static void Write(Database db, string path) => File.WriteAllText(path, Dump(db, false));

        /// <summary>The drawing in the file format; with handles, as LIST prints it.</summary>
        public static string Dump(Database db, bool handles)
        {
            var sb = new StringBuilder();
            foreach (LayerTableRecord l in db.Layers.Live())
                sb.AppendLine(Rec("LAYER", ("name", l.Name), ("color", l.Color.ColorIndex.ToString()), ("linetype", (l.LinetypeObjectId.Object as LinetypeTableRecord)?.Name ?? "Continuous"),
                    ("lineweight", ((int)l.LineWeight).ToString()), ("off", l.IsOff ? "1" : "0"), ("frozen", l.IsFrozen ? "1" : "0")));
            foreach (LinetypeTableRecord l in db.Linetypes.Live())
                if (!new[] { "ByBlock", "ByLayer", "Continuous" }.Contains(l.Name)) sb.AppendLine(Rec("LTYPE", ("name", l.Name), ("description", l.AsciiDescription)));
            foreach (TextStyleTableRecord s in db.TextStyles.Live())
                sb.AppendLine(Rec("STYLE", ("name", s.Name), ("font", s.FileName), ("height", D(s.TextSize))));
            foreach (BlockTableRecord b in db.Blocks.Live())
            {
                // Layout blocks are skipped, and only model space follows the blocks, so entities
                // in paper space are not saved, unlike a drawing saved by the host, which keeps
                // every layout's contents.
                if (b.IsLayout) continue;
                sb.AppendLine(Rec("BLOCK", ("name", b.Name), ("base", P(b.Origin))));
                foreach (var e in b.Live()) sb.AppendLine(Entity(e, handles));
                sb.AppendLine("ENDBLOCK");
            }
            foreach (var e in db.ModelSpace.Live()) sb.AppendLine(Entity(e, handles));
            return sb.ToString();
        }

        public static string Entity(Entity e, bool handle)
        {
            var f = new List<(string, string)>();
            if (handle) f.Add(("handle", e.Handle.ToString()));
            f.Add(("layer", e.Layer));
            if (e.ColorIndex != 256) f.Add(("color", e.ColorIndex.ToString()));
            if (!string.Equals(e.Linetype, "ByLayer", StringComparison.OrdinalIgnoreCase)) f.Add(("linetype", e.Linetype));
            if (e.LinetypeScale != 1) f.Add(("ltscale", D(e.LinetypeScale)));
            switch (e)
            {
                case Line l: return Rec("LINE", f, ("start", P(l.StartPoint)), ("end", P(l.EndPoint)));
                case Arc a: return Rec("ARC", f, ("center", P(a.Center)), ("radius", D(a.Radius)), ("start", D(a.StartAngle * 180 / Math.PI)), ("end", D(a.EndAngle * 180 / Math.PI)));
                case Circle c: return Rec("CIRCLE", f, ("center", P(c.Center)), ("radius", D(c.Radius)));
                case DBPoint p: return Rec("POINT", f, ("at", P(p.Position)));
                case Polyline p:
                    // Vertex start and end widths are not written and come back as zero when read,
                    // whereas the host keeps them in the drawing.
                    return Rec("LWPOLYLINE", f, ("closed", p.Closed ? "1" : "0"), ("elevation", D(p.Elevation)),
                        ("vertices", string.Join(";", Enumerable.Range(0, p.NumberOfVertices).Select(i => D(p.GetPoint2dAt(i).X) + "," + D(p.GetPoint2dAt(i).Y) + (p.GetBulgeAt(i) != 0 ? "," + D(p.GetBulgeAt(i)) : "")))));
                case Polyline2d p:
                    return Rec("POLYLINE2D", f, ("closed", p.Closed ? "1" : "0"), ("elevation", D(p.Elevation)), ("vertices", string.Join(";", p.Points.Select(v => D(v.X) + "," + D(v.Y)))));
                case Polyline3d p:
                    return Rec("POLYLINE3D", f, ("closed", p.Closed ? "1" : "0"), ("vertices", string.Join(";", p.Points.Select(P))));
                // Only the control points and the closed flag are stored, so degree, knots and
                // weights are not kept the way a drawing saved by the host keeps them.
                case Spline s:
                    return Rec("SPLINE", f, ("closed", s.Closed ? "1" : "0"), ("vertices", string.Join(";", s.Control.Select(P))));
                case DBText t:
                    return Rec("TEXT", f, ("at", P(t.IsDefaultAlignment ? t.Position : t.AlignmentPoint)), ("height", D(t.Height)), ("rotation", D(t.Rotation * 180 / Math.PI)),
                        ("style", t.TextStyleName), ("justify", t.Justify == AttachmentPoint.BaseLeft ? "Left" : t.Justify.ToString()), ("text", t.TextString));
                case MText m:
                    return Rec("MTEXT", f, ("at", P(m.Location)), ("height", D(m.TextHeight)), ("rotation", D(m.Rotation * 180 / Math.PI)), ("width", D(m.Width)),
                        ("attach", m.Attachment.ToString()), ("text", m.Contents));
                case BlockReference b:
                    return Rec("INSERT", f, ("name", b.Name), ("at", P(b.Position)), ("scale", D(b.ScaleFactors.X) + "," + D(b.ScaleFactors.Y) + "," + D(b.ScaleFactors.Z)), ("rotation", D(b.Rotation * 180 / Math.PI)));
                case Hatch h:
                    return Rec("HATCH", f, ("pattern", h.PatternName), ("scale", D(h.PatternScale)), ("angle", D(h.PatternAngle * 180 / Math.PI)), ("loops", Loops(h.Area_)), ("area", D(h.Area)));
                case Region r:
                    return Rec("REGION", f, ("loops", Loops(r.Area_)), ("area", D(r.Area)));
                // Any other entity type is written with the common fields only. Make rejects such
                // a record with InvalidInput, so these entities do not survive a save and reopen,
                // as they would in the host.
                default:
                    return Rec(e.GetType().Name.ToUpperInvariant(), f);
            }
        }

        static string Loops(NetTopologySuite.Geometries.Geometry g) =>
            string.Join("|", Areas.Polygons(g).SelectMany(p => new[] { p.ExteriorRing }.Concat(p.InteriorRings))
                .Select(r => string.Join(";", r.Coordinates.Take(r.Coordinates.Length - 1).Select(c => D(c.X) + "," + D(c.Y)))));

        static Entity Make(Database db, string kind, Dictionary<string, string> f)
        {
            switch (kind)
            {
                case "LINE": return new Line(Pt(f, "start"), Pt(f, "end"));
                case "CIRCLE": return new Circle(Pt(f, "center"), Vector3d.ZAxis, Dbl(f, "radius", 1));
                case "ARC": return new Arc(Pt(f, "center"), Dbl(f, "radius", 1), Dbl(f, "start", 0) * Math.PI / 180, Dbl(f, "end", 90) * Math.PI / 180);
                case "POINT": return new DBPoint(Pt(f, "at"));
                case "LWPOLYLINE":
                    var pl = new Polyline { Closed = Int(f, "closed", 0) != 0, Elevation = Dbl(f, "elevation", 0) };
                    foreach (var v in Verts(f))
                        pl.AddVertexAt(pl.NumberOfVertices, new Point2d(v[0], v[1]), v.Length > 2 ? v[2] : 0, 0, 0);
                    return pl;
                case "POLYLINE2D":
                    return new Polyline2d(Poly2dType.SimplePoly, new Point3dCollection(Verts(f).Select(v => new Point3d(v[0], v[1], 0)).ToArray()), Dbl(f, "elevation", 0), Int(f, "closed", 0) != 0, 0, 0, null);
                case "POLYLINE3D":
                    return new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(Verts(f).Select(v => new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0)).ToArray()), Int(f, "closed", 0) != 0);
                case "SPLINE":
                    return new Spline(Verts(f).Select(v => new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0)), Int(f, "closed", 0) != 0);
                case "TEXT":
                    var t = new DBText { TextString = Str(f, "text", ""), Height = Dbl(f, "height", 2.5), Rotation = Dbl(f, "rotation", 0) * Math.PI / 180 };
                    var j = Str(f, "justify", "Left");
                    if (j != "Left") { t.Justify = (AttachmentPoint)Enum.Parse(typeof(AttachmentPoint), j, true); t.AlignmentPoint = Pt(f, "at"); }
                    else t.Position = Pt(f, "at");
                    if (f.TryGetValue("style", out var st) && db.TextStyles.Has(st)) t.TextStyleId = db.TextStyles[st];
                    return t;
                case "MTEXT":
                    return new MText
                    {
                        Contents = Str(f, "text", ""), Location = Pt(f, "at"), TextHeight = Dbl(f, "height", 2.5), Rotation = Dbl(f, "rotation", 0) * Math.PI / 180,
                        Width = Dbl(f, "width", 0), Attachment = (AttachmentPoint)Enum.Parse(typeof(AttachmentPoint), Str(f, "attach", "TopLeft"), true)
                    };
                case "INSERT":
                    var name = f["name"];
                    if (!db.Blocks.Has(name)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "block " + name);
                    var s = Dbls(Str(f, "scale", "1,1,1"));
                    return new BlockReference(Pt(f, "at"), db.Blocks[name]) { Rotation = Dbl(f, "rotation", 0) * Math.PI / 180, ScaleFactors = new Scale3d(s[0], s.Length > 1 ? s[1] : s[0], s.Length > 2 ? s[2] : s[0]) };
                case "HATCH":
                    var h = new Hatch { PatternScale = Dbl(f, "scale", 1), PatternAngle = Dbl(f, "angle", 0) * Math.PI / 180, Area_ = Area(Str(f, "loops", "")) };
                    h.SetHatchPattern(HatchPatternType.PreDefined, Str(f, "pattern", "SOLID"));
                    return h;
                case "REGION":
                    return new Region { Area_ = Area(Str(f, "loops", "")) };
                default:
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "unknown record " + kind);
            }
        }

        static NetTopologySuite.Geometries.Geometry Area(string loops)
        {
            NetTopologySuite.Geometries.Geometry g = Areas.Empty;
            foreach (var loop in loops.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var c = loop.Split(';').Select(Dbls).Select(v => new NetTopologySuite.Geometries.Coordinate(v[0], v[1])).ToList();
                c.Add(c[0]);
                var poly = Pieces.Factory.CreatePolygon(c.ToArray());
                g = g.IsEmpty ? poly : g.SymmetricDifference(poly);
            }
            return g;
        }

        static void Look(Database db, Entity e, Dictionary<string, string> f)
        {
            var layer = Str(f, "layer", "0");
            if (!db.Layers.Has(layer)) db.Layers.Add(new LayerTableRecord { Name = layer, LinetypeObjectId = db.Linetypes["Continuous"] });
            e.Layer = layer;
            var lt = Str(f, "linetype", "ByLayer");
            if (!db.Linetypes.Has(lt)) db.Linetypes.Add(new LinetypeTableRecord { Name = lt });
            e.Linetype = lt;
            e.ColorIndex = Int(f, "color", 256);
            e.LinetypeScale = Dbl(f, "ltscale", 1);
        }

        static (string, Dictionary<string, string>) Parse(string line)
        {
            var f = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int i = 0;
            string Word()
            {
                while (i < line.Length && line[i] == ' ') i++;
                var sb = new StringBuilder();
                while (i < line.Length && line[i] != ' ' && line[i] != '=') sb.Append(line[i++]);
                return sb.ToString();
            }
            string kind = Word().ToUpperInvariant();
            while (i < line.Length)
            {
                string key = Word();
                if (key == "") break;
                if (i >= line.Length || line[i] != '=') { f[key] = ""; continue; }
                i++;
                var sb = new StringBuilder();
                if (i < line.Length && line[i] == '"')
                {
                    i++;
                    while (i < line.Length && line[i] != '"') { if (line[i] == '\\' && i + 1 < line.Length) i++; sb.Append(line[i++]); }
                    i++;
                }
                else while (i < line.Length && line[i] != ' ') sb.Append(line[i++]);
                f[key] = sb.ToString();
            }
            return (kind, f);
        }

        static string Rec(string kind, params (string, string)[] fields) => Rec(kind, new List<(string, string)>(), fields);
        static string Rec(string kind, List<(string, string)> common, params (string, string)[] fields)
        {
            var sb = new StringBuilder(kind);
            foreach (var (k, v) in common.Concat(fields))
            {
                var val = v ?? "";
                if (val == "" || val.Contains(' ') || val.Contains('"') || val.Contains(';')) val = "\"" + val.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                sb.Append(' ').Append(k).Append('=').Append(val);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Every number is rounded to six decimals on write, so coordinates lose precision that a
        /// host drawing keeps; 1.23456789 is written as 1.234568.
        /// </summary>
        static string D(double d) => Math.Round(d, 6).ToString("0.######", Inv);
        static string P(Point3d p) => D(p.X) + "," + D(p.Y) + "," + D(p.Z);
        static string Str(Dictionary<string, string> f, string k, string def) => f.TryGetValue(k, out var v) ? v : def;
        static double Dbl(Dictionary<string, string> f, string k, double def) => f.TryGetValue(k, out var v) ? double.Parse(v, Inv) : def;
        static int Int(Dictionary<string, string> f, string k, int def) => f.TryGetValue(k, out var v) ? int.Parse(v, Inv) : def;
        static double[] Dbls(string s) => s.Split(',').Select(x => double.Parse(x.Trim(), Inv)).ToArray();
        static Point3d Pt(Dictionary<string, string> f, string k) { var v = Dbls(Str(f, k, "0,0,0")); return new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0); }
        static IEnumerable<double[]> Verts(Dictionary<string, string> f) => Str(f, "vertices", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(Dbls);
    }
}
