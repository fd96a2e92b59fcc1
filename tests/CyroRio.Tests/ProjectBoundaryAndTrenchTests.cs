using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using CyroRio.Forms;
using NetTopologySuite.Geometries;
using Xunit;

namespace CyroRio.Tests
{
    /// <summary>NCCDRAWPROJECTBOUNDARY and NCCDRAWPROJECTBOUNDARY_ALPHASHAPEMETHOD.</summary>
    public class ProjectBoundaryTests
    {
        /// <summary>Spot heights every 10 units on an L: the 0..100 square less the notch x, y > 40.</summary>
        static readonly Coordinate[] L = Enumerable.Range(0, 11).SelectMany(i => Enumerable.Range(0, 11).Select(j => new Coordinate(10 * i, 10 * j)))
            .Where(c => c.X <= 40 || c.Y <= 40).ToArray();

        static Session Drawing(IEnumerable<Coordinate> points)
        {
            var d = new StringBuilder("LAYER name=Spot_Height color=7\n");
            foreach (var p in points) d.Append("POINT layer=Spot_Height at=" + p.X + "," + p.Y + ",100\n");
            return new Session(d.ToString());
        }

        static void Fill(AutoBoundary f, int precision) { f.checkBox_spotheight.Checked = true; f.trackBar_precision.Value = precision; }

        /// <summary>The boundaries drawn, on the standard's layer with its linetype.</summary>
        static Polyline[] Boundaries(Session s)
        {
            var pls = s.Entities<Polyline>().Where(p => p.Layer == "Boundary_Limit").ToArray();
            Assert.All(pls, pl => Assert.Equal("Telbevex_Border", pl.Linetype));
            Assert.Contains(s.List(), l => l.StartsWith("LWPOLYLINE") && l.Contains("layer=Boundary_Limit linetype=Telbevex_Border"));
            return pls;
        }

        static Polyline Boundary(Session s) => Assert.Single(Boundaries(s));

        /// <summary>Every spot height inside or on the outline, the notch outside.</summary>
        static void AssertOutlinesTheL(Polyline pl)
        {
            var ring = Enumerable.Range(0, pl.NumberOfVertices).Select(i => new Coordinate(pl.GetPoint2dAt(i).X, pl.GetPoint2dAt(i).Y)).ToList();
            if (!ring[0].Equals2D(ring[ring.Count - 1])) ring.Add(ring[0]);
            var shape = new GeometryFactory().CreatePolygon(ring.ToArray());
            Assert.All(L, p => Assert.True(shape.Covers(new Point(p)), p.ToString()));
            Assert.False(shape.Contains(new Point(75, 75)));
        }

        [Fact]
        public void ConcaveHullCommandDrawsAClosedBoundaryAroundTheL()
        {
            var s = Drawing(L);
            Session.AnswerDialog<AutoBoundary>(f => Fill(f, 11));
            s.Run("NCCDRAWPROJECTBOUNDARY");
            var pl = Boundary(s);
            Assert.True(pl.Closed);
            AssertOutlinesTheL(pl);
            using (var tr = s.Db.TransactionManager.StartTransaction())
            {
                var layer = (LayerTableRecord)tr.GetObject(((LayerTable)tr.GetObject(s.Db.LayerTableId, OpenMode.ForRead))["Boundary_Limit"], OpenMode.ForRead);
                Assert.Equal(1, layer.Color.ColorIndex);
                Assert.Equal("Telbevex_Border", ((LinetypeTableRecord)tr.GetObject(layer.LinetypeObjectId, OpenMode.ForRead)).Name);
            }
        }

        [Fact]
        public void AlphaShapeCommandOutlinesTheL()
        {
            var s = Drawing(L);
            Session.AnswerDialog<AutoBoundary>(f => Fill(f, 10));
            s.Run("NCCDRAWPROJECTBOUNDARY_ALPHASHAPEMETHOD");
            var pl = Boundary(s);
            Assert.Equal(pl.GetPoint2dAt(0), pl.GetPoint2dAt(pl.NumberOfVertices - 1));
            AssertOutlinesTheL(pl);
        }

        /// <summary>An island of four points far from the L makes a second part, which the
        /// polygonizer gives first; the union must still start from the largest part, and each
        /// part gets an outline of its own.</summary>
        [Fact]
        public void AlphaShapeCommandKeepsTheLargestOfSeveralParts()
        {
            var island = new[] { new Coordinate(-60, -60), new Coordinate(-50, -60), new Coordinate(-60, -50), new Coordinate(-50, -50) };
            var s = Drawing(L.Concat(island));
            Session.AnswerDialog<AutoBoundary>(f => Fill(f, 10));
            s.Run("NCCDRAWPROJECTBOUNDARY_ALPHASHAPEMETHOD");
            var outlines = Boundaries(s).OrderBy(p => p.GeometricExtents.MinPoint.X).ToArray();
            Assert.Equal(2, outlines.Length);
            var e = outlines[0].GeometricExtents;
            Assert.Equal(new double[] { -60, -60, -50, -50 }, new[] { e.MinPoint.X, e.MinPoint.Y, e.MaxPoint.X, e.MaxPoint.Y });
            AssertOutlinesTheL(outlines[1]);
        }

