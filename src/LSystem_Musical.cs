/*
 * Turns an expanded L-system string into turtle geometry while tracking sound values, and holds
 * the settings that decide how pitch, duration, volume and three extra parameters start and
 * change. Do resets the shared geometry, score and branch stack, then seeds a root turtle with the
 * default sound values. It walks the regex tokens in order and dispatches on each token's first
 * character: branches push and pop turtles, a cut skips ahead, and forward steps chain a new child
 * turtle. Unknown characters are logged and then recorded as user-defined tokens. Render hands the
 * playback time to every geometry item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SharpGL;
using System.ComponentModel;

namespace LindenmayerTool
{
    public class LSystem_Musical : LSystem
    {

        #region Enums
        /// <summary>
        /// Says whether a sound value changes through turtle operations or is taken from one
        /// position axis; the enum is only declared here.
        /// </summary>
        public enum IncrementOrAxis
        {
            [Description("Adjusted by Operations")]
            Increment,
            [Description("X Axis Position")]
            Coord_X,
            [Description("Y Axis Position")]
            Coord_Y,
            [Description("Z Axis Position")]
            Coord_Z
        };
        /// <summary>
        /// Picks whether an adjustment is added to a value or multiplies it.
        /// </summary>
        public enum AdjustmentType
        {
            [Description("Linear (Additive)")]
            Additive,
            [Description("Logarithmic (Multiplicative)")]
            Multiplicative
        };
        public enum NoteStepCreationMetric
        {
            [Description("Start of Step")] StartStep,
            [Description("End of Step")] EndStep
        };
        public enum TimeMetric
        {
            [Description("Total Step Length")] TotalStepLength,
            [Description("3D (XYZ) Origin Distance")] OriginDistance3D,
            [Description("2D (XY ) Origin Distance")] OriginDistance2D,
            [Description("X Axis Position")] Coord_X,
            [Description("Y Axis Position")] Coord_Y,
            [Description("Z Axis Position")] Coord_Z
        };
        #endregion
        #region Public Fields
        /// <summary>
        /// Emptied at the start of every Do, so it only holds what the current run produces.
        /// </summary>
        public List<SoundObject> Score = new List<SoundObject>();

        public LSystem_Musical.TimeMetric TimingMetric = TimeMetric.TotalStepLength;
        public float StepTimeScale = 100.0f;

        // Note Step Creation Metric: When new notes are started, should they be created at the start of the step, or the end?
        public NoteStepCreationMetric NoteStepCreateMetric = NoteStepCreationMetric.StartStep;

        //Pitch Determination:
        public float PitchDefault = 60.0f, PitchAdjustment = 1.0f;
        public AdjustmentType PitchAdjustmentType = AdjustmentType.Additive;
        public IncrementOrAxis PitchDeterminationType = IncrementOrAxis.Increment;

        //Duration Determination:
        public float DurationDefault = 250.0f, DurationAdjustment = 0.10f;
        public AdjustmentType DurationAdjustmentType = AdjustmentType.Multiplicative;
        public IncrementOrAxis DurationDeterminationType = IncrementOrAxis.Increment;

        //Volume Determination:
        public float VolumeDefault = 10000.0f, VolumeAdjustment = 0.10f;
        public AdjustmentType VolumeAdjustmentType = AdjustmentType.Multiplicative;
        public IncrementOrAxis VolumeDeterminationType = IncrementOrAxis.Increment;

        //ParamC1 Determination:
        public float ParamC1Default = 0.0f, ParamC2Default = 0.0f, ParamC3Default = 0.0f;
        public float ParamC1Adjustment = 0.10f, ParamC2Adjustment = 0.10f, ParamC3Adjustment = 0.10f;
        public AdjustmentType ParamC1AdjustmentType = AdjustmentType.Multiplicative,
            ParamC2AdjustmentType = AdjustmentType.Multiplicative,
            ParamC3AdjustmentType = AdjustmentType.Multiplicative;
        public IncrementOrAxis ParamC1DeterminationType = IncrementOrAxis.Increment,
            ParamC2DeterminationType = IncrementOrAxis.Increment,
            ParamC3DeterminationType = IncrementOrAxis.Increment;

        //Peripheral options
        public bool isAxisValuesAbsolute = true;

        #endregion

        #region Public Functions (b/c overrides)
        /// <summary>
        /// Rebuilds geometry and score from scratch; both, and the branch stack, are cleared first so
        /// repeated runs do not pile up.
        /// </summary>
        public override void Do(String str)
        {
            this.Geometry.Clear();
            this.Score.Clear();
            this.TurtleStack.Clear();

            // Note creation timing is read from the globally active system rather than from this
            // instance, so the cast only succeeds when the active system is an LSystem_Musical.
            LSystem_Musical thisSys = (LSystem_Musical)LSystem.I();

            LTurtle_Musical curTurtle = new LTurtle_Musical();
            // Only the root is stored here; curTurtle moves on to copies and children, which stay
            // reachable from the root through ChildBranches.
            this.Turtle = curTurtle;

            // Every other turtle in a run is built from this one through the copy constructor, so
            // these defaults reach the whole tree.
            curTurtle.SegmentDiameter = this.SegmentWidthInitial;
            curTurtle.Sound.Instrument = 0;
            curTurtle.Sound.Pitch = this.PitchDefault;
            curTurtle.Sound.Duration = this.DurationDefault;
            curTurtle.Sound.Volume = this.VolumeDefault;
            curTurtle.Sound.ParamC1 = this.ParamC1Default;
            curTurtle.Sound.ParamC2 = this.ParamC2Default;
            curTurtle.Sound.ParamC3 = this.ParamC3Default;

            MatchCollection tokenSet = GetTokenSet(str);

            for (int i = 0; i < tokenSet.Count; i++)
            {
                Match thisMatch = tokenSet[i];
                string token = thisMatch.Value;
                string parameter = "";

                // For example, a second capture of "[30]" yields "30".
                if (thisMatch.Captures.Count > 1)
                    parameter = (thisMatch.Captures[1].Value.Substring(1, thisMatch.Captures[1].Value.Length - 2)); // 1 char before / 1 char after [ and ]

                // Only the first character selects the operation; any further characters in the
                // token do not affect dispatch.
                char curToken = token[0];

                //Lookahead: Branches
                if (Enum.IsDefined(typeof(LTurtle.Operation), (byte)curToken))
                {
                    switch ((LTurtle.Operation)(byte)curToken)
                    {
                        case LTurtle.Operation.BranchStart:
                            // The parent waits on the stack while the branch works on a new turtle
                            // built from it, and drawing resumes from the parent after the
                            // matching branch end.
                            TurtleStack.Push(curTurtle);
                            curTurtle = new LTurtle_Musical(curTurtle); //Create a new branch for the turtle on branch roots
                            break;
                        case LTurtle.Operation.BranchEnd:
                            // A branch end with nothing stacked is ignored, and the current turtle
                            // carries on.
                            if (TurtleStack.Count > 0) //BRANCH_START should've pushed a turtle on here.
                                curTurtle = (LTurtle_Musical)TurtleStack.Pop();
                            break;
                        case LTurtle.Operation.CutBranch:
                            // Skips ahead to the next branch end token, so everything up to it is
                            // ignored and the branch end itself is carried out next. With no branch
                            // end, nothing is skipped.
                            int j = i + 1;
                            for (; j < tokenSet.Count; j++)
                            {
                                // The first branch end found stops the scan, even one that closes
                                // a branch opened inside the skipped run.
                                if (tokenSet[j].Value[0].Equals((char)LTurtle.Operation.BranchEnd))
                                {
                                    // Setting i to j - 1 lets the loop's i++ land on the branch
                                    // end, so the pop still happens.
                                    i = j - 1;
                                    break;
                                }
                            }
                            break;
                        // Each forward step hangs a new child turtle off the current one, so a run
                        // of steps forms a chain of turtles. With EndStep the move and sound
                        // happen on the parent before the child is made, so the child starts at
                        // the step's end. With StartStep the child is made first and performs the
                        // move itself. Exactly one of the two branches runs for each metric value.
                        case LTurtle.Operation.MoveForwardAndDraw:
                            if (thisSys.NoteStepCreateMetric == LSystem_Musical.NoteStepCreationMetric.EndStep)
                            {
                                curTurtle.Do((LTurtle.Operation)(byte)curToken);
                                curTurtle.DoSound((LTurtle.Operation)(byte)curToken);
                            }

                            LTurtle_Musical newTurtle = new LTurtle_Musical(curTurtle);
                            curTurtle.ChildBranches.Add(newTurtle);
                            curTurtle = newTurtle;

                            if (thisSys.NoteStepCreateMetric == LSystem_Musical.NoteStepCreationMetric.StartStep)
                            {
                                curTurtle.Do((LTurtle.Operation)(byte)curToken);
                                curTurtle.DoSound((LTurtle.Operation)(byte)curToken);
                            }
                            break;
                        default:
                            // Every other operation changes the current turtle in place, without
                            // creating a child.
                            curTurtle.Do((LTurtle.Operation)(byte)curToken);
                            curTurtle.DoSound((LTurtle.Operation)(byte)curToken);
                            break;
                    }
                }
                else if (!LSystem.I().UserDefTokens.Contains(curToken.ToString()))
                {
                    Console.WriteLine("Found invalid turtle command: '" + curToken + "'.");
                    // Adding the character means later runs find it in UserDefTokens and no longer
                    // report it.
                    LSystem.I().UserDefTokens.Add(curToken.ToString());
                }
            }//End iterateMatch
        }
        public void Render(OpenGL Renderer, long curTime)
        {
            foreach (var item in Geometry)
            {
                // Elapsed milliseconds are narrowed to int before they are passed to each item.
                item.Render(Renderer, (int)curTime);
            }
        }
        #endregion

    }//End of Class.
}
