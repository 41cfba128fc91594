using System.Windows;
using System.Windows.Controls;

namespace LindenmayerTool {
    /// <summary>
    /// Interaction logic for SeedPrompt.xaml
    /// </summary>
    public partial class SeedPrompt : Window {

        private static SeedPrompt _seed = null;

        public static SeedPrompt I() {
            if (_seed == null) _seed = new SeedPrompt();
            // A closed window cannot be shown again, so a fresh instance replaces any one that is
            // no longer loaded.
            if (!_seed.IsLoaded) _seed = new SeedPrompt();
            return _seed;
        }


        public SeedPrompt() {
            InitializeComponent();
            int? seed = LSystem.I().RndGenSeed;
            if (seed != null) SeedBox.Text = seed.ToString();
        }

        private void Button_Click_Apply(object sender, RoutedEventArgs e) {
            var text = SeedBox.Text;
            // A number is the seed itself, so the seed shown on reopening applies unchanged; other
            // non-empty text becomes a seed through its hash, so the same text repeats the same
            // random results; empty text clears the seed.
            int number;
            LSystem.I().RndGenSeed = (string.IsNullOrEmpty(text)) ? (int?)null : int.TryParse(text, out number) ? number : text.GetHashCode();
            this.Close();
            // Regeneration runs after closing so it uses the seed just stored.
            LSystem.I().DoAll();
        }
    }
}
