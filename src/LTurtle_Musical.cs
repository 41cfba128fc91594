/*
 * Adds a sound to the turtle so the same symbol string that draws a shape also writes a score.
 * DoSound maps each symbol to a change of one note parameter. Forward symbols call AdvanceTime,
 * which moves the note's start time and may rebuild parameters from the position before copying
 * the note into the shared Score. The overridden MoveForward stamps each new line with the note's
 * current start time, which DrawObject's time-based Render uses for highlighting. Settings come
 * from the current system, which must be an LSystem_Musical for the casts to succeed.
 */
using System;
using SharpGL.SceneGraph;

using System.Collections.Generic;

namespace LindenmayerTool
{
    public class LTurtle_Musical : LTurtle
    {
        /// <summary>
        /// The base constructor runs first, so the turtle starts at the origin facing +Y, paired
        /// with a new SoundObject.
        /// </summary>
        public LTurtle_Musical()
        {
            this.Sound = new SoundObject();
        }

        public LTurtle_Musical(LTurtle_Musical t)
            : base(t)
        {
            // The sound is copied so a branch can change its notes without touching the parent's;
            // the pitch direction carries on as the parent left it.
            this.Sound = new SoundObject(t.Sound);
            this.isPitchAdjustPositive = t.isPitchAdjustPositive;
        }

        /// <summary>
        /// Changes only the Sound and the pitch direction; position and heading are left to the
        /// base Do. '+' moves pitch the way isPitchAdjustPositive says and '-' moves it the other
        /// way, '|' flips that way and '$' resets it to upward. The quote symbol cycles Instrument
        /// modulo the colour palette's size, so only as many instruments as palette entries are
        /// reached.
        /// </summary>
        public void DoSound(Operation op) 
        {
            LSystem_Musical sys = (LSystem_Musical)LSystem.I();

            // Rolls raise or lower Duration, the pitch symbols ParamC1, the braces ParamC2, and
            // '~' and '.' ParamC3, while '!' only lowers Volume. Each uses its own adjustment size
            // and type.
            if (op == Operation.MoveForwardAndDraw)
                this.AdvanceTime(true);
            else if (op == Operation.MoveForwardNotDraw)
                this.AdvanceTime(false);
            else if (op == Operation.TurnLeft)
            {
                this.Sound.Pitch = MakeAdjustment(this.Sound.Pitch, sys.PitchAdjustment, this.isPitchAdjustPositive, sys.PitchAdjustmentType);
                // Turns never take pitch below 1.0: an additive step of 2 down from 1.5 gives
                // −0.5, which is raised to 1.0.
                if (this.Sound.Pitch < 1.0f)
                    this.Sound.Pitch = 1.0f;
            }
            else if (op == Operation.TurnRight)
            {
                // Same as the left turn with the direction reversed, so after '|' the two symbols
                // swap roles.
                this.Sound.Pitch = MakeAdjustment(this.Sound.Pitch, sys.PitchAdjustment, !this.isPitchAdjustPositive, sys.PitchAdjustmentType);
                if (this.Sound.Pitch < 1.0f)
                    this.Sound.Pitch = 1.0f;
            }
            else if (op == Operation.TurnAround)
                this.isPitchAdjustPositive = !this.isPitchAdjustPositive;
            else if (op == Operation.RotateToVertical)
                this.isPitchAdjustPositive = true;
            else if (op == Operation.RollLeft)
                this.Sound.Duration = MakeAdjustment(this.Sound.Duration, sys.DurationAdjustment, true, sys.DurationAdjustmentType);
            else if (op == Operation.RollRight)
                this.Sound.Duration = MakeAdjustment(this.Sound.Duration, sys.DurationAdjustment, false, sys.DurationAdjustmentType);
            else if (op == Operation.PitchUp)
                this.Sound.ParamC1 = MakeAdjustment(this.Sound.ParamC1, sys.ParamC1Adjustment, true, sys.ParamC1AdjustmentType);
            else if (op == Operation.PitchDown)
                this.Sound.ParamC1 = MakeAdjustment(this.Sound.ParamC1, sys.ParamC1Adjustment, false, sys.ParamC1AdjustmentType);
            else if (op == Operation.PolygonStart)
                this.Sound.ParamC2 = MakeAdjustment(this.Sound.ParamC2, sys.ParamC2Adjustment, true, sys.ParamC2AdjustmentType);
            else if (op == Operation.PolygonEnd)
                this.Sound.ParamC2 = MakeAdjustment(this.Sound.ParamC2, sys.ParamC2Adjustment, false, sys.ParamC2AdjustmentType);
            else if (op == Operation.PredefinedSurface)
                this.Sound.ParamC3 = MakeAdjustment(this.Sound.ParamC3, sys.ParamC3Adjustment, true, sys.ParamC3AdjustmentType);
            else if (op == Operation.RecordVertex)
                this.Sound.ParamC3 = MakeAdjustment(this.Sound.ParamC3, sys.ParamC3Adjustment, false, sys.ParamC3AdjustmentType);
            else if (op == Operation.SegmentDiameterDecrement)
                this.Sound.Volume = MakeAdjustment(this.Sound.Volume, sys.VolumeAdjustment, false, sys.VolumeAdjustmentType);
            else if (op == Operation.ColourIndexeIncrement)
                this.Sound.Instrument = (this.Sound.Instrument + 1) % LSystem.I().ColourPalette.Count;
            else if (op == Operation.BranchStart)
            {
                // Nothing here
            }
            else if (op == Operation.BranchEnd)
            {
                // Nothing here
            }
            else if (op == Operation.CutBranch)
            { }
        }

