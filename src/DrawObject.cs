/*
 * Holds the records a turtle leaves behind and draws them with SharpGL's immediate-mode calls.
 * Each record carries a DrawTime. The time-based Render compares a playback time with DrawTime and
 * draws the record in a highlight colour while that time lies within one step's span; otherwise it
 * draws the record in its own colour.
 */
using SharpGL;
using SharpGL.SceneGraph;

namespace LindenmayerTool
{
    public abstract class DrawObject
    {
        public enum DO_Type { Line, PointSet, Prefab }

        /// <summary>
        /// Set from the sound's start time when a musical turtle draws the line, in the same units
        /// as the curTime passed to Render.
        /// </summary>
        public int DrawTime = 0;

        /// <summary>
        /// Colour used while highlighted; null falls back to (1,0,0) in Render.
        /// </summary>
        public Vertex? Highlight = null;

        public abstract void Render(OpenGL Renderer);
        public abstract void Render(OpenGL Renderer, Vertex Highlight);
        /// <summary>
        /// The cast needs the current system to be an LSystem_Musical, or it throws
        /// InvalidCastException. Both bounds are inclusive: with DrawTime 100, StepSize 10 and
        /// StepTimeScale 2, times 100 through 120 draw highlighted.
        /// </summary>
        public void Render(OpenGL Renderer, int curTime)
        {
            LSystem_Musical sys = (LSystem_Musical)LSystem.I();

            if ((curTime >= DrawTime)
                && (curTime <= DrawTime + sys.StepSize * sys.StepTimeScale))
                this.Render(Renderer, this.Highlight ?? new Vertex(1.0f, 0.0f, 0.0f));
            else
                Render(Renderer);
        }

        public class DO_Line : DrawObject
        {
            
            public override void Render(OpenGL Renderer)
            {
                // Line width is set before Begin, since OpenGL does not take it between Begin and
                // End.
                Renderer.LineWidth(this.Width);
                Renderer.Begin(OpenGL.GL_LINES);
                    Renderer.Color(this.Colour.X, this.Colour.Y, this.Colour.Z);
                    Renderer.Vertex(this.P1.X, this.P1.Y, this.P1.Z);
                    Renderer.Vertex(this.P2.X, this.P2.Y, this.P2.Z);
                Renderer.End();
            }
            public override void Render(OpenGL Renderer, Vertex Highlight)
            {
                Renderer.LineWidth(this.Width);
                Renderer.Begin(OpenGL.GL_LINES);
                    // Same geometry as the plain render; only the colour is swapped for the
                    // highlight.
                    Renderer.Color(Highlight.X, Highlight.Y, Highlight.Z);
                    Renderer.Vertex(this.P1.X, this.P1.Y, this.P1.Z);
                    Renderer.Vertex(this.P2.X, this.P2.Y, this.P2.Z);
                Renderer.End();
            }

            public Vertex P1 = new Vertex();
            public Vertex P2 = new Vertex();
            public Vertex Colour = new Vertex();
            public float Width = 1.0f;
        }

        public class DO_PointSet : DrawObject
        {
            public override void Render(OpenGL Renderer)
            {}
            public override void Render(OpenGL Renderer, Vertex Highlight)
            { }
        }

        public class DO_Prefab : DrawObject
        {
            public override void Render(OpenGL Renderer)
            { }
            public override void Render(OpenGL Renderer, Vertex Highlight)
            { }
        }
    }
}
