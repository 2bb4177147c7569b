/*
 * A dialog for editing labels, each kept in listBox1 as a string "$XXXX : name". Add/Edit opens an
 * AddLabelWindow filled from the selected entry, then replaces or appends that entry and re-sorts
 * the list. The caller reads ok to learn whether OK closed the dialog.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Regenerator
{
    /// <summary>
    /// Interaction logic for LabelsWindow.xaml
    /// </summary>
    public partial class LabelsWindow
    {
        public bool ok
        {
            get;
            set;
        }

        public LabelsWindow()
        {
            InitializeComponent();
            ok = false;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            ok = true;
            Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            ok = false;
            Close();
        }

        private void buttonAddEdit_Click(object sender, RoutedEventArgs e)
        {
            int address = 0;
            string name = string.Empty;

            int index = listBox1.SelectedIndex;
            if ( index != -1 )
            {
                string label = listBox1.SelectedItem.ToString();
                // Characters 1 to 4 are the hex digits after the $, and the name starts at index
                // 8, after " : ". For "$C000 : start", address is 0xC000 and name is "start".
                address = int.Parse(label.Substring(1, 4), NumberStyles.HexNumber);
                name = label.Substring(8, label.Length - 8);
            }

            AddLabelWindow win = new AddLabelWindow();

            win.NameBox.Text = name;
            // Address 0 also means nothing is selected, so an entry at $0000 opens with a bare
            // "$".
            if (address != 0)
                win.addressBox.Text = string.Format("${0:X4}", address);
            else
                win.addressBox.Text = "$";

            win.addressBox.Focus();

            win.ShowDialog();

            if (win.ok && win.NameBox.Text.Trim () != string.Empty && win.addressBox.Text.Length > 1 )
            {
                try
                {
                    // The leading $ is dropped and the rest is read as hex. A bad value throws
                    // before the old entry is removed, so the list stays unchanged.
                    int newAddress = int.Parse(win.addressBox.Text.Substring(1, win.addressBox.Text.Length - 1), NumberStyles.HexNumber);

                    if (index != -1)
                        listBox1.Items.RemoveAt(index);

                    listBox1.Items.Add(string.Format("${0:X4} : {1}", newAddress, win.NameBox.Text));
                }
                catch (Exception)
                {
                    // catch any invalid results
                }
            }

            ArrayList sorter = new ArrayList();

            foreach (object line in listBox1.Items)
                sorter.Add (line);

            // Comparing the whole strings orders the entries by their $-prefixed hex address.
            sorter.Sort();

            listBox1.Items.Clear();

            foreach (object line in sorter)
                listBox1.Items.Add(line);
        }

        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            int index = listBox1.SelectedIndex;
            
            if ( index != -1 )
                listBox1.Items.RemoveAt(index);
        }
    }
}
