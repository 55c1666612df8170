/*
 * Shows the failure details bound from the shared model and lets the user close the installer or
 * open a linked log.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// The Error page of the installer for when an error has occurred.
    /// </summary>
    public partial class ErrorPage : Page
    {
        private MainWindow main_window;

        public ErrorPage( MainWindow main_window ) {
            this.main_window = main_window;
            DataContext = main_window.Model;
            InitializeComponent();
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e) {
            main_window.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            try {
                // Passes the link target to the shell, which opens it with its associated program,
                // and any failure is shown in a message box instead of escaping the handler.
                Process.Start(new ProcessStartInfo(e.Uri.ToString()));
            }
            catch (Exception ex) {
                MessageBox.Show("Unable to open the log at '" + e.Uri.ToString() + "'. " + ex.Message,
                    "Failed to open link", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Set even after a failure, so the page does not navigate to the link itself.
            e.Handled = true;
        }
    }
}
