using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace CyroRio.Tests
{
    /// <summary>NCCDRAWSHEETS and NCCDRAWDIRECTION.</summary>
    public class SheetsAndDirectionTests
    {
        // Two boundaries, each about two 800 x 600 sheets wide and one high at 1:1000.
        const string Boundaries =
            "LAYER name=Boundary_Limit color=1\n" +
            "LWPOLYLINE layer=Boundary_Limit closed=1 vertices=\"50,50;1550,50;1550,550;50,550\"\n" +
            "LWPOLYLINE layer=Boundary_Limit closed=1 vertices=\"3050,50;4550,50;4550,550;3050,550\"\n";

        static Polyline[] Sheets(Session s) => s.Entities<Polyline>().Where(p => p.Layer == "Sheet").ToArray();
        static string[] Labels(Session s) => s.Entities<DBText>().Where(t => t.Layer == "Sheet_T").OrderBy(t => t.AlignmentPoint.X).Select(t => t.TextString).ToArray();

        [Fact]
        public void SheetsCoverTheBoundaryWithNumberedSheets()
        {
            var s = new Session(Boundaries);
            s.Run("NCCDRAWSHEETS", "50,300");
            var sheets = Sheets(s);
            Assert.Equal(2, sheets.Length);
            Assert.All(sheets, p =>
            {
                Assert.True(p.Closed);
                var e = p.GeometricExtents;
                Assert.Equal(800, e.MaxPoint.X - e.MinPoint.X, 6);
                Assert.Equal(600, e.MaxPoint.Y - e.MinPoint.Y, 6);
            });
            Assert.Equal(new double[] { 0, 800 }, sheets.Select(p => p.GeometricExtents.MinPoint.X).OrderBy(x => x));
            var labels = s.Entities<DBText>().OrderBy(t => t.AlignmentPoint.X).ToArray();
            Assert.Equal(new[] { "A001", "A002" }, labels.Select(t => t.TextString));
            Assert.All(labels, t => Assert.Equal("Sheet_T", t.Layer));
            Assert.Equal(new double[] { 400, 1200 }, labels.Select(t => t.AlignmentPoint.X));
            Assert.All(labels, t => Assert.Equal(300, t.AlignmentPoint.Y, 6));
        }

        [Fact]
        public void SecondRunErasesTheSheetsInsideOrContinuesTheNumbering()
        {
            var s = new Session(Boundaries);
            s.Run("NCCDRAWSHEETS", "50,300");
            var first = Sheets(s).Select(p => p.Handle).ToArray();

            // Declining to erase the sheets already there changes nothing.
            Session.Replies.Enqueue(DialogResult.No);
            s.Run("NCCDRAWSHEETS", "50,300");
            Assert.Equal(first, Sheets(s).Select(p => p.Handle));

            // Yes: the old sheets and their labels go, new ones are drawn and numbered from A001.
            s.Run("NCCDRAWSHEETS", "50,300");
            Assert.Equal(2, Session.Messages.Count);
            Assert.Equal(2, Sheets(s).Length);
            Assert.Empty(Sheets(s).Select(p => p.Handle).Intersect(first));
            Assert.Equal(new[] { "A001", "A002" }, Labels(s));

            // Another boundary without sheets: the numbering continues after A002.
            s.Run("NCCDRAWSHEETS", "3050,300");
            Assert.Contains("2", Session.Messages.Last());
            Assert.Equal(4, Sheets(s).Length);
            Assert.Equal(new[] { "A001", "A002", "A003", "A004" }, Labels(s));
        }

        [Fact]
        public void SheetsThatMissTheBoundaryAreDropped()
        {
            // An L: the grid's top-right sheet (800..1600, 600..1200) lies outside it.
            var s = new Session("LWPOLYLINE closed=1 vertices=\"50,50;1550,50;1550,550;700,550;700,1150;50,1150\"\n");
            s.Run("NCCDRAWSHEETS", "50,600");
            Assert.Equal(3, Sheets(s).Length);
            var labels = s.Entities<DBText>().ToDictionary(t => t.TextString, t => (t.AlignmentPoint.X, t.AlignmentPoint.Y));
            // Top row first, then left to right.
            Assert.Equal((400.0, 900.0), labels["A001"]);
            Assert.Equal((400.0, 300.0), labels["A002"]);
            Assert.Equal((1200.0, 300.0), labels["A003"]);
        }

        /// <summary>An old-style boundary and an old-style sheet inside it are read as well: the
        /// view goes to the boundary, the old sheet and its label are erased, new ones drawn.</summary>
        [Fact]
        public void OldStylePolylinesServeAsBoundaryAndOldSheets()
        {
            var s = new Session("LAYER name=Sheet color=5\nPOLYLINE2D layer=Boundary_Limit closed=1 vertices=\"50,50;1550,50;1550,550;50,550\"\n" +
                "POLYLINE2D layer=Sheet closed=1 vertices=\"0,0;800,0;800,600;0,600\"\nTEXT layer=Sheet_T at=400,300,0 height=60 text=\"A007\"\n");
            s.Run("NCCDRAWSHEETS", "50,300");
            var view = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.GetCurrentView();
            Assert.Equal(new double[] { 800, 300 }, new[] { view.CenterPoint.X, view.CenterPoint.Y });
            Assert.Empty(s.Entities<Polyline2d>().Where(p => p.Layer == "Sheet"));
            Assert.Equal(2, Sheets(s).Length);
            Assert.Equal(new[] { "A001", "A002" }, Labels(s));
        }

        [Fact]
        public void DirectionInsertsTheNorthArrowTurnedToTheAzimuth()
        {
            var s = new Session(Boundaries);
            s.Run("NCCDRAWDIRECTION", "100,100", "200,100");
            var arrow = Assert.Single(s.Entities<BlockReference>());
            Assert.Equal("Telbevex_DIRECTION", arrow.Name);
            Assert.Equal("Direction", arrow.Layer);
            Assert.Equal(100, arrow.Position.X, 6);
            Assert.Equal(100, arrow.Position.Y, 6);
            // Due east: the arrow, drawn pointing north, is turned a quarter turn clockwise.
            Assert.Equal(-Math.PI / 2, arrow.Rotation, 6);
            Assert.Equal(1, arrow.ScaleFactors.X, 6);
        }
    }
}
