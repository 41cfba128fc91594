/*
 * Provides a WPF settings window for the musical parameters of the shared L-system object returned
 * by LSystem.I() and for the paths of the Csound orchestra file, score prefix file and executable.
 * The constructor fills fourteen combo boxes from enum values with descriptions, looks for example
 * sound files near the working directory, and copies the current L-system values into the text
 * boxes and the check box. Every change handler writes straight into the shared LSystem_Musical
 * object, so an edit takes effect at once and Apply only hides the window. The three path fields
 * are public and static, so other code can read them without a window reference and they outlive
 * any one window.
 */
using System;
using System.Windows.Controls;

namespace LindenmayerTool
{
    /// <summary>
    /// Interaction logic for MusicMenu.xaml
    /// </summary>
    public partial class MusicMenu
    {
        /// <summary>
        /// Starts as a bare wildcard pattern and becomes a full path only when GetFileDefaults
        /// finds the example orchestra or the user picks a file. Because every new window runs
        /// GetFileDefaults, a path the user picked is replaced by the example path whenever that
        /// example file is found again.
        /// </summary>
        public static string CS_Orc_File = "*.orc";
        /// <summary>
        /// Same life cycle as CS_Orc_File: wildcard pattern at first, then a full path from
        /// GetFileDefaults or from the score browse button.
        /// </summary>
        public static string CS_Sco_Prefix_File = "*.sco";
        /// <summary>
        /// Holds only a bare executable name until the user browses for one; GetFileDefaults never
        /// searches for it and only shows it.
        /// </summary>
        public static string CS_Bin_File = "csound.exe";

        /// <summary>
        /// Cached window handed out by I(); it is replaced whenever it is not loaded.
        /// </summary>
        static MusicMenu _menu = null;

        /// <summary>
        /// Returns the cached window, or builds a new one if there is none or the cached one
        /// reports IsLoaded false. A window hidden by Apply normally stays loaded, so it is reused
        /// with its control state; a window closed by Cancel is no longer loaded, so the next call
        /// builds a fresh one that reads the current values again.
        /// </summary>
        public static MusicMenu I()
        {
            if (_menu == null) _menu = new MusicMenu();
            if (!_menu.IsLoaded) _menu = new MusicMenu();
            return _menu;
        }

        /// <summary>
        /// InitializeComponent must run first because the three calls after it use the named
        /// controls. Setting SelectedItem and Text in those calls also raises any change handlers
        /// already attached, which write the same values back into the L-system.
        /// </summary>
        public MusicMenu()
        {
            InitializeComponent();
            ComboBoxInits();
            GetFileDefaults();
            GetLSysDefaults();
        }
        
        /// <summary>
        /// Sets the orchestra and score prefix paths to the nearest example files found, then shows
        /// all three paths in their text boxes.
        /// </summary>
        public void GetFileDefaults()
        {
            /// Find example orchestra and csound score prefix files in various possible locations.
            string workingDir = System.Environment.CurrentDirectory;
            // Only these exact file names are searched for; other .orc or .sco files in the
            // folders are ignored.
            string orchestraName = "Example_Orchestra1.orc";
            string scorePrefixName = "Example_ScorePrefix.sco";
            // Built with the platform separator so the relative path is valid on either separator
            // style; each extra copy climbs one more directory.
            string parentDir = ".." + System.IO.Path.DirectorySeparatorChar;
            string examplesDir = "Examples" + System.IO.Path.DirectorySeparatorChar + "Sound";

            // Candidates run from nearest to farthest. With a working directory A/B/C they are
            // A/B/C/Examples/Sound, then C/../Examples/Sound (that is A/B/Examples/Sound), then
            // A/Examples/Sound, then the Examples/Sound folder one level above A.
            string[] orchestraPaths = new string[]
            {
                System.IO.Path.Combine(workingDir, examplesDir, orchestraName),
                System.IO.Path.Combine(workingDir, parentDir+examplesDir, orchestraName),
                System.IO.Path.Combine(workingDir, parentDir+parentDir+examplesDir, orchestraName),
                System.IO.Path.Combine(workingDir, parentDir+parentDir+parentDir+examplesDir, orchestraName)
            };
            // Same four search locations as the orchestra list, so the two files are found on
            // their own and may come from different levels.
            string[] scorePrefixPaths = new string[]
            {
                System.IO.Path.Combine(workingDir, examplesDir, scorePrefixName),
                System.IO.Path.Combine(workingDir, parentDir+examplesDir, scorePrefixName),
                System.IO.Path.Combine(workingDir, parentDir+parentDir+examplesDir, scorePrefixName),
                System.IO.Path.Combine(workingDir, parentDir+parentDir+parentDir+examplesDir, scorePrefixName)
            };

            // The first existing candidate wins and the loop stops. GetFullPath folds the ".."
            // segments into a plain absolute path. If no candidate exists, the static field keeps
            // whatever value it held before.
            foreach (string p in orchestraPaths)
            {
                if (System.IO.File.Exists(p)) { CS_Orc_File = System.IO.Path.GetFullPath(p); break;  }
            }

            // Same first-match search for the score prefix; a miss leaves the earlier value in
            // place.
            foreach (string p in scorePrefixPaths) 
            {
                if (System.IO.File.Exists(p)) { CS_Sco_Prefix_File = System.IO.Path.GetFullPath(p); break; }
            }
            
            // The text boxes always show the static values, even when they are still wildcard
            // patterns.
            CS_Path_Orc.Text = CS_Orc_File;
            CS_Path_Sco.Text = CS_Sco_Prefix_File;
            CS_Path_Bin.Text = CS_Bin_File;
        }

