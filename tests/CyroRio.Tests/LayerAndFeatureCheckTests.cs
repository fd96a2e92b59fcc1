/*
 * Runs the control palette's checks on small drawings and compares the rows they report. Check
 * rebuilds the Session and the palette each time, invokes RunProperControlCommand by reflection
 * with a check id, and turns objList into "flagtypeid:handle" strings in row order. Each expected
 * array therefore pins both the faults found and the order in which they are reported. Menu then
 * replays the wand's context menu on one row, so a test can run fix, fix all or remove and read
 * the result back from the layer table or from LIST output. xUnit calls Dispose after each test,
 * and Check calls it before each run.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using CyroRio.UI;
using Xunit;

namespace CyroRio.Tests
{
    /// <summary>The control palette's checks of layers, features, blocks, height points, cadastre and
    /// sheets, run as its start menu runs them, and the fixers on their rows.</summary>
    public class LayerAndFeatureCheckTests : IDisposable
    {
        /// <summary>
        /// Non-public members only: everything reached by reflection here is private, while public
        /// members such as objList are used directly.
        /// </summary>
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Three block definitions, two with standard Telbevex_ names and one unknown, placed ahead
        /// of the drawings that insert blocks.
        /// </summary>
        const string Blocks = "BLOCK name=Telbevex_TREE base=0,0,0\nCIRCLE center=0,0 radius=1\nENDBLOCK\nBLOCK name=Telbevex_WELL base=0,0,0\nCIRCLE center=0,0 radius=1\nENDBLOCK\nBLOCK name=Foo_Block base=0,0,0\nCIRCLE center=0,0 radius=1\nENDBLOCK\n";
        Session s;
        MyControlPalette palette;

        /// <summary>Opens the control palette on the drawing, applies the settings and runs one start-menu leaf
        /// through RunProperControlCommand; the rows come back as "flag:handle" ("-" where there is none).</summary>
        string[] Check(string drawing, int id, Action settings = null)
        {
            // Disposing the previous palette first lets one test run several checks in turn.
            Dispose();
            s = new Session(drawing);
            s.Run("TELBEVEXControlPalette");
            // Last() takes the palette just opened, in case older forms are still listed.
            palette = System.Windows.Forms.Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<MyControlPalette>()).Last();
            settings?.Invoke();
            // The count the command returns must equal the number of rows it added.
            int n = (int)typeof(MyControlPalette).GetMethod("RunProperControlCommand", Any).Invoke(palette, new object[] { id });
            // Handles are printed in hexadecimal, as LIST prints them; a row with no entity shows
            // "-".
            var rows = palette.objList.Rows.Cast<DataRow>().Select(r => r["flagtypeid"] + ":" + (r["featurehandle"] is DBNull ? "-" : Convert.ToInt64(r["featurehandle"]).ToString("X"))).ToArray();
            Assert.Equal(rows.Length, n);
            return rows;
        }

        /// <summary>The handle of the i-th entity as LIST prints it, or of the named layer.</summary>
        string EntityHandle(int i) => s.List()[i].Split(' ')[1].Substring("handle=".Length);
        string LayerHandle(string name) { using (var tr = s.Db.TransactionManager.StartTransaction()) return ((LayerTable)tr.GetObject(s.Db.LayerTableId, OpenMode.ForRead))[name].Handle.ToString(); }
        LayerTableRecord Layer(string name) => (LayerTableRecord)((LayerTable)s.Db.LayerTableId.GetObject(OpenMode.ForRead))[name].GetObject(OpenMode.ForRead);

        /// <summary>Opens the row's menu as a click on its wand does, and chooses fix, fix all or remove.</summary>
        void Menu(string item, int row)
        {
            var menu = (ContextMenuStrip)typeof(MyControlPalette).GetField("contextMenuStrip1", Any).GetValue(palette);
            // The menu handlers read their row from the Tag, as a wand click sets it; the row is
            // found by its flagid, not by its position.
            menu.Tag = ((DataView)typeof(MyControlPalette).GetField("featDV", Any).GetValue(palette)).Cast<DataRowView>().First(r => (int)r["flagid"] == row);
            typeof(MyControlPalette).GetMethod("toolStripMenuItem_" + item + "_Click", Any).Invoke(palette, new object[] { null, EventArgs.Empty });
        }

        public void Dispose()
        {
            // Does nothing before the first Check; otherwise it clears the reported rows and
            // disposes the palette's form.
            if (palette == null) return;
            palette.objList.Rows.Clear();
            palette.FindForm()?.Dispose();
            palette = null;
        }

        [Fact]
        public void LayersCheckListsForeignWrongColourAndWrongLinetypeLayersAndSkipsFrozenOnes()
        {
            // Foo is not in the standard (77), Road has the wrong colour (0) and Trench the wrong
            // linetype (3). Watercourse and FOOTPATH pass, and frozen Pond is skipped because
            // ControlFrozenLayers is off.
            var rows = Check("LAYER name=Foo color=3\nLAYER name=Road color=2\nLAYER name=Trench color=30\nLTYPE name=Telbevex_DashDot\n" +
                "LAYER name=Watercourse color=5 linetype=Telbevex_DashDot\nLAYER name=Pond color=9 frozen=1\nLTYPE name=Telbevex_Dash\nLAYER name=FOOTPATH color=1 linetype=Telbevex_Dash\n", 0, () => Properties.Settings.Default.ControlFrozenLayers = false);
            Assert.Equal(new[] { "77:" + LayerHandle("Foo"), "0:" + LayerHandle("Road"), "3:" + LayerHandle("Trench") }, rows);
        }

        [Fact]
        public void FeaturesCheckListsColourLinetypeLinetypeScaleAndHatchFaults()
        {
            // Entities by index: 0 has a colour override, 1 a linetype override, 2 nothing, 3 a
            // linetype scale of 2, 4 to 6 are Pond_H hatches with scale 2, an unknown pattern and
            // nothing, and 7 is a FOOTPATH hatch with a colour override.
            var rows = Check("LAYER name=Road color=1\nLTYPE name=Telbevex_Dash\nLINE layer=Road color=3 start=0,0 end=10,0\n" +
                "LINE layer=Road linetype=Telbevex_Dash start=0,5 end=10,5\nLINE layer=Road start=0,10 end=10,10\nLWPOLYLINE layer=Road ltscale=2 vertices=\"0,20;10,20\"\n" +
                "HATCH layer=Pond_H pattern=LINE scale=2 loops=\"0,30;10,30;10,40\"\nHATCH layer=Pond_H pattern=XYZ loops=\"20,30;30,30;30,40\"\nHATCH layer=Pond_H pattern=LINE loops=\"40,30;50,30;50,40\"\n" +
                "HATCH layer=FOOTPATH color=3 pattern=LINE loops=\"60,30;70,30;70,40\"\n", 1);
            // Colour gives 4 on entities 0 and 7, linetype 6 on 1, linetype scale 16 on 3, and the
            // hatches with scale 2 and the unknown pattern give 79 and 80; entities 2 and 6 report
            // nothing.
            Assert.Equal(new[] { "4:" + EntityHandle(0), "6:" + EntityHandle(1), "4:" + EntityHandle(7), "16:" + EntityHandle(3), "79:" + EntityHandle(4), "80:" + EntityHandle(5) }, rows);
        }

        [Fact]
        public void BlocksCheckListsUnknownNameWrongLayerAndWrongScale()
        {
            // Foo_Block is unknown (17), a Tree on Road is on the wrong layer (81) and a Tree at
            // scale 2 has the wrong scale (18); the last insert passes.
            var rows = Check(Blocks + "LAYER name=Tree color=3\nINSERT name=Foo_Block layer=Tree at=0,0\nINSERT name=Telbevex_TREE layer=Road at=10,0\n" +
                "INSERT name=Telbevex_TREE layer=Tree at=20,0 scale=2,2,2\nINSERT name=Telbevex_TREE layer=Tree at=30,0\n", 17);
            Assert.Equal(new[] { "17:" + EntityHandle(0), "81:" + EntityHandle(1), "18:" + EntityHandle(2) }, rows);
        }

        [Fact]
        public void HeightPointsCheckListsLayerStatesForeignEntitiesMissingPointsAndBadLabels()
        {
            var rows = Check("LAYER name=Spot_Height color=1 frozen=1\nLAYER name=Spot_Text color=7 off=1\nLINE layer=Spot_Height start=0,0 end=1,1\n" +
                "LINE layer=Spot_Text start=0,0 end=1,1\nTEXT layer=Spot_Text at=5,5 text=12.34\nTEXT layer=Spot_Text at=9,5 text=123.4\n", 19);
            // Frozen Spot_Height (21), Spot_Text turned off (22), the line on Spot_Height (20), 52
            // without an entity since the drawing has no points, the line on Spot_Text (19), and
            // text 3, whose 123.4 lacks the two decimals that 12.34 has (23).
            Assert.Equal(new[] { "21:" + LayerHandle("Spot_Height"), "22:" + LayerHandle("Spot_Text"), "20:" + EntityHandle(0), "52:-", "19:" + EntityHandle(1), "23:" + EntityHandle(3) }, rows);

            rows = Check("LAYER name=Spot_Text color=7\nMTEXT layer=Spot_Text at=5,5 text=12.34\n", 19);
            // An MTEXT on Spot_Text is listed as foreign (19); 49 and 51 carry no entity.
            Assert.Equal(new[] { "49:-", "19:" + EntityHandle(0), "51:-" }, rows);
        }

        [Fact]
        public void FeatureHeightPointsCheckListsBuildingsWithFewCornerPointsAndBlocksWithoutAPoint()
        {
            // The first building has spot heights on three of its four corners, the second on only
            // two. The well at 50,0 has a point, the one at 60,0 has none, and the closed 3D
            // polyline on Building is not checked.
            var rows = Check(Blocks + "LAYER name=Building color=6\nLWPOLYLINE layer=Building closed=1 vertices=\"0,0;10,0;10,10;0,10\"\n" +
                "LWPOLYLINE layer=Building closed=1 vertices=\"20,0;30,0;30,10;20,10\"\nPOINT layer=Spot_Height at=0,0,5\nPOINT layer=Spot_Height at=10,0,5\n" +
                "POINT layer=Spot_Height at=10,10,5\nPOINT layer=Spot_Height at=20,0,5\nPOINT layer=Spot_Height at=30,0,5\nINSERT name=Telbevex_WELL layer=Well at=50,0\n" +
                "POINT layer=Spot_Height at=50,0,5\nINSERT name=Telbevex_WELL layer=Well at=60,0\nINSERT name=Telbevex_TREE layer=Tree at=70,0\n" +
                "BLOCK name=Telbevex_Auxilary_STATION base=0,0,0\nCIRCLE center=0,0 radius=1\nENDBLOCK\nINSERT name=Telbevex_Auxilary_STATION layer=Auxilary_STATION at=80,0\n" +
                "POLYLINE3D layer=Building closed=1 vertices=\"40,0,0;50,0,0;50,10,0\"\n", 73);
            // Only the second building (73) and the well without a point (74) are listed; the tree
            // and the station are not.
            Assert.Equal(new[] { "73:" + EntityHandle(1), "74:" + EntityHandle(9) }, rows);
        }

        [Fact]
        public void CadastreCheckListsLayersForeignEntitiesOpenParcelsAndCodeFaultsAndErasesItsPoints()
        {
            // A drawing without the cadastre layers reports 7 and 78, with no entity.
            Assert.Equal(new[] { "7:-", "78:-" }, Check("LINE layer=Road start=0,0 end=1,1\n", 7));

            // A closed 3D polyline is outlined as a parcel (its code is right); an empty code text is no code.
            const string Layers = "LAYER name=Ownership_Boundary color=2\nLAYER name=Identify_Code color=2\n";
            // A 10 by 10 closed parcel starting at x, with its code texts stacked 5 apart inside
            // it.
            string Parcel(int x, params string[] codes) => "LWPOLYLINE layer=Ownership_Boundary closed=1 vertices=\"" + x + ",0;" + (x + 10) + ",0;" + (x + 10) + ",10;" + x + ",10\"\n" +
                string.Concat(codes.Select((c, i) => "TEXT layer=Identify_Code at=" + (x + 1) + "," + (2 + 5 * i) + " height=0.5 text=" + c + "\n"));
            // In LIST order, the expected rows are: the line (8), the open polyline (9), the
            // parcel with no code (10), the parcel with two codes (11), and then the code texts
            // that are short (12), end in 799 (13) or contain a letter (14), and the circle on the
            // code layer (15). The 2D and 3D closed polylines with a single good code, and the
            // empty text, give nothing.
            var rows = Check(Layers + "LINE layer=Ownership_Boundary start=0,-10 end=10,-10\n" +
                "LWPOLYLINE layer=Ownership_Boundary vertices=\"0,-20;10,-20;10,-30\"\n" + Parcel(0) + Parcel(20, "123456123456738", "123456123456738") +
                Parcel(40, "12345") + Parcel(60, "123456123456799") + Parcel(80, "12345a123456738") + Parcel(100, "123456123456738") +
                "POLYLINE2D layer=Ownership_Boundary closed=1 vertices=\"120,0;130,0;130,10;120,10\"\nTEXT layer=Identify_Code at=121,2 height=0.5 text=123456123456741\n" +
                "CIRCLE layer=Identify_Code center=200,200 radius=1\nPOLYLINE3D layer=Ownership_Boundary closed=1 vertices=\"140,0,5;150,0,5;150,10,5;140,10,5\"\n" +
                "TEXT layer=Identify_Code at=141,2 height=0.5 text=123456123456738\nTEXT layer=Identify_Code at=200,220 height=0.5 text=\"\"\n", 7);
            Assert.Equal(new[] { "8:" + EntityHandle(0), "9:" + EntityHandle(1), "10:" + EntityHandle(2), "11:" + EntityHandle(3), "12:" + EntityHandle(7), "13:" + EntityHandle(9), "14:" + EntityHandle(11), "15:" + EntityHandle(16) }, rows);
            // The points the check draws while it works are erased before it returns.
            Assert.Empty(s.Entities<DBPoint>());

            // With the closed test (9) off a parcel is still outlined; with the code test (10) off one without a code is passed over.
            Assert.Empty(Check(Layers + Parcel(0, "123456123456738"), 7, () => palette.flagTypes.Select("value=9")[0]["enabled"] = false));
            Assert.Empty(Check(Layers + Parcel(0), 7, () => palette.flagTypes.Select("value=10")[0]["enabled"] = false));
        }

        [Fact]
        public void SheetsCheckListsLayersForeignEntitiesOpenBoundaryAndSheetFaults()
        {
            // A drawing without the sheet layers reports 56, 57 and 60, with no entity.
            Assert.Equal(new[] { "56:-", "57:-", "60:-" }, Check("LINE layer=Road start=0,0 end=1,1\n", 56));
            // Frozen Sheet (61), Sheet_T turned off (62) and frozen Boundary_Limit (63) are
            // reported on the layers themselves.
            var rows = Check("LAYER name=Sheet color=4 frozen=1\nLAYER name=Sheet_T color=4 off=1\nLAYER name=Boundary_Limit color=1 frozen=1\n", 56);
            Assert.Equal(new[] { "61:" + LayerHandle("Sheet"), "62:" + LayerHandle("Sheet_T"), "63:" + LayerHandle("Boundary_Limit") }, rows);

            // A sheet w wide and 600 high at x,y, with its labels placed from its centre upward,
            // 100 apart.
            string Sheet(int x, int y, int w, params string[] labels) => "LWPOLYLINE layer=Sheet closed=1 vertices=\"" + x + "," + y + ";" + (x + w) + "," + y + ";" + (x + w) + "," + (y + 600) + ";" + x + "," + (y + 600) + "\"\n" +
                string.Concat(labels.Select((t, i) => "TEXT layer=Sheet_T at=" + (x + 300) + "," + (y + 300 + 100 * i) + " text=" + t + "\n"));
            rows = Check("LAYER name=Sheet color=4\nLAYER name=Sheet_T color=4\nLAYER name=Boundary_Limit color=1\nCIRCLE layer=Sheet center=-50,-50 radius=1\n" +
                "LINE layer=Sheet_T start=-60,-60 end=-70,-70\nLINE layer=Boundary_Limit start=-80,-80 end=-90,-90\nLWPOLYLINE layer=Boundary_Limit vertices=\"-100,-100;-200,-100;-200,-200\"\n" +
                "LWPOLYLINE layer=Boundary_Limit closed=1 vertices=\"-10,-10;3000,-10;3000,3000;-10,3000\"\n" + Sheet(0, 0, 800, "A1") + Sheet(1000, 0, 500, "A2") +
                Sheet(2000, 0, 800) + Sheet(0, 1000, 800, "A3", "A4") + Sheet(1050, 1000, 800, "A5") +
                "POLYLINE3D layer=Boundary_Limit closed=1 vertices=\"-300,0,0;-200,0,0;-200,100,0\"\nPOLYLINE3D layer=Sheet closed=1 vertices=\"-300,200,0;-200,200,0;-200,300,0\"\n" +
                "LWPOLYLINE layer=Sheet vertices=\"3000,0;3800,0\"\n", 56);
            // Foreign entities come first: on Sheet (58, the circle and the closed 3D polyline),
            // on Sheet_T (59) and on Boundary_Limit (65, the line and the 3D polyline), then the
            // open boundary (66). After that come the 500-wide sheet (64), the unlabelled sheet
            // (67), the sheet with two labels (68) and the sheet placed at 1050,1000 (70). The
            // open Sheet polyline gets 64, 67 and 70.
            Assert.Equal(new[] { "58:" + EntityHandle(0), "58:" + EntityHandle(16), "59:" + EntityHandle(1), "65:" + EntityHandle(2), "65:" + EntityHandle(15), "66:" + EntityHandle(3), "64:" + EntityHandle(7), "67:" + EntityHandle(9), "68:" + EntityHandle(10), "70:" + EntityHandle(13),
                "64:" + EntityHandle(17), "67:" + EntityHandle(17), "70:" + EntityHandle(17) }, rows);
        }

        [Fact]
        public void LayerFixersSetTheStandardColourToOneOrAllLayersAndItsLinetype()
        {
            Check("LAYER name=Road color=2\nLAYER name=Pond color=9\nLAYER name=Well color=9\nLAYER name=Trench color=30\n", 0);
            // Fix on Road sets colour 1. Fix all on Pond's row sets colour 5 on Pond and Well
            // together, and fix on Trench sets its linetype; every row ends up marked fixed,
            // Well's included.
            Menu("fix", 0);
            Menu("fixall", 1);
            Menu("fix", 3);
            Assert.Equal(new short[] { 1, 5, 5 }, new[] { "Road", "Pond", "Well" }.Select(n => Layer(n).Color.ColorIndex));
            Assert.Equal("Telbevex_0", ((LinetypeTableRecord)Layer("Trench").LinetypeObjectId.GetObject(OpenMode.ForRead)).Name);
            Assert.All(palette.objList.Rows.Cast<DataRow>(), r => Assert.True((bool)r["fixed"]));
        }

        [Fact]
        public void EntityFixersSetByLayerLinetypeScaleAndHatchScaleAndRemoveErases()
        {
            Check("LAYER name=Road color=1\nLTYPE name=Telbevex_Dash\nLINE layer=Road color=3 start=0,0 end=10,0\nLINE layer=Road linetype=Telbevex_Dash start=0,5 end=10,5\n" +
                "LWPOLYLINE layer=Road ltscale=2 vertices=\"0,20;10,20\"\nHATCH layer=Pond_H pattern=LINE scale=2 loops=\"0,30;10,30;10,40\"\nHATCH layer=Pond_H pattern=XYZ loops=\"20,30;30,30;30,40\"\n", 1);
            // The rows follow the entities: fix all on the colour and linetype rows, fix on the
            // linetype-scale row, fix all on the hatch-scale row, and remove on the
            // unknown-pattern hatch.
            Menu("fixall", 0);
            Menu("fixall", 1);
            Menu("fix", 2);
            Menu("fixall", 3);
            Menu("remove", 4);
            var list = s.List();
            // Four entities remain, with no overrides left and no scale of 2.
            Assert.Equal(4, list.Length);
            Assert.DoesNotContain(list, l => l.Contains("color=") || l.Contains("linetype=") || l.Contains("ltscale=") || l.Contains("scale=2"));
        }

        [Fact]
        public void BlockFixersMoveToTheStandardLayerAndSetTheMapScale()
        {
            Check(Blocks + "LAYER name=Tree color=3\nINSERT name=Telbevex_TREE layer=Road at=10,0\nINSERT name=Telbevex_TREE layer=Tree at=20,0 scale=2,2,2\n", 17);
            // Fix moves the Tree on Road onto Tree, and fix all sets the scaled Tree back to scale
            // 1.
            Menu("fix", 0);
            Menu("fixall", 1);
            Assert.All(s.Entities<BlockReference>(), b => { Assert.Equal("Tree", b.Layer); Assert.Equal(1, b.ScaleFactors.X); });
        }

        [Fact]
        public void LayerFixersTurnHiddenLayersOnAndCreateMissingOnesFromTheStandard()
        {
            // Spot_Height is both frozen and off, and Spot_Text is missing.
            Check("LAYER name=Spot_Height color=1 frozen=1 off=1\n", 19);
            // The first fix thaws Spot_Height and turns it on; the second creates Spot_Text with
            // the standard's colour 7.
            Menu("fix", 0);
            Menu("fix", 1);
            Assert.False(Layer("Spot_Height").IsFrozen || Layer("Spot_Height").IsOff);
            Assert.Equal(7, Layer("Spot_Text").Color.ColorIndex);
        }
    }
}
