using System.IO;
using System.Linq;
using LindenmayerTool;
using Xunit;

namespace LindenmayerTool.Tests
{
    public class ObjExporterTests
    {
        // File > Export OBJ: a new ObjExporter writes LSystem.I() to the chosen file.
        [Fact]
        public void Export_MergesCollinearSegments_IntoCappedTubes()
        {
            LSystem lsys = new LSystem_Musical { Seed = "FF+F", Iterations = 0, StepSize = 3, RotationAngle = 90, SegmentWidthInitial = 2 };
            LSystem.SetActive(lsys);
            lsys.DoAll();
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".obj");

            new ObjExporter().Export(LSystem.I(), file);

            string[] lines = File.ReadAllLines(file);
            var vertices = lines.Where(l => l.StartsWith("v ")).ToList();
            var faces = lines.Where(l => l.StartsWith("f ")).Select(l => l.Trim()).ToList();
            Assert.Equal(3, lsys.Geometry.Count);
            Assert.Equal(2 * 2 * 3, vertices.Count);
            Assert.Equal(2 * (3 + 2), faces.Count);
            Assert.Equal("6", vertices[3].Split(' ')[2]);   // the first tube's far ring is at y = 6
            Assert.Equal(new[] { "f 1 4 5 2", "f 2 5 6 3", "f 3 6 4 1", "f 1 2 3", "f 4 5 6" }, faces.Take(5));
            Assert.Equal(new[] { "f 7 10 11 8", "f 7 8 9", "f 10 11 12" }, faces.Where((f, i) => i == 5 || i >= 8));
        }
    }
}
