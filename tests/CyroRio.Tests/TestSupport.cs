using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyroRio.Tests
{
    /// <summary>
    /// A host session as the program runs it: the drawing (written from text), the plug-in's commands
    /// registered, and the prompts answered from the queue the test fills.
    /// </summary>
    public sealed class Session
    {
        public Host.CommandHost Host { get; }
        /// <summary>The texts of the message boxes shown, in order.</summary>
        public static readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();
        /// <summary>How the next message boxes are answered; when empty, with their first button.</summary>
        public static readonly System.Collections.Generic.Queue<DialogResult> Replies = new System.Collections.Generic.Queue<DialogResult>();
        static Timer boxes;

        public Session(string drawing = "")
        {
            Messages.Clear();
            Replies.Clear();
            if (boxes == null)
            {
                boxes = new Timer { Interval = 10 };
                boxes.Tick += (s, e) => AnswerMessageBoxes();
                boxes.Start();
            }
            InputQueue.Clear();
            InputQueue.ReadMore = null;
            Properties.Settings.Default.Reset();
            string path = Path.Combine(Path.GetTempPath(), "cyrorio-" + Guid.NewGuid().ToString("N") + ".dwg");
            File.WriteAllText(path, drawing);
            Host = new Host.CommandHost(path, typeof(MyCommands).Assembly);
        }

        public Database Db => Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;

        /// <summary>Runs a command with the prompts' answers queued.</summary>
        public void Run(string command, params string[] answers)
        {
            InputQueue.Enqueue(answers);
            Host.Execute(command);
        }

        /// <summary>The model space entities, as LIST prints them.</summary>
        public string[] List() => global::Host.CommandHost.List().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray();

        public T[] Entities<T>() where T : Entity
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(Db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                return ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToArray();
            }
        }

        /// <summary>Mono shows a message box as a form of its own; it is read and answered here.</summary>
        static void AnswerMessageBoxes()
        {
            foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
            {
                var text = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(box) as string;
                Messages.Add(text ?? box.Text);
                var buttons = (System.Windows.Forms.MessageBoxButtons)box.GetType().GetField("msgbox_buttons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
                box.DialogResult = Replies.Count > 0 ? Replies.Dequeue() : buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes : DialogResult.OK;
            }
        }

        /// <summary>Answers the next file dialog (Mono's own form) with a path, as typed into its name box and confirmed.</summary>
        public static void AnswerFileDialog(string path)
        {
            const System.Reflection.BindingFlags any = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var timer = new Timer { Interval = 10 };
            timer.Tick += (s, e) =>
            {
                var form = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm");
                if (form == null) return;
                timer.Stop();
                timer.Dispose();
                var dialog = (FileDialog)form.GetType().GetField("owner", any).GetValue(form);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", any).GetValue(dialog)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", any).GetValue(dialog)).PerformClick();
            };
            timer.Start();
        }

        /// <summary>Answers the next dialog of type T that opens: fill it, then close it with the result.</summary>
        public static void AnswerDialog<T>(Action<T> fill, DialogResult result = DialogResult.OK) where T : Form
        {
            var timer = new Timer { Interval = 10 };
            timer.Tick += (s, e) =>
            {
                var form = System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                timer.Stop();
                timer.Dispose();
                fill?.Invoke(form);
                form.DialogResult = result;
            };
            timer.Start();
        }
    }
}
