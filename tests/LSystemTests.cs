using System;
using System.IO;
using System.Linq;
using LindenmayerTool;
using SharpGL.SceneGraph;
using Xunit;

// Every test works on the one shared LSystem.I(), so none may run beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LindenmayerTool.Tests
{
    internal static class Culture
    {
        public static void German(Action action)
        {
            var thread = System.Threading.Thread.CurrentThread;
            var old = thread.CurrentCulture;
            thread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { action(); }
            finally { thread.CurrentCulture = old; }
        }
    }

    public class LSystemTests
    {
        private static string WriteLsys(params string[] lines)
        {
            string folder = Path.Combine(Path.GetTempPath(), "LindenmayerTool.Tests");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, Path.GetRandomFileName() + ".lsys");
            File.WriteAllLines(file, lines);
            return file;
        }

        // File > Open: LoadFromFile, SetActive, DoAll, as Menu_Click_Open joins them.
        [Fact]
        public void Open_GrowsTheSystemThatTheFileDescribes()
        {
            string file = WriteLsys(
                "# a plant",
                "w: A",
                "p1: A --> F[+!A]'B",
                "p2: B (0.5) --> F",
                "p2: B (0.5) --> FF",
                "Iterations: 2",
                "StepSize: 2",
                "AngleIncrement: 90",
                "WidthStart: 5",
                "WidthDecrement: 0.2",
                "Colour: ff0000, zz, 0000ff");

            // The file's numbers are read the same under a culture that writes 0,5.
            LSystem lsys = null;
            Culture.German(() => lsys = LSystem.LoadFromFile(file));
            LSystem.SetActive(lsys);
            lsys.RndGenSeed = 2;
            lsys.DoAll();

            Assert.Equal(2, lsys.Rules.Count);
            Assert.Equal(2, lsys.Rules[1].RHS.Count);
            Assert.Equal("F[+!F[+!A]'B]'FF", lsys.FinalString);

            var lines = lsys.Geometry.Cast<DrawObject.DO_Line>().ToList();
            Assert.Equal(new[] { 5f, 4f, 5f, 5f }, lines.Select(l => (float)System.Math.Round(l.Width, 4)));
            Assert.Equal(-2f, lines[1].P2.X, 4);
            Assert.Equal(2f, lines[1].P2.Y, 4);
            Assert.Equal(6f, lines[3].P2.Y, 4);
            Assert.Equal(new Vertex(1, 0, 0), lines[0].Colour);
            Assert.Equal(new Vertex(0, 0, 0), lines[2].Colour);   // the bad "zz" entry
            Assert.Equal(3, lsys.ColourPalette.Count);
            Assert.Equal(new Vertex(0, 0, 1), lsys.ColourPalette[2]);

            LSystem noColon = LSystem.LoadFromFile(WriteLsys("Iterations 3"));
            Assert.Equal(10, noColon.Iterations);
        }

        // File > Refresh and Random Seed: SeedPrompt stores the number typed, or the text's hash,
        // in RndGenSeed (empty text stores null), then DoAll grows the system again.
        [Fact]
        public void Seed_RepeatsStochasticGrowth_AndTheFinalStringIsCached()
        {
            LSystem lsys = new LSystem_Musical { Seed = new string('B', 24), Iterations = 1 };
            lsys.Rules.Add(new ProductionRule("B", "F", 1.0f));
            lsys.Rules[0].RHS.Add(new Tuple<float, string>(1.0f, "f"));
            LSystem.SetActive(lsys);

            lsys.RndGenSeed = "a seed".GetHashCode();
            lsys.DoAll();
            string first = lsys.FinalString;
            Assert.Contains("F", first);
            Assert.Contains("f", first);
            lsys.DoAll();
            Assert.Equal(first, lsys.FinalString);

            lsys.RndGenSeed = null;
            lsys.DoAll();
            Assert.NotEqual(first, lsys.FinalString);

            lsys.Seed = "F";
            Assert.NotEqual("F", lsys.GetFinalItteration());
            Assert.Equal("F", lsys.GetFinalItteration(false));
        }

        // File > Axis Wrap: ApplyWrap sets RingAdjustment from the figure's height and grows it
        // again; answering No on Close runs UnApplyWrap.
        [Fact]
        public void AxisWrap_BendsTheFigureOutOfItsPlane_AndUnwrapFlattensIt()
        {
            LSystem lsys = new LSystem_Musical { Seed = "FFFF+FF", Iterations = 0, StepSize = 3, RotationAngle = 90 };
            LSystem.SetActive(lsys);

            lsys.RingAdjustment = 360.0f / 12;   // height 12, overlap 100%
            lsys.DoAll();
            Assert.Contains(lsys.Geometry.Cast<DrawObject.DO_Line>(), l => Math.Abs(l.P2.Z) > 1);

            lsys.UnApplyWrap();
            Assert.Null(lsys.RingAdjustment);
            Assert.All(lsys.Geometry.Cast<DrawObject.DO_Line>(), l => Assert.Equal(0, l.P2.Z, 4));
        }
    }
}
