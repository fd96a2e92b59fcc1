/*
 * Checks the plug-in both from outside the test process and as it loads inside it. The first test
 * starts Host.exe under mono on a drawing of two parallel lines, types commands into its standard
 * input and reads everything it prints. The second builds MyCommands against the shipped Support
 * folder, then against an empty one, where loading the standard fails but the object is still
 * created.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace CyroRio.Tests
{
    public class HostTests
    {
        [Fact]
        public void HostStartsRegistersThePluginAndRunsTypedCommands()
        {
            string drawing = Path.Combine(Path.GetTempPath(), "cyrorio-host.dwg");
            File.WriteAllText(drawing, "LWPOLYLINE vertices=\"0,0;50,0\"\nLWPOLYLINE vertices=\"0,-10;50,-10\"\n");
            // Both paths are quoted so that a folder containing spaces stays a single argument.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Host.exe") + "\" \"" + drawing + "\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var host = Process.Start(start))
            {
                // Draws a trench from 20,0 to 20,-10, lists the drawing and quits; closing the
                // input means the host reads no further commands after QUIT.
                host.StandardInput.Write("NCCDRAWTRENCH\n20,0\n20,-10\nLIST\nQUIT\n");
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd() + host.StandardError.ReadToEnd();
                // Allows the host up to a minute to exit.
                Assert.True(host.WaitForExit(60000));
                // Registration reports a command name defined twice and which definition it kept.
                Assert.Contains("Duplicate command NCCDRAWPROJECTBOUNDARY: kept MyCommands.NCCDRAWPROJECTBOUNDARY", output);
                Assert.StartsWith("Command:", output.Split('\n').First(l => l.StartsWith("Command:")));
                Assert.DoesNotContain("Unknown command", output);
                // LIST must print exactly 50 LINE entities on the Trench layer.
                Assert.Equal(50, output.Split('\n').Count(l => l.StartsWith("LINE ") && l.Contains("layer=Trench")));
            }
        }

        [Fact]
        public void LoadDataReadsTheShippedStandardWithItsFavoriteColumn()
        {
            new Session();
            var commands = new MyCommands();
            var standard = commands.tmpDS.Tables["standard"];
            Assert.True(standard.Columns.Contains("favorite"));
            Assert.Contains(standard.Rows.Cast<System.Data.DataRow>(), r => (string)r["Layer_DWG"] == "Major_Contour_Line");

            // A support folder without the standard: the failure is shown and the instance still made.
            string empty = Path.Combine(Path.GetTempPath(), "cyrorio-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(empty);
            // With ACADPREFIX pointing at the empty folder, loading finds no standard XML.
            Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("ACADPREFIX", empty + Path.DirectorySeparatorChar);
            // The constructor still returns, with no standard table, and a message names the
            // missing standard.
            Assert.Null(new MyCommands().tmpDS.Tables["standard"]);
            Assert.Contains(Session.Messages, m => m.Contains("standard_ZAMINI"));
        }
    }
}
