/*
 * A dialog that records, in clicked, which button closed it, so the caller can read the choice
 * once the window shuts.
 */
using System.Windows;
using System.Windows.Controls;

namespace Regenerator
{
    /// <summary>
    /// Interaction logic for FontSelectWindow.xaml
    /// </summary>
    public partial class FontSelectWindow : Window 
    {
        public int clicked { get; set; }

        public FontSelectWindow()
        {
            InitializeComponent();

            // The value starts at 2, so closing the window without a button reads the same as
            // Cancel.
            clicked = 2;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            clicked = 0;
            Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            clicked = 2;
            Close();
        }

        private void buttonDefault_Click(object sender, RoutedEventArgs e)
        {
            clicked = 1;
            Close();
        }
    }
}
