using System.Windows;
using System.Windows.Input;

namespace Regenerator
{
	/// <summary>
	/// Interaction logic for SearchWindow.xaml
	/// </summary>
	public partial class SearchWindow : Window
	{
		/// <summary>
		/// Null after Cancel, or if the window closes without Search or Return; otherwise holds the
		/// typed text, which may be empty.
		/// </summary>
		public string searchString { get; set; }
		
		public SearchWindow()
		{
			InitializeComponent();
			textBoxSearchString.Focus();
		}

		private void buttonSearch_Click(object sender, RoutedEventArgs e)
		{
			searchString = textBoxSearchString.Text;
			Close();
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			searchString = null;
			Close();
		}

		private void SearchStringKeyHandler(object sender, KeyEventArgs e)
		{
			// This allows Return key to do the same as click Search.

			if ((e.Key == Key.Return))
			{
				searchString = textBoxSearchString.Text;
				Close();
			}
		}
	}
}
