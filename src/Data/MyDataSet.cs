using System.Data;

namespace CyroRio.Data
{
    /// <summary>
    /// The standards data set. It starts with exactly one table of its own ("pglist"), so the
    /// first table an adapter fills into it lands at Tables[1].
    /// </summary>
    public class MyDataSet : DataSet
    {
        public MyDataSet()
        {
            DataSetName = "MyDataSet";
            DataTable pglist = new DataTable("pglist");
            pglist.Columns.Add("name", typeof(string));
            Tables.Add(pglist);
        }
    }
}