        /// <summary>
        /// Fills each combo box with every value and description of its enum and selects the entry
        /// equal to the current L-system setting. TimeMetric and NoteStepCreationMetric each fill
        /// one box; AdjustmentType fills six and IncrementOrAxis fills six.
        /// </summary>
        void ComboBoxInits()
        {
            // The cast throws InvalidCastException when the shared L-system is not an
            // LSystem_Musical, so this window can only be built for a musical L-system.
            LSystem_Musical L = (LSystem_Musical)LSystem.I();

            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.TimeMetric>())
            {
                // The item is added before it can be selected, so SelectedItem always points at an
                // entry already in the list. If no value matches the current setting, the box is
                // left with no selection.
                this.TimingOption.Items.Add(item); 
                
                // item.Value is cast back to the enum so the match uses enum equality rather than
                // comparing descriptions.
                if (L.TimingMetric == (LSystem_Musical.TimeMetric)item.Value)
                    this.TimingOption.SelectedItem = item;
            }


            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.NoteStepCreationMetric>())
            {
                this.NoteCreateTimeOption.Items.Add(item);

                if (L.NoteStepCreateMetric == (LSystem_Musical.NoteStepCreationMetric)item.Value)
                    this.NoteCreateTimeOption.SelectedItem = item;
            }


