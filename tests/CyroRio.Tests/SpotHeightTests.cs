/*
 * Runs the spot-height commands in a Session built from a text listing of layers and entities,
 * then checks the texts they draw, layer by layer. Import reads a coordinate file picked through
 * the answered file dialog and form. Convert labels points already in the drawing. Both thinning
 * commands move overlapping labels to Spot_Text_off.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using CyroRio.Forms;
using Xunit;

namespace CyroRio.Tests
{
    public class SpotHeightTests
    {
        const string Points = "LAYER name=Spot_Height color=1\nLAYER name=Other color=2\n"
            + "POINT layer=Spot_Height at=10,10,1234.567\nPOINT layer=Spot_Height at=30,10,-5.2\nPOINT layer=Other at=50,10,7\n";

        // Three labels as NCCCONVERTHEIGHTPOINTS places them (1.5 high, 6 wide): the first two overlap, the third is apart.
        const string Labels = "LAYER name=Spot_Text color=7\n"
            + "TEXT layer=Spot_Text at=6.785714,9.428576,0 height=1.5 justify=BottomLeft text=34.57\n"
            + "TEXT layer=Spot_Text at=7.785714,9.928576,0 height=1.5 justify=BottomLeft text=35.00\n"
            + "TEXT layer=Spot_Text at=46.785714,9.428576,0 height=1.5 justify=BottomLeft text=07.00\n";

        /// <summary>
        /// Keeps the session's texts on one layer in the order the session returns them, so tests
        /// can index them.
        /// </summary>
        static DBText[] On(Session s, string layer) => s.Entities<DBText>().Where(t => t.Layer == layer).ToArray();

        [Fact]
        public void ImportDrawsAPointAndThreeLabelsForEachLineWithEnoughFields()
        {
            string file = Path.Combine(Path.GetTempPath(), "hB-spots.txt");
            // Comma, space and tab all separate fields; P4 has only a name and one coordinate, so
            // it gets no point and no labels.
            File.WriteAllLines(file, new[] { "P1,10,20,1234.567", "P2 30 20 -5.2", "P3\t50\t20\t7", "P4,70", "P5,90,20,12.5" });
            var s = new Session();
            Session.AnswerFileDialog(file);
            Session.AnswerDialog<ImportHeightPoints>(form => form.AcceptButton.PerformClick());
            s.Run("NCCIMPORTHEIGHTPOINTS");

            Assert.Equal(new[] { "1234.567", "-5.2", "7", "12.5" }, s.Entities<DBPoint>().Where(p => p.Layer == "Spot_Height").Select(p => p.Position.Z.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            var heights = On(s, "Spot_Text");
            // Heights keep two integer digits and two decimals: 1234.567 becomes 34.57, -5.2
            // becomes -05.20 and 7 becomes 07.00.
            Assert.Equal(new[] { "34.57", "-05.20", "07.00", "12.50" }, heights.Select(t => t.TextString));
            // For P1 at x=10: 10 - 2.14285714×1.5 = 6.785714, the same X as the first text in
            // Labels.
            Assert.Equal(10 - 2.14285714 * 1.5, heights[0].Position.X, 6);
            Assert.Equal(20 - 0.38094953 * 1.5, heights[0].Position.Y, 6);
            // The label of a negative height starts a further 1.856463154 to the left.
            Assert.Equal(30 - 2.14285714 * 1.5 - 1.856463154, heights[1].Position.X, 6);
            var codes = On(s, "Spot_Code");
            Assert.Equal(new[] { "P1", "P2", "P3", "P5" }, codes.Select(t => t.TextString));
            // Numbers are zero-based line indexes, so P5 keeps 4 after the skipped P4.
            Assert.Equal(new[] { "0", "1", "2", "4" }, On(s, "Spot_Number").Select(t => t.TextString));
            Assert.Equal(AttachmentPoint.BottomCenter, codes[0].Justify);
            // The code text is centred 1.5 above the point: 20 + 1.5 = 21.5.
            Assert.Equal(21.5, codes[0].AlignmentPoint.Y, 6);
        }

        [Fact]
        public void ConvertLabelsEveryPointOnSpotHeight()
        {
            var s = new Session(Points);
            s.Run("NCCCONVERTHEIGHTPOINTS");
            var labels = On(s, "Spot_Text");
            // Only the two Spot_Height points are labelled; the point on Other is ignored.
            Assert.Equal(new[] { "34.57", "-05.20" }, labels.Select(t => t.TextString));
            Assert.Equal(10 - 2.14285714 * 1.5, labels[0].Position.X, 6);
            Assert.Equal(30 - 2.14285714 * 1.5 - 1.856463154, labels[1].Position.X, 6);
            // 10 - 0.38094953×1.5 = 9.428576, the same Y as the texts in Labels.
            Assert.Equal(10 - 0.38094953 * 1.5, labels[1].Position.Y, 6);
        }

        [Fact]
        public void ConvertWithoutTheSpotHeightLayerWarnsAndDrawsNothing()
        {
            var s = new Session("LAYER name=Other color=2\nPOINT layer=Other at=50,10,7\n");
            s.Run("NCCCONVERTHEIGHTPOINTS");
            Assert.Empty(s.Entities<DBText>());
            Assert.Contains(Session.Messages, m => m.Contains("Spot_Height"));
        }

        [Theory]
        [InlineData("NCCDECREASEHEIGHTPOINTS")]
        [InlineData("NCCDECREASEHEIGHTPOINTS2")]
        public void ThinningWithTheDefaultDensityMovesOneOfTwoOverlappingLabels(string command)
        {
            var s = new Session(Labels);
            // An empty answer at the density prompt takes the default.
            s.Run(command, "");
            var off = On(s, "Spot_Text_off");
            Assert.Single(off);
            // Either text of the overlapping pair may be the one moved, so both are accepted; the
            // separate third label stays put.
            Assert.Contains(off[0].TextString, new[] { "34.57", "35.00" });
            Assert.Contains("07.00", On(s, "Spot_Text").Select(t => t.TextString));
        }

        [Fact]
        public void ThinningEndsOnEscapeAtTheDensityPrompt()
        {
            var s = new Session(Labels);
            // Escape at the density prompt ends the command before any label moves.
            s.Run("NCCDECREASEHEIGHTPOINTS2", "*cancel*");
            Assert.Empty(On(s, "Spot_Text_off"));
        }
    }
}
