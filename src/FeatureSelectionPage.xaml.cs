/*
 * Lets the user change the model's feature tree, pick a preset feature set, and then plan the
 * action already stored in the model, or switch to a download-only Layout action. Preset buttons
 * and menu items only change the model's feature choices. Planning starts only from the install
 * button or the download menu item. Space toggles the checkbox of a licensed feature, so the tree
 * works from the keyboard.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// The Feature Selection page of the installer.
    /// </summary>
    public partial class FeatureSelectionPage : Page
    {
        public MainWindow MainWindow { get; private set; }

        public FeatureSelectionPage(MainWindow main_window) {
            MainWindow = main_window;
            DataContext = main_window.Model;

            InitializeComponent();

            // A ContextMenu opens in its own popup and does not inherit the page's DataContext, so
            // it is given the model here.
            this.contextMenuDefault.DataContext = main_window.Model;
        }

        private void page_Loaded(object sender, RoutedEventArgs e) {
            // Item containers exist only after the tree generates them, which is why this runs on
            // Loaded; if the first container is not ready, nothing is selected.
            var container = treeViewFeatures.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
            if (container != null) {
                container.IsSelected = true;
            }
        }

        private void treeview_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Space) {
                // With nothing selected, or no Feature selected, the Space key does nothing.
                Feature selectedFeature = ((TreeView)sender).SelectedItem as Feature;
                if (selectedFeature != null && selectedFeature.IsLicensed) {
                    // An indeterminate (null) or checked feature becomes unchecked, and an
                    // unchecked one becomes checked, so a partly selected parent goes to false;
                    // unlicensed features are left alone.
                    if (!selectedFeature.IsChecked.HasValue || selectedFeature.IsChecked.Value) {
                        selectedFeature.IsChecked = false;
                    }
                    else {
                        selectedFeature.IsChecked = true;
                    }
                }
            }
        }

        private void buttonBack_Click(object sender, RoutedEventArgs e) {
            NavigationService.GoBack();
        }

        private void buttonInstall_Click(object sender, RoutedEventArgs e) {
            // Plans whatever action the model already holds; on this page only the download item
            // changes it.
            MainWindow.Application.Engine.Plan(MainWindow.Model.PlannedAction);
        }

        private void buttonInstallMenu_Click(object sender, RoutedEventArgs e) {
            contextMenuInstall.IsOpen = true;
        }

        private void menuItemDownload_Click(object sender, RoutedEventArgs e) {
            // The folder is asked for only when the command line gave no layout directory, and
            // cancelling returns without planning.
            if (String.IsNullOrEmpty(MainWindow.Application.Command.LayoutDirectory)) {
                var dialog = new System.Windows.Forms.FolderBrowserDialog {
                    Description = "Select the directory in which to download the installer",
                    ShowNewFolderButton = true,
                    RootFolder = System.Environment.SpecialFolder.Desktop,
                };

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) {
                    return;
                }

                // The chosen folder goes into the engine's WixBundleLayoutDirectory variable, the
                // target folder for the Layout plan.
                MainWindow.Application.Engine.StringVariables["WixBundleLayoutDirectory"] = dialog.SelectedPath;
            }

            MainWindow.Model.PlannedAction = LaunchAction.Layout;
            MainWindow.Application.Engine.Plan(MainWindow.Model.PlannedAction);
        }

        private void buttonDefault_Click(object sender, RoutedEventArgs e) {
            MainWindow.Model.SetDefaultFeatures();
        }

        private void buttonDefaultMenu_Click(object sender, RoutedEventArgs e) {
            contextMenuDefault.IsOpen = true;
        }

        private void menuItemLicenseServer_Click(object sender, RoutedEventArgs e) {
            MainWindow.Model.SetServerFeatures();
        }

        private void menuItemClient_Click(object sender, RoutedEventArgs e) {
            MainWindow.Model.SetClientFeatures();
        }
    }
}
