// Plain stand-in of System.Data.OleDb, compiled into CyroRio.dll in place of the framework's (Mono
// has no OleDb). There is no Access database engine here: Open fails as it does on a machine
// without the provider, and the plug-in reads its standard from standard_ZAMINI.xml instead.
using System;
using System.Data;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        public string ConnectionString { get; set; } = "";
        public void Open() => throw new InvalidOperationException("The OLE DB provider in \"" + ConnectionString + "\" is not registered on the local machine.");
        public void Close() { }
        public void Dispose() { }
    }

    public sealed class OleDbCommand : IDisposable
    {
        public OleDbCommand(string cmdText) { CommandText = cmdText; }
        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }
        public void Dispose() { }
    }

    public sealed class OleDbDataAdapter : IDisposable
    {
        readonly OleDbCommand select;
        public OleDbDataAdapter(OleDbCommand selectCommand) { select = selectCommand; }
        /// <summary>Needs an open connection, which this machine never has.</summary>
        public int Fill(DataSet dataSet) { select.Connection.Open(); return 0; }
        public void Dispose() { }
    }
}
