// Stand-in of the CAD host's runtime types (Autodesk.AutoCAD.Runtime): command registration and errors.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags { Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, Session = 0x200000 }

    /// <summary>Marks a method the host registers as a command under GlobalName.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public CommandMethodAttribute(string globalName, CommandFlags flags) { GlobalName = globalName; Flags = flags; }
    }

    public enum ErrorStatus { OK = 0, KeyNotFound, InvalidInput, NotOpenForWrite, WasErased, NullObjectId, InvalidKey, DuplicateRecordName, NotApplicable, NoDatabase, FileNotFound }

    public class Exception : System.Exception
    {
        public ErrorStatus ErrorStatus { get; }
        public Exception(ErrorStatus status) : base(status.ToString()) { ErrorStatus = status; }
        public Exception(ErrorStatus status, string message) : base(message) { ErrorStatus = status; }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>The host's progress bar, here a line of text on standard output.</summary>
    public class ProgressMeter : IDisposable
    {
        int limit, done;
        public void SetLimit(int max) { limit = max; done = 0; }
        public void Start() => Start("");
        public void Start(string displayString) { System.Console.Write(displayString); }
        public void MeterProgress() { done++; if (limit > 0 && done == limit) System.Console.Write(" 100%"); }
        public void Stop() { }
        public void Dispose() { }
    }
}
