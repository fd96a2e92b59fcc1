// Plain stand-in of Microsoft.Office.Interop.Excel: only the members CyroRio's import calls. There is
// no Excel here; a workbook it opens is empty.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();
        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Open(string filename) => new Workbook();
    }

    public class Workbook
    {
        public Sheets Worksheets { get; } = new Sheets();
        public void Close(object saveChanges, object filename, object routeWorkbook) { }
    }

    public class Sheets
    {
        readonly List<Worksheet> sheets = new List<Worksheet> { new Worksheet() };
        /// <summary>Sheets are numbered from 1.</summary>
        public Worksheet this[int index] => sheets[index - 1];
    }

    public class Worksheet
    {
        public Range UsedRange { get; } = new Range();
        public Range Cells { get; } = new Range();
    }

    public class Range
    {
        public Range Rows => this;
        public int Count => 0;
        public object Value { get; set; }
        public Range this[int row, int column] => new Range();
    }
}
