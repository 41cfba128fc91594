/*
 * A wrap settings window that keeps the chosen axis, overlap scale, overlap amount and two flags
 * in public fields that its control events update. Apply passes them to the active system's
 * ApplyWrap; Cancel asks whether to keep the result, undoes it through UnApplyWrap if not, and
 * hides the window. I() shares one instance and builds a new window when none exists or the
 * current one is not loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace LindenmayerTool
{
	/// <summary>
	/// Interaction logic for WrapOptions.xaml
	/// </summary>
	public partial class WrapOptions : Window
	{
		private static WrapOptions _instance = null;
		public static WrapOptions I()
		{
			// A window that is not loaded, such as a closed one or a new one not yet shown, is
			// replaced on each call; a hidden window stays loaded and is reused.
			if (_instance == null)
				_instance = new WrapOptions();
			if (!_instance.IsLoaded)
				_instance = new WrapOptions();
			return _instance;
		}

		public Axis WrapAxis = Axis.Z;
		public OverlapScales OverlapScale = OverlapScales.Percent;
		public float Overlap = 100.0f;
		public bool IsProjectionScaling = false;
		public bool Is3DRing = false;

		public enum Axis { X, Y, Z };
		public enum OverlapScales { Units, Steps, Percent };

		public WrapOptions()
		{
			this.InitializeComponent();

			foreach ( ValueDescription vd in EnumHelper.GetAllValuesAndDescriptions<Axis>() ) {
				ComboWrapAxis.Items.Add( vd );
				if ( WrapAxis == (Axis)vd.Value ) ComboWrapAxis.SelectedItem = vd;
			}
			foreach ( ValueDescription vd in EnumHelper.GetAllValuesAndDescriptions<OverlapScales>() ) {
				ComboOverlapScale.Items.Add( vd );
				if ( OverlapScale == (OverlapScales)vd.Value ) ComboOverlapScale.SelectedItem = vd;
			}

			TextOverlapAmount.Text = Overlap.ToString();
			ChkboxProjectionScaling.IsChecked = IsProjectionScaling;
			Chkbox3DRing.IsChecked = Is3DRing;
		}

		private void Combo_Change_WrapAxis( object sender, SelectionChangedEventArgs e )
		{
			WrapAxis = (Axis)( (ValueDescription)ComboWrapAxis.SelectedItem ).Value;
		}

		private void Combo_Change_OverlapScale( object sender, SelectionChangedEventArgs e )
		{
			OverlapScale = (OverlapScales)( (ValueDescription)ComboOverlapScale.SelectedItem ).Value;
		}

		private void Text_Change_OverlapAmount( object sender, TextChangedEventArgs e )
		{
			string txtAmount = ((TextBox)sender).Text;
			double v;
			// Invalid or empty text is reset to the last valid Overlap; that reset fires this
			// handler again, and the text then parses.
			if ( double.TryParse( txtAmount, out v ) )
				Overlap = (float)v;
			else
				((TextBox)sender).Text = Overlap.ToString();
		}

		private void Chkbox_Check_ProjectionScaling( object sender, RoutedEventArgs e )
		{
			// An indeterminate box counts as unchecked.
			IsProjectionScaling = ((CheckBox)sender).IsChecked ?? false;
		}

		private void Chkbox_Check_3DRing( object sender, RoutedEventArgs e )
		{
			Is3DRing = ((CheckBox)sender).IsChecked ?? false;
		}

		private void Button_Click_Cancel( object sender, RoutedEventArgs e )
		{
			// Only Yes keeps the wrap; Hide keeps the window loaded so I() can return it again.
			MessageBoxResult mbr = MessageBox.Show( "Keep wrap settings?", "Close", System.Windows.MessageBoxButton.YesNo );
			if ( mbr != MessageBoxResult.Yes )
				LSystem.I().UnApplyWrap();
			Hide();
		}

		private void Button_Click_Apply( object sender, RoutedEventArgs e )
		{
			LSystem.I().ApplyWrap( WrapAxis, OverlapScale, Overlap, IsProjectionScaling );
		}
	}
}
