// Stand-in for SharpGL's SceneGraph.Matrix (SharpGL is not served by the package registry here):
// the rotation matrices that the turtle builds and multiplies.
namespace SharpGL.SceneGraph
{
    public class Matrix
    {
        private readonly double[,] values;

        public Matrix(int rows, int columns)
        {
            values = new double[rows, columns];
        }

        public Matrix(double[,] source)
        {
            values = (double[,])source.Clone();
        }

        public Matrix(Matrix source)
            : this(source.values)
        {
        }

        internal double this[int row, int column]
        {
            get { return values[row, column]; }
        }

        public static Matrix Identity(int size)
        {
            Matrix m = new Matrix(size, size);
            for (int i = 0; i < size; i++)
                m.values[i, i] = 1.0;
            return m;
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            int rows = a.values.GetLength(0), inner = a.values.GetLength(1), columns = b.values.GetLength(1);
            Matrix product = new Matrix(rows, columns);
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                    for (int k = 0; k < inner; k++)
                        product.values[r, c] += a.values[r, k] * b.values[k, c];
            return product;
        }
    }
}
