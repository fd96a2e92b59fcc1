/*
 * Drives the station commands through Session with the StationManager dialog answered in code,
 * then checks the drawing as lines from the session's listing. Points builds the dialog's table,
 * and Enter fills the dialog and accepts it. Lines, Layer and Descendants read back entities,
 * layer settings and nested palette controls. Other tests type into the dialog's grid to cover
 * parsing and row checks. The scale tests set the saved map scale through CustomScaleForm, then
 * check that later insert scales and text heights follow it.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using CyroRio.Forms;
using CyroRio.UI;
using Xunit;

namespace CyroRio.Tests
{
    /// <summary>The station commands and StationManager, and the map scale (NCCCHANGESCALE, GlobalSettings, CustomScaleForm).</summary>
    public class StationTests
    {
        /// <summary>
        /// Takes values in groups of name, x, y, z; a count that is not a multiple of four indexes
        /// past the end, and no values give an empty list.
        /// </summary>
        static DataTable Points(params object[] v)
        {
            var t = new DataTable("pointsList");
            t.Columns.Add("name", typeof(string));
            foreach (var c in new[] { "x", "y", "z" }) t.Columns.Add(c, typeof(double));
            for (int i = 0; i < v.Length; i += 4) t.Rows.Add(v[i], v[i + 1], v[i + 2], v[i + 3]);
            return t;
        }

        /// <summary>Answers the next StationManager as a user does: the list goes into its grid, the box is set and OK pressed.</summary>
        static void Enter(bool table, params object[] v) => Session.AnswerDialog<StationManager>(f =>
        {
            f.PointsList = Points(v);
            f.checkBox_table.Checked = table;
            ((Button)f.AcceptButton).PerformClick();
        });

        /// <summary>
        /// The trailing space stops one kind from matching a longer kind name that starts with it;
        /// removing handle=… keeps expected lines free of database-assigned handles.
        /// </summary>
        static string[] Lines(Session s, string kind) => s.List().Where(l => l.StartsWith(kind + " ")).Select(l => System.Text.RegularExpressions.Regex.Replace(l, @" handle=\w+", "")).ToArray();

        /// <summary>The layer's colour and linetype, as "1 Continuous".</summary>
        static string Layer(Session s, string name)
        {
            // Looks up the layer record by name, then its linetype record, both opened for read in
            // one transaction.
            using (var tr = s.Db.TransactionManager.StartTransaction())
            {
                var layer = (LayerTableRecord)tr.GetObject(((LayerTable)tr.GetObject(s.Db.LayerTableId, OpenMode.ForRead))[name], OpenMode.ForRead);
                return layer.Color.ColorIndex + " " + ((LinetypeTableRecord)tr.GetObject(layer.LinetypeObjectId, OpenMode.ForRead)).Name;
            }
        }

        /// <summary>
        /// Depth-first, each control before its own children, so controls nested inside panels or
        /// tool strips are found too.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> Descendants(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(Descendants(k)));

        [Fact]
        public void BasicStationsAreDrawnWithTheirTextsAndTheCoordinateTable()
        {
            var s = new Session();
            Enter(true, "S1", 1000, 2000, 150.25, "S2", 1100, 2050, -3.5);
            // The coordinate answers the prompt for the table's top-left corner.
            s.Run("NCCDRAWBASICSTN", "900,1900");

            Assert.Equal(new[] {
                "INSERT layer=Basic_STATION name=Telbevex_Basic_STATION at=1000,2000,150.25 scale=1,1,1 rotation=0",
                "INSERT layer=Basic_STATION name=Telbevex_Basic_STATION at=1100,2050,-3.5 scale=1,1,1 rotation=0" }, Lines(s, "INSERT"));
            Assert.Equal("1 Continuous", Layer(s, "Basic_STATION"));

            var texts = Lines(s, "TEXT");
            // Height texts end left of the station (the negative one 3.09 further for its sign), names sit above it.
            Assert.Equal(new[] {
                "TEXT layer=Basic_STATION at=989.641264,1999.046667,150.25 height=2.5 rotation=0 style=Telbevex_ITALIC justify=BottomLeft text=\"150 . 250\"",
                "TEXT layer=Basic_STATION at=996.666667,2004.266667,150.25 height=2.5 rotation=0 style=Telbevex_ITALIC justify=BottomLeft text=S1",
                "TEXT layer=Basic_STATION at=1091.547454,2049.046667,-3.5 height=2.5 rotation=0 style=Telbevex_ITALIC justify=BottomLeft text=\"-3 . 500\"",
                "TEXT layer=Basic_STATION at=1096.666667,2054.266667,-3.5 height=2.5 rotation=0 style=Telbevex_ITALIC justify=BottomLeft text=S2" }, texts.Take(4));

            // The table: 330 wide, a header and two rows 32.5 high, columns at 65, 165 and 265.
            var lines = Lines(s, "LWPOLYLINE").Select(l => l.Substring(l.IndexOf("vertices="))).ToArray();
            // Substring(10, …) drops "vertices=", the character after it and the final character,
            // leaving "x,y;x,y".
            Assert.Equal(new[] { "900,1900;1230,1900", "900,1867.5;1230,1867.5", "900,1900;900,1802.5", "965,1900;965,1802.5",
                "1065,1900;1065,1802.5", "1165,1900;1165,1802.5", "1230,1900;1230,1802.5", "900,1835;1230,1835", "900,1802.5;1230,1802.5" },
                lines.Select(l => l.Substring(10, l.Length - 11)));
            var cells = texts.Skip(4).Select(t => t.Substring(t.IndexOf(" at=") + 4, t.IndexOf(" height") - t.IndexOf(" at=") - 4) + " " + t.Substring(t.IndexOf("text=") + 5)).ToArray();
            // Cells are centred: 932.5 = 900 + 65/2 and 1883.75 = 1900 - 32.5/2; coordinates are
            // written with three decimals.
            Assert.Equal(new[] { "932.5,1883.75,0 STATION", "1015,1883.75,0 EASTING", "1115,1883.75,0 NORTHING", "1197.5,1883.75,0 ELEVATION",
                "932.5,1851.25,0 S1", "1015,1851.25,0 1000.000", "1115,1851.25,0 2000.000", "1197.5,1851.25,0 150.250",
                "932.5,1818.75,0 S2", "1015,1818.75,0 1100.000", "1115,1818.75,0 2050.000", "1197.5,1818.75,0 -3.500" }, cells);
            // Table texts use layer 0, colour 7 and height 6.5, unlike the 2.5-high station texts.
            Assert.All(texts.Skip(4), t => Assert.Contains("layer=0 color=7", t));
            Assert.All(texts.Skip(4), t => Assert.Contains("height=6.5", t));
        }

        [Theory]
        [InlineData("NCCDRAWMAINSTN", "Main", 5)]
        [InlineData("NCCDRAWAUXILARYSTN", "Auxilary", 3)]
        public void MainAndAuxilaryStationsGoOnTheirOwnLayerWithoutATable(string command, string type, int color)
        {
            var s = new Session();
            Enter(true, "S1", 1000, 2000, 150.25);
            // No answer is passed: these commands draw no table, so they ask for no corner.
            s.Run(command);

            Assert.Equal(new[] { "INSERT layer=" + type + "_STATION name=Telbevex_" + type + "_STATION at=1000,2000,150.25 scale=1,1,1 rotation=0" }, Lines(s, "INSERT"));
            // Main stations use colour 5 and auxiliary ones colour 3.
            Assert.Equal(color + " Continuous", Layer(s, type + "_STATION"));
            Assert.Equal(new[] { "\"150 . 250\"", "S1" }, Lines(s, "TEXT").Select(t => t.Substring(t.IndexOf("text=") + 5)));
            Assert.All(Lines(s, "TEXT"), t => Assert.StartsWith("TEXT layer=" + type + "_STATION", t));
            Assert.Empty(Lines(s, "LWPOLYLINE"));
        }

        [Fact]
        public void CancelAnEmptyListOrACancelledCornerDrawNothingMore()
        {
            var s = new Session();
            // Cancel draws nothing even with a point listed, and OK on an empty list draws nothing
            // either.
            Session.AnswerDialog<StationManager>(f => f.PointsList = Points("S1", 1000, 2000, 150.25), DialogResult.Cancel);
            s.Run("NCCDRAWBASICSTN");
            Enter(true);
            s.Run("NCCDRAWMAINSTN");
            Assert.Empty(s.List());

            // Escape at the table's corner leaves the stations drawn without the table.
            Enter(true, "S1", 1000, 2000, 150.25);
            s.Run("NCCDRAWBASICSTN", "*cancel*");
            Assert.Single(Lines(s, "INSERT"));
            Assert.Empty(Lines(s, "LWPOLYLINE"));
        }

        [Fact]
        public void TheDialogReadsTypedCellsDropsBlankRowsAndHoldsAnIncompleteRow()
        {
            var s = new Session();
            StationManager dialog = null;
            DialogResult afterFirstOk = DialogResult.OK;
            Session.AnswerDialog<StationManager>(f =>
            {
                dialog = f;
                f.PointsList = Points("A", 1, 2, 3);
                // The extra bool column ends up False in both rows that are kept.
                f.PointsList.Columns.Add("found", typeof(bool));
                var grid = f.Controls.OfType<DataGridView>().Single();
                // The empty row is dropped; the next row has no y and "-3/5" as its height.
                grid.Rows.Add("", "", "", "");
                grid.Rows.Add("S2", "1100", "", "-3/5");
                ((Button)f.AcceptButton).PerformClick();
                // None here means the first OK was refused and the dialog stayed open.
                afterFirstOk = f.DialogResult;
                // Index 2 is still the S2 row, so the blank row was not removed; the comma in
                // "2050,5" is read as a decimal point, as the slash in "-3/5" is.
                grid.Rows[2].Cells["y"].Value = "2050,5";
                ((Button)f.AcceptButton).PerformClick();
            });
            s.Run("NCCDRAWAUXILARYSTN");

            Assert.Equal(DialogResult.None, afterFirstOk);
            // The single message names row 3, which is the S2 row counted from 1.
            Assert.Contains("ردیف 3", Assert.Single(Session.Messages));
            Assert.Equal(new[] { "A 1 2 3 False", "S2 1100 2050.5 -3.5 False" },
                dialog.PointsList.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray.Select(o => System.Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture)))));
            Assert.Contains("ایستگاههای کمکی", dialog.Text);
            Assert.Equal(2, Lines(s, "INSERT").Length);
        }

        [Fact]
        public void ChangeScaleSavesTheScaleForTheNextDrawingAndTheOpenPalette()
        {
            var s = new Session();
            var before = Application.OpenForms.Cast<Form>().ToList();
            s.Run("TELBEVEXDrawPalette");
            // The palette form is found as the one form the command newly opened, and disposing it
            // in finally keeps it out of later tests.
            var form = Application.OpenForms.Cast<Form>().Except(before).Single(f => f.Controls.OfType<MyDrawPalette>().Any());
            try
            {
                Session.AnswerDialog<CustomScaleForm>(f => f.CustomScale = 2000);
                s.Run("NCCCHANGESCALE");

                Assert.Equal(2000, Properties.Settings.Default.CurrentMapScale);
                Assert.Single(Session.Messages);
                var palette = form.Controls.OfType<MyDrawPalette>().Single();
                // The open palette's scale button now shows 1:2000.
                Assert.Equal("1:2000", Descendants(palette).OfType<ToolStrip>().SelectMany(t => t.Items.Find("toolStripDropDownButton_scale", true)).Single().Text);

                Enter(false, "S1", 1000, 2000, 150.25);
                s.Run("NCCDRAWMAINSTN");
                // At 1:2000, blocks are inserted at scale 2 and texts are 5 high, double the 2.5
                // used at the default 1000.
                Assert.Contains("scale=2,2,2", Lines(s, "INSERT").Single());
                Assert.All(Lines(s, "TEXT"), t => Assert.Contains("height=5 ", t));
            }
            finally { form.Dispose(); }
        }

        [Fact]
        public void ChangeScaleOffersOkOnlyForAPositiveNumber()
        {
            var s = new Session();
            var okEnabled = new System.Collections.Generic.List<bool>();
            DialogResult afterEnter = DialogResult.OK;
            Session.AnswerDialog<CustomScaleForm>(f =>
            {
                var box = f.Controls.OfType<TextBox>().Single();
                foreach (var text in new[] { "-5", "0", "abc", "2500" })
                {
                    box.Text = text;
                    // OK is enabled only for a positive number: "-5", "0" and "abc" leave it
                    // disabled.
                    okEnabled.Add(f.AcceptButton is Button b && b.Enabled);
                }
                box.Text = "0";
                ((Button)f.AcceptButton).PerformClick();
                afterEnter = f.DialogResult;
            }, DialogResult.Cancel);
            s.Run("NCCCHANGESCALE");

            Assert.Equal(new[] { false, false, false, true }, okEnabled);
            Assert.Equal(DialogResult.None, afterEnter);
            // After Cancel, the saved scale stays at 1000 and no message is shown.
            Assert.Equal(1000, Properties.Settings.Default.CurrentMapScale);
            Assert.Empty(Session.Messages);
        }
    }
}
