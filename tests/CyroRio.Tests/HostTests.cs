using System.Linq;
using Xunit;

namespace CyroRio.Tests
{
    public class HostTests
    {
        [Fact]
        public void HostRegistersThePluginAndRunsATypedCommand()
        {
            var s = new Session("LAYER name=Watercourse color=5\nLINE layer=Watercourse start=0,0,0 end=10,0,0\n");
            Assert.Contains("NCCDRAWTRENCH", s.Host.Commands.Keys);
            Assert.Equal("NCCDRAWPROJECTBOUNDARY", s.Host.Commands["NCCDRAWPROJECTBOUNDARY"].Name);
            s.Run("NCCDRAWCONTOURLABEL", "*cancel*");
            Assert.Single(s.List());
        }

        [Fact]
        public void LoadDataReadsTheShippedStandardWithItsFavoriteColumn()
        {
            new Session();
            var commands = new MyCommands();
            var standard = commands.tmpDS.Tables["standard"];
            Assert.True(standard.Columns.Contains("favorite"));
            Assert.Contains(standard.Rows.Cast<System.Data.DataRow>(), r => (string)r["Layer_DWG"] == "Major_Contour_Line");
        }
    }
}
