using System.Windows;

namespace Regenerator
{
	/// <summary>
	/// Interaction logic for AddLabelWindow.xaml
	/// </summary>
	public partial class AddLabelWindow : Window
	{
		/// <summary>
		/// ok stays false unless OK closes the window, so Cancel or the title bar counts as cancel.
		/// </summary>
		public bool ok { get; set; }

		public AddLabelWindow()
		{
			InitializeComponent();
			ok = false;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			ok = true;
			Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			ok = false;
			Close();
		}
	}

} // End of namespace