        /// <summary>
        /// Additive adds or subtracts delta; multiplicative scales by 1 ± delta, so 100 with 0.1
        /// gives 110 up or 90 down. Multiplicative steps do not undo each other: 100 up then down
        /// gives 110, then 99. Any other type returns the value unchanged.
        /// </summary>
        public static float MakeAdjustment(float initial, float delta, bool isPositive, LSystem_Musical.AdjustmentType type)
        {
            switch (type)
            {
                case LSystem_Musical.AdjustmentType.Additive:
                    return initial + delta * (isPositive ? 1.0f : -1.0f);

                case LSystem_Musical.AdjustmentType.Multiplicative:
                    return initial * (1f + delta * (isPositive ? 1.0f : -1.0f));

                default:
                    return initial;
            }
        }

        /// <summary>
        /// Builds a value from a coordinate rather than stepping it. Additive gives init + axis and
        /// ignores delta, multiplicative gives init + axis × delta, and any other type returns the
        /// coordinate itself. With init 60, axis −5 and delta 2, absolute mode turns −5 into 5,
        /// giving 65 additive or 70 multiplicative.
        /// </summary>
        public static float ValueFromAxis(float axisval, float init, float delta, LSystem_Musical.AdjustmentType type)
        {
            float ret = init;

            // Folding negative coordinates to positive makes points mirrored across an axis
            // produce the same values.
            if (((LSystem_Musical)LSystem.I()).isAxisValuesAbsolute == true)
               axisval = axisval < 0.0f ? -axisval : axisval;

            switch (type)
            {
                case LSystem_Musical.AdjustmentType.Additive:
                    ret += axisval;
                    break;
                case LSystem_Musical.AdjustmentType.Multiplicative:
                    ret += axisval * delta;
                    break;
                default:
                    return axisval;
            }

            return ret;
        }

        /// <summary>
        /// When drawing, the base call has just appended this move's line, so it is the last
        /// element of the shared list. The early return keeps a non-drawing move from restamping an
        /// older line. StartTime here is whatever AdvanceTime last set, so the order in which Do
        /// and DoSound run for a symbol decides which step's time a line gets.
        /// </summary>
        protected override void MoveForward(bool isDrawing)
        {
            base.MoveForward(isDrawing);

            if (isDrawing == false) return;

            List<DrawObject> geometry = LSystem.I().Geometry;
            DrawObject lastObj = geometry[geometry.Count - 1];
            // The int cast truncates: a start time of 12.9 stamps 12.
            lastObj.DrawTime = (int)this.Sound.StartTime;
        }

