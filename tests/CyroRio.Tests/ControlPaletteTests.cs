/*
 * Exercises the control palette through its own controls. Its private fields are fetched by name
 * so their buttons and menu items can be clicked, and the grid's private mouse handlers are
 * invoked with made-up click arguments. Each test builds a drawing from text with Session, opens a
 * fresh palette and runs a start-menu leaf. It then reads flag ids and layers from the grid's
 * bound DataRowViews and checks the drawing itself through layer colours, selection, the view or
 * LIST. Dialogs and questions are answered before the click that shows them, through
 * Session.AnswerDialog, AnswerFileDialog and Replies.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using CyroRio.Forms;
using CyroRio.UI;
using Xunit;

namespace CyroRio.Tests
{
    public class ControlPaletteTests
    {
        // Building's colour is 6 and Pond's 5 in the standard; Road is 1, so only the line's own colour is wrong.
        const string Drawing = "LAYER name=Building color=1\nLAYER name=Pond color=1\nLAYER name=Road color=1\n" +
                               "LINE layer=Building start=0,0,0 end=10,0,0\nLINE layer=Road color=3 start=0,10,0 end=20,10,0\n";
        /// <summary>
        /// Covers public and private instance members, so the helpers reach designer fields and
        /// handlers alike; static members are not found.
        /// </summary>
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        static MyControlPalette Open(Session s)
        {
            // The forms already open before the command are remembered, so the palette's form can
            // be told apart as the one new visible form; Single fails if the command shows none or
            // several.
            var before = Application.OpenForms.Cast<Form>().ToList();
            s.Run("TELBEVEXControlPalette");
            return Application.OpenForms.Cast<Form>().Except(before).Single(f => f.Visible).Controls.OfType<MyControlPalette>().Single();
        }
        /// <summary>
        /// GetField returns null for a wrong name, so a misspelt field fails here with a
        /// NullReferenceException.
        /// </summary>
        static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);
        static void Call(MyControlPalette p, string name, params object[] args) => typeof(MyControlPalette).GetMethod(name, Any).Invoke(p, args);
        static DataGridView Grid(MyControlPalette p) => Get<DataGridView>(p, "dataGridView_featlist");
        /// <summary>
        /// The grid is bound, so each row's DataBoundItem is the DataRowView holding the flag
        /// columns.
        /// </summary>
        static DataRowView Row(MyControlPalette p, int i) => (DataRowView)Grid(p).Rows[i].DataBoundItem;
        /// <summary>
        /// Reads only the rows the grid shows, so rows hidden by the filter or by Ignore are not
        /// counted.
        /// </summary>
        static int[] Flags(MyControlPalette p) => Grid(p).Rows.Cast<DataGridViewRow>().Select(r => (int)((DataRowView)r.DataBoundItem)["flagtypeid"]).ToArray();
        /// <summary>
        /// Index 0 is the leaf that flags the layer colours (Building and Pond here); index 1 is
        /// the leaf that flags the Road line.
        /// </summary>
        static void Leaf(MyControlPalette p, int index) => Get<ToolStripSplitButton>(p, "toolStripSplitButton_start").DropDownItems[index].PerformClick();
        /// <summary>
        /// Column 0 is the zoom column and column 1 the wand column; the event reports a single
        /// left click at 0,0.
        /// </summary>
        static void Cell(MyControlPalette p, string handler, int column, int row) =>
            Call(p, handler, Grid(p), new DataGridViewCellMouseEventArgs(column, row, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
        /// <summary>The wand column's menu item, chosen on the given row.</summary>
        static void Menu(MyControlPalette p, int row, string item)
        {
            // Clicking the wand cell sets up contextMenuStrip1 for that row; the menu is closed
            // straight away, so that only the item click remains.
            Cell(p, "dataGridView_featlist_CellMouseClick", 1, row);
            Get<ContextMenuStrip>(p, "contextMenuStrip1").Close();
            Get<ToolStripMenuItem>(p, item).PerformClick();
        }
        static short LayerColor(Session s, string name) => ((LayerTableRecord)((LayerTable)s.Db.LayerTableId.GetObject(OpenMode.ForRead))[name].GetObject(OpenMode.ForRead)).Color.ColorIndex;

        [Fact]
        public void OpeningOffersLtscaleBuildsTheStartMenuAndReopensAfterClosing()
        {
            var s = new Session(Drawing);
            // Ltscale starts at 2 so the test can see the palette set it to 1 on opening and print
            // its message.
            s.Db.Ltscale = 2;
            var p = Open(s);
            Assert.Equal(1.0, s.Db.Ltscale);
            Assert.Contains(Session.Messages, m => m.Contains("مقیاس نوع خط"));
            var start = Get<ToolStripSplitButton>(p, "toolStripSplitButton_start");
            // The start button has eight items, and the fourth is a submenu of three.
            Assert.Equal(8, start.DropDownItems.Count);
            Assert.Equal(3, ((ToolStripMenuItem)start.DropDownItems[3]).DropDownItems.Count);
            // Closing the form hides the palette, and opening it again builds a new palette rather
            // than showing the old one.
            p.FindForm().Close();
            Assert.False(p.Visible);
            Assert.NotSame(p, Open(s));
        }

        [Fact]
        public void AMenuLeafRunsItsCheckAndFillsTheGrid()
        {
            var p = Open(new Session(Drawing));
            Leaf(p, 0);
            // The message counts the two flagged layers: Building is colour 1 against a standard
            // 6, and Pond is 1 against 5, while Road's 1 matches.
            Assert.Contains("تعداد 2 خطا", Session.Messages.Last());
            Assert.Equal(new[] { "Building", "Pond" }, Grid(p).Rows.Cast<DataGridViewRow>().Select(r => ((DataRowView)r.DataBoundItem)["featurelayer"]));
        }

        [Fact]
        public void StartRunsTheTickedControlsAndStopsWhenTheUserSaysSo()
        {
            var s = new Session(Drawing);
            var p = Open(s);
            // Answers the ControlSettings dialog: it sets the scale to 2000, ticks every top node
            // and child node whose row id is at most 1, and accepts the dialog.
            Action<ControlSettings> tickLayersAndFeatures = cs =>
            {
                cs.CurrentMapScale = 2000;
                foreach (TreeNode n in cs.Controls.OfType<TreeView>().Single().Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())))
                    n.Checked = (int)((DataRow)n.Tag)["id"] <= 1;
                ((Button)cs.AcceptButton).PerformClick();
            };
            Session.AnswerDialog(tickLayersAndFeatures);
            Get<ToolStripSplitButton>(p, "toolStripSplitButton_start").PerformButtonClick();
            // The ticked controls give the two layer-colour rows (0) and the Road line's row (4),
            // and the chosen scale reaches the palette.
            Assert.Equal(new[] { 0, 0, 4 }, Flags(p));
            Assert.Equal(2000, p.CurrentMapScale);

            // With step-by-step on, the queued No reply stops the run after the first control,
            // leaving only its two rows.
            Properties.Settings.Default.StepByStepControl = true;
            Session.Replies.Enqueue(DialogResult.No);
            Session.AnswerDialog(tickLayersAndFeatures);
            Get<ToolStripSplitButton>(p, "toolStripSplitButton_start").PerformButtonClick();
            Assert.Equal(new[] { 0, 0 }, Flags(p));
        }

        [Fact]
        public void RunRunsTheGroupsOfTheTickedFlagCategories()
        {
            var p = Open(new Session(Drawing));
            Session.AnswerDialog<ControlSettings>(cs =>
            {
                // Only the category that flag type 4 belongs to stays ticked.
                for (int i = 0; i < cs.checkedListBox_flagtypes.Items.Count; i++)
                    cs.checkedListBox_flagtypes.SetItemChecked(i, (string)cs.checkedListBox_flagtypes.Items[i] == Classes.MyFlagTypes.GetItemByValue(4).Category);
            });
            Get<ToolStripSplitButton>(p, "toolStripSplitButton_run").PerformButtonClick();
            // Run runs just the controls of that category, which leaves the single 4 row.
            Assert.Equal(new[] { 4 }, Flags(p));
        }

        [Fact]
        public void ZoomColumnAndDoubleClickZoomToTheLayerOrFeatureAndSelectIt()
        {
            var s = new Session(Drawing);
            var ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            var p = Open(s);
            Leaf(p, 0);
            // Column 0 on the Building row selects every entity on Building, the one line from 0,0
            // to 10,0, and centres the view on its middle, x 5.
            Cell(p, "dataGridView_featlist_CellMouseClick", 0, 0);
            Assert.Equal(s.Entities<Line>().Where(l => l.Layer == "Building").Select(l => l.ObjectId), ed.SelectImplied().Value.GetObjectIds());
            Assert.Equal(5, ed.GetCurrentView().CenterPoint.X, 6);
            Leaf(p, 1);
            // A double-click on the Road line's row zooms to that line, whose y is 10.
            Cell(p, "dataGridView_featlist_CellMouseDoubleClick", 0, 0);
            Assert.Equal(10, ed.GetCurrentView().CenterPoint.Y, 6);
            // A single click then selects that line.
            Cell(p, "dataGridView_featlist_CellMouseClick", 0, 0);
            Assert.Equal(s.Entities<Line>().Where(l => l.Layer == "Road").Select(l => l.ObjectId), ed.SelectImplied().Value.GetObjectIds());
        }

        [Fact]
        public void FixSetsTheLayerToItsStandardColourAndTheRowLeaves()
        {
            var s = new Session(Drawing);
            var p = Open(s);
            Leaf(p, 0);
            // On a layer row, Fix is offered and Remove is not.
            Cell(p, "dataGridView_featlist_CellMouseClick", 1, 0);
            Assert.True(Get<ToolStripMenuItem>(p, "toolStripMenuItem_fix").Enabled);
            Assert.False(Get<ToolStripMenuItem>(p, "toolStripMenuItem_remove").Enabled);
            // Fix gives Building its standard 6 and leaves Pond at 1, and the Building row drops
            // out of the grid.
            Menu(p, 0, "toolStripMenuItem_fix");
            Assert.Equal(6, LayerColor(s, "Building"));
            Assert.Equal(1, LayerColor(s, "Pond"));
            Assert.Equal(1, Grid(p).Rows.Count);
        }

        [Fact]
        public void FixAllSetsEveryFlaggedLayerToItsStandardColour()
        {
            var s = new Session(Drawing);
            var p = Open(s);
            Leaf(p, 0);
            // Fix all, chosen on the first row, fixes both flagged layers and empties the grid.
            Menu(p, 0, "toolStripMenuItem_fixall");
            Assert.Equal(6, LayerColor(s, "Building"));
            Assert.Equal(5, LayerColor(s, "Pond"));
            Assert.Equal(0, Grid(p).Rows.Count);
        }

        /// <summary>A layer named in capitals, FOOTPATH, is Footpath's: only a "_T" or "_H" suffix is stripped.</summary>
        [Fact]
        public void LayerFixesFindTheStandardRowOfANameEndingInH()
        {
            var s = new Session("LAYER name=FOOTPATH color=3\n");
            var layer = new Classes.CustomCADLayer("FOOTPATH");
            // The standard table comes from the opened palette, so the palette has to be open
            // before CustomCADLayer can be tried on it.
            var standard = Get<DataSet>(Open(s), "dataSet_standard").Tables["standard"];
            // Both calls must return true.
            Assert.True(layer.MatchColorWithStandard(standard, false) && layer.MatchLinetypeWithStandard(standard, false));
            // The layer's colour went from 3 to 1, so the colour call wrote the standard colour
            // into the layer.
            Assert.Equal(1, LayerColor(s, "FOOTPATH"));
        }

        [Fact]
        public void IgnoreHidesTheRowAndLeavesTheDrawing()
        {
            var s = new Session(Drawing);
            var p = Open(s);
            Leaf(p, 0);
            // Ignore leaves Building at colour 1 and only takes its row out of view, so Pond moves
            // up to row 0.
            Menu(p, 0, "toolStripMenuItem_ignore");
            Assert.Equal(1, LayerColor(s, "Building"));
            Assert.Equal("Pond", Row(p, 0)["featurelayer"]);
            Assert.Equal(1, Grid(p).Rows.Count);
        }

        [Fact]
        public void RemoveErasesTheEntityAfterTheQuestion()
        {
            var s = new Session(Drawing);
            var p = Open(s);
            Leaf(p, 1);
            // Remove is chosen on the Road line's row; a question is printed first, and afterwards
            // the line is gone from LIST and the grid is empty.
            Menu(p, 0, "toolStripMenuItem_remove");
            Assert.Contains(Session.Messages, m => m.Contains("حذف"));
            Assert.DoesNotContain(s.List(), l => l.Contains("layer=Road"));
            Assert.Equal(0, Grid(p).Rows.Count);
        }

        [Fact]
        public void UntickingAFlagTypeInTheFilterHidesItsRows()
        {
            // Leaf 0 gives a flag 0 row and a flag 3 row for Building here. The filter offers two
            // items, each tagged with its flag id.
            var p = Open(new Session("LTYPE name=Telbevex_Dash\nLAYER name=Building color=1 linetype=Telbevex_Dash\n"));
            Leaf(p, 0);
            var filter = Get<ToolStripDropDownButton>(p, "toolStripDropDownButton_filter");
            Assert.Equal(2, filter.DropDownItems.Count);
            filter.DropDownItems.Cast<ToolStripItem>().Single(i => (int)i.Tag == 0).PerformClick();
            Assert.Equal(new[] { 3 }, Flags(p));
        }

        [Fact]
        public void ExportThenImportRoundTripsTheListAndAnImportedRowIsFixed()
        {
            var s = new Session(Drawing);
            var p = Open(s);
            Leaf(p, 0);
            // A fresh temporary file name, used by the answers for both the export dialog and the
            // import dialog.
            string file = Path.Combine(Path.GetTempPath(), "hF-" + Guid.NewGuid().ToString("N") + ".fel");
            Session.AnswerFileDialog(file);
            Get<ToolStripButton>(p, "toolStripButton_exportlist").PerformClick();
            // Leaf 1 replaces the grid with the Road row, so the import below must bring back the
            // two exported layer rows.
            Leaf(p, 1);
            Session.AnswerFileDialog(file);
            Get<ToolStripButton>(p, "toolStripButton_importlist").PerformClick();
            Assert.Equal(new[] { 0, 0 }, Flags(p));
            // Row 1 of the imported list is Pond; fixing it gives the standard 5.
            Menu(p, 1, "toolStripMenuItem_fix");
            Assert.Equal(5, LayerColor(s, "Pond"));

            // A list saved without its schema reads back into the same typed columns.
            var plain = new DataSet("tempDS");
            // WriteXml's default mode writes no schema, so the file holds only the rows of the
            // copied table.
            plain.Tables.Add(p.objList.Copy());
            plain.WriteXml(file);
            Leaf(p, 1);
            Session.AnswerFileDialog(file);
            Get<ToolStripButton>(p, "toolStripButton_importlist").PerformClick();
            // The reimported Building row still fixes its layer, to 6.
            Menu(p, 0, "toolStripMenuItem_fix");
            Assert.Equal(6, LayerColor(s, "Building"));
        }

        [Fact]
        public void OpeningAnotherDrawingClearsTheListWithAMessage()
        {
            var s = new Session(Drawing);
            var p = Open(s);
            Leaf(p, 0);
            string other = Path.Combine(Path.GetTempPath(), "hF-" + Guid.NewGuid().ToString("N") + ".dwg");
            File.WriteAllText(other, "");
            // Opening another drawing through the host makes the palette clear its grid and print
            // the message checked next.
            s.Host.Open(other);
            Assert.Equal(0, Grid(p).Rows.Count);
            Assert.Contains("لیست خطاها پاک شده", Session.Messages.Last());
        }
    }
}
