// The host program's start: a WinForms message loop on an STA thread, commands and prompt answers
// read from standard input (stubs/README.md, ../shared/DESIGN.md).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;

namespace Host
{
    static class Program
    {
        static readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        static volatile bool endOfInput;
        static bool busy;

        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            // As in the host, an error in a palette's handler is reported and the session goes on.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, e) => Console.WriteLine("\n; error: " + e.Exception.GetType().Name + ": " + e.Exception.Message);
            var main = new Form { Text = "Host", ShowInTaskbar = false, WindowState = FormWindowState.Minimized };
            // The stub lets MainWindow's handle be assigned, here to this hidden, minimized form;
            // in AutoCAD that handle is read-only and is the application's own main window.
            Autodesk.AutoCAD.ApplicationServices.Application.MainWindow.Handle = main.Handle;
            var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CyroRio.dll"));
            CommandHost host;
            try { host = new CommandHost(args.Length > 0 ? args[0] : null, plugin); }
            catch (Exception ex) { Console.WriteLine("Cannot open the drawing: " + ex.Message); return 1; }

            new Thread(() =>
            {
                string l;
                while ((l = Console.In.ReadLine()) != null) lines.Add(l);
                endOfInput = true;
            }) { IsBackground = true }.Start();

            // Prompts wait for the next line while the windows keep working.
            InputQueue.ReadMore = () =>
            {
                bool was = busy;
                busy = true;
                try
                {
                    string l;
                    while (!lines.TryTake(out l, 20))
                    {
                        if (endOfInput && lines.Count == 0) return null;
                        Application.DoEvents();
                    }
                    Console.WriteLine(l);
                    return l;
                }
                finally { busy = was; }
            };

            Console.Write("Command: ");
            var timer = new System.Windows.Forms.Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                if (busy || Application.OpenForms.Cast<Form>().Any(f => f.Modal)) return;
                string cmd = null;
                if (InputQueue.Count > 0) cmd = InputQueue.Next();
                else if (lines.TryTake(out var l)) { cmd = l; Console.WriteLine(l); }
                else if (endOfInput) { timer.Stop(); Application.Exit(); return; }
                if (cmd == null) return;
                busy = true;
                try { host.Execute(cmd); }
                finally { busy = false; }
                if (host.Quit) { timer.Stop(); Application.Exit(); return; }
                Console.Write("\nCommand: ");
            };
            timer.Start();
            Application.Run();
            return 0;
        }
    }
}
