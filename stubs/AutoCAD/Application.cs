// Stand-in of the CAD host's application services: the application, its documents and system
// variables. The host program (stubs/Host) opens the documents and sets the variables.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentLock : IDisposable
    {
        /// <summary>
        /// Disposing does nothing here; in AutoCAD, disposing the lock returned by LockDocument
        /// releases the document lock.
        /// </summary>
        public void Dispose() { }
    }

    public class Document
    {
        public Document(Database db, string name)
        {
            Database = db;
            Name = name;
            Editor = new Editor(this);
        }
        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; set; }
        public Autodesk.AutoCAD.DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;
        public DocumentLock LockDocument() => new DocumentLock();
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public Document Document { get; }
        public DocumentCollectionEventArgs(Document d) { Document = d; }
    }
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollection : IEnumerable
    {
        readonly List<Document> docs = new List<Document>();
        Document active;
        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                active = value;
                if (value != null && !docs.Contains(value)) docs.Add(value);
                HostApplicationServices.WorkingDatabase = value?.Database;
                DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
            }
        }
        public int Count => docs.Count;
        public event DocumentCollectionEventHandler DocumentActivated;
        public IEnumerator GetEnumerator() => docs.GetEnumerator();
    }

    /// <summary>The application; `Core.Application` is the same.</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        internal static readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["ACADPREFIX"] = "", ["CLAYER"] = "0", ["LTSCALE"] = 1.0, ["CELTSCALE"] = 1.0
        };
        public static object GetSystemVariable(string name)
        {
            var db = DocumentManager.MdiActiveDocument?.Database;
            if (db != null)
                switch (name.ToUpperInvariant())
                {
                    case "LTSCALE": return db.Ltscale;
                    case "CELTSCALE": return db.Celtscale;
                    case "CLAYER": return ((LayerTableRecord)db.Clayer.GetObject(OpenMode.ForRead)).Name;
                }
            if (!Variables.TryGetValue(name, out var v)) throw new ArgumentException("unknown system variable " + name);
            return v;
        }
        public static void SetSystemVariable(string name, object value)
        {
            var db = DocumentManager.MdiActiveDocument?.Database;
            if (db != null)
                switch (name.ToUpperInvariant())
                {
                    case "LTSCALE": db.Ltscale = Convert.ToDouble(value); return;
                    case "CELTSCALE": db.Celtscale = Convert.ToDouble(value); return;
                    case "CLAYER":
                        var layers = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
                        db.Clayer = layers[value.ToString()];
                        return;
                }
            // Any other name is stored as given, with no check; AutoCAD throws for a system
            // variable name it does not know.
            Variables[name] = value;
        }
        /// <summary>The COM application object, here the host's stand-in (see Interop).</summary>
        public static object AcadApplication { get; set; } = new Autodesk.AutoCAD.Interop.AcadApplication();
        /// <summary>Where COM's SendCommand puts its text: the host's command line, run before the call
        /// returns, as the host's COM call is synchronous.</summary>
        public static Action<string> RunCommand { get; set; }
        /// <summary>The host's main window; the host sets its handle.</summary>
        public static Autodesk.AutoCAD.Windows.Window MainWindow { get; } = new Autodesk.AutoCAD.Windows.Window();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager;
        public static object GetSystemVariable(string name) => Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable(name, value);
        public static Autodesk.AutoCAD.Windows.Window MainWindow => Autodesk.AutoCAD.ApplicationServices.Application.MainWindow;
    }
}
