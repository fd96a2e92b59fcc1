/*
 * Drives the draw palette the way its toolbar, grids and menus do. Each test builds a Session,
 * some from a drawing given as text with one entity per line, and opens the palette with the
 * TELBEVEXDrawPalette command. It then reaches the palette's private controls and handlers by
 * reflection. Answers to the prompts a handler raises are queued in InputQueue before the handler
 * runs, so their order must match the order in which the handler asks for points, keywords and
 * text. Results are read back from the Session's entities, its layer table and its messages, and
 * from files in the Support folder, which some tests change and then restore.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using CyroRio.UI;
using Xunit;

namespace CyroRio.Tests
{
    /// <summary>The draw palette, driven through its own handlers as its buttons run them.</summary>
    public class DrawPaletteTests
    {
        /// <summary>
        /// Takes in private as well as public members, but instance members only, so static fields
        /// or handlers are not found through it.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// The Support folder next to the test assembly, where the palette finds the standard XML,
        /// the linetype file and the shape file that the tests check or temporarily replace.
        /// </summary>
        static readonly string Support = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Support");
        /// <summary>
        /// A closed 10 by 10 polyline: a pick at 5,5 falls inside it, so the hatch test expects the
        /// traced boundary to enclose an area of 100.
        /// </summary>
        const string Square = "LWPOLYLINE closed=1 vertices=\"0,0;10,0;10,10;0,10\"\n";

        /// <summary>
        /// Every open form that hosts a draw palette; counting them tells whether the command
        /// reused a form or made a new one.
        /// </summary>
        static Form[] PaletteForms() => Application.OpenForms.Cast<Form>().Where(f => f.Controls.OfType<MyDrawPalette>().Any()).ToArray();

        static MyDrawPalette Open(Session s)
        {
            // Disposes the palettes left by earlier tests, so that Single() below finds exactly
            // the one this command opens.
            foreach (var f in PaletteForms()) f.Dispose();
            s.Run("TELBEVEXDrawPalette");
            // Lets the new form finish showing before its controls are read.
            Application.DoEvents();
            return PaletteForms().Single().Controls.OfType<MyDrawPalette>().Single();
        }

        /// <summary>
        /// A wrong field name makes GetField return null, so the call fails with a
        /// NullReferenceException rather than a clear assertion.
        /// </summary>
        static T Get<T>(MyDrawPalette p, string field) => (T)typeof(MyDrawPalette).GetField(field, Any).GetValue(p);
        /// <summary>
        /// Matches the handler by its (object, args type) signature, taking the type from the given
        /// args, so a handler that takes DataGridViewCellMouseEventArgs is found. The palette
        /// itself is passed as sender, and anything the handler throws arrives wrapped in a
        /// TargetInvocationException.
        /// </summary>
        static void Call(MyDrawPalette p, string handler, EventArgs e = null) => typeof(MyDrawPalette).GetMethod(handler, Any, null, new[] { typeof(object), e?.GetType() ?? typeof(EventArgs) }, null).Invoke(p, new object[] { p, e ?? EventArgs.Empty });
        /// <summary>
        /// Grids are named dataGridView_ plus a suffix: featlist is the feature list and search
        /// holds the search results.
        /// </summary>
        static DataGridView Grid(MyDrawPalette p, string name = "featlist") => Get<DataGridView>(p, "dataGridView_" + name);
        /// <summary>
        /// Reads the English names of the rows the grid shows now, in display order, through the
        /// bound DataRowView, so any filter on the view is reflected.
        /// </summary>
        static string[] Shown(MyDrawPalette p, string grid = "featlist") => Grid(p, grid).Rows.Cast<DataGridViewRow>().Select(r => (string)((DataRowView)r.DataBoundItem)["English_Name"]).ToArray();
        /// <summary>
        /// A single left click at a column and row. Row -1 is the header row and column -1 is the
        /// row header; the tests use these to check that such clicks change nothing.
        /// </summary>
        static DataGridViewCellMouseEventArgs Cell(int col, int row) => new DataGridViewCellMouseEventArgs(col, row, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));

        static void Category(MyDrawPalette p, string english)
        {
            // Maps the English name to its class through the standard table; indexing [0] throws
            // when no row has that name.
            var cls = (string)p.dataSet_standard.Tables["standard"].Select("English_Name='" + english + "'")[0]["class"];
            var combo = Get<ToolStripComboBox>(p, "toolStripComboBox_category");
            // Picks the combo item whose CATEGORY equals that class; First throws if there is
            // none.
            combo.SelectedIndex = Enumerable.Range(0, combo.Items.Count).First(i => (string)((DataRowView)combo.Items[i])["CATEGORY"] == cls);
            // Lets the selection-change handling refilter the list before the grid is read.
            Application.DoEvents();
        }

        /// <summary>Checks the type button, shows the feature's category and selects its row.</summary>
        static void Choose(MyDrawPalette p, string type, string english)
        {
            // PerformClick runs the type button's own click handling, which narrows the list to
            // that feature type before the category is chosen.
            Get<ToolStripButton>(p, "toolStripButton_" + type).PerformClick();
            Category(p, english);
            // Throws if the feature is not in the filtered list, for example a line feature looked
            // up after the block button.
            var row = Grid(p).Rows.Cast<DataGridViewRow>().First(r => (string)((DataRowView)r.DataBoundItem)["English_Name"] == english);
            row.Selected = true;
            // Column 1 is used because clicks in column 0, the favourite star, toggle the
            // favourite.
            Grid(p).CurrentCell = row.Cells[1];
        }

        static void Press(MyDrawPalette p, string button, params string[] answers)
        {
            // Answers go in first because the handler asks for its input while it runs.
            InputQueue.Enqueue(answers);
            Call(p, "button_" + button + "_Click");
        }

        /// <summary>
        /// Throws when nothing is selected in the feature list.
        /// </summary>
        static string Selected(MyDrawPalette p) => (string)((DataRowView)Grid(p).SelectedRows[0].DataBoundItem)["English_Name"];
        static string Clayer(Session s) => ((LayerTableRecord)s.Db.Clayer.GetObject(OpenMode.ForRead)).Name;
        /// <summary>
        /// Returns null when the table has no such layer, so a missing layer can be told apart from
        /// a wrong one.
        /// </summary>
        static LayerTableRecord Layer(Session s, string name) => s.Db.LayerTableId.GetObject(OpenMode.ForRead) is LayerTable t && t.Has(name) ? (LayerTableRecord)t[name].GetObject(OpenMode.ForRead) : null;

        [Fact]
        public void CommandOpensThePaletteWithTheStandardAndReopensItAfterClosing()
        {
            // Deleting the shape file first shows that opening the palette puts it back into
            // Support.
            File.Delete(Path.Combine(Support, "ltypeshp.shx"));
            var s = new Session();
            var p = Open(s);
            Assert.True(File.Exists(Path.Combine(Support, "ltypeshp.shx")));
            Assert.Equal(8, Get<ToolStripComboBox>(p, "toolStripComboBox_category").Items.Count);
            // Before any category is chosen, the list shows the three station features.
            Assert.Equal(new[] { "Basic Station", "Main Station", "Auxiliary Station" }, Shown(p));
            // Running the command again while the palette is shown keeps a single palette form.
            s.Run("TELBEVEXDrawPalette");
            Assert.Single(PaletteForms());
            // Close only hides the form: it stays in OpenForms but is no longer visible.
            PaletteForms()[0].Close();
            Assert.False(PaletteForms()[0].Visible);
            // Once the form is hidden, the command opens a second form instead of showing the
            // hidden one.
            s.Run("TELBEVEXDrawPalette");
            Assert.Equal(2, PaletteForms().Length);
        }
        [Fact]
        public void TypeButtonsCategoryAndFavouritesFilterTheFeatures()
        {
            var p = Open(new Session());
            Category(p, "Rock");
            // Rock's class holds these seven features, listed in the standard's order.
            Assert.Equal(new[] { "Major Contour Line", "Minor Contour Line", "Spot Height", "Spot Text", "Trench", "Embankment", "Rock" }, Shown(p));
            // With the hatch type checked, Rock is the only feature of that class left.
            Get<ToolStripButton>(p, "toolStripButton_hatch").PerformClick();
            Assert.Equal(new[] { "Rock" }, Shown(p));
            // No feature of this class is a block, so the list is empty.
            Get<ToolStripButton>(p, "toolStripButton_block").PerformClick();
            Assert.Empty(Shown(p));
            // Marks two features as favourites directly in the standard table. The favourites
            // button then shows them regardless of category and type, in an order the test does
            // not rely on, so it sorts them.
            foreach (var name in new[] { "Tree", "Road" }) p.dataSet_standard.Tables["standard"].Select("English_Name='" + name + "'")[0]["favorite"] = 1;
            Get<ToolStripButton>(p, "toolStripButton_favorites").PerformClick();
            Assert.Equal(new[] { "Road", "Tree" }, Shown(p).OrderBy(n => n));
            Assert.True(Grid(p).Columns[3].Visible);
        }

        [Fact]
        public void ClickingAStarTogglesTheFavouriteAndSavesItInTheStandard()
        {
            // Clicking the star writes the standard XML back to disk, so the shipped bytes are
            // kept and restored in finally whatever the assertions do.
            string xml = Path.Combine(Support, "standard_ZAMINI.xml");
            byte[] shipped = File.ReadAllBytes(xml);
            // Reads Main Station's favourite value fresh from the file each time, as a string.
            Func<string> saved = () => { var ds = new DataSet(); ds.ReadXml(xml); return ds.Tables["standard"].Select("English_Name='Main Station'")[0]["favorite"].ToString(); };
            try
            {
                var p = Open(new Session());
                // Row 1 is Main Station in the order Basic, Main, Auxiliary. Clicks on column 1,
                // on the header row and on the row header must leave the saved value unchanged.
                Call(p, "dataGridView_featlist_CellMouseClick", Cell(1, 1));
                Call(p, "dataGridView_featlist_CellMouseClick", Cell(0, -1));
                Call(p, "dataGridView_featlist_CellMouseClick", Cell(-1, 1));
                Assert.Equal("0", saved());
                // Each click in column 0 flips the value between 0 and 1 and saves it at once: 0
                // becomes 1, then 1 becomes 0.
                Call(p, "dataGridView_featlist_CellMouseClick", Cell(0, 1));
                Assert.Equal("1", saved());
                Call(p, "dataGridView_featlist_CellMouseClick", Cell(0, 1));
                Assert.Equal("0", saved());
            }
            finally { File.WriteAllBytes(xml, shipped); }
        }

        [Fact]
        public void SearchFindsEitherNameAndGoesToTheFeatureOrDrawsIt()
        {
            var s = new Session();
            var p = Open(s);
            var box = Get<ToolStripTextBox>(p, "toolStripTextBox_filter");
            // Typing fills the search grid with matching names whatever their case, so "contour"
            // finds both contour lines.
            box.Text = "contour";
            Assert.Equal(new[] { "Major Contour Line", "Minor Contour Line" }, Shown(p, "search"));
            // The results row of the layout grows to 100 while results are shown and falls back to
            // 0 once one is chosen.
            Assert.Equal(100, Get<TableLayoutPanel>(p, "tableLayoutPanel2").RowStyles[3].Height);
            // Clicks on the search grid's header row choose nothing.
            Call(p, "dataGridView_search_CellMouseClick", Cell(0, -1));
            Call(p, "dataGridView_search_CellMouseDoubleClick", Cell(1, -1));
            // The search also matches the feature's Persian-script name; this text finds
            // Watercourse.
            box.Text = "آبراهه";
            // A single click on a result selects that feature in the feature list and clears both
            // the box and the results.
            Call(p, "dataGridView_search_CellMouseClick", Cell(0, 0));
            Assert.Equal("Watercourse", Selected(p));
            Assert.Equal("", box.Text);
            Assert.Equal(0, Get<TableLayoutPanel>(p, "tableLayoutPanel2").RowStyles[3].Height);
            box.Text = "Rail";
            // Answers for the drawing that a double-click starts: two points, an empty answer to
            // end the line, then No so that no second line is drawn.
            InputQueue.Enqueue("0,0", "10,0", "", "No");
            // A double-click both selects the feature and draws it on its layer.
            Call(p, "dataGridView_search_CellMouseDoubleClick", Cell(1, 0));
            Assert.Equal("Railway", Selected(p));
            Assert.Equal("Railway", s.Entities<Polyline>().Single().Layer);
        }

        [Fact]
        public void DrawLineTakesPointsWithUndoAndCloseOnTheFeatureLayer()
        {
            var s = new Session();
            var p = Open(s);
            Choose(p, "line", "Railway");
            // Draws two lines in one run. Three points and an empty answer end the first line, and
            // Yes starts the second. On the second line, U removes 40,5 and C closes it after
            // 30,10; No then stops drawing.
            Press(p, "draw", "0,0", "10,0", "10,10", "", "Yes", "20,0", "30,0", "40,5", "U", "30,10", "C", "No");
            var lines = s.Entities<Polyline>();
            Assert.Equal(2, lines.Length);
            Assert.All(lines, l => Assert.Equal("Railway", l.Layer));
            // The first line stays open and ends at its last picked point, 10,10.
            Assert.False(lines[0].Closed);
            Assert.Equal(new Point2d(10, 10), lines[0].GetPoint2dAt(lines[0].NumberOfVertices - 1));
            Assert.True(lines[1].Closed);
            // The undone point 40,5 is not among the second line's vertices.
            Assert.Equal(new[] { new Point2d(20, 0), new Point2d(30, 0), new Point2d(30, 10) }, Enumerable.Range(0, lines[1].NumberOfVertices).Select(lines[1].GetPoint2dAt));
            var layer = Layer(s, "Railway");
            // Drawing creates the feature layer with the standard's colour and linetype.
            Assert.Equal(8, layer.Color.ColorIndex);
            Assert.Equal("Telbevex_Rail", ((LinetypeTableRecord)layer.LinetypeObjectId.GetObject(OpenMode.ForRead)).Name);
            // The current layer goes back to 0 after drawing.
            Assert.Equal("0", Clayer(s));
        }

        [Fact]
        public void DrawBlockInsertsTheArchiveBlockAtTheMapScale()
        {
            var s = new Session();
            var p = Open(s);
            Choose(p, "block", "Tree");
            // At map scale 500 the block is inserted at scale 0.5, which matches 500 / 1000, just
            // as 2000 gives a linetype scale of 2.0 in the convert test.
            p.CurrentMapScale = 500;
            // Answers: an insertion point, then No so that no more blocks are placed.
            Press(p, "draw", "5,5", "No");
            var tree = s.Entities<BlockReference>().Single();
            // The block is brought in from the archive under its Telbevex_ name.
            Assert.Equal("Telbevex_TREE", tree.Name);
            Assert.Equal(new Point3d(5, 5, 0), tree.Position);
            Assert.Equal(0.5, tree.ScaleFactors.X);
            Assert.Equal("Tree", tree.Layer);
        }

        [Fact]
        public void DrawHatchFillsTheTracedBoundaryWithTheFeaturePattern()
        {
            var s = new Session(Square);
            var p = Open(s);
            Choose(p, "hatch", "Rock");
            // The pick at 5,5 lies inside Square, so the boundary traced around it is that 10 by
            // 10 square.
            Press(p, "draw", "5,5", "No");
            var hatch = s.Entities<Hatch>().Single();
            Assert.Equal(("EARTH", HatchPatternType.PreDefined), (hatch.PatternName, hatch.PatternType));
            // The pattern angle is 45 degrees, expressed in radians and compared to 9 decimal
            // places.
            Assert.Equal(Math.PI / 4, hatch.PatternAngle, 9);
            Assert.Equal(100, hatch.Area, 6);
            // Hatches go on the feature's layer with the _H suffix.
            Assert.Equal("Rock_H", hatch.Layer);
            // Square is still the only polyline, so the traced boundary is not left in the
            // drawing.
            Assert.Single(s.Entities<Polyline>());
        }

        [Fact]
        public void DrawTextSendsStyleAndKatebToTheCommandLine()
        {
            var s = new Session();
            var p = Open(s);
            Choose(p, "text", "Spot Text");
            // Answers: the insertion point, then the text, which stays exactly as typed.
            Press(p, "draw", "2,3", "12.50");
            var text = s.Entities<DBText>().Single();
            Assert.Equal("12.50", text.TextString);
            Assert.Equal(new Point3d(2, 3, 0), text.Position);
            Assert.Equal("NASKHEC.SHX", ((TextStyleTableRecord)text.TextStyleId.GetObject(OpenMode.ForRead)).FileName);
            // Texts go on the feature's layer with the _T suffix, and that layer is created with
            // the standard's colour 7.
            Assert.Equal("Spot_Text_T", text.Layer);
            Assert.Equal(7, Layer(s, "Spot_Text_T").Color.ColorIndex);
            // The host runs the commands SendCommand queues after the handler returns: the text layer must still be current then.
            Assert.Equal("Spot_Text_T", Clayer(s));
        }
        [Fact]
        public void ConvertMovesTheSelectionToTheFeatureLayerAndStandard()
        {
            // Puts a line with a colour override, a point, a solid hatch and a text on layer Old.
            // Each Choose followed by convert picks one of them and moves it onto the chosen
            // feature.
            var s = new Session("LAYER name=Old color=3\nLWPOLYLINE layer=Old color=3 vertices=\"0,0;10,0\"\nPOINT layer=Old at=20,20,0\n"
                + "HATCH layer=Old pattern=SOLID loops=\"30,30;40,30;40,40;30,40\"\nTEXT layer=Old at=50,50,0 height=2.5 text=\"A\"\n");
            var p = Open(s);
            // Map scale 2000 sets the converted line's linetype scale to 2.0.
            p.CurrentMapScale = 2000;
            Choose(p, "line", "Road");
            // A pick on the line at 5,0, then an empty answer to end the selection.
            Press(p, "convert", "5,0", "");
            var line = s.Entities<Polyline>().Single();
            // Colour index 256 means ByLayer, so the line's own colour is dropped; the lineweight
            // then comes from the Road layer.
            Assert.Equal(("Road", 256, 2.0), (line.Layer, line.ColorIndex, line.LinetypeScale));
            Assert.Equal(LineWeight.LineWeight040, Layer(s, "Road").LineWeight);
            Choose(p, "block", "Tree");
            // Converting the point at 20,20 to Tree inserts a Tree block there, and the point
            // itself is kept.
            Press(p, "convert", "20,20", "");
            Assert.Equal(new Point3d(20, 20, 0), s.Entities<BlockReference>().Single(b => b.Name == "Telbevex_TREE").Position);
            Assert.Single(s.Entities<DBPoint>());
            Choose(p, "hatch", "Pond");
            // The window from 29,29 to 41,41 takes in only the hatch; Pond gives it the LINE
            // pattern at scale 4.0 on Pond_H.
            Press(p, "convert", "W 29,29 41,41", "");
            var hatch = s.Entities<Hatch>().Single();
            Assert.Equal(("LINE", 4.0, "Pond_H"), (hatch.PatternName, hatch.PatternScale, hatch.Layer));
            Choose(p, "text", "Spot Text");
            // The window from 49,49 to 60,55 takes in only the text.
            Press(p, "convert", "W 49,49 60,55", "");
            Assert.Equal("Spot_Text_T", s.Entities<DBText>().Single().Layer);
            // The linetype file is removed for the next conversion and restored in finally.
            string lin = Path.Combine(Support, "TELBEVEX.lin");
            byte[] shipped = File.ReadAllBytes(lin);
            File.Delete(lin);
            try
            {
                // Without the linetype file, converting to Railway leaves the line on Road.
                Choose(p, "line", "Railway");
                Press(p, "convert", "5,0", "");
                Assert.Equal("Road", s.Entities<Polyline>().Single().Layer);
            }
            finally { File.WriteAllBytes(lin, shipped); }
        }

        [Fact]
        public void SpotHeightsFromAFileGetSignedLabelsAndABadLineLeavesThePaletteEnabled()
        {
            var s = new Session();
            var p = Open(s);
            string file = Path.Combine(Path.GetTempPath(), "draw-spots.txt");
            var item = new ToolStripItemClickedEventArgs(Get<ToolStripMenuItem>(p, "toolStripMenuItem_spotheightfromfile"));
            // Rows are name,x,y,height,code. Labels keep the sign, two integer digits and two
            // decimals: -5.2 gives -05.20, -26 gives -26.00, and 1234.567 keeps only its last two
            // integer digits and rounds to 34.57.
            File.WriteAllLines(file, new[] { "P1,10,20,-5.2,c", "P2,30,20,-26,c", "P3,50,20,1234.567,c" });
            // The Session answers the next file dialog with this path.
            Session.AnswerFileDialog(file);
            Call(p, "toolStripDropDownButton_spotheight_DropDownItemClicked", item);
            Assert.Equal(new[] { "-05.20", "-26.00", "34.57" }, s.Entities<DBText>().Select(t => t.TextString));
            // A non-numeric x makes the handler throw, which reaches the test wrapped by
            // reflection.
            File.WriteAllLines(file, new[] { "P4,x,20,5,c" });
            Session.AnswerFileDialog(file);
            Assert.Throws<TargetInvocationException>(() => Call(p, "toolStripDropDownButton_spotheight_DropDownItemClicked", item));
            // Even after the failure the palette's layout panel is enabled again.
            Assert.True(Get<TableLayoutPanel>(p, "tableLayoutPanel2").Enabled);
        }

        [Fact]
        public void ContourLabelAndSheetIndexLeaveOutAClosed3DPolyline()
        {
            // Two contours at elevations 100 and 105 and a closed 3D polyline at 95. The pick line
            // from 50,-2 to 50,2 crosses only the major contour, at y 0.
            var s = new Session("LWPOLYLINE layer=Major_Contour_Line elevation=100 vertices=\"0,0;100,0\"\nLWPOLYLINE layer=Minor_Contour_Line elevation=105 vertices=\"0,10;100,10\"\n"
                + "POLYLINE3D layer=Minor_Contour_Line closed=1 vertices=\"40,-5,95;60,-5,95;50,-8,95\"\n");
            var p = Open(s);
            InputQueue.Enqueue("50,-2", "50,2");
            Call(p, "toolStripButton_majorcontourlabel_Click");
            // That crossing gives a single label, 100.00, on the major contour's _T layer.
            Assert.Equal(("100.00", "Major_Contour_Line_T"), s.Entities<MText>().Select(t => (t.Contents, t.Layer)).Single());
            // A 1000 by 700 boundary with a closed 3D polyline on Sheet over its corner; an index
            // started from 500,0 numbers four sheets, A001 to A004.
            s = new Session("LWPOLYLINE layer=Boundary_Limit closed=1 vertices=\"0,0;1000,0;1000,700;0,700\"\nPOLYLINE3D layer=Sheet closed=1 vertices=\"900,650,0;1100,650,0;1100,750,0\"\n");
            p = Open(s);
            InputQueue.Enqueue("500,0");
            Call(p, "toolStripButton_index_Click");
            Assert.Equal(new[] { "A001", "A002", "A003", "A004" }, s.Entities<DBText>().Select(t => t.TextString));
        }

        [Fact]
        public void InfoNamesTheFeatureOfAPickedEntityByItsLayerWithoutTheSuffix()
        {
            var s = new Session("LAYER name=Spot_Text color=7\nLAYER name=Rock_H color=8\nLAYER name=Misc\nTEXT layer=Spot_Text at=0,0,0 height=2.5 text=\"34.57\"\n"
                + "HATCH layer=Rock_H pattern=EARTH loops=\"20,0;30,0;30,10;20,10\"\nLWPOLYLINE layer=Misc vertices=\"40,0;50,0\"\n");
            var p = Open(s);
            // The two windows pick the Spot_Text text and the Rock_H hatch. Each pick shows a
            // message naming the feature found from its layer, with the _H suffix dropped.
            Press(p, "info", "W -1,-1 15,4", "");
            Press(p, "info", "W 19,-1 31,11", "");
            // The Misc line matches no feature, and that result goes to the console rather than to
            // a message, so standard output is captured and restored in finally.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { Press(p, "info", "45,0", ""); }
            finally { Console.SetOut(console); }
            // Only the two recognised picks raised messages; their Persian-script contents are
            // checked below.
            Assert.Equal(2, Session.Messages.Count);
            Assert.Contains("متن", Session.Messages[0]);
            Assert.Contains("ارتفاع نقطه", Session.Messages[0]);
            Assert.Contains("صخره", Session.Messages[1]);
            Assert.Contains("عارضه شناسایی نشد", output.ToString());
        }

        [Fact]
        public void FindFromMapSelectsThePickedEntitysFeature()
        {
            var s = new Session("LAYER name=Watercourse color=5\nLWPOLYLINE layer=Watercourse vertices=\"0,0;10,0\"\n");
            var p = Open(s);
            // Favourites mode is turned on first, so the pick has to leave it for Watercourse to
            // show.
            Get<ToolStripButton>(p, "toolStripButton_favorites").PerformClick();
            // A pick on the Watercourse line, then an empty answer to end the selection.
            InputQueue.Enqueue("5,0", "");
            Call(p, "toolStripButton_searchfrommap_Click");
            Assert.False(Get<ToolStripButton>(p, "toolStripButton_favorites").Checked);
            Assert.Equal("Watercourse", Selected(p));
        }
        [Fact]
        public void ScaleMenuSetsAndSavesAPresetOrTheCustomScale()
        {
            var p = Open(new Session());
            // A preset sets the palette's scale, saves it in the settings and labels the dropdown
            // 1:500.
            Call(p, "toolStripDropDownButton_scale_DropDownItemClicked", new ToolStripItemClickedEventArgs(Get<ToolStripMenuItem>(p, "toolStripMenuItem_scale500")));
            Assert.Equal((500.0, 500.0, "1:500"), (p.CurrentMapScale, Properties.Settings.Default.CurrentMapScale, Get<ToolStripDropDownButton>(p, "toolStripDropDownButton_scale").Text));
            // The custom scale form is answered with 2500 when it is shown.
            Session.AnswerDialog<Forms.CustomScaleForm>(f => f.CustomScale = 2500);
            var custom = Get<ToolStripMenuItem>(p, "toolStripMenuItem_customscale");
            Call(p, "toolStripDropDownButton_scale_DropDownItemClicked", new ToolStripItemClickedEventArgs(custom));
            // The custom value is applied and saved the same way, and the custom item is checked.
            Assert.Equal((2500.0, 2500.0, "1:2500", true), (p.CurrentMapScale, Properties.Settings.Default.CurrentMapScale, Get<ToolStripDropDownButton>(p, "toolStripDropDownButton_scale").Text, custom.Checked));
            Assert.Equal(2, Session.Messages.Count);
        }
    }
}
