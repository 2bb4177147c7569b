/*
 * Modal dialog that shows and collects one block's type, start, end and flags; the caller fills it
 * with Init, calls ShowDialog, then reads ret and the controls.
 */
using System.Windows;
using System.Windows.Controls;

namespace Regenerator
{
	/// <summary>
	/// Interaction logic for EditSingleBlockWindow.xaml
	/// </summary>

	public partial class EditSingleBlockWindow : Window
	{

		// Public.

		public bool ret;

		public EditSingleBlockWindow()
		{
			InitializeComponent();

			// Order must match the type indices used by CheckAndSetBlock and Edit_Click in
			// EditBlocksWindow.
			BlockTypeCombo.Items.Clear();

			BlockTypeCombo.Items.Add("DATA");
			BlockTypeCombo.Items.Add("TEXT");
			BlockTypeCombo.Items.Add("REMOVED");
			BlockTypeCombo.Items.Add("WORD");
			BlockTypeCombo.Items.Add("LOOKUP");
			BlockTypeCombo.Items.Add("HI/LO LOOKUP");
			BlockTypeCombo.Items.Add("LO/HI LOOKUP");
		}

		public void Init(int type, int from, int to, bool stack, bool screen)
		{
			BlockTypeCombo.SelectedItem = BlockTypeCombo.Items[type];

			TextBoxFrom.Text = string.Format("${0:X4}", from);

			// An end of 0x10000 is the largest CheckAndSetBlock accepts and needs five hex digits.
			if (to != 0x10000)
			{
				TextBoxTo.Text = string.Format("${0:X4}", to);
			}
			else
			{
				TextBoxTo.Text = string.Format("${0:X5}", to);
			}

			checkBoxStack.IsChecked = stack;

			// The screen option applies only to type 1, TEXT, so it is hidden for the other types.
			checkBoxScreen.Visibility = Visibility.Hidden;
			if (type == 1)
			{
				checkBoxScreen.Visibility = Visibility.Visible;

				checkBoxScreen.IsChecked = false;

				if (screen)
				{
					checkBoxScreen.IsChecked = true;
				}
			}
		}


		private void buttonOK_Click(object sender, RoutedEventArgs e)
		{
			// The caller reads this after ShowDialog returns; closing any other way leaves it
			// false.
			ret = true;
			Close();
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			ret = false;
			Close();
		}
	}

} // End of namespace
