using System.Windows;
using System.Windows.Controls;

namespace Regenerator
{
    /// <summary>
    /// Interaction logic for FillWindow.xaml
    /// </summary>
    public partial class FillWindow
    {
        // return value: 0 byte, 1 text, 2 both, 3 cancel

        public int returnValue
        {
            // Set by the button handlers, each one right before closing; starts as cancel.
            get;
            set;
        }

        public FillWindow()
        {
            InitializeComponent();

            // Starts as cancel, so closing from the title bar or with Escape reads as cancelled.
            returnValue = 3;
        }

        private void buttonBytes_Click(object sender, RoutedEventArgs e)
        {
            returnValue = 0;

            Close();
        }

        private void buttonText_Click(object sender, RoutedEventArgs e)
        {
            returnValue = 1;
            Close ();
        }

        private void buttonBoth_Click(object sender, RoutedEventArgs e)
        {
            returnValue = 2;
            Close();
        }

        /// <summary>
        /// Escape also ends up here, because the Cancel button is marked IsCancel.
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            returnValue = 3;
            Close();
        }
    }
}
