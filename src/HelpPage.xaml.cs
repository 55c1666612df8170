/*
 * Help page bound to the shared model: on load it focuses its close button and sets the main
 * window's cancel button tooltip, and its close button shuts the whole main window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// The Help page of the installer.
    /// </summary>
    public partial class HelpPage : Page
    {
        private MainWindow main_window;

        public HelpPage( MainWindow main_window ) {
            this.main_window = main_window;
            DataContext = main_window.Model;
            InitializeComponent();
        }

        private void button_close_Click(object sender, RoutedEventArgs e) {
            main_window.Close();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e) {
            button_close.Focus();
            main_window.button_cancel.ToolTip = "Close the installer";
        }

    }
}