        /// <summary>The 0..100 grid less its nine points inside 30..70: CreateAlphaShape gives the
        /// outline with one hole, and the command with the holes option draws both (the hole's
        /// corners cut by kept triangles).</summary>
        [Fact]
        public void AlphaShapeOutlinesTheGridAndDrawsItsHole()
        {
            var grid = Enumerable.Range(0, 11).SelectMany(i => Enumerable.Range(0, 11).Select(j => new Coordinate(10 * i, 10 * j)))
                .Where(c => c.X <= 30 || c.X >= 70 || c.Y <= 30 || c.Y >= 70).ToList();
            var shape = Assert.IsType<NetTopologySuite.Geometries.Polygon>(Classes.AlphaShapeEngine.CreateAlphaShape(grid, 10));
            Assert.Equal((10000.0, 1), (shape.Shell.Envelope.Area, shape.NumInteriorRings));
            Assert.Equal(8600, shape.Area, 6);
            var s = Drawing(grid);
            Session.AnswerDialog<AutoBoundary>(f => { Fill(f, 10); f.checkBox_holes.Checked = true; });
            s.Run("NCCDRAWPROJECTBOUNDARY_ALPHASHAPEMETHOD");
            var drawn = s.Entities<Polyline>().Where(p => p.Layer == "Boundary_Limit").Select(p => p.GeometricExtents)
                .Select(e => new[] { e.MinPoint.X, e.MinPoint.Y, e.MaxPoint.X, e.MaxPoint.Y }).ToList();
            Assert.Equal(new[] { new[] { 0.0, 0, 100, 100 }, new[] { 30.0, 30, 70, 70 } }, drawn);
        }

        /// <summary>Each check box adds its own objects only: contours are not plain polylines and
        /// plain polylines are not contours; closed 3D polylines are neither. The largest precision
        /// makes the hull convex, in both commands.</summary>
        [Theory]
        [InlineData(false, false, true, true, -50, -50, 100, 50)]
        [InlineData(true, true, false, false, 0, 60, 210, 210)]
        public void TheCheckBoxesChooseThePointSources(bool spots, bool polylines, bool contours, bool blocks, double x0, double y0, double x1, double y1)
        {
            foreach (var command in new[] { "NCCDRAWPROJECTBOUNDARY", "NCCDRAWPROJECTBOUNDARY_ALPHASHAPEMETHOD" })
            {
                var s = new Session("LAYER name=Major_Contour_Line color=34\nBLOCK name=B base=0,0,0\nPOINT at=0,0,0\nENDBLOCK\n" +
                    "LWPOLYLINE layer=Major_Contour_Line vertices=\"0,0;100,0;100,50\"\nLWPOLYLINE vertices=\"200,200;210,200;210,210\"\n" +
                    "INSERT name=B at=-50,-50,0\nPOINT layer=Spot_Height at=0,60,0\n" +
                    "POLYLINE3D closed=1 vertices=\"0,0,1;300,0,1;300,300,1\"\nPOLYLINE3D layer=Major_Contour_Line closed=1 vertices=\"0,0,1;300,0,1;300,300,1\"\n");
                Session.AnswerDialog<AutoBoundary>(f =>
                {
                    f.checkBox_spotheight.Checked = spots; f.checkBox_polylines.Checked = polylines;
                    f.checkBox_contours.Checked = contours; f.checkBox_blocks.Checked = blocks;
                    f.trackBar_precision.Value = f.trackBar_precision.Maximum;
                });
                s.Run(command);
                var e = Boundary(s).GeometricExtents;
                Assert.Equal(new[] { x0, y0, x1, y1 }, new[] { e.MinPoint.X, e.MinPoint.Y, e.MaxPoint.X, e.MaxPoint.Y });
            }
        }

        /// <summary>The tile command (its name is taken by the first boundary command, so it is
        /// called directly) outlines the drawing and leaves a region the user drew alone.</summary>
        [Fact]
        public void TileBoundaryLeavesTheUsersRegionsAlone()
        {
            var s = new Session("LINE start=0,0,0 end=100,0,0\nLINE start=0,0,0 end=0,100,0\nREGION loops=\"200,200;210,200;210,210;200,210\"\n");
            InputQueue.Enqueue(new[] { "30" });
            new MyCommands().NCCDRAWPROJECTBOUNDARY_OLD();
            Assert.Equal(100, Assert.Single(s.Entities<Region>()).Area, 6);
            Assert.NotEmpty(s.Entities<Polyline>());
            Assert.All(s.Entities<Polyline>(), p => Assert.Equal("Boundary_Limit", p.Layer));
        }

