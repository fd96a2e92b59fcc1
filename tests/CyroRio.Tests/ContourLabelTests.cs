using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace CyroRio.Tests
{
    /// <summary>NCCDRAWCONTOURLABEL, NCCDRAWMULTICONTOURLABELS and LineJigger.</summary>
    public class ContourLabelTests
    {
        // Ground rises to the north. The 105 contour has a vertex at x=70; the 110 one is drawn westward.
        const string Contours =
            "LAYER name=Major_Contour_Line color=34\nLAYER name=Minor_Contour_Line color=8\n" +
            "LWPOLYLINE layer=Major_Contour_Line elevation=100 vertices=\"0,0;100,0\"\n" +
            "LWPOLYLINE layer=Minor_Contour_Line elevation=101 vertices=\"0,2;100,2\"\n" +
            "LWPOLYLINE layer=Minor_Contour_Line elevation=102 vertices=\"0,4;100,4\"\n" +
            "LWPOLYLINE layer=Minor_Contour_Line elevation=103 vertices=\"0,6;100,6\"\n" +
            "LWPOLYLINE layer=Minor_Contour_Line elevation=104 vertices=\"0,8;100,8\"\n" +
            "LWPOLYLINE layer=Major_Contour_Line elevation=105 vertices=\"0,10;70,10;100,10\"\n" +
            "LWPOLYLINE layer=Minor_Contour_Line elevation=106 vertices=\"0,12;100,12\"\n" +
            "LWPOLYLINE layer=Minor_Contour_Line elevation=107 vertices=\"0,14;100,14\"\n" +
            "LWPOLYLINE layer=Minor_Contour_Line elevation=108 vertices=\"0,16;100,16\"\n" +
            "LWPOLYLINE layer=Minor_Contour_Line elevation=109 vertices=\"0,18;100,18\"\n" +
            "LWPOLYLINE layer=Major_Contour_Line elevation=110 vertices=\"100,20;0,20\"\n";

        /// <summary>The angle in [0, 2π): 0 is a label read eastward with its top to the north (uphill here).</summary>
        static double Turn(double a) => ((a % (2 * Math.PI)) + 2 * Math.PI) % (2 * Math.PI);
        static void Upright(double rotation) => Assert.True(Math.Min(Turn(rotation), 2 * Math.PI - Turn(rotation)) < 1e-6, "rotation " + rotation);

        [Fact]
        public void ContourLabelLabelsTheNearestMajorContourAlongItFacingUphill()
        {
            var s = new Session(Contours);
            s.Run("NCCDRAWCONTOURLABEL", "30,10.5");
            var label = Assert.Single(s.Entities<MText>());
            Assert.Equal("105.00", label.Contents);
            Assert.Equal("Major_Contour_Line_T", label.Layer);
            Assert.Equal(30, label.Location.X, 6);
            Assert.Equal(10, label.Location.Y, 6);
            Assert.Equal(2, label.TextHeight, 6);
            Upright(label.Rotation);

            // On the contour drawn westward the label still reads with its top uphill.
            s.Run("NCCDRAWCONTOURLABEL", "40,19.5");
            var west = s.Entities<MText>().Single(t => t.Contents == "110.00");
            Assert.Equal(20, west.Location.Y, 6);
            Upright(west.Rotation);

            // No major contour within the search radius: nothing is drawn.
            s.Run("NCCDRAWCONTOURLABEL", "30,50");
            Assert.Equal(2, s.Entities<MText>().Length);

            // A closed 3D polyline on the layer, within the search radius, is no contour.
            s = new Session("LWPOLYLINE layer=Major_Contour_Line elevation=100 vertices=\"0,0;100,0\"\nLWPOLYLINE layer=Minor_Contour_Line elevation=101 vertices=\"0,0.5;100,0.5\"\n" +
                "POLYLINE3D layer=Major_Contour_Line closed=1 vertices=\"0,4,0;100,4,0;100,6,0;0,6,0\"\n");
            s.Run("NCCDRAWCONTOURLABEL", "30,0.2");
            Assert.Equal("100.00", Assert.Single(s.Entities<MText>()).Contents);
        }

        [Fact]
        public void MultiContourLabelsLabelsEachCrossedMajorContourOnceAtTheCrossing()
        {
            // The line also crosses a closed 3D polyline on the layer, which is no contour.
            var s = new Session(Contours + "POLYLINE3D layer=Major_Contour_Line closed=1 vertices=\"60,-36,0;80,-36,0;80,-34,0;60,-34,0\"\n");
            Assert.Contains("NCCDRAWMULTICONTOURLABELS", s.Host.Commands.Keys);
            s.Run("NCCDRAWMULTICONTOURLABELS", "70,-40", "70,25");
            var labels = s.Entities<MText>().OrderBy(t => t.Location.Y).ToArray();
            Assert.Equal(new[] { "100.00", "105.00", "110.00" }, labels.Select(t => t.Contents));
            Assert.Equal(new double[] { 0, 10, 20 }, labels.Select(t => Math.Round(t.Location.Y, 6)));
            Assert.All(labels, t => Assert.Equal(70, t.Location.X, 6));
            Assert.All(labels, t => Assert.Equal("Major_Contour_Line_T", t.Layer));
            Assert.All(labels, t => Upright(t.Rotation));
            // The helper lines drawn for the crossings are gone.
            Assert.Empty(s.Entities<Line>());
        }

        [Fact]
        public void CancellingTheSecondPointDrawsNothing()
        {
            var s = new Session(Contours);
            // A line from here to the origin would cross all three contours.
            s.Run("NCCDRAWMULTICONTOURLABELS", "70,25", "*cancel*");
            Assert.Equal(11, s.List().Length);
        }
    }
}
