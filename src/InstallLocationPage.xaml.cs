using System.Windows;
using System.Windows.Controls;

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// The Install Location page of the installer.
    /// </summary>
    public partial class InstallLocationPage : Page
    {
        /// <summary>
        /// Created on first use and reused, so the selection made there is kept.
        /// </summary>
        private Page next_page;

        public MainWindow MainWindow { get; private set; }

        public InstallLocationPage(MainWindow main_window) {
            MainWindow = main_window;
            DataContext = main_window.Model;

            InitializeComponent();
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e) {
            var dialog = new System.Windows.Forms.FolderBrowserDialog {
                Description = "Select the directory in which to install QUARC",
                ShowNewFolderButton = true,
                SelectedPath = MainWindow.Model.InstallFolder,
            };

            // Cancelling keeps the folder as it was.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) {
                return;
            }

            MainWindow.Model.InstallFolder = dialog.SelectedPath;
        }

        private void buttonBack_Click(object sender, RoutedEventArgs e) {
            NavigationService.GoBack();
        }

        private void buttonNext_Click(object sender, RoutedEventArgs e) {
            if (next_page == null) {
                next_page = new FeatureSelectionPage(MainWindow);
            }

            NavigationService.Navigate(next_page);
        }
    }
}
