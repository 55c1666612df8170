/*
 * Closing page shown after a successful run: it focuses the close button, retitles the main
 * window's cancel button, and handles the page's links. A link either starts a licensing tool from
 * the install folder, opens a guide through the application, or opens an external website.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// The finished page of the installer when successful.
    /// </summary>
    public partial class FinishedPage : Page
    {
        private MainWindow main_window;

        public FinishedPage( MainWindow main_window ) {
            this.main_window = main_window;
            DataContext = main_window.Model;
            InitializeComponent();
        }

        private void button_close_Click(object sender, RoutedEventArgs e) {
            main_window.Close();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e) {
            button_close.Focus();
            // Changes a tooltip on a button owned by the main window, and it stays changed after
            // this page.
            main_window.button_cancel.ToolTip = "Close the installer";
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            string uri = e.Uri.ToString();

            // The link target is compared as a plain name, so these entries act as commands rather
            // than addresses; any other value is marked handled and ignored.
            if (uri == "configure_license") {
                string app_path = Path.Combine(main_window.Model.InstallFolder, "cyvator_license_registration.exe");
                try {
                    // Starts the tool from the model's install folder with fixed arguments, and a
                    // missing file or failed launch shows an error instead of throwing.
                    Process.Start(new ProcessStartInfo(app_path, "-c -m -d QUARC"));
                }
                catch (Exception ex) {
                    MessageBox.Show("Unable to launch the Cyvator Configure Licensing tool. " + ex.Message,
                        "Failed to launch application", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else if (uri == "quick_install_guide") {
                main_window.Application.ShowGuide(":goto_testing.html", "QUARC Installation Guide");
            }

            e.Handled = true;
        }

        private void Hyperlink_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == System.Windows.Input.Key.Space) {
                ((System.Windows.Documents.Hyperlink)sender).DoClick();
            }
        }

        private void videos_RequestNavigate( object sender, RequestNavigateEventArgs e ) {
            try {
                // The external link opens through the shell's default handler, and any failure is
                // shown in a message box.
                Process.Start( new ProcessStartInfo( e.Uri.ToString() ) );
            }
            catch ( Exception ex ) {
                MessageBox.Show( "Unable to open the website '" + e.Uri.ToString() + "'. " + ex.Message,
                    "Failed to open link", MessageBoxButton.OK, MessageBoxImage.Error );
            }

            e.Handled = true;
        }
    }
}
