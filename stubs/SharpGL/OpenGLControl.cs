// Stand-in for SharpGL.WPF's OpenGLControl (SharpGL is not served by the package registry here).
// It draws nothing: it raises OpenGLDraw on a timer once loaded, with one OpenGL instance, so the
// window's draw handler runs as it would with the real control.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace SharpGL.WPF
{
    public class OpenGLControl : UserControl
    {
        private readonly OpenGL gl = new OpenGL();
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public event OpenGLEventHandler OpenGLDraw;

        public OpenGLControl()
        {
            Background = Brushes.Black;
            timer.Interval = TimeSpan.FromMilliseconds(20);
            timer.Tick += (sender, e) => OpenGLDraw?.Invoke(this, new OpenGLEventArgs(gl));
            Loaded += (sender, e) => timer.Start();
        }
    }
}
