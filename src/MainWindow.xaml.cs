/*
 * Main window that hosts the OpenGL canvas, handles mouse view control and menus, and drives audio
 * playback. The constructor registers the window as the shared instance and builds a default
 * system. Each draw sets an orthographic view offset by ViewTranslation. While the playback
 * stopwatch runs it draws with elapsed time, and otherwise it does a plain render. Playback writes
 * a score into a temp subfolder, runs Csound to turn it into a wav, then starts the sound and
 * restarts the stopwatch together. Mouse dragging pans, the wheel shifts depth, and a middle click
 * resets the view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Microsoft.Win32;
using SharpGL;
using SharpGL.SceneGraph;
using System.Diagnostics;
using System.Media;
using System.IO;

namespace LindenmayerTool
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Actions
        /// <summary>
        /// Instantiate the lindenmayer system, and set its OpenGLControl display area.
        /// </summary>
        public MainWindow()
        {
            // Setting the shared instance before InitializeComponent means any call to I() during
            // construction gets this window instead of creating a second one.
            MainWindow._main = this;

            InitializeComponent();
            InitDefaultSystem();
        }
        private static MainWindow _main = null;
        public static MainWindow I()      // singleton class.
        {
            // Created lazily on first request when no window has registered itself yet.
            if (MainWindow._main == null) MainWindow._main = new MainWindow();
            return MainWindow._main;
        }
        public void InitDefaultSystem()
        {
            LSystem lsys = LSystem.I();
            MusicMenu MM = MusicMenu.I();

            lsys.Seed = "X";
            lsys.Rules.Add(new ProductionRule("X", "F-[[!X]+!X]+F[+F!X]-!X", 1.0f));
            lsys.Rules.Add(new ProductionRule("F", "FF", 1.0f));

            lsys.Iterations = 6;
            lsys.StepSize = 3.0f;
            lsys.RotationAngle = 22.5f;
            lsys.SegmentWidthInitial = 4.0f;
            lsys.SegmentWidthDecrement = 0.4f;

            // Expands and builds the system at once, so the window opens with geometry ready to
            // draw.
            lsys.DoAll();

            this.ViewTranslation = new Vertex(-24, 227, 120);
        }
        #endregion
        #region Canvas Interaction vars & actions.
        private double Aspect = 1.0f;
        private Vertex ViewTranslation = new Vertex(0, 0, 0);
        /// <summary>
        /// Null while no drag is in progress; during a drag it holds the view as it was when the
        /// drag began.
        /// </summary>
        private Vertex? OldViewTranslation = null;
        private Vector OldMouseCoords;
        private Stopwatch timer = new Stopwatch();
        private SoundPlayer player = new SoundPlayer();

        //View Window Actions
        private void Window_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.GLCanvas.Width = this.GLContainer.Width;
            this.GLCanvas.Height = this.GLContainer.Height;

            // Width and Height are NaN when no explicit size is set, which makes the ratio NaN, so
            // it falls back to 1.
            Aspect = this.GLCanvas.Width / this.GLCanvas.Height;

            if (Double.IsNaN(Aspect))
                Aspect = 1.0f;
        }
        private void Window_OnClosed(object sender, EventArgs e)
        {
            // Exits the whole process, closing any other windows opened from the menus as well.
            Environment.Exit(0);
        }

        //OpenGL Canvas Response Functions
        private void OpenGLControl_OpenGLDraw(object sender, OpenGLEventArgs args)
        {
            var Renderer = args.OpenGL;
            Renderer.Clear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
            Renderer.LoadIdentity();

            // The vertical extent is divided by Aspect; for example, Aspect 1.5 gives a vertical
            // range of about -133 to 133 against 400 units of width.
            Renderer.Ortho(-200, 200, -200 / Aspect, 200 / Aspect, 1, -100);
            // The scene is shifted by the negated offset, so ViewTranslation acts like a camera
            // position.
            Renderer.Translate(-ViewTranslation.X, -ViewTranslation.Y, -ViewTranslation.Z);

            LSystem lsys = LSystem.I();

            // A running stopwatch means playback is active; the cast then needs the active system
            // to be an LSystem_Musical.
            if (!timer.IsRunning)
                lsys.Render(Renderer);
            else
                ((LSystem_Musical)lsys).Render(Renderer, timer.ElapsedMilliseconds);

            Renderer.Flush();
            GC.Collect();
        }
        private void OpenGLControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                double XCur = e.GetPosition(this.GLCanvas).X;
                double YCur = e.GetPosition(this.GLCanvas).Y;

                // The first move with the button held records the anchor that the whole drag is
                // measured from.
                if (!OldViewTranslation.HasValue)
                {
                    OldViewTranslation = new Vertex(ViewTranslation.X, ViewTranslation.Y, ViewTranslation.Z);
                    OldMouseCoords = new Vector(XCur, YCur);
                }

                // Offsets are measured from the anchor rather than the last event, so no error
                // builds up. Dragging 10 px right gives an X offset of -10, so the view X drops by
                // 10 and the scene moves right. Y is subtracted because screen Y grows downward.
                Vector MouseMoveOffset = new Vector(OldMouseCoords.X - XCur, OldMouseCoords.Y - YCur);

                ViewTranslation.X = (float) (OldViewTranslation.Value.X + MouseMoveOffset.X);
                ViewTranslation.Y = (float) (OldViewTranslation.Value.Y - MouseMoveOffset.Y);

            }
            else
            {
                // Releasing the button clears the anchor so the next drag starts fresh from the
                // current view.
                if (OldViewTranslation.HasValue) OldViewTranslation = null;
            }
        }
        private void OpenGLControl_MouseScroll(object sender, MouseWheelEventArgs e)
        {
            // A standard wheel notch (Delta 120) moves the view 12 units along Z.
            ViewTranslation.Z += e.Delta / 10.0f;
        }
        private void OpenGLControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.MiddleButton == MouseButtonState.Pressed)
                ViewTranslation = new Vertex(0, 0, 0);
        }
        #endregion
        #region Main Menu Actions
        private void Menu_Click_Open(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog(){ 
                Filter = "Lindenmayer Systems (*.lsys)|*.lsys|All Files (*.*)|*.*",
                InitialDirectory = Environment.CurrentDirectory,
            };

            bool? userAccepted = dialog.ShowDialog();

            // Null or false means the dialog was cancelled or closed, so nothing is loaded.
            if (!userAccepted.HasValue || !userAccepted.Value)
                return;

            string filename = dialog.FileName;

            LSystem LObject = LSystem.LoadFromFile(filename); //System loading is done in loader.
            // The loaded system becomes the one that I(), drawing and export use before it is
            // expanded.
            LSystem.SetActive(LObject);
            LObject.DoAll();
            
        }
        private void Menu_Click_Refresh(object sender, RoutedEventArgs e)
        {
            LSystem LObject = LSystem.I();
            LObject.DoAll();
        }
        private void Menu_Click_RNG(object sender, RoutedEventArgs e)
        {
            SeedPrompt sp = SeedPrompt.I();
            sp.Show();
        }
        private void Menu_Click_ExportObj(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog() { 
                Filter = "Wavefront Object (*.obj)|*.obj|All Files (*.*)|*.*",
                InitialDirectory = Environment.CurrentDirectory,
                OverwritePrompt = true
            };

            bool? userAccepted = dialog.ShowDialog();
            if (!userAccepted.HasValue || !userAccepted.Value)
                return;
            string filename = dialog.FileName;

            ObjExporter OBJ = new ObjExporter();
            OBJ.Export(LSystem.I(), filename);
        }
        private void Menu_Click_ExportSco(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog()
            {
                Filter = "Csound Score (*.sco)|*.sco|All Files (*.*)|*.*",
                InitialDirectory = Environment.CurrentDirectory,
                OverwritePrompt = true
            };

            bool? userAccepted = dialog.ShowDialog();
            if (!userAccepted.HasValue || !userAccepted.Value)
                return;
            string filename = dialog.FileName;

            ScoExporter SCO = new ScoExporter();
            SCO.Export(LSystem.I(), filename);
        }
        private void Menu_Click_MusicSettings(object sender, RoutedEventArgs e)
        {
            MusicMenu.I().Show();
        }
        public void Menu_Click_Playback_Start(object sender, RoutedEventArgs e)
        {
            // Any previous playback is stopped before the wav is rebuilt.
            player.Stop();
            player.Dispose();

            // The return value is not used; the existence test below catches a failed run, because
            // CreateWavefile deletes the old wav first.
            CreateWavefile();

            string TempPath = GetTempPath();
            string WavFile = System.IO.Path.Combine(TempPath, "out.wav");

            if (!File.Exists(WavFile))
                return;

            player = new SoundPlayer(WavFile);
            player.Load();

            // The stopwatch restarts together with the sound, so drawing time follows the audio
            // and drawing switches to timed rendering.
            timer.Restart();
            player.Play();
        }
        public void Menu_Click_Playback_Stop(object sender, RoutedEventArgs e)
        {
            player.Stop();
            // Stopping the stopwatch sends drawing back to the plain render.
            timer.Stop();
        }
        public static bool CreateWavefile()
        {
            string ScoreFile = System.IO.Path.Combine(GetTempPath(), "out.sco");
            string WavFile   = System.IO.Path.Combine(GetTempPath(), "out.wav");

            ScoExporter SCO = new ScoExporter();
            SCO.Export(LSystem.I(), ScoreFile);
            // The wav of an earlier playback goes first, so a failed run leaves none to play.
            File.Delete(WavFile);

            // For Csound, -d suppresses displays and -W writes WAV output.
            string CsoundArgs = "-d -W";
            // The command line is the orchestra, the score, and then -o with the wav path, each
            // quoted so that paths containing spaces stay single arguments.
            ProcessStartInfo startInfo = new ProcessStartInfo(MusicMenu.CS_Bin_File, CsoundArgs + " " + QuoteWrap(MusicMenu.CS_Orc_File) + " " + QuoteWrap(ScoreFile) + " -o " + QuoteWrap(WavFile));

            try
            {
                Process proc = System.Diagnostics.Process.Start(startInfo);
                // Blocks the caller until Csound exits; only a failure to start the process
                // reaches the catch, so a run that produces no wav still returns true.
                proc.WaitForExit();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
            return true;
        }
        public static string QuoteWrap(string ins)
        {
            return "\"" + ins + "\"";
        }
        public static String GetTempPath()
        {
            string Subfolder = "LindenmayerTool";
            string TempPath = System.IO.Path.GetTempPath();

            // All playback files sit in a LindenmayerTool subfolder of the user's temp directory.
            return System.IO.Path.Combine(TempPath, Subfolder);
        }
        private void Menu_Click_AxisWrap(object sender, RoutedEventArgs e)
        {
            WrapOptions WRAP = WrapOptions.I();
            WRAP.Show();
        }
        #endregion

        

    }//End-of-class MainWindow
}
