// Stand-in for SharpGL's OpenGL renderer (SharpGL is not served by the package registry here).
// The renderer is not rebuilt: every call is accepted and draws nothing.
namespace SharpGL
{
    public class OpenGL
    {
        public const uint GL_DEPTH_BUFFER_BIT = 0x00000100;
        public const uint GL_COLOR_BUFFER_BIT = 0x00004000;
        public const uint GL_LINES = 0x0001;

        public void Clear(uint mask) { }
        public void LoadIdentity() { }
        public void Ortho(double left, double right, double bottom, double top, double zNear, double zFar) { }
        public void Translate(float x, float y, float z) { }
        public void Flush() { }
        public void LineWidth(float width) { }
        public void Begin(uint mode) { }
        public void Color(float red, float green, float blue) { }
        public void Vertex(float x, float y, float z) { }
        public void End() { }
    }

    public class OpenGLEventArgs : System.EventArgs
    {
        public OpenGLEventArgs(OpenGL gl)
        {
            OpenGL = gl;
        }

        public OpenGL OpenGL { get; private set; }
    }

    public delegate void OpenGLEventHandler(object sender, OpenGLEventArgs args);
}