        [Fact]
        public void CancelInTheDialogDrawsNothing()
        {
            var s = Drawing(L);
            foreach (var command in new[] { "NCCDRAWPROJECTBOUNDARY", "NCCDRAWPROJECTBOUNDARY_ALPHASHAPEMETHOD" })
            {
                Session.AnswerDialog<AutoBoundary>(f => Fill(f, 12), DialogResult.Cancel);
                s.Run(command);
            }
            Assert.Equal(L.Length, s.List().Length);
        }
    }

    /// <summary>NCCDRAWTRENCH and NCCDRAWEMBANKMENT.</summary>
    public class TrenchTests
    {
        /// <summary>The ticks drawn from the top line y = 0 toward the bottom line at y = bottom:
        /// one every unit from 0 to 49, short (to the middle) then long (to the bottom line).</summary>
        static void AssertTicks(IEnumerable<Line> ticks, double bottom)
        {
            var t = ticks.OrderBy(l => l.StartPoint.X).ToList();
            Assert.Equal(50, t.Count);
            for (int i = 0; i < t.Count; i++)
            {
                Assert.Equal(i, t[i].StartPoint.X, 6);
                Assert.Equal(0, t[i].StartPoint.Y, 6);
                Assert.Equal(i, t[i].EndPoint.X, 6);
                Assert.Equal(i % 2 == 0 ? bottom / 2 : bottom, t[i].EndPoint.Y, 6);
            }
        }

        /// <summary>A top line bent twice, its segments 10.2 units long, inside two rectangles.</summary>
        const string BentTop = "LWPOLYLINE vertices=\"0,0;10.2,0;10.2,10.2;20.4,10.2\"\n" +
            "LWPOLYLINE closed=1 vertices=\"-5,-5;30,-5;30,30;-5,30\"\nLWPOLYLINE closed=1 vertices=\"-10,-10;35,-10;35,35;-10,35\"\n";

        /// <summary>One tick a unit along the bent top line, from 0 to 30, each square to the
        /// segment it starts on: only the middle segment (x = 10.2) has level ticks.</summary>
        static void AssertSquareToTheBentTop(ICollection<Line> ticks, int passes)
        {
            Assert.Equal(31 * passes, ticks.Count);
            Assert.All(ticks, t => Assert.Equal(0, Math.Abs(t.StartPoint.X - 10.2) < 1e-9 && t.StartPoint.Y > 0 ? t.EndPoint.Y - t.StartPoint.Y : t.EndPoint.X - t.StartPoint.X, 6));
        }

        [Fact]
        public void TrenchDrawsAlternatingTicksToTheBottomLine()
        {
            var s = new Session("LINE start=0,0,0 end=50,0,0\nLINE start=0,10,0 end=50,10,0\n");
            s.Run("NCCDRAWTRENCH", "25,0", "25,10");
            var ticks = s.Entities<Line>().Where(l => l.Layer == "Trench").ToList();
            AssertTicks(ticks, 10);
            Assert.All(ticks, l => Assert.Equal(256, l.ColorIndex));
            Assert.Equal(52, s.List().Length);
            using (var tr = s.Db.TransactionManager.StartTransaction())
            {
                var layer = (LayerTableRecord)tr.GetObject(((LayerTable)tr.GetObject(s.Db.LayerTableId, OpenMode.ForRead))["Trench"], OpenMode.ForRead);
                Assert.Equal("Telbevex_0", ((LinetypeTableRecord)tr.GetObject(layer.LinetypeObjectId, OpenMode.ForRead)).Name);
            }

            s = new Session(BentTop);
            s.Run("NCCDRAWTRENCH", "5,0", "30,10");
            AssertSquareToTheBentTop(s.Entities<Line>().Where(l => l.Layer == "Trench").ToList(), 1);
        }

        [Fact]
        public void EmbankmentDrawsOnePassTowardEachBottomLine()
        {
            var s = new Session("LWPOLYLINE vertices=\"0,0;50,0\"\nPOLYLINE2D vertices=\"0,10;50,10\"\nLINE start=0,-10,0 end=50,-10,0\n");
            s.Run("NCCDRAWEMBANKMENT", "25,0", "25,10", "25,-10");
            var ticks = s.Entities<Line>().Where(l => l.Layer == "Embankment").ToList();
            AssertTicks(ticks.Where(l => l.EndPoint.Y > 0), 10);
            AssertTicks(ticks.Where(l => l.EndPoint.Y < 0), -10);
            Assert.Equal(103, s.List().Length);

            s = new Session(BentTop);
            s.Run("NCCDRAWEMBANKMENT", "5,0", "30,10", "35,10");
            AssertSquareToTheBentTop(s.Entities<Line>().Where(l => l.Layer == "Embankment").ToList(), 2);
        }

        [Fact]
        public void PickingNothingEndsWithoutDrawing()
        {
            var s = new Session("LINE start=0,0,0 end=50,0,0\nLINE start=0,10,0 end=50,10,0\nLINE start=0,-10,0 end=50,-10,0\n");
            s.Run("NCCDRAWTRENCH", "");
            s.Run("NCCDRAWEMBANKMENT", "25,0", "25,10", "*cancel*");
            Assert.Equal(3, s.List().Length);
        }
    }
}
