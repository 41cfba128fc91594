/*
 * Runs short turtle strings through Do on a fresh active system and checks the line segments left
 * in Geometry: their ends, widths, colours and the unknown symbols recorded. Draw uses steps of 3,
 * turns of 90 degrees and width 5, so every point lands on a multiple of 3.
 */
using System.Collections.Generic;
using System.Linq;
using LindenmayerTool;
using SharpGL.SceneGraph;
using Xunit;

namespace LindenmayerTool.Tests
{
    // The turtle's rules, through LSystem_Musical.Do as DoAll reaches it.
    public class TurtleTests
    {
        private static List<DrawObject.DO_Line> Draw(string str)
        {
            LSystem_Musical sys = new LSystem_Musical { StepSize = 3, RotationAngle = 90, SegmentWidthInitial = 5, SegmentWidthDecrement = 0.2f };
            LSystem.SetActive(sys);
            sys.Do(str);
            return sys.Geometry.Cast<DrawObject.DO_Line>().ToList();
        }

        /// <summary>
        /// Only X and Y are compared, to four decimals, because these walks stay in one plane.
        /// </summary>
        private static void AssertAt(float x, float y, Vertex v)
        {
            Assert.Equal(x, v.X, 4);
            Assert.Equal(y, v.Y, 4);
        }

        [Fact]
        public void Branch_ReturnsToWhereItStarted_AndCutDropsTheRestOfIt()
        {
            // F reaches (0,3) and the branch's F ends at (-3,3). After the branch the turtle is
            // back at (0,3) facing up, so the last F runs to (0,6).
            var lines = Draw("F[+F]F");
            AssertAt(-3, 3, lines[1].P2);   // + turns left
            AssertAt(0, 3, lines[2].P1);
            AssertAt(0, 6, lines[2].P2);

            // The % drops the rest of its branch, so the F after it draws nothing and only three
            // lines remain.
            lines = Draw("F[+F%F]F");
            Assert.Equal(3, lines.Count);
            AssertAt(0, 3, lines[2].P1);
            AssertAt(0, 6, lines[2].P2);

            // The plain LSystem's own Do keeps the same rule, and a cut at the very end is harmless.
            LSystem plain = new LSystem { StepSize = 3, RotationAngle = 90 };
            LSystem.SetActive(plain);
            plain.Do("F[+F%F]F%");
            lines = plain.Geometry.Cast<DrawObject.DO_Line>().ToList();
            Assert.Equal(3, lines.Count);
            AssertAt(0, 6, lines[2].P2);
        }

        [Fact]
        public void Turtle_NarrowsStepsThroughThePalette_AndMovesWithoutDrawing()
        {
            // ! narrows width 5 to 4 with decrement 0.2. One ' moves the palette from white to
            // red, and four ' in all wrap it back to white.
            var lines = Draw("!F'F'''fF");

            Assert.Equal(3, lines.Count);
            Assert.All(lines, l => Assert.Equal(4f, l.Width, 4));
            Assert.Equal(new Vertex(1, 1, 1), lines[0].Colour);
            Assert.Equal(new Vertex(1, 0, 0), lines[1].Colour);
            Assert.Equal(new Vertex(1, 1, 1), lines[2].Colour);   // four steps wrap round
            // F, F and then the undrawn f move the turtle to y = 9 before the last line starts.
            AssertAt(0, 9, lines[2].P1);
        }

        [Fact]
        public void UnknownSymbol_DrawsNothing_AndIsRecordedOnce()
        {
            // X draws nothing, so the second F continues from (0,3) to (0,6), and X is listed once
            // although it appears twice.
            var lines = Draw("FXFX");

            Assert.Equal(2, lines.Count);
            AssertAt(0, 6, lines[1].P2);
            Assert.Equal(new[] { "X" }, LSystem.I().UserDefTokens);
        }
    }
}
