/*
 * Exports grown figures to an OBJ file and reads it back as text. The first figure checks counts
 * and face order: the collinear steps become one tube, and each tube is a three-vertex ring at
 * each end with three side quads and two end triangles. The second figure checks each ring's shape
 * against its segment, and checks that coordinates are written with a point under a German
 * culture.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using LindenmayerTool;
using SharpGL.SceneGraph;
using Xunit;

namespace LindenmayerTool.Tests
{
    public class ObjExporterTests
    {
        // File > Export OBJ: a new ObjExporter writes LSystem.I() to the chosen file.
        [Fact]
        public void Export_MergesCollinearSegments_IntoCappedTubes()
        {
            // With step 3 and a 90-degree turn, Geometry holds three segments, but the first two
            // run straight up to y = 6 and export as one tube, so only two tubes are written.
            LSystem lsys = new LSystem_Musical { Seed = "FF+F", Iterations = 0, StepSize = 3, RotationAngle = 90, SegmentWidthInitial = 2 };
            LSystem.SetActive(lsys);
            lsys.DoAll();
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".obj");

            new ObjExporter().Export(LSystem.I(), file);

            string[] lines = File.ReadAllLines(file);
            var vertices = lines.Where(l => l.StartsWith("v ")).ToList();
            var faces = lines.Where(l => l.StartsWith("f ")).Select(l => l.Trim()).ToList();
            Assert.Equal(3, lsys.Geometry.Count);
            // Two tubes, two rings each, three vertices per ring, gives 12 vertex lines.
            Assert.Equal(2 * 2 * 3, vertices.Count);
            // Each tube has three side quads and two caps, so there are 10 faces.
            Assert.Equal(2 * (3 + 2), faces.Count);
            Assert.Equal("6", vertices[3].Split(' ')[2]);   // the first tube's far ring is at y = 6
            // OBJ indices are 1-based. The near ring is vertices 1 to 3 and the far ring is 4 to
            // 6; side i joins i, i+3, the next far vertex and the next near vertex, and the caps
            // come after the sides.
            Assert.Equal(new[] { "f 1 4 5 2", "f 2 5 6 3", "f 3 6 4 1", "f 1 2 3", "f 4 5 6" }, faces.Take(5));
            // The second tube's faces are the first tube's shifted by six; indices 5, 8 and 9 pick
            // its first side and its two caps.
            Assert.Equal(new[] { "f 7 10 11 8", "f 7 8 9", "f 10 11 12" }, faces.Where((f, i) => i == 5 || i >= 8));

            // Steps up-left, up-right and along X: each ring stands square round its own segment,
            // with coordinates written with a point under any culture.
            lsys = new LSystem_Musical { Seed = "+F--F-F", Iterations = 0, StepSize = 3, RotationAngle = 45, SegmentWidthInitial = 2 };
            LSystem.SetActive(lsys);
            lsys.DoAll();
            Culture.German(() => new ObjExporter().Export(LSystem.I(), file));

            vertices = File.ReadAllLines(file).Where(l => l.StartsWith("v ")).ToList();
            Assert.DoesNotContain(vertices, v => v.Contains(","));
            var segments = lsys.Geometry.Cast<DrawObject.DO_Line>().ToList();
            // No two of these segments run the same way, so each gets its own six vertices in
            // segment order.
            for (int k = 0; k < segments.Count; k++)
            {
                Vertex d = new Vertex(segments[k].P2.X - segments[k].P1.X, segments[k].P2.Y - segments[k].P1.Y, 0);
                d.UnitLength();
                Vertex sum = new Vertex();
                for (int i = 0; i < 6; i++)
                {
                    // Vertices 6k to 6k+2 form the ring at P1 and 6k+3 to 6k+5 the ring at P2.
                    float[] v = vertices[6 * k + i].Split(' ').Skip(1).Select(c => float.Parse(c, CultureInfo.InvariantCulture)).ToArray();
                    Vertex end = i < 3 ? segments[k].P1 : segments[k].P2;
                    Vertex arm = new Vertex(v[0] - end.X, v[1] - end.Y, v[2] - end.Z);
                    // With SegmentWidthInitial 2, every arm has length 1.
                    Assert.Equal(1, arm.Magnitude(), 3);
                    // A zero dot product with the unit direction d means the arm is perpendicular
                    // to the segment.
                    Assert.Equal(0, arm.X * d.X + arm.Y * d.Y + arm.Z * d.Z, 3);
                    sum += arm;
                }
                // Three unit arms can only sum to zero when they are spaced evenly round the
                // circle.
                Assert.Equal(0, sum.Magnitude(), 3);   // three arms a third of a turn apart
            }
        }
    }
}
