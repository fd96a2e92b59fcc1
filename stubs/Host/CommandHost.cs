// The host program's stand-in: opens drawings, loads CyroRio.dll, registers its [CommandMethod]s
// and runs typed commands, with its own OPEN, SAVEAS, LIST, QUIT, -STYLE and KATEB.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Host
{
    public class CommandHost
    {
        readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<Document, Dictionary<Type, object>> instances = new Dictionary<Document, Dictionary<Type, object>>();
        public bool Quit { get; private set; }
        public IReadOnlyDictionary<string, MethodInfo> Commands => commands;

        /// <summary>Sets the system variables, opens the drawing (or an empty one) and registers the plug-in's commands.</summary>
        public CommandHost(string drawing, Assembly plugin)
        {
            string support = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Support") + Path.DirectorySeparatorChar;
            Application.SetSystemVariable("ACADPREFIX", support);
            Application.RunCommand = text =>
            {
                int rest = InputQueue.Count;
                InputQueue.Push(text.TrimEnd('\n').Split('\n'));
                while (InputQueue.Count > rest) Execute(InputQueue.Next());
            };
            Open(drawing);
            Register(plugin);
        }

        void Register(Assembly plugin)
        {
            foreach (var type in plugin.GetTypes())
                foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
                    foreach (CommandMethodAttribute a in m.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                    {
                        if (commands.TryGetValue(a.GlobalName, out var kept))
                            Console.WriteLine("Duplicate command " + a.GlobalName + ": kept " + kept.DeclaringType.Name + "." + kept.Name + ", ignored " + type.Name + "." + m.Name);
                        else commands[a.GlobalName] = m;
                    }
        }

        /// <summary>Opens a drawing file as the active document, or an empty drawing when path is null.</summary>
        public Document Open(string path)
        {
            var db = new Database(true, false);
            if (path != null) db.ReadDwgFile(path, FileShare.Read, true, "");
            var doc = new Document(db, path == null ? "Drawing1.dwg" : Path.GetFileName(path));
            Application.DocumentManager.MdiActiveDocument = doc;
            return doc;
        }

        static Document Doc => Application.DocumentManager.MdiActiveDocument;

        /// <summary>Runs one command line: a name, optionally followed by the argument of OPEN or SAVEAS.</summary>
        public void Execute(string line)
        {
            line = line.Trim();
            if (line == "") return;
            int sp = line.IndexOf(' ');
            string name = sp < 0 ? line : line.Substring(0, sp);
            string arg = sp < 0 ? null : line.Substring(sp + 1).Trim();
            try
            {
                switch (name.ToUpperInvariant())
                {
                    case "QUIT": Quit = true; return;
                    case "OPEN": Open(arg ?? InputQueue.Next()); return;
                    case "SAVEAS": Doc.Database.SaveAs(arg ?? InputQueue.Next(), DwgVersion.Current); return;
                    case "LIST": Console.Write(List()); return;
                    case "-STYLE": Style(); return;
                    case "KATEB": Kateb(); return;
                }
                if (!commands.TryGetValue(name, out var m)) { Console.WriteLine("Unknown command \"" + name.ToUpperInvariant() + "\"."); return; }
                object target = null;
                if (!m.IsStatic)
                {
                    if (!instances.TryGetValue(Doc, out var perDoc)) instances[Doc] = perDoc = new Dictionary<Type, object>();
                    if (!perDoc.TryGetValue(m.DeclaringType, out target)) perDoc[m.DeclaringType] = target = Activator.CreateInstance(m.DeclaringType);
                }
                m.Invoke(target, null);
            }
            catch (System.Exception ex)
            {
                var e = ex is TargetInvocationException t ? t.InnerException : ex;
                Console.WriteLine("\n; error: " + e.GetType().Name + ": " + e.Message);
            }
        }

        /// <summary>Every entity of model space, one line each, with its handle.</summary>
        public static string List()
        {
            var ms = (BlockTableRecord)((BlockTable)Doc.Database.BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead);
            var sb = new System.Text.StringBuilder();
            foreach (ObjectId id in ms) sb.AppendLine(DrawingFile.Entity((Entity)id.GetObject(OpenMode.ForRead), true));
            return sb.ToString();
        }

        /// <summary>The host's -STYLE: name, font file, height, width factor, obliquing angle, backwards,
        /// upside-down; the style is created (or changed) and made current.</summary>
        static void Style()
        {
            var ed = Doc.Editor;
            var name = ed.GetString("\nEnter name of text style:");
            if (name.Status != PromptStatus.OK) return;
            var font = ed.GetString("\nSpecify full font name or font filename (TTF or SHX):");
            if (font.Status == PromptStatus.Cancel) return;
            var height = ed.GetDouble(new PromptDoubleOptions("\nSpecify height of text") { UseDefaultValue = true, DefaultValue = 0, AllowNegative = false });
            var width = ed.GetDouble(new PromptDoubleOptions("\nSpecify width factor") { UseDefaultValue = true, DefaultValue = 1, AllowNegative = false, AllowZero = false });
            var oblique = ed.GetDouble(new PromptDoubleOptions("\nSpecify obliquing angle") { UseDefaultValue = true, DefaultValue = 0 });
            // Both answers are read and then dropped, so the style's backwards and upside-down
            // flags are never set here; AutoCAD's -STYLE applies a Yes answer to the style record.
            ed.GetKeywords("\nDisplay text backwards?", "Yes", "No");
            ed.GetKeywords("\nDisplay text upside-down?", "Yes", "No");
            var db = Doc.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var table = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForWrite);
                var rec = table.Has(name.StringResult) ? (TextStyleTableRecord)tr.GetObject(table[name.StringResult], OpenMode.ForWrite) : new TextStyleTableRecord { Name = name.StringResult };
                if (font.StringResult != "") rec.FileName = font.StringResult;
                rec.TextSize = height.Status == PromptStatus.OK ? height.Value : 0;
                rec.XScale = width.Status == PromptStatus.OK ? width.Value : 1;
                rec.ObliquingAngle = oblique.Status == PromptStatus.OK ? oblique.Value * Math.PI / 180 : 0;
                if (rec.ObjectId.IsNull) { table.Add(rec); tr.AddNewlyCreatedDBObject(rec, true); }
                db.Textstyle = rec.ObjectId;
                tr.Commit();
            }
            ed.WriteMessage("\n" + name.StringResult + " is now the current text style.");
        }

        /// <summary>The host's stand-in of the KATEB text command: an insertion point and a text, drawn
        /// as a DBText on the current layer in the current style (its height, or 2.5 when it has none).</summary>
        static void Kateb()
        {
            var ed = Doc.Editor;
            var at = ed.GetPoint("\nSpecify start point of text:");
            if (at.Status != PromptStatus.OK) return;
            var text = ed.GetString(new PromptStringOptions("\nEnter text:") { AllowSpaces = true });
            if (text.Status != PromptStatus.OK) return;
            var db = Doc.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var style = (TextStyleTableRecord)tr.GetObject(db.Textstyle, OpenMode.ForRead);
                var t = new DBText { Position = at.Value, TextString = text.StringResult, TextStyleId = db.Textstyle, Height = style.TextSize > 0 ? style.TextSize : 2.5 };
                t.SetDatabaseDefaults(db);
                var ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                ms.AppendEntity(t);
                tr.AddNewlyCreatedDBObject(t, true);
                tr.Commit();
            }
        }
    }
}
