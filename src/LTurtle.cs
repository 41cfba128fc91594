/*
 * Keeps a 3D turtle's state and applies one L-system symbol at a time to it. Turns build a
 * rotation matrix about one of three axes. Depending on CurveAdjustOnForward, they either apply it
 * to the heading at once or collect it in PendingRotation until the next forward move. Forward
 * moves step the position by heading × StepSize and, when drawing, append a line record to the
 * shared geometry list. Angles, sizes, palettes and switches are read from LSystem.I() at each
 * call, so a changed setting affects only later steps.
 */
using System;
using SharpGL;
using SharpGL.SceneGraph;
using System.Collections.Generic;

namespace LindenmayerTool
{
    public class LTurtle
    {
        /// <summary>
        /// Each member's value is the byte of the symbol it answers to, so a symbol character can
        /// be cast straight to an Operation.
        /// </summary>
        public enum Operation : byte
        {
            MoveForwardAndDraw = (byte)'F',
            MoveForwardNotDraw = (byte)'f',
            TurnLeft = (byte)'+',
            TurnRight = (byte)'-',
            PitchUp = (byte)'^',
            PitchDown = (byte)'&',
            RollLeft = (byte)'\\',
            RollRight = (byte)'/',
            TurnAround = (byte)'|',
            RotateToVertical = (byte)'$',
            BranchStart = (byte)'[',
            BranchEnd = (byte)']',
            PolygonStart = (byte)'{',
            MoveForwardAndDraw_NoVertex = (byte)'G',
            RecordVertex = (byte)'.',
            PolygonEnd = (byte)'}',
            PredefinedSurface = (byte)'~',
            SegmentDiameterDecrement = (byte)'!',
            ColourIndexeIncrement = (byte)'\'',
            CutBranch = (byte)'%'
        }

        public Vertex Position;
        /// <summary>
        /// Heading vector, brought back to unit length after each change; it starts pointing along
        /// +Y.
        /// </summary>
        public Vertex Orientation;
        /// <summary>
        /// Product of turns not yet applied to Orientation. It is only built up while
        /// CurveAdjustOnForward is set, and it is reset to identity after each forward move.
        /// </summary>
        public Matrix PendingRotation;

        public float SegmentDiameter;

        public int ColourIndex;

        public LTurtle()
        {
            this.Position = new Vertex(0.0f, 0.0f, 0.0f);
            this.Orientation = new Vertex(0.0f, 1.0f, 0.0f);

            this.PendingRotation = new Matrix(Matrix.Identity(3));

            this.SegmentDiameter = 3.0f;

            this.ColourIndex = 0;
        }

        /// <summary>
        /// Position and Orientation are rebuilt from their components, so the new turtle's vectors
        /// are separate objects from the source's. A branch can then move without shifting the
        /// turtle it was copied from.
        /// </summary>
        public LTurtle(LTurtle t)
        {
            this.Position = new Vertex(t.Position.X,
                                       t.Position.Y,
                                       t.Position.Z);

            this.Orientation = new Vertex(t.Orientation.X,
                                          t.Orientation.Y,
                                          t.Orientation.Z);
            
            this.PendingRotation = new Matrix(t.PendingRotation);

            this.SegmentDiameter = t.SegmentDiameter;
            this.ColourIndex = t.ColourIndex;
        }

        /// <summary>
        /// Symbols with no action here leave the turtle unchanged. '!' scales the diameter by 1 −
        /// SegmentWidthDecrement, so 3.0 with 0.1 becomes 2.7. The quote symbol steps ColourIndex
        /// and wraps it by the palette size, so a palette with no entries makes that modulo throw.
        /// </summary>
        public void Do(Operation op)
        {
            // Left/right turns rotate about U, pitch about L and roll about H, each by the
            // system's RotationAngle in degrees, with opposite signs within each pair; '|' is a
            // fixed 180° turn about U.
            if (op == Operation.MoveForwardAndDraw)
                MoveForward(true);
            else if (op == Operation.TurnLeft)
                Turn(LSystem.I().RotationAngle, 'U');
            else if (op == Operation.TurnRight)
                Turn(-LSystem.I().RotationAngle, 'U');
            else if (op == Operation.PitchUp)
                Turn(-LSystem.I().RotationAngle, 'L');
            else if (op == Operation.PitchDown)
                Turn(LSystem.I().RotationAngle, 'L');
            else if (op == Operation.RollLeft)
                Turn(LSystem.I().RotationAngle, 'H');
            else if (op == Operation.RollRight)
                Turn(-LSystem.I().RotationAngle, 'H');
            else if (op == Operation.MoveForwardNotDraw)
                MoveForward(false);
            else if (op == Operation.TurnAround)
                Turn(180.0f, 'U');
            else if (op == Operation.RotateToVertical)
                this.Orientation = new Vertex(0.0f, 1.0f, 0.0f);        // Currently neither translating nor rotating the rest of the object
            else if (op == Operation.BranchStart)
            {
                // Nothing here
            }
            else if (op == Operation.BranchEnd)
            {
                // Nothing here
            }
            else if (op == Operation.PolygonStart)
            { }
            else if (op == Operation.PolygonEnd)
            { }
            else if (op == Operation.MoveForwardAndDraw_NoVertex)
            { }
            else if (op == Operation.RecordVertex)
            { }
            else if (op == Operation.SegmentDiameterDecrement)
                this.SegmentDiameter *= 1.0f - LSystem.I().SegmentWidthDecrement;
            else if (op == Operation.ColourIndexeIncrement)
                this.ColourIndex = (this.ColourIndex + 1) % LSystem.I().ColourPalette.Count;
            else if (op == Operation.PredefinedSurface)
            { }
            else if (op == Operation.CutBranch)
            { }
        }