            // The next six loops share the AdjustmentType enum; they differ only in the target
            // combo box and the L-system property used for the initial selection.
            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.AdjustmentType>())
            {
                this.PitchAdjustType.Items.Add(item);

                if (L.PitchAdjustmentType == (LSystem_Musical.AdjustmentType)item.Value)
                    this.PitchAdjustType.SelectedItem = item;
            }

            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.AdjustmentType>())
            {
                this.DurationAdjustType.Items.Add(item);

                if (L.DurationAdjustmentType == (LSystem_Musical.AdjustmentType)item.Value)
                    this.DurationAdjustType.SelectedItem = item;
            }

            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.AdjustmentType>())
            {
                this.VolumeAdjustType.Items.Add(item);

                if (L.VolumeAdjustmentType == (LSystem_Musical.AdjustmentType)item.Value)
                    this.VolumeAdjustType.SelectedItem = item;
            }

            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.AdjustmentType>())
            {
                this.Param1AdjustType.Items.Add(item);

                if (L.ParamC1AdjustmentType == (LSystem_Musical.AdjustmentType)item.Value)
                    this.Param1AdjustType.SelectedItem = item;
            }

            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.AdjustmentType>())
            {
                this.Param2AdjustType.Items.Add(item);

                if (L.ParamC2AdjustmentType == (LSystem_Musical.AdjustmentType)item.Value)
                    this.Param2AdjustType.SelectedItem = item;
            }

            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.AdjustmentType>())
            {
                this.Param3AdjustType.Items.Add(item);

                if (L.ParamC3AdjustmentType == (LSystem_Musical.AdjustmentType)item.Value)
                    this.Param3AdjustType.SelectedItem = item;
            }

            // The next six loops share the IncrementOrAxis enum in the same way, one box each for
            // pitch, duration, volume and the three parameters.
            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.IncrementOrAxis>())
            {
                this.PitchSource.Items.Add(item);

                if (L.PitchDeterminationType == (LSystem_Musical.IncrementOrAxis)item.Value)
                    this.PitchSource.SelectedItem = item;
            }

            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.IncrementOrAxis>())
            {
                this.DurationSource.Items.Add(item);

                if (L.DurationDeterminationType == (LSystem_Musical.IncrementOrAxis)item.Value)
                    this.DurationSource.SelectedItem = item;
            }

            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.IncrementOrAxis>())
            {
                this.VolumeSource.Items.Add(item);

                if (L.VolumeDeterminationType == (LSystem_Musical.IncrementOrAxis)item.Value)
                    this.VolumeSource.SelectedItem = item;
            }

            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.IncrementOrAxis>())
            {
                this.Param1Source.Items.Add(item);

                if (L.ParamC1DeterminationType == (LSystem_Musical.IncrementOrAxis)item.Value)
                    this.Param1Source.SelectedItem = item;
            }

            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.IncrementOrAxis>())
            {
                this.Param2Source.Items.Add(item);

                if (L.ParamC2DeterminationType == (LSystem_Musical.IncrementOrAxis)item.Value)
                    this.Param2Source.SelectedItem = item;
            }

            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<LSystem_Musical.IncrementOrAxis>())
            {
                this.Param3Source.Items.Add(item);

                if (L.ParamC3DeterminationType == (LSystem_Musical.IncrementOrAxis)item.Value)
                    this.Param3Source.SelectedItem = item;
            }
        }

        /// <summary>
        /// Copies the current numeric settings into the text boxes using ToString. Both ToString
        /// and float.TryParse in the handlers use the current culture, so every value shown here
        /// parses back to the same number.
        /// </summary>
        private void GetLSysDefaults()
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            this.NoteTimeScale.Text = L.StepTimeScale.ToString();
            this.PitchAdjust.Text = L.PitchAdjustment.ToString();
            this.PitchInitial.Text = L.PitchDefault.ToString();
            this.DurationAdjust.Text = L.DurationAdjustment.ToString();
            this.DurationInitial.Text = L.DurationDefault.ToString();
            this.VolumeAdjust.Text = L.VolumeAdjustment.ToString();
            this.VolumeInitial.Text = L.VolumeDefault.ToString();
            this.Param1Adjust.Text = L.ParamC1Adjustment.ToString();
            this.Param1Initial.Text = L.ParamC1Default.ToString();
            this.Param2Adjust.Text = L.ParamC2Adjustment.ToString();
            this.Param2Initial.Text = L.ParamC2Default.ToString();
            this.Param3Adjust.Text = L.ParamC3Adjustment.ToString();
            this.Param3Initial.Text = L.ParamC3Default.ToString();
            
            // Reflects the stored flag; the change handler maps it back with an explicit test
            // against true.
            this.useAbsoluteAxisVals.IsChecked = L.isAxisValuesAbsolute;
        }

        /// <summary>
        /// Settings were already written by the change handlers, so Apply only hides the window.
        /// Hiding keeps it loaded, so I() hands back this same instance.
        /// </summary>
        private void Button_Click_Apply(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Closing does not undo edits that the handlers already stored; the next window shows
        /// those edited values.
        /// </summary>
        private void Button_Click_Cancel(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets the user pick the orchestra file and stores the full chosen path in both the static
        /// field and its text box.
        /// </summary>
        private void Button_Click_CS_Path_Orc(object sender, System.Windows.RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofdialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "CSound Orchestra File|*.orc|All Files (*.*)|*.*",
                InitialDirectory = System.Environment.CurrentDirectory
            };

            // ShowDialog returns a nullable bool; only true means a file was chosen.
            var result = ofdialog.ShowDialog();

            // A cancelled or dismissed dialog leaves the existing path untouched.
            if (result == null || result == false) return;
            
            var outfile = ofdialog.FileName;
            CS_Orc_File = outfile;
            CS_Path_Orc.Text = outfile;
        }

        /// <summary>
        /// Same flow as the orchestra picker, applied to the score prefix path.
        /// </summary>
        private void Button_Click_CS_Path_Sco(object sender, System.Windows.RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofdialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "CSound Score File|*.sco|All Files (*.*)|*.*",
                InitialDirectory = System.Environment.CurrentDirectory
            };

            var result = ofdialog.ShowDialog();

            if (result == null || result == false) return;

            var outfile = ofdialog.FileName;
            CS_Sco_Prefix_File = outfile;
            CS_Path_Sco.Text = outfile;
        }

        /// <summary>
        /// Same flow for the executable; the first filter entry matches only a file named
        /// csound.exe, and the second allows any file.
        /// </summary>
        private void Button_Click_CS_Path_Bin(object sender, System.Windows.RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofdialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "CSound Executable|csound.exe|All Files (*.*)|*.*",
                InitialDirectory = System.Environment.CurrentDirectory
            };

            var result = ofdialog.ShowDialog();

            if (result == null || result == false) return;

            var outfile = ofdialog.FileName;
            CS_Bin_File = outfile;
            CS_Path_Bin.Text = outfile;
        }

        /// <summary>
        /// Stores the enum value behind the selected ValueDescription. It also runs while
        /// ComboBoxInits sets the initial selection, which just writes back the value it read.
        /// </summary>
        private void Combo_Change_Timing(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.TimingMetric = (LSystem_Musical.TimeMetric)((ValueDescription)this.TimingOption.SelectedItem).Value;
        }

        /// <summary>
        /// Same pattern as Combo_Change_Timing, for the note step creation metric.
        /// </summary>
        private void Combo_Change_NoteCreateTime(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.NoteStepCreateMetric = (LSystem_Musical.NoteStepCreationMetric)((ValueDescription)this.NoteCreateTimeOption.SelectedItem).Value;
        }

        /// <summary>
        /// Parses the box as a float and stores it; text that does not parse is replaced by the
        /// stored value. For example, "2.5" sets StepTimeScale to 2.5, and then typing "2.5x" turns
        /// the box back to "2.5". An empty box or a lone "-" is reverted the same way. Resetting
        /// Text raises this handler again, but the reset text parses, so it stops after one extra
        /// pass.
        /// </summary>
        private void Textbox_TextChanged_NoteTimeScale(object sender, TextChangedEventArgs e)
        {
            var text = this.NoteTimeScale.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            // This starting value is never used: TryParse always assigns its out argument, setting
            // it to 0 when parsing fails.
            float val = L.StepTimeScale;
            if (float.TryParse(text, out val)) L.StepTimeScale = val;
            else this.NoteTimeScale.Text = L.StepTimeScale.ToString();
         }
        
        /// <summary>
        /// Same parse-or-revert rule as the time scale box, applied to the starting pitch.
        /// </summary>
        private void Textbox_TextChanged_PitchInitial(object sender, TextChangedEventArgs e)
        {
            var text = this.PitchInitial.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.PitchDefault;
            if (float.TryParse(text, out val)) L.PitchDefault = val;
            else this.PitchInitial.Text = L.PitchDefault.ToString();
        }

        /// <summary>
        /// Parse-or-revert for the pitch adjustment amount.
        /// </summary>
        private void Textbox_TextChanged_PitchAdjust(object sender, TextChangedEventArgs e)
        {
            var text = this.PitchAdjust.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.PitchAdjustment;
            if (float.TryParse(text, out val)) L.PitchAdjustment = val;
            else this.PitchAdjust.Text = L.PitchAdjustment.ToString();
        }

        /// <summary>
        /// Stores the chosen AdjustmentType for pitch, paired with the amount from the PitchAdjust
        /// box.
        /// </summary>
        private void Combo_Change_PitchAdjustType(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.PitchAdjustmentType = (LSystem_Musical.AdjustmentType)((ValueDescription)this.PitchAdjustType.SelectedItem).Value;
        }

        /// <summary>
        /// Parse-or-revert for the starting duration.
        /// </summary>
        private void Textbox_TextChanged_DurationInitial(object sender, TextChangedEventArgs e)
        {
            var text = this.DurationInitial.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.DurationDefault;
            if (float.TryParse(text, out val)) L.DurationDefault = val;
            else this.DurationInitial.Text = L.DurationDefault.ToString();
        }

        /// <summary>
        /// Parse-or-revert for the duration adjustment amount.
        /// </summary>
        private void Textbox_TextChanged_DurationAdjust(object sender, TextChangedEventArgs e)
        {
            var text = this.DurationAdjust.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.DurationAdjustment;
            if (float.TryParse(text, out val)) L.DurationAdjustment = val;
            else this.DurationAdjust.Text = L.DurationAdjustment.ToString();
        }

        /// <summary>
        /// Stores the duration AdjustmentType.
        /// </summary>
        private void Combo_Change_DurationAdjustType(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.DurationAdjustmentType = (LSystem_Musical.AdjustmentType)((ValueDescription)this.DurationAdjustType.SelectedItem).Value;
        }

        /// <summary>
        /// Parse-or-revert for the starting volume.
        /// </summary>
        private void Textbox_TextChanged_VolumeInitial(object sender, TextChangedEventArgs e)
        {
            var text = this.VolumeInitial.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.VolumeDefault;
            if (float.TryParse(text, out val)) L.VolumeDefault = val;
            else this.VolumeInitial.Text = L.VolumeDefault.ToString();
        }

        /// <summary>
        /// Parse-or-revert for the volume adjustment amount.
        /// </summary>
        private void Textbox_TextChanged_VolumeAdjust(object sender, TextChangedEventArgs e)
        {
            var text = this.VolumeAdjust.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.VolumeAdjustment;
            if (float.TryParse(text, out val)) L.VolumeAdjustment = val;
            else this.VolumeAdjust.Text = L.VolumeAdjustment.ToString();
        }

        /// <summary>
        /// Stores the volume AdjustmentType.
        /// </summary>
        private void Combo_Change_VolumeAdjustType(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.VolumeAdjustmentType = (LSystem_Musical.AdjustmentType)((ValueDescription)this.VolumeAdjustType.SelectedItem).Value;
        }

        /// <summary>
        /// Parse-or-revert for the starting value of parameter 1, stored in ParamC1Default.
        /// </summary>
        private void Textbox_TextChanged_Param1Initial(object sender, TextChangedEventArgs e)
        {
            var text = this.Param1Initial.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.ParamC1Default;
            if (float.TryParse(text, out val)) L.ParamC1Default = val;
            else this.Param1Initial.Text = L.ParamC1Default.ToString();
        }

        /// <summary>
        /// Parse-or-revert for the parameter 1 adjustment amount.
        /// </summary>
        private void Textbox_TextChanged_Param1Adjust(object sender, TextChangedEventArgs e)
        {
            var text = this.Param1Adjust.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.ParamC1Adjustment;
            if (float.TryParse(text, out val)) L.ParamC1Adjustment = val;
            else this.Param1Adjust.Text = L.ParamC1Adjustment.ToString();
        }

        /// <summary>
        /// Stores the parameter 1 AdjustmentType.
        /// </summary>
        private void Combo_Change_Param1AdjustType(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.ParamC1AdjustmentType = (LSystem_Musical.AdjustmentType)((ValueDescription)this.Param1AdjustType.SelectedItem).Value;
        }

        /// <summary>
        /// Parse-or-revert for the starting value of parameter 2.
        /// </summary>
        private void Textbox_TextChanged_Param2Initial(object sender, TextChangedEventArgs e)
        {
            var text = this.Param2Initial.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.ParamC2Default;
            if (float.TryParse(text, out val)) L.ParamC2Default = val;
            else this.Param2Initial.Text = L.ParamC2Default.ToString();
        }

        /// <summary>
        /// Parse-or-revert for the parameter 2 adjustment amount.
        /// </summary>
        private void Textbox_TextChanged_Param2Adjust(object sender, TextChangedEventArgs e)
        {
            var text = this.Param2Adjust.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.ParamC2Adjustment;
            if (float.TryParse(text, out val)) L.ParamC2Adjustment = val;
            else this.Param2Adjust.Text = L.ParamC2Adjustment.ToString();
        }

        /// <summary>
        /// Stores the parameter 2 AdjustmentType.
        /// </summary>
        private void Combo_Change_Param2AdjustType(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.ParamC2AdjustmentType = (LSystem_Musical.AdjustmentType)((ValueDescription)this.Param2AdjustType.SelectedItem).Value;
        }

        /// <summary>
        /// Parse-or-revert for the starting value of parameter 3.
        /// </summary>
        private void Textbox_TextChanged_Param3Initial(object sender, TextChangedEventArgs e)
        {
            var text = this.Param3Initial.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.ParamC3Default;
            if (float.TryParse(text, out val)) L.ParamC3Default = val;
            else this.Param3Initial.Text = L.ParamC3Default.ToString();
        }

        /// <summary>
        /// Parse-or-revert for the parameter 3 adjustment amount.
        /// </summary>
        private void Textbox_TextChanged_Param3Adjust(object sender, TextChangedEventArgs e)
        {
            var text = this.Param3Adjust.Text;
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            float val = L.ParamC3Adjustment;
            if (float.TryParse(text, out val)) L.ParamC3Adjustment = val;
            else this.Param3Adjust.Text = L.ParamC3Adjustment.ToString();
        }

        /// <summary>
        /// Stores the parameter 3 AdjustmentType.
        /// </summary>
        private void Combo_Change_Param3AdjustType(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.ParamC3AdjustmentType = (LSystem_Musical.AdjustmentType)((ValueDescription)this.Param3AdjustType.SelectedItem).Value;
        }

        /// <summary>
        /// Stores how pitch is determined, as an IncrementOrAxis value; the other five source
        /// handlers below follow the same pattern.
        /// </summary>
        private void Combo_Change_PitchSource(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.PitchDeterminationType = (LSystem_Musical.IncrementOrAxis)((ValueDescription)this.PitchSource.SelectedItem).Value;
        }

        /// <summary>
        /// Stores how duration is determined.
        /// </summary>
        private void Combo_Change_DurationSource(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.DurationDeterminationType = (LSystem_Musical.IncrementOrAxis)((ValueDescription)this.DurationSource.SelectedItem).Value;
        }

        /// <summary>
        /// Stores how volume is determined.
        /// </summary>
        private void Combo_Change_VolumeSource(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.VolumeDeterminationType = (LSystem_Musical.IncrementOrAxis)((ValueDescription)this.VolumeSource.SelectedItem).Value;
        }

        /// <summary>
        /// Stores how parameter 1 is determined.
        /// </summary>
        private void Combo_Change_Param1Source(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.ParamC1DeterminationType = (LSystem_Musical.IncrementOrAxis)((ValueDescription)this.Param1Source.SelectedItem).Value;
        }

        /// <summary>
        /// Stores how parameter 2 is determined.
        /// </summary>
        private void Combo_Change_Param2Source(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.ParamC2DeterminationType = (LSystem_Musical.IncrementOrAxis)((ValueDescription)this.Param2Source.SelectedItem).Value;
        }

        /// <summary>
        /// Stores how parameter 3 is determined.
        /// </summary>
        private void Combo_Change_Param3Source(object sender, SelectionChangedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.ParamC3DeterminationType = (LSystem_Musical.IncrementOrAxis)((ValueDescription)this.Param3Source.SelectedItem).Value;
        }

        /// <summary>
        /// IsChecked is a nullable bool, so comparing with true maps both unchecked and
        /// indeterminate to false before it is stored.
        /// </summary>
        private void Checkbox_Check_AbsAxisVals(object sender, System.Windows.RoutedEventArgs e)
        {
            LSystem_Musical L = (LSystem_Musical)LSystem.I();
            L.isAxisValuesAbsolute = (this.useAbsoluteAxisVals.IsChecked == true);
        }
    }
}