        /// <summary>
        /// A copy of the Sound is added to the score, so later changes to it leave entries already
        /// added as they were.
        /// </summary>
        public void AdvanceTime(bool isMakingSound)
        {
            LSystem_Musical sys = (LSystem_Musical)LSystem.I();

            // Save sound values before updating in case linger metric is StepStart
            if ((isMakingSound == true) && (sys.NoteStepCreateMetric == LSystem_Musical.NoteStepCreationMetric.StartStep))
                sys.Score.Add(new SoundObject(this.Sound));

            // The timestamp moves before the parameters are rebuilt. Under EndStep the stored note
            // carries this step's new time and values; under StartStep it keeps those from before
            // the step. A metric other than these two adds no note here.
            this.ManageTimestamp();
            this.UpdateSoundParams();

            // Save sound values after updating in case linger metric is EndStep
            if ((isMakingSound == true) && (sys.NoteStepCreateMetric == LSystem_Musical.NoteStepCreationMetric.EndStep))
                sys.Score.Add(new SoundObject(this.Sound));
        }

        /// <summary>
        /// TotalStepLength accumulates time step by step. The coordinate and distance metrics
        /// replace it outright from the current position, so times can go backwards and, for
        /// coordinates, below zero.
        /// </summary>
        private float ManageTimestamp()
        {
            LSystem_Musical sys = (LSystem_Musical)LSystem.I();

            switch (sys.TimingMetric)
            {
                case LSystem_Musical.TimeMetric.TotalStepLength:
                    // Math.Round rounds halves to even by default: StepSize 10 × scale 1.25 = 12.5
                    // adds 12, while 13.5 would add 14.
                    this.Sound.StartTime += (float)Math.Round(sys.StepSize * sys.StepTimeScale);
                    break;
                case LSystem_Musical.TimeMetric.Coord_X:
                    this.Sound.StartTime = this.Position.X * sys.StepTimeScale;
                    break;
                case LSystem_Musical.TimeMetric.Coord_Y:
                    this.Sound.StartTime = this.Position.Y * sys.StepTimeScale;
                    break;
                case LSystem_Musical.TimeMetric.Coord_Z:
                    this.Sound.StartTime = this.Position.Z * sys.StepTimeScale;
                    break;
                case LSystem_Musical.TimeMetric.OriginDistance3D:
                    // Distance from the origin over all three axes; position (3,4,12) gives 13
                    // before scaling.
                    this.Sound.StartTime = (float)this.Position.Magnitude() * sys.StepTimeScale;
                    break;
                case LSystem_Musical.TimeMetric.OriginDistance2D:
                    // Z is dropped, so (3,4,12) gives 5 before scaling.
                    Vertex proj = new Vertex(this.Position.X, this.Position.Y, 0.0f);
                    this.Sound.StartTime = (float)proj.Magnitude() * sys.StepTimeScale;
                    break;
                default:
                    break;
            }
            
            return this.Sound.StartTime;
        }

