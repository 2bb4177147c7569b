/*
 * Lists and edits a dictionary of data blocks keyed by start address, one block per line in a list
 * box. FillList turns each block into a fixed-column text line, and GetAddressFromLine and
 * Edit_Click read the addresses, type and flags back from the selected line, so that layout and
 * those character positions must change together. New and Edit open an EditSingleBlockWindow,
 * parse its fields with CheckAndSetBlock and reject clashing or out-of-range blocks with
 * boundingCheck. Accepted blocks are stored under their start address and the list is rebuilt.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Regenerator
{
	/// <summary>
	/// Interaction logic for EditBlocksWindow.xaml
	/// </summary>

	public partial class EditBlocksWindow : Window
	{

		// Public.

		public IDictionary<int, DataBlock> dataBlocks;
		/// <summary>
		/// Allowed range for blocks: boundingCheck accepts a block only if its start is at least
		/// start and its end is at most end + 1.
		/// </summary>
		public int start;
		public int end;
		/// <summary>
		/// FillList calls UpdateContent on this before every rebuild, so it must be set before
		/// Init.
		/// </summary>
		public Window1 parent;


		public EditBlocksWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// dataBlocks and parent must be assigned before this call, and start and end before any
		/// block is added or edited.
		/// </summary>
		public void Init()
		{
			FillList();
		}

		public void FillList()
		{
			BlocksList.Items.Clear();

			parent.UpdateContent();
			// Scanning every address from 0 to 0xFFFF lists the blocks in ascending start order; a
			// key outside that range is never shown.
			for (int i = 0; i < 0x10000; i++)
			{
				if (dataBlocks.Keys.Contains(i))
				{
					// Every prefix below is padded to 14 characters so the addresses always begin
					// at the same column.
					string line = "";

					switch (dataBlocks[i].type)
					{
					case DataBlockType.bytes:
						line = "DATA          ";
						break;
					case DataBlockType.text:
						line = "TEXT          ";
						if (dataBlocks[i].subType == DataBlockSubType.text_screen)
						{
							line = "TEXT s        ";
						}
						break;
					case DataBlockType.removed:
						line = "REMOVED       ";
						break;
					case DataBlockType.word:
						line = "WORD          ";
						break;
					case DataBlockType.pointer:
						line = "LOOKUP";
						if (dataBlocks[i].stack)
						{
							line += "*       ";
						}
						else
						{
							line += "        ";
						}
						break;
					case DataBlockType.hilo:
						line = "HI/LO LOOKUP";
						if (dataBlocks[i].stack)
						{
							line += "* ";
						}
						else
						{
							line += "  ";
						}
						break;
					case DataBlockType.lohi:
						line = "LO/HI LOOKUP";
						if (dataBlocks[i].stack)
						{
							line += "* ";
						}
						else
						{
							line += "  ";
						}
						break;
					}

					// Example: "DATA          from $C000 to $C100  " puts the start digits at
					// columns 20 to 23 and the end digits from column 29; an end of 0x10000 prints
					// five digits.
					BlocksList.Items.Add(line + string.Format("from ${0:X4} to ${1:X4}  ", dataBlocks[i].start, dataBlocks[i].end));
				}
			}
		}

		private void BlocksList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

		// See FillList for format of the line.

		private int GetAddressFromLine(string line, int which)
		{
			// Returns -1 for no selection, a short line or unparsable text.
			if (string.IsNullOrEmpty(line))
			{
				return -1;
			}

			int address = -1;

			try
			{
				if (line.Length > 4)
				{
					// which 1 reads the start at column 20, any other value reads the end at
					// column 29. Five characters are taken so a five-digit end fits; for four
					// digits the fifth is a trailing space, which NumberStyles.HexNumber accepts.
					int pos = 21;
					if (which == 1)
					{
						pos = 20;
					}
					else
					{
						pos = 29;
					}
					string temp = line.Substring(pos, 5);
					address = int.Parse(temp, NumberStyles.HexNumber);
				}
			}
			catch(Exception)
			{
				return -1;
			}

			return address;
		}

		private void Delete_Click(object sender, RoutedEventArgs e)
		{
			// Get address of selected block.

			int address = GetAddressFromLine((string)BlocksList.SelectedItem, 1);

			// Sanity

			if (address != -1)
			{
				string sMessageBoxText = string.Format("Really Delete the block on address ${0:X4} ?", address);
				string sCaption = "Confirm Delete";

				MessageBoxButton btnMessageBox = MessageBoxButton.OKCancel;
				MessageBoxImage icnMessageBox = MessageBoxImage.Exclamation;

				// Show message box
				MessageBoxResult rsltMessageBox = MessageBox.Show(sMessageBoxText, sCaption, btnMessageBox, icnMessageBox);

				if (rsltMessageBox == MessageBoxResult.OK)
				{
					// Blocks are keyed by their start address, the value parsed from the line.
					dataBlocks.Remove(address);
					FillList();
				}
			}
		}

		/// <summary>
		/// The type index follows the combo order in EditSingleBlockWindow (0 DATA to 6 LO/HI
		/// LOOKUP); any other index leaves block.type as it was. The block's fields are written
		/// even when false is returned.
		/// </summary>
		private bool CheckAndSetBlock(DataBlock block, int type, string start, string end, bool stack, bool screen)
		{
			block.stack = stack;
			block.subType = DataBlockSubType.text_petscii;

			if (screen)
			{
				block.subType = DataBlockSubType.text_screen;
			}

			switch (type)
			{
			case 0: block.type = DataBlockType.bytes; break;
			case 1: block.type = DataBlockType.text; break;
			case 2: block.type = DataBlockType.removed; break;
			case 3: block.type = DataBlockType.word; break;
			case 4: block.type = DataBlockType.pointer; break;
			case 5: block.type = DataBlockType.hilo; break;
			case 6: block.type = DataBlockType.lohi; break;
			}

			try
			{
				// Substring(1) drops the leading '$'; empty text throws and is caught, giving
				// false.
				int _start = int.Parse(start.Substring(1), NumberStyles.HexNumber, null);
				int _end = int.Parse(end.Substring(1), NumberStyles.HexNumber, null);

				block.start = _start;
				block.end = _end;

				// End is exclusive, one past the last address: "$C000" to "$C100" passes, while
				// "$C100" to "$C100" fails here.
				if (_end <= _start)
				{
					return false;
				}

				if (_end < 0x0000 || _end > 0x10000 || _start < 0x0000 || _start > 0xffff)
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		// Ensures that the new dataBlock doesn't overlap another and lies within ( start, end + 1 ).

		private bool boundingCheck(DataBlock newblock, DataBlock oldblock)
		{
			// Half-open overlap test: an existing block 0x1000 to 0x1100 does not clash with a new
			// one 0x1100 to 0x1200, because 0x1100 > 0x1100 is false.
			foreach (DataBlock block in dataBlocks.Values)
			{
				if (block != oldblock)
				{
					// When editing, the block being replaced is skipped both by reference and by
					// its start key; for a new block oldblock is null and every block is checked.
					if (oldblock == null || oldblock.start != block.start)
					{
						if (block.end > newblock.start && newblock.end > block.start)
						{
							return false;
						}
					}
				}
			}

			if (newblock.start < (start) || newblock.end > end + 1)
			{
				return false;
			}

			return true;
		}

		private void Edit_Click(object sender, RoutedEventArgs e)
		{
			// Get address of selected block.

			int address = GetAddressFromLine((string)BlocksList.SelectedItem, 1);
			// which 2 selects the end column; this local hides the end field.
			int end = GetAddressFromLine((string)BlocksList.SelectedItem, 2);

			// Sanity

			bool stack = false;

			if (address != -1)
			{
				int type = 0;
				bool screen = false;

				// Index 3 differs in all seven prefixes: DATA 'A', TEXT 'T', REMOVED 'O', WORD
				// 'D', LOOKUP 'K', HI/LO 'L', LO/HI 'H'. The flags sit at index 5 for the text 's'
				// and at 6 or 12 for the '*'.
				switch (((string)BlocksList.SelectedItem)[3])
				{
				case 'A': type = 0; break;
				case 'T':
					type = 1;
					if (((string)BlocksList.SelectedItem)[5] == 's')
					{
						screen = true;
					}
					break;
				case 'O': type = 2; break;
				case 'D': type = 3; break;
				case 'K':
					type = 4;
					if (((string)BlocksList.SelectedItem)[6] == '*')
					{
						stack = true;
					}
					break;
				case 'L':
					type = 5;
					if (((string)BlocksList.SelectedItem)[12] == '*')
					{
						stack = true;
					}
					break;
				case 'H':
					type = 6;
					if (((string)BlocksList.SelectedItem)[12] == '*')
					{
						stack = true;
					}
					break;
				}

				// Modal: the code below runs only after the dialog has closed, then reads its
				// controls directly.
				EditSingleBlockWindow wEBlock = new EditSingleBlockWindow();

				wEBlock.Init(type, address, end, stack, screen);
				wEBlock.ShowDialog();

				if (wEBlock.ret)
				{
					// Fetched before anything changes so boundingCheck can ignore the block being
					// replaced.
					DataBlock oldblock = dataBlocks[address];
					DataBlock newblock = new DataBlock();

					if (!CheckAndSetBlock(newblock, wEBlock.BlockTypeCombo.SelectedIndex,
						wEBlock.TextBoxFrom.Text, wEBlock.TextBoxTo.Text, wEBlock.checkBoxStack.IsChecked.Value,
						wEBlock.checkBoxScreen.IsChecked.Value))
					{
						string sMessageBoxText = string.Format("Data entered can not be validated!");
						string sCaption = "Error";

						MessageBoxButton btnMessageBox = MessageBoxButton.OK;
						MessageBoxImage icnMessageBox = MessageBoxImage.Exclamation;

						// Show message box
						MessageBoxResult rsltMessageBox = MessageBox.Show(sMessageBoxText, sCaption, btnMessageBox, icnMessageBox);
					}
					else
					{
						if (!boundingCheck(newblock, oldblock))
						{
							string sMessageBoxText = string.Format("The block entered clashes with some other block or is out of bounds!");
							string sCaption = "Error";

							MessageBoxButton btnMessageBox = MessageBoxButton.OK;
							MessageBoxImage icnMessageBox = MessageBoxImage.Exclamation;

							// Show message box
							MessageBoxResult rsltMessageBox = MessageBox.Show(sMessageBoxText, sCaption, btnMessageBox, icnMessageBox);
						}
						else
						{
							// The old key is removed first because the edited block may have a
							// different start address.
							dataBlocks.Remove(address);
							dataBlocks[newblock.start] = newblock;
						}
					}
					// Rebuilt after any OK, whether or not the edit was stored.
					FillList();
				}
			}
		}

		private void New_Click(object sender, RoutedEventArgs e)
		{
			EditSingleBlockWindow wNBlock = new EditSingleBlockWindow();

			wNBlock.Title = "New Block";
			// A new block starts as DATA at $0000 to $0000, which CheckAndSetBlock rejects unless
			// the user changes the end.
			wNBlock.Init(0, 0, 0, false, false);
			wNBlock.ShowDialog();

			if (wNBlock.ret)
			{
				DataBlock block = new DataBlock();

				if (!CheckAndSetBlock(block, wNBlock.BlockTypeCombo.SelectedIndex,
					wNBlock.TextBoxFrom.Text, wNBlock.TextBoxTo.Text, wNBlock.checkBoxStack.IsChecked.Value,
					wNBlock.checkBoxScreen.IsChecked.Value))
				{
					string sMessageBoxText = string.Format("Data entered can not be validated!");
					string sCaption = "Error";

					MessageBoxButton btnMessageBox = MessageBoxButton.OK;
					MessageBoxImage icnMessageBox = MessageBoxImage.Exclamation;

					// Show message box
					MessageBoxResult rsltMessageBox = MessageBox.Show(sMessageBoxText, sCaption, btnMessageBox, icnMessageBox);
				}
				else
				{
					if (!boundingCheck(block, null))
					{
						string sMessageBoxText = string.Format("The block entered clashes with some other block or is out of bounds!");
						string sCaption = "Error";

						MessageBoxButton btnMessageBox = MessageBoxButton.OK;
						MessageBoxImage icnMessageBox = MessageBoxImage.Exclamation;

						// Show message box
						MessageBoxResult rsltMessageBox = MessageBox.Show(sMessageBoxText, sCaption, btnMessageBox, icnMessageBox);
					}
					else
					{
						// An existing block with the same start always overlaps, so this
						// assignment never replaces one.
						dataBlocks[block.start] = block;
					}
				}
				FillList();
			}
		}

		private void Back_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}

} // End of namespace
