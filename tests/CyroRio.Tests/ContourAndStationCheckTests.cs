/*
 * Drives the control palette's contour, contour-crossing and station checks through reflection.
 * Each test describes a drawing as text for Session, opens the palette with the
 * TELBEVEXControlPalette command and calls the private RunProperControlCommand with a start-menu
 * id. Check then turns the palette's objList rows into "flag:handle" strings, which are compared
 * with handles looked up in the same session by HandleOf. Station tests first draw their stations
 * with the plug-in's NCCDRAW commands, answering each StationManager dialog with a table from
 * Points, and register the list to check against the same way before the check runs. The palette
 * field links Open, Check and Dispose; xUnit calls Dispose after each test to clear the rows and
 * dispose the form.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using CyroRio.Forms;
using CyroRio.UI;
using Xunit;

namespace CyroRio.Tests
{
    /// <summary>The contour, contour-intersection and station checks of the control palette.</summary>
    public class ContourAndStationCheckTests : IDisposable
    {
        /// <summary>
        /// Set by Open and read by Check and Dispose, so a test must open a palette before it calls
        /// Check; it stays null in a test that never opens one.
        /// </summary>
        MyControlPalette palette;

        /// <summary>
        /// Invokes a private instance method of the palette by name and returns its boxed result;
        /// an exception thrown inside it arrives wrapped in TargetInvocationException, as
        /// MethodInfo.Invoke does.
        /// </summary>
        static object Call(MyControlPalette p, string name, params object[] args) =>
            typeof(MyControlPalette).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p, args);

        MyControlPalette Open(Session s)
        {
            s.Run("TELBEVEXControlPalette");
            // Takes the last palette listed among all open forms, so after a test has disposed its
            // first palette and opened a second session, the new palette is the one picked.
            return palette = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<MyControlPalette>()).Last();
        }

        /// <summary>Runs a start-menu leaf as the palette does; the rows as "flag:handle" (hex, as LIST prints it).</summary>
        string[] Check(int id)
        {
            // The rows are cleared first because the count the check returns is compared with the
            // whole table below; rows left from an earlier Check would make the two differ.
            palette.objList.Rows.Clear();
            int n = (int)Call(palette, "RunProperControlCommand", id);
            // A row with flag 25 and featurehandle 673 becomes "25:2A1"; a row whose featurehandle
            // is DBNull, such as a missing layer's, shows its featurelayer instead, giving
            // "44:Major_Contour_Line_T".
            var rows = palette.objList.Rows.Cast<DataRow>().Select(r => r["flagtypeid"] + ":" + (r["featurehandle"] is DBNull ? r["featurelayer"] : Convert.ToInt64(r["featurehandle"]).ToString("X"))).ToArray();
            // The count RunProperControlCommand returns must equal the number of rows it left in
            // objList.
            Assert.Equal(rows.Length, n);
            return rows;
        }

        public void Dispose()
        {
            // Null when the test checked a CustomContourLabel without opening the palette, as the
            // label test does.
            if (palette == null) return;
            palette.objList.Rows.Clear();
            // Disposing the palette's form keeps it from being found among Application.OpenForms
            // by later tests.
            palette.FindForm()?.Dispose();
        }

        /// <summary>
        /// Single throws unless the predicate matches exactly one entity of type T, so each
        /// predicate here has to single one entity out.
        /// </summary>
        static string HandleOf<T>(Session s, Func<T, bool> which) where T : Entity => s.Entities<T>().Single(which).Handle.ToString();

        /// <summary>
        /// Three straight contours from x 0 to 200: elevation 100 at y 0 and 105 at y 20 on the
        /// major layer, and 101 at y 4 on the minor layer. Watercourse and Road are there for the
        /// crossing tests.
        /// </summary>
        const string Contours = "LAYER name=Major_Contour_Line color=1\nLAYER name=Major_Contour_Line_T color=1\nLAYER name=Minor_Contour_Line color=2\n" +
            "LAYER name=Watercourse color=5\nLAYER name=Road color=1\n" +
            "LWPOLYLINE layer=Major_Contour_Line elevation=100 vertices=\"0,0;200,0\"\n" +
            "LWPOLYLINE layer=Minor_Contour_Line elevation=101 vertices=\"0,4;200,4\"\n" +
            "LWPOLYLINE layer=Major_Contour_Line elevation=105 vertices=\"0,20;200,20\"\n";

        /// <summary>
        /// One foreign LINE on the contour layer, a CIRCLE on the label layer and four labels: on
        /// the 100 contour one upright and one turned 180°, and on the 105 contour one reading
        /// 110.00 and one reading abc.
        /// </summary>
        const string Labels =
            "LINE layer=Major_Contour_Line start=0,50,0 end=10,50,0\n" +
            "CIRCLE layer=Major_Contour_Line_T center=100,50,0 radius=1\n" +
            "MTEXT layer=Major_Contour_Line_T at=50,0,0 height=2 rotation=0 attach=MiddleCenter text=\"100.00\"\n" +
            "MTEXT layer=Major_Contour_Line_T at=150,0,0 height=2 rotation=180 attach=MiddleCenter text=\"100.00\"\n" +
            "MTEXT layer=Major_Contour_Line_T at=50,20,0 height=2 rotation=0 attach=MiddleCenter text=\"110.00\"\n" +
            "MTEXT layer=Major_Contour_Line_T at=150,20,0 height=2 rotation=0 attach=MiddleCenter text=\"abc\"\n";

        [Fact]
        public void ContoursFlagForeignEntitiesAndLabelsThatFaceOrReadWrong()
        {
            // A label turned 10° faces 350°, 10° off uphill (0°) the short way round: not flagged.
            var s = new Session(Contours + Labels + "MTEXT layer=Major_Contour_Line_T at=100,0,0 height=2 rotation=10 attach=MiddleCenter text=\"100.00\"\n" +
                "POLYLINE3D layer=Major_Contour_Line closed=1 vertices=\"300,300,0;310,300,0;310,310,0\"\n");
            Open(s);
            // The expected rows are compared in order: the foreign line and the closed 3D polyline
            // get 25, the circle on the label layer 34, the turned label 29, and the labels
            // reading 110.00 and abc 30 each. Rotation is in radians, so t.Rotation > 3 picks the
            // 180° label (π ≈ 3.14) and not the 10° one (0.17).
            Assert.Equal(new[] { "25:" + HandleOf<Line>(s, e => true), "25:" + HandleOf<Polyline3d>(s, e => true), "34:" + HandleOf<Circle>(s, e => true),
                "29:" + HandleOf<MText>(s, t => t.Rotation > 3), "30:" + HandleOf<MText>(s, t => t.Contents == "110.00"), "30:" + HandleOf<MText>(s, t => t.Contents == "abc") }, Check(25));
        }

        /// <summary>A closed 3D polyline on the contour layer beside a label is no contour: the label checks and fixes pass it by.</summary>
        [Fact]
        public void TheLabelChecksPassOverAClosed3DPolylineOnTheContourLayer()
        {
            // The closed 3D polyline's vertices lie within about 1.5 units of the label at 50,0,
            // all at z 100, while the label is upright and reads 100.00 beside the elevation-100
            // contour.
            var s = new Session(Contours + "POLYLINE3D layer=Major_Contour_Line closed=1 vertices=\"51,0.5,100;53,0.5,100;52,1.5,100\"\n" +
                "MTEXT layer=Major_Contour_Line_T at=50,0,0 height=2 rotation=0 attach=MiddleCenter text=\"100.00\"\n");
            // The label is handled straight through CustomContourLabel from the MText's id,
            // without the palette, so Dispose has nothing to clean up.
            var label = new Classes.CustomContourLabel(s.Entities<MText>().Single().ObjectId);
            // The array is built left to right, so each check runs before its fix, and all four
            // calls must return true.
            Assert.Equal(new[] { true, true, true, true }, new[] { label.CheckLabelOrientation(), label.FixLabelOrientation(), label.CheckLabelElevationValue(), label.FixLabelElevationValue() });
        }

        // A layer that is off (31) or missing (44, 45) is flagged, and a missing layer skips the checks that need it.
        [Fact]
        public void ContourLayersThatAreOffOrMissingAreFlaggedAndSkipTheirChecks()
        {
            // Only Major_Contour_Line exists, and it is switched off; the only entity is a line on
            // layer 0.
            var s = new Session("LAYER name=Major_Contour_Line color=1 off=1\nLINE layer=0 start=0,0,0 end=1,1,0\n");
            Open(s);
            // The row for the layer that is off carries the layer record's handle. The rows for
            // the missing layers have no handle, so Check shows their layer names.
            var layer = ((LayerTable)s.Db.LayerTableId.GetObject(OpenMode.ForRead))["Major_Contour_Line"].Handle.ToString();
            // The 47 row also names Major_Contour_Line by name alone, with no handle in the row.
            Assert.Equal(new[] { "31:" + layer, "44:Major_Contour_Line_T", "45:Minor_Contour_Line", "47:Major_Contour_Line" }, Check(25));
        }

        [Fact]
        public void TheLabelFixesRewriteTheLabelThroughCustomContourLabel()
        {
            var s = new Session(Contours + Labels);
            var p = Open(s);
            // Check fills five rows here: 25 for the line, 34 for the circle, 29 for the turned
            // label and 30 for each of the two labels that read wrong.
            Check(25);
            var menu = (ContextMenuStrip)typeof(MyControlPalette).GetField("contextMenuStrip1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
            var view = new DataView(p.objList);
            // The menu's Tag stands in for the row a right-click would have picked; the DataView
            // lets that row be handed over as a DataRowView.
            menu.Tag = view.Cast<DataRowView>().First(r => (int)r["flagtypeid"] == 29);
            // Fix acts on the 180° label alone; Fix all is then started from a 30 row and covers
            // both 30 labels.
            Call(p, "toolStripMenuItem_fix_Click", p, EventArgs.Empty);
            menu.Tag = view.Cast<DataRowView>().First(r => (int)r["flagtypeid"] == 30);
            Call(p, "toolStripMenuItem_fixall_Click", p, EventArgs.Empty);
            Assert.All(p.objList.Rows.Cast<DataRow>().Where(r => (int)r["flagtypeid"] == 29 || (int)r["flagtypeid"] == 30), r => Assert.True((bool)r["fixed"]));
            // The labels on the y 20 contour now read its elevation, 105.00, and the turned label
            // stays 100.00. A '/' is compared as '.', so either decimal mark passes.
            Assert.Equal(new[] { "100.00", "100.00", "105.00", "105.00" }, s.Entities<MText>().Select(t => t.Contents.Replace('/', '.')).ToArray());
            // Every label ends upright, with a rotation of 0 to six places.
            Assert.All(s.Entities<MText>(), t => Assert.Equal(0, t.Rotation, 6));
            // Only the line (25) and circle (34) rows come back when the checks run again.
            Assert.Equal(2, Check(25).Length);
        }

        [Fact]
        public void CrossingContoursAreFlaggedWithARedCircleAtEachCrossing()
        {
            // The minor polyline at x 50 runs from y -10 to 10 at elevation 102, so it crosses the
            // contours at y 0 and y 4. The closed 3D polyline at x 150 to 160 spans y -5 to 5 and
            // crosses them too, but it is no contour and adds nothing.
            var s = new Session(Contours + "LWPOLYLINE layer=Minor_Contour_Line elevation=102 vertices=\"50,-10;50,10\"\n" +
                "POLYLINE3D layer=Major_Contour_Line closed=1 vertices=\"150,-5,0;160,-5,0;160,5,0\"\n");
            Open(s);
            // Each crossing pair gives one 54 row, which carries the handle of the crossed
            // contour: elevation 100 first, then 101.
            Assert.Equal(new[] { "54:" + HandleOf<Polyline>(s, c => c.Elevation == 100), "54:" + HandleOf<Polyline>(s, c => c.Elevation == 101) }, Check(54));
            // Red circles (colour 1) are drawn at 50,0 and 50,4, the two crossing points.
            Assert.Equal(new[] { "50,0", "50,4" }, s.Entities<Circle>().Where(c => c.ColorIndex == 1).Select(c => c.Center.X + "," + c.Center.Y).ToArray());
            // The older pairwise check adds no row for two contours whose extents overlap but which never cross.
            Dispose();
            // The second polyline is the first moved up 5, so their extents (x 300 to 320, y 0 to
            // 10 and 5 to 15) overlap, but the parallel lines never meet.
            Open(new Session("LWPOLYLINE layer=Minor_Contour_Line elevation=110 vertices=\"300,0;310,10;320,0\"\nLWPOLYLINE layer=Minor_Contour_Line elevation=111 vertices=\"300,5;310,15;320,5\"\n"));
            // The old check returns the number of rows it added, which must be 0.
            Assert.Equal(0, (int)Call(palette, "CheckContoursIntersections_OLD"));
        }

        // One row a crossing pair, one circle a crossing; the default list names Road and Railway, and a
        // layer with nothing on it must not check the previous layer's features again.
        [Fact]
        public void ContoursCrossingAWatercourseTwiceOrAnotherFeatureAreFlagged()
        {
            // The first watercourse is a V from 100,-10 up to 110,2 and down to 120,-10, so it
            // crosses the y 0 contour twice and stays below y 4. The second watercourse crosses
            // the y 20 contour once, and the road crosses it at 170,20. The closed 3D polylines on
            // the feature layers lie away from every contour, and the road cuts the minor-layer
            // one at 170,12, but that one is no contour.
            var s = new Session(Contours +
                "LWPOLYLINE layer=Watercourse vertices=\"100,-10;110,2;120,-10\"\n" +
                "LWPOLYLINE layer=Watercourse vertices=\"150,10;150,30\"\n" +
                "LWPOLYLINE layer=Road vertices=\"170,10;170,30\"\n" +
                "POLYLINE3D layer=Watercourse closed=1 vertices=\"300,-5,0;310,-5,0;310,5,0\"\nPOLYLINE3D layer=Road closed=1 vertices=\"300,20,0;310,20,0;310,30,0\"\n" +
                "POLYLINE3D layer=Major_Contour_Line closed=1 vertices=\"105,-8,0;115,-8,0;110,-5,0\"\nPOLYLINE3D layer=Minor_Contour_Line closed=1 vertices=\"165,12,0;175,12,0;170,15,0\"\n");
            Open(s);
            // The watercourse that crosses twice gives 75 and the road 76; the watercourse that
            // crosses once gives no row.
            Assert.Equal(new[] { "75:" + HandleOf<Polyline>(s, c => c.StartPoint.X == 100), "76:" + HandleOf<Polyline>(s, c => c.Layer == "Road") }, Check(75));
            // These are all the circles in the drawing. The V's legs meet y 0 at x = 100 +
            // 10·10/12 ≈ 108.333 and 120 − 10·10/12 ≈ 111.667, and the road meets y 20 at x 170.
            Assert.Equal(new[] { "108.333,0", "111.667,0", "170,20" }, s.Entities<Circle>().Select(c => FormattableString.Invariant($"{Math.Round(c.Center.X, 3)},{c.Center.Y}")).ToArray());
            // The check leaves the contours' elevations as they were.
            Assert.Equal(new[] { 100.0, 101, 105 }, s.Entities<Polyline>().Where(c => c.Layer.EndsWith("Contour_Line")).Select(c => c.Elevation).ToArray());
        }

        static DataTable Points(params object[] v)
        {
            var t = new DataTable("pointsList");
            t.Columns.Add("name", typeof(string)); t.Columns.Add("x", typeof(double)); t.Columns.Add("y", typeof(double)); t.Columns.Add("z", typeof(double));
            for (int i = 0; i < v.Length; i += 4) t.Rows.Add(v[i], Convert.ToDouble(v[i + 1]), Convert.ToDouble(v[i + 2]), Convert.ToDouble(v[i + 3]));
            return t;
        }

        /// <summary>
        /// The answer is registered before the command runs, so the StationManager dialog that the
        /// command shows receives this points table.
        /// </summary>
        static void DrawStations(Session s, string command, DataTable points)
        {
            Session.AnswerDialog<StationManager>(f => f.PointsList = points);
            s.Run(command);
        }

        // S1 is clean (its block 0.0004 higher than listed), S2 is off by 0.5 (36), S3 is missing (55; a
        // line lies near it), S4's block and label are 0.5 low (40, 42), S5's block is 5 away (39), X9 is
        // not listed (38); the stations the plug-in draws sit on their insertion points, Odd_STATION does
        // not (37), and Plain_STATION has no label (41). S6 lies below sea level ("-2 . 000" is its label,
        // not a name) and S7's name lies beside its label: both are clean.
        [Fact]
        public void StationsAreCheckedAgainstTheListEnteredInStationManagerAndOnTheMap()
        {
            var s = new Session("LAYER name=Main_STATION color=1\n" +
                "BLOCK name=Odd_STATION base=0,0,0\nCIRCLE center=1,0,0 radius=1\nENDBLOCK\nBLOCK name=Plain_STATION base=0,0,0\nCIRCLE center=0,0,0 radius=1\nENDBLOCK\n" +
                "INSERT layer=Main_STATION name=Odd_STATION at=20,80,0\nTEXT layer=Main_STATION at=20,80,0 height=2.5 text=\"12.5\"\n" +
                "INSERT layer=Main_STATION name=Plain_STATION at=20,60,0\n" +
                "TEXT layer=Main_STATION at=20,40,0 height=2.5 text=\"X9\"\nLINE start=295,300,0 end=305,300,0\n" +
                "INSERT layer=Main_STATION name=Plain_STATION at=20,100,7\nTEXT layer=Main_STATION at=20.2,99.9,7 text=\"S7\"\nTEXT layer=Main_STATION at=17,99,7 text=\"7.000\"\n");
            // These stations form the map side. The list registered before Check(35) moves S2's x
            // from 150 to 150.5, S4's z from 103 to 103.5 and S5's y from 10 to 15, and it adds S3
            // and S7.
            DrawStations(s, "NCCDRAWMAINSTN", Points("S1", 100, 10, 100.5004, "S2", 150, 10, 101, "S4", 60, 10, 103, "S5", 180, 10, 104, "S6", 120, 10, -2));
            // B1 is drawn by the second command and listed with the same values, so it adds no
            // row.
            DrawStations(s, "NCCDRAWBASICSTN", Points("B1", 240, 10, 106));
            // The palette opens only after the stations are drawn, so its checks see them.
            Open(s);
            Session.AnswerDialog<StationManager>(f => f.PointsList = Points("S1", 100, 10, 100.5, "S2", 150.5, 10, 101, "S3", 300, 300, 7,
                "S4", 60, 10, 103.5, "S5", 180, 15, 104, "B1", 240, 10, 106, "S6", 120, 10, -2, "S7", 20, 100, 7));
            // Finds a station block by its exact insertion X and Y.
            Func<double, double, string> block = (x, y) => HandleOf<BlockReference>(s, b => b.Position.X == x && b.Position.Y == y);
            var rows = Check(35);
            // The rows are sorted before the comparison, so the order the check gives them in does
            // not matter. The 40 and 42 rows both carry the S4 block's handle, and the 55 row has
            // no handle, so Check shows S3 from featurelayer.
            Assert.Equal(new[] { "36:" + block(150, 10), "37:" + block(20, 80), "38:" + HandleOf<DBText>(s, t => t.TextString == "X9"),
                "39:" + HandleOf<DBText>(s, t => t.TextString == "S5"), "40:" + block(60, 10), "41:" + block(20, 60), "42:" + block(60, 10), "55:S3" },
                rows.OrderBy(r => r).ToArray());
            // Session.Messages keeps what was printed during the test; one of those messages must
            // contain this text.
            Assert.Contains(Session.Messages, m => m.Contains("لیست ایستگاهها خالی است"));
        }
    
        [Fact]
        public void StationsFarFromAContourOrOffItsHeightAreFlagged()
        {
            // A closed 3D polyline on a contour layer near T3 is no contour.
            var s = new Session(Contours + "POLYLINE3D layer=Major_Contour_Line closed=1 vertices=\"95,310,200;105,310,200;105,315,200\"\n");
            // T1 sits on the elevation-101 contour at that height, and T2 sits on the 105 contour
            // but at 103. T3 lies 280 units from the nearest contour (y 20), next to the closed
            // polyline at z 200.
            DrawStations(s, "NCCDRAWMAINSTN", Points("T1", 30, 4, 101, "T2", 60, 20, 103, "T3", 100, 300, 200));
            Open(s);
            // The three stations differ in X, so X alone picks out a block.
            Func<double, string> block = x => HandleOf<BlockReference>(s, b => b.Position.X == x);
            // T2 gives 72 and T3 gives 71, in that order; T1 is clean.
            Assert.Equal(new[] { "72:" + block(60), "71:" + block(100) }, Check(71));
        }
    }
}
