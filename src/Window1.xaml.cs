/*
 * Loads a .prg file into one shared Project, lets the user change its data blocks, label prefixes,
 * user labels and comments through modal dialogs, and shows the resulting disassembly in the
 * listing box. Handlers that change the project end with UpdateContent, which disassembles again
 * and refills the listing. That keeps listing indexes aligned with project.lineAddresses, which
 * SelectedAddressLines and Fill_Click read by listing position. Open_Click enables the Edit menu
 * once a file has been loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace Regenerator
{
	/// <summary>
	/// Interaction logic for Window1.xaml: the main window, which shows the project's listing.
	/// </summary>
	public partial class Window1 : Window
	{
		/// <summary>
		/// The one project every handler reads and changes; Open_Click loads into this same
		/// instance.
		/// </summary>
		private Project project = new Project();

		public Window1()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Disassembles the project and shows its lines in place of the old ones.
		/// </summary>
		public void UpdateContent()
		{
			project.Disassemble();

			listing.Items.Clear();

			// Item i of the listing is line i, and its address is lineAddresses[i], or -1 for
			// lines without one, such as the label definitions the tests show at the top.
			foreach (string line in project.lines)
			{
				listing.Items.Add(line);
			}
		}

		private void ShowError(string text)
		{
			MessageBox.Show(text, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
		}

		// The listing indexes of the selected lines that have an address, in listing order.
		private List<int> SelectedAddressLines()
		{
			List<int> indexes = new List<int>();

			foreach (object item in listing.SelectedItems)
			{
				int index = listing.Items.IndexOf(item);

				if (project.lineAddresses[index] != -1)
				{
					indexes.Add(index);
				}
			}

			// SelectedItems keeps the order in which lines were selected, so sorting is what puts
			// the first and last selected lines at the ends of the list.
			indexes.Sort();
			return indexes;
		}

		private void Open_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "C64 programs (*.prg)|*.prg|All files (*.*)|*.*";

			if (dialog.ShowDialog(this) != true)
			{
				return;
			}

			byte[] file = File.ReadAllBytes(dialog.FileName);

			// The load address and at least one byte.
			if (file.Length < 3)
			{
				ShowError("The file is too short to be a program!");
				return;
			}

			// A dialog that is cancelled, or a file shorter than three bytes, returns before this
			// point and leaves the project and title unchanged.
			project.Load(file);
			Title = Path.GetFileName(dialog.FileName);
			editMenu.IsEnabled = true;
			UpdateContent();
		}

		private void Blocks_Click(object sender, RoutedEventArgs e)
		{
			EditBlocksWindow window = new EditBlocksWindow();
			window.Owner = this;
			window.parent = this;
			// Unlike the other handlers, this one does not call UpdateContent after the dialog;
			// parent gives the window a way to reach this one.
			window.dataBlocks = project.dataBlocks;
			window.start = project.start;
			window.end = project.end;
			window.Init();
			window.ShowDialog();
		}

		/// <summary>
		/// The area runs from the first selected line to the byte before the line after the last
		/// selected one, or to the program's end.
		/// </summary>
		private void Fill_Click(object sender, RoutedEventArgs e)
		{
			List<int> selected = SelectedAddressLines();

			if (selected.Count == 0)
			{
				return;
			}

			// For example, selecting the lines at $C003 and $C005 when the next line starts at
			// $C007 gives from = $C003 and to = $C006.
			int from = project.lineAddresses[selected[0]];
			int to = project.end;
			int next = selected[selected.Count - 1] + 1;

			if (next < project.lineAddresses.Count)
			{
				to = project.lineAddresses[next] - 1;
			}

			FillWindow window = new FillWindow();
			window.Owner = this;
			window.textBoxMin.Text = "4";
			window.ShowDialog();

			// A returnValue of 3 is treated as cancel; other values go to Fill as the mode, and
			// the tests show modes 0, 1 and 2 making bytes, text, and text with bytes in the gaps.
			if (window.returnValue == 3)
			{
				return;
			}

			int minLength;

			// The dialog starts at 4, and the tests pass 4, with which the five letters HELLO
			// become text and the two letters AB do not.
			if (!int.TryParse(window.textBoxMin.Text, out minLength) || minLength < 1)
			{
				ShowError("Data entered can not be validated!");
				return;
			}

			project.Fill(from, to, window.returnValue, minLength);
			UpdateContent();
		}

		private void Labels_Click(object sender, RoutedEventArgs e)
		{
			LabelsWindow window = new LabelsWindow();
			window.Owner = this;
			window.textBoxJMP.Text = project.prefixJMP;
			window.textBoxZP.Text = project.prefixZP;
			window.textBoxField.Text = project.prefixField;
			window.textBoxJSR.Text = project.prefixJSR;
			window.textBoxAbs.Text = project.prefixAbs;
			window.textBoxBRA.Text = project.prefixBRA;
			window.textBoxExt.Text = project.prefixExt;

			// Listed by address, each as "$XXXX : name", so the parsing after the dialog can cut
			// the address and the name at fixed positions.
			foreach (KeyValuePair<int, string> label in project.userLabels.OrderBy(l => l.Key))
			{
				window.listBox1.Items.Add(string.Format("${0:X4} : {1}", label.Key, label.Value));
			}

			window.ShowDialog();

			if (!window.ok)
			{
				return;
			}

			project.prefixJMP = window.textBoxJMP.Text;
			project.prefixZP = window.textBoxZP.Text;
			project.prefixField = window.textBoxField.Text;
			project.prefixJSR = window.textBoxJSR.Text;
			project.prefixAbs = window.textBoxAbs.Text;
			project.prefixBRA = window.textBoxBRA.Text;
			project.prefixExt = window.textBoxExt.Text;

			// Items read as buttonAddEdit_Click reads them: "$XXXX : name".
			project.userLabels.Clear();

			foreach (object item in window.listBox1.Items)
			{
				string label = item.ToString();
				// In "$FFD2 : chrout" the characters 1 to 4 are FFD2 and the name starts at 8;
				// assigning by index means a repeated address keeps its last name.
				project.userLabels[int.Parse(label.Substring(1, 4), NumberStyles.HexNumber)] = label.Substring(8);
			}

			UpdateContent();
		}

		private void Comment_Click(object sender, RoutedEventArgs e)
		{
			List<int> selected = SelectedAddressLines();

			if (selected.Count == 0)
			{
				return;
			}

			// Only the first selected line with an address gets the comment, and it is keyed by
			// that address, which the tests show appended to its line as "  ; text".
			int address = project.lineAddresses[selected[0]];
			string comment;

			CommentWindow window = new CommentWindow();
			window.Owner = this;

			if (project.comments.TryGetValue(address, out comment))
			{
				window.textBox1.Text = comment;
			}

			window.ShowDialog();

			if (!window.ok)
			{
				return;
			}

			// Blank or whitespace-only text deletes the comment instead of storing an empty one.
			if (string.IsNullOrWhiteSpace(window.textBox1.Text))
			{
				project.comments.Remove(address);
			}
			else
			{
				project.comments[address] = window.textBox1.Text;
			}

			UpdateContent();
		}

		/// <summary>
		/// Selects the first line after the selected one that holds the text, case ignored, going
		/// round to the top once.
		/// </summary>
		private void Search_Click(object sender, RoutedEventArgs e)
		{
			SearchWindow window = new SearchWindow();
			window.Owner = this;
			window.ShowDialog();

			if (string.IsNullOrEmpty(window.searchString))
			{
				return;
			}

			int count = listing.Items.Count;

			// i runs from 1 to count, so the search starts after the selected line and ends on it.
			// With nothing selected, SelectedIndex is -1, so index 0 is checked first. An empty
			// listing skips the loop and shows "not found".
			for (int i = 1; i <= count; i++)
			{
				int index = (listing.SelectedIndex + i) % count;

				if (((string)listing.Items[index]).IndexOf(window.searchString, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					listing.SelectedIndex = index;
					listing.ScrollIntoView(listing.Items[index]);
					return;
				}
			}

			MessageBox.Show(string.Format("\"{0}\" was not found.", window.searchString), "Search",
				MessageBoxButton.OK, MessageBoxImage.Information);
		}

		private void Font_Click(object sender, RoutedEventArgs e)
		{
			FontSelectWindow window = new FontSelectWindow();
			window.Owner = this;

			foreach (string name in Fonts.SystemFontFamilies.Select(f => f.Source).OrderBy(n => n))
			{
				window.fontFamily.Items.Add(name);
			}

			// If the listing's family is not in the sorted list, nothing is selected, and on OK
			// the family is left alone while the size is still applied.
			window.fontFamily.SelectedItem = listing.FontFamily.Source;
			window.fontSizeSlider.Value = listing.FontSize;
			window.ShowDialog();

			// clicked 0 applies the chosen font, 1 resets to the default, and any other value
			// leaves the listing as it was.
			if (window.clicked == 0)
			{
				if (window.fontFamily.SelectedItem != null)
				{
					listing.FontFamily = new FontFamily((string)window.fontFamily.SelectedItem);
				}
				listing.FontSize = window.fontSizeSlider.Value;
			}
			else if (window.clicked == 1)
			{
				// The default of Window1.xaml.
				listing.FontFamily = new FontFamily("Courier New");
				listing.FontSize = 12;
			}
		}
	}

} // End of namespace
