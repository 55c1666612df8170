/*
 * Shows the third-party applications from the shared model, then lets the user either go on to a
 * configuration page or start planning at once. The launch action passed in decides the route:
 * Modify leads to feature selection, and any other action leads to the install location page.
 * Install and Layout first reset the model to its default features. Planning goes to the
 * bootstrapper engine, using the action stored in the model's PlannedAction.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Windows;
using System.Windows.Controls;

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// The Compatibility page of the installer.
    /// </summary>
    public partial class CompatibilityPage : Page
    {
        #region Private members.

        /// <summary>
        /// Created on first use and reused, so going back and forward keeps that page's state.
        /// </summary>
        private Page next_page;
        /// <summary>
        /// The install button can change this from Modify to Repair, and later clicks see the
        /// changed value.
        /// </summary>
        private LaunchAction action;

        #endregion

        public MainWindow MainWindow { get; private set; }

        public CompatibilityPage(MainWindow main_window, LaunchAction action = LaunchAction.Install) {
            MainWindow = main_window;
            this.action = action;
            DataContext = main_window.Model;

            InitializeComponent();

            this.treeviewApplications.ItemsSource = main_window.Model.ThirdPartyApplications;
        }

        private void hyperlink_compatibility_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            MainWindow.Application.ShowGuide("QUARC Compatibility Table.html", "QUARC Compatibility Table");
            // Marking the event handled keeps the page from following the link itself.
            e.Handled = true;
        }

        private void hyperlink_compatibility_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // Space raises the link's click, so keyboard users can open the guide.
            if (e.Key == System.Windows.Input.Key.Space) {
                ((System.Windows.Documents.Hyperlink)sender).DoClick();
            }
        }

        private void buttonOptions_Click(object sender, RoutedEventArgs e) {
            // Only Install and Layout reset the defaults, so a Modify run keeps the model's
            // existing feature choices.
            if (action == LaunchAction.Install || action == LaunchAction.Layout) {
                MainWindow.Model.SetDefaultFeatures();
            }

            if (action == LaunchAction.Modify) {
                if (next_page == null) {
                    next_page = new FeatureSelectionPage(MainWindow);
                }
            }
            else if (next_page == null) {
                next_page = new InstallLocationPage(MainWindow);
            }

            NavigationService.Navigate(next_page);
        }

        private void buttonBack_Click(object sender, RoutedEventArgs e) {
            NavigationService.GoBack();
        }

        private void buttonInstallMenu_Click(object sender, RoutedEventArgs e) {
            contextMenuInstall.IsOpen = true;
        }

        private void buttonInstall_Click(object sender, RoutedEventArgs e) {
            if (action == LaunchAction.Modify) {
                // A direct install from Modify repairs instead, and the field keeps Repair
                // afterwards, so a later Options click with no page yet created goes to the
                // install location page.
                action = LaunchAction.Repair;
            }
            else if (action == LaunchAction.Install || action == LaunchAction.Layout) {
                MainWindow.Model.SetDefaultFeatures();
            }

            MainWindow.Model.PlannedAction = action;
            MainWindow.Application.Engine.Plan(MainWindow.Model.PlannedAction);
        }

        private void menuItemLicenseServer_Click(object sender, RoutedEventArgs e) {

            // This keeps action as given, unlike the install button, so a Modify action is planned
            // as Modify with the server feature set.
            MainWindow.Model.SetServerFeatures();
            MainWindow.Model.PlannedAction = action;
            MainWindow.Application.Engine.Plan(MainWindow.Model.PlannedAction);
        }

        private void menuItemClient_Click(object sender, RoutedEventArgs e) {

            MainWindow.Model.SetClientFeatures();
            MainWindow.Model.PlannedAction = action;
            MainWindow.Application.Engine.Plan(MainWindow.Model.PlannedAction);
        }
    }
}
