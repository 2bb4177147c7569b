/*
 * Declares the application class and a small modal text dialog whose ok flag tells the caller
 * whether the entry was confirmed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Regenerator
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
	}

	/// <summary>
	/// Interaction logic for CommentWindow.xaml
	/// </summary>
	public partial class CommentWindow : Window
	{
		/// <summary>
		/// Read by the caller after the window closes: true only after OK or Return, false after
		/// Cancel or any other way of closing.
		/// </summary>
		public bool ok { get; set; }

		public CommentWindow()
		{
			this.InitializeComponent();
			textBox1.Focus();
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

		private void textBoxKeyHandler(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				ok = true;
				Close();
			}
		}
	}

} // End of namespace