        /// <summary>
        /// Each value either keeps its turn-based changes or is rebuilt from one coordinate with its
        /// own default, adjustment and type.
        /// </summary>
        private void UpdateSoundParams()
        {
            LSystem_Musical sys = (LSystem_Musical)LSystem.I();

            // Increment keeps the value DoSound left. A coordinate mode overwrites it on every
            // forward step, so turn-based changes to that parameter last only until the next move.
            // The 1.0 pitch floor is not applied here: additive with PitchDefault 60 and X = −70
            // gives −10.
            switch (sys.PitchDeterminationType)
            {
                case LSystem_Musical.IncrementOrAxis.Increment:
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_X:
                    this.Sound.Pitch = ValueFromAxis(Position.X, sys.PitchDefault, sys.PitchAdjustment, sys.PitchAdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Y:
                    this.Sound.Pitch = ValueFromAxis(Position.Y, sys.PitchDefault, sys.PitchAdjustment, sys.PitchAdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Z:
                    this.Sound.Pitch = ValueFromAxis(Position.Z, sys.PitchDefault, sys.PitchAdjustment, sys.PitchAdjustmentType);
                    break;
            }

            // An axis-driven value does not accumulate: each step recomputes it from the position
            // alone, so returning to a point gives the same duration.
            switch (sys.DurationDeterminationType)
            {
                case LSystem_Musical.IncrementOrAxis.Increment:
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_X:
                    this.Sound.Duration = ValueFromAxis(Position.X, sys.DurationDefault, sys.DurationAdjustment, sys.DurationAdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Y:
                    this.Sound.Duration = ValueFromAxis(Position.Y, sys.DurationDefault, sys.DurationAdjustment, sys.DurationAdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Z:
                    this.Sound.Duration = ValueFromAxis(Position.Z, sys.DurationDefault, sys.DurationAdjustment, sys.DurationAdjustmentType);
                    break;
            }

            // A coordinate-driven volume overrides any '!' decrements made since the last move.
            switch (sys.VolumeDeterminationType)
            {
                case LSystem_Musical.IncrementOrAxis.Increment:
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_X:
                    this.Sound.Volume = ValueFromAxis(Position.X, sys.VolumeDefault, sys.VolumeAdjustment, sys.VolumeAdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Y:
                    this.Sound.Volume = ValueFromAxis(Position.Y, sys.VolumeDefault, sys.VolumeAdjustment, sys.VolumeAdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Z:
                    this.Sound.Volume = ValueFromAxis(Position.Z, sys.VolumeDefault, sys.VolumeAdjustment, sys.VolumeAdjustmentType);
                    break;
            }

            // The three generic parameters each choose their source independently, so one can
            // follow X while another keeps its turn-based value.
            switch (sys.ParamC1DeterminationType)
            {
                case LSystem_Musical.IncrementOrAxis.Increment:
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_X:
                    this.Sound.ParamC1 = ValueFromAxis(Position.X, sys.ParamC1Default, sys.ParamC1Adjustment, sys.ParamC1AdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Y:
                    this.Sound.ParamC1 = ValueFromAxis(Position.Y, sys.ParamC1Default, sys.ParamC1Adjustment, sys.ParamC1AdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Z:
                    this.Sound.ParamC1 = ValueFromAxis(Position.Z, sys.ParamC1Default, sys.ParamC1Adjustment, sys.ParamC1AdjustmentType);
                    break;
            }

            switch (sys.ParamC2DeterminationType)
            {
                case LSystem_Musical.IncrementOrAxis.Increment:
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_X:
                    this.Sound.ParamC2 = ValueFromAxis(Position.X, sys.ParamC2Default, sys.ParamC2Adjustment, sys.ParamC2AdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Y:
                    this.Sound.ParamC2 = ValueFromAxis(Position.Y, sys.ParamC2Default, sys.ParamC2Adjustment, sys.ParamC2AdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Z:
                    this.Sound.ParamC2 = ValueFromAxis(Position.Z, sys.ParamC2Default, sys.ParamC2Adjustment, sys.ParamC2AdjustmentType);
                    break;
            }

            switch (sys.ParamC3DeterminationType)
            {
                case LSystem_Musical.IncrementOrAxis.Increment:
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_X:
                    this.Sound.ParamC3 = ValueFromAxis(Position.X, sys.ParamC3Default, sys.ParamC3Adjustment, sys.ParamC3AdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Y:
                    this.Sound.ParamC3 = ValueFromAxis(Position.Y, sys.ParamC3Default, sys.ParamC3Adjustment, sys.ParamC3AdjustmentType);
                    break;
                case LSystem_Musical.IncrementOrAxis.Coord_Z:
                    this.Sound.ParamC3 = ValueFromAxis(Position.Z, sys.ParamC3Default, sys.ParamC3Adjustment, sys.ParamC3AdjustmentType);
                    break;
            }
        }

        // sound object
        public SoundObject Sound;
        /// <summary>
        /// The copy constructor does not carry this list over; each turtle begins with its own
        /// empty list.
        /// </summary>
        public List<LTurtle_Musical> ChildBranches = new List<LTurtle_Musical>();

        /// <summary>
        /// Direction used by '+', with '-' using the opposite. It starts upward and is copied to
        /// branches.
        /// </summary>
        private bool isPitchAdjustPositive = true;
        
    }
}