        public void DoParam(Operation op, float p)
        {
            this.Do(op);
        }

        /// <summary>
        /// Runs in a fixed order: the ring adjustment is turned in first, then pending turns are
        /// folded into the heading, then the position steps. The ring roll and all turns since the
        /// last move therefore already shape this step's direction.
        /// </summary>
        protected virtual void MoveForward(bool isDrawing)
        {
            List<DrawObject> geometry = LSystem.I().Geometry;

            // radial distance adjustment for ring manifold case
            if (LSystem.I().RingAdjustment != null)
                this.Turn((float)LSystem.I().RingAdjustment, 'H');

            // if we're allowing cumulative drift as part of our forward movement operation, make changes
            // to current orientation
            if (LSystem.I().CurveAdjustOnForward)
            {
                // Applying the collected turns and resetting to identity uses each turn once;
                // without the reset it would be applied again on every later move.
                this.Orientation = this.Orientation * this.PendingRotation;
                this.Orientation.UnitLength();
                this.PendingRotation = new Matrix(Matrix.Identity(3));
            }


            Vertex oldPos = this.Position;
            // Heading (0,1,0) with StepSize 10 from the origin moves the turtle to (0,10,0); the
            // line then runs from oldPos to the new position.
            this.Position += this.Orientation * LSystem.I().StepSize;
            

            // add a line record to geometry list if we are drawing
            if (isDrawing)
            {
                DrawObject.DO_Line dobj = new DrawObject.DO_Line();

                // Width is taken at the moment of the move, so later '!' symbols leave earlier
                // lines as drawn.
                dobj.Width = this.SegmentDiameter;
                dobj.P1 = new Vertex(oldPos);
                dobj.P2 = new Vertex(this.Position);

                // An index beyond the palette leaves the line with the colour a new Vertex starts
                // with.
                if (LSystem.I().ColourPalette.Count > this.ColourIndex)
                    dobj.Colour = LSystem.I().ColourPalette[this.ColourIndex];

                geometry.Add(dobj);
            }
        }

        /// <summary>
        /// Rodrigues' formula: point·cos + (axis × point)·sin + axis·(axis·point)(1 − cos), with
        /// the angle in radians and the axis expected at unit length. Rotating (1,0,0) about
        /// (0,0,1) by π/2 gives dot 0 and a result of (0,1,0).
        /// </summary>
        private Vertex NormalizedMatrixRotationAboutOrigin(Vertex point, Vertex axis, double angle)

            // NOTE: rotation matrices must have determinant of 1,
            // meaning that rotation by matrix multiplication must leave the vertex on the
            // unit sphere (since rotation is length-preserving)

        {
            // vertex that will hold result
            Vertex res = new Vertex();


            // dot product of vertex by axis times factor of ( 1-cos(angle) )
            double dot = (axis.X * point.X + axis.Y * point.Y + axis.Z * point.Z) * (1 - Math.Cos(angle));

            res.X = (float)(axis.X * dot + point.X * Math.Cos(angle) + (-axis.Z * point.Y + axis.Y * point.Z) * Math.Sin(angle));
            res.Y = (float)(axis.Y * dot + point.Y * Math.Cos(angle) + (axis.Z * point.X - axis.X * point.Z) * Math.Sin(angle));
            res.Z = (float)(axis.Z * dot + point.Z * Math.Cos(angle) + (-axis.Y * point.X + axis.X * point.Y) * Math.Sin(angle));

            return res;
        }

        protected void Turn(float rotation, char turnDir)
        {
            // Degrees to radians: 90 gives π/2.
            float radian_rotation = (float)((rotation * Math.PI) / 180.0);

            // theta_x := theta_y := theta_z := radian_rotation
            Matrix rotmat = new Matrix(3, 3);

            // A character other than H, L or U leaves rotmat as the 3×3 matrix created above.
            switch (turnDir)
            {
                case 'H':    // theta_x := radian_rotation

                    rotmat = new Matrix(new double[3,3] {{1.0,   0.0,                                   0.0},
                                                         {0.0,   (float)Math.Cos(radian_rotation),     -(float)Math.Sin(radian_rotation)  },
                                                         {0.0,   (float)Math.Sin(radian_rotation),     (float)Math.Cos(radian_rotation)}});

                    break;

                case 'L':    // theta_y := radian_rotation

                    rotmat = new Matrix(new double[3,3] {{(float)Math.Cos(radian_rotation),     0.0,     (float)-Math.Sin(radian_rotation)},
                                                         {0.0,                                  1.0,     0.0},
                                                         {(float)Math.Sin(radian_rotation),     0.0,     (float)Math.Cos(radian_rotation)}});

                    break;

                case 'U':    // theta_z := radian_rotation

                    rotmat = new Matrix(new double[3,3] {{(float)Math.Cos(radian_rotation),    (float)Math.Sin(radian_rotation),  0.0},
                                                         {-(float)Math.Sin(radian_rotation),   (float)Math.Cos(radian_rotation),  0.0},
                                                         {0.0,                                 0.0,                               1.0}});

                    break;
            }

            // When curve adjustment is on, the turn is only recorded. Several turns before one
            // move multiply together in the order given and take effect together at the next
            // MoveForward.
            if (LSystem.I().CurveAdjustOnForward)
            {
                this.PendingRotation = this.PendingRotation * rotmat;
            }
            else
            {
                this.Orientation = this.Orientation * rotmat;
                // Renormalising after each product keeps float rounding from slowly changing the
                // step length.
                this.Orientation.UnitLength();
            }
        }

    }
}
