// Stand-in for SharpGL's SceneGraph.Vertex (SharpGL is not served by the package registry here):
// the vector math that the turtle, the OBJ export and the note timing compute with.
using System;

namespace SharpGL.SceneGraph
{
    public struct Vertex
    {
        public Vertex(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vertex(Vertex v)
            : this(v.X, v.Y, v.Z)
        {
        }

        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public float Magnitude()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        /// <summary>
        /// Scales this vertex in place to a length of one; a zero vertex stays as it is.
        /// </summary>
        public void UnitLength()
        {
            float m = Magnitude();
            if (m == 0.0f) return;
            X /= m;
            Y /= m;
            Z /= m;
        }

        public static Vertex operator +(Vertex a, Vertex b)
        {
            return new Vertex(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vertex operator *(Vertex v, float s)
        {
            return new Vertex(v.X * s, v.Y * s, v.Z * s);
        }

        /// <summary>
        /// The vertex as a row vector times a 3x3 matrix.
        /// </summary>
        public static Vertex operator *(Vertex v, Matrix m)
        {
            return new Vertex(
                (float)(v.X * m[0, 0] + v.Y * m[1, 0] + v.Z * m[2, 0]),
                (float)(v.X * m[0, 1] + v.Y * m[1, 1] + v.Z * m[2, 1]),
                (float)(v.X * m[0, 2] + v.Y * m[1, 2] + v.Z * m[2, 2]));
        }
    }
}
