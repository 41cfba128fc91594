/*
 * Walks strings through the musical system's Do and checks the Score it builds: one note per drawn
 * step. Each note's start time, pitch, instrument, duration, volume and parameters follow the walk
 * and the settings. Active uses zero iterations so the seed itself is walked, and sets the system
 * active because the tests work through the shared instance.
 */
using System.Linq;
using LindenmayerTool;
using Xunit;

namespace LindenmayerTool.Tests
{
    public class ScoreTests
    {
        private static LSystem_Musical Active(string str)
        {
            LSystem_Musical sys = new LSystem_Musical { Seed = str, Iterations = 0, StepSize = 3, RotationAngle = 90 };
            LSystem.SetActive(sys);
            return sys;
        }

        // Music > Export Score and Play: ScoExporter runs Do on the final string, then writes each note.
        [Fact]
        public void Score_NotesFollowTheWalkAndTheSettings()
        {
            // The C# escape makes the string F+F['-\F]F, which holds four drawn steps and so gives
            // four notes.
            LSystem_Musical sys = Active("F+F['-\\F]F");
            sys.DurationDefault = 400;
            sys.Do(sys.GetFinalItteration(false));

            // Steps of 3 start 300 apart, and the branch and the step after it both start at 600
            // because the branch returns to where it began.
            Assert.Equal(new float[] { 0, 300, 600, 600 }, sys.Score.Select(s => s.StartTime));
            // The + raises the pitch to 61, the - inside the branch brings it back to 60, and
            // leaving the branch restores 61.
            Assert.Equal(new float[] { 60, 61, 60, 61 }, sys.Score.Select(s => s.Pitch));
            Assert.Equal(new[] { 0, 0, 1, 0 }, sys.Score.Select(s => s.Instrument));
            Assert.Equal(new float[] { 400, 400, 440, 400 }, sys.Score.Select(s => (float)System.Math.Round(s.Duration, 3)));
            // Each segment is highlighted while its own note sounds.
            Assert.Equal(sys.Score.Select(s => (int)s.StartTime), sys.Geometry.Select(g => g.DrawTime));
            // The score line gives instrument 1 as i2 and converts start 600 and duration 440 to
            // 0.6 and 0.44, written with points under a German culture.
            Culture.German(() => Assert.StartsWith("i2\t0.6\t0.44\t60\t10000\t", sys.Score[2].ToScoreEvent()));

            sys.NoteStepCreateMetric = LSystem_Musical.NoteStepCreationMetric.EndStep;
            sys.Do(sys.GetFinalItteration(false));

            // With EndStep each note starts where its step ends, so every start time moves up by
            // one step of 300.
            Assert.Equal(new float[] { 300, 600, 900, 900 }, sys.Score.Select(s => s.StartTime));
            Assert.Equal(new float[] { 60, 61, 60, 61 }, sys.Score.Select(s => s.Pitch));

            // After |, turns change pitch the other way, in later steps and in branches too.
            sys.Do("|+F[+F]+F");
            // Trace: + gives 59; inside the branch + gives 58; the branch end restores 59, and the
            // last + gives 58.
            Assert.Equal(new float[] { 59, 58, 58 }, sys.Score.Select(s => s.Pitch));
        }

        [Fact]
        public void AxisMode_EachValueUsesItsOwnSettings()
        {
            LSystem_Musical sys = Active("+F");   // one step to x = -3
            sys.NoteStepCreateMetric = LSystem_Musical.NoteStepCreationMetric.EndStep;
            sys.DurationDeterminationType = sys.VolumeDeterminationType = LSystem_Musical.IncrementOrAxis.Coord_X;
            sys.ParamC1DeterminationType = sys.ParamC2DeterminationType = sys.ParamC3DeterminationType = LSystem_Musical.IncrementOrAxis.Coord_X;
            sys.DurationDefault = 100; sys.DurationAdjustment = 2;
            sys.VolumeDefault = 1000; sys.VolumeAdjustmentType = LSystem_Musical.AdjustmentType.Additive;
            sys.ParamC1Default = 10; sys.ParamC1Adjustment = 0.5f;
            sys.ParamC2Default = 20; sys.ParamC2AdjustmentType = LSystem_Musical.AdjustmentType.Additive;
            sys.ParamC3Default = 30; sys.ParamC3Adjustment = 4;
            // With x = -3 taken as 3: duration is 100 + 2·3 = 106, C1 is 10 + 0.5·3 = 11.5 and C3
            // is 30 + 4·3 = 42. The two Additive values add 3 alone, giving 1003 and 23.
            sys.Do(sys.GetFinalItteration(false));

            SoundObject note = sys.Score.Single();
            Assert.Equal(106, note.Duration, 3);
            Assert.Equal(1003, note.Volume, 3);
            Assert.Equal(11.5, note.ParamC1, 3);
            Assert.Equal(23, note.ParamC2, 3);
            Assert.Equal(42, note.ParamC3, 3);
            Assert.Equal(61, note.Pitch, 3);   // pitch stays with its turns

            sys.isAxisValuesAbsolute = false;
            sys.Do(sys.GetFinalItteration(false));
            // In relative mode the sign of x is kept, so duration is 100 + 2·(-3) = 94.
            Assert.Equal(94, sys.Score.Single().Duration, 3);
        }
    }
}
