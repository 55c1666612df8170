/*
 * Runs the installer as a Burn bootstrapper application. The constructor wires engine callbacks
 * that copy detection results into the Model and turn its checkboxes into package requests, and
 * Run owns the window and its dispatcher. Control moves from Detect to a page, then through
 * planning to PlanComplete, which calls Apply, and finally to ApplyComplete. Engine callbacks that
 * touch the window are marshalled onto its dispatcher. The applying and cancelled fields are
 * shared by the window's Closing handler, the Progress callback and ApplyComplete, so that closing
 * mid-apply cancels instead of closing.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

[assembly: BootstrapperApplication(typeof(Cyvator.QUARC.UX.QuarcUX))]

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// The bootstrapper application that Burn creates and runs. It holds no WPF field: the window
    /// lives in Run alone.
    /// </summary>
    public class QuarcUX : BootstrapperApplication
    {
        /// <summary>
        /// True from just before Engine.Apply until ApplyComplete; while it is set, the window
        /// refuses to close.
        /// </summary>
        private bool applying;
        /// <summary>
        /// Set once a close is refused during apply; from then on every Progress callback answers
        /// Cancel.
        /// </summary>
        private bool cancelled;

        public Model Model { get; private set; }

        public QuarcUX() {
            Model = new Model();

            DetectPackageComplete += (sender, e) => {
                Feature feature = Model.FindFeature(e.PackageId);
                if (feature != null) {
                    feature.State = e.State;
                    // A Modify launch starts from what is installed.
                    if (e.State == PackageState.Present) {
                        feature.IsChecked = true;
                    }
                }
            };

            // Runs before any PlanPackageBegin, so the engine's InstallFolder variable holds the
            // chosen folder for the whole plan.
            PlanBegin += (sender, e) => {
                Engine.StringVariables["InstallFolder"] = Model.InstallFolder;
            };

            PlanPackageBegin += (sender, e) => {
                if (Model.PlannedAction == LaunchAction.Install || Model.PlannedAction == LaunchAction.Modify) {
                    Feature feature = Model.FindFeature(e.PackageId);
                    if (feature != null) {
                        // Only a box whose IsChecked is true requests Present; false and null both
                        // request Absent. Packages with no feature, and actions other than Install
                        // or Modify, keep the engine's request.
                        e.State = feature.IsChecked == true ? RequestState.Present : RequestState.Absent;
                    }
                }
            };

            Progress += (sender, e) => {
                if (cancelled) {
                    e.Result = Result.Cancel;
                }
            };
        }

        protected override void Run() {
            MainWindow main_window = new MainWindow(this);
            Dispatcher dispatcher = main_window.Dispatcher;
            // Exit code passed to Engine.Quit; it stays 0 unless show_error or ApplyComplete sets
            // it.
            int status = 0;

            Action<int> show_error = hr => {
                status = hr;
                Model.ErrorMessage = HResult.ErrorMessage(hr);
                Model.LogFile = Engine.StringVariables["WixBundleLog"];
                main_window.frame.Navigate(new ErrorPage(main_window));
            };

            // The engine calls back on its own thread; the window is only touched on its own.
            DetectComplete += (sender, e) => dispatcher.Invoke(() => {
                // The presets check only visible features, so an application hidden here is never
                // preselected.
                foreach (Feature application in Model.ThirdPartyApplications) {
                    // The bundle sets a variable named after the application when it finds it.
                    application.IsVisible = Engine.EvaluateCondition(application.Identifier);
                }
                Model.InstallFolder = Engine.FormatString("[InstallFolder]");

                if (HResult.Succeeded(e.Status)) {
                    main_window.frame.Navigate(new CompatibilityPage(main_window, Command.Action));
                }
                else {
                    show_error(e.Status);
                }
            });

            PlanComplete += (sender, e) => dispatcher.Invoke(() => {
                if (HResult.Succeeded(e.Status)) {
                    main_window.frame.Navigate(new DetectionPage(main_window));
                    // Set before Apply so that a close during apply is turned into a cancel.
                    applying = true;
                    Engine.Apply(new WindowInteropHelper(main_window).Handle);
                }
                else {
                    show_error(e.Status);
                }
            });

            ApplyComplete += (sender, e) => dispatcher.Invoke(() => {
                applying = false;
                status = e.Status;

                if (HResult.Succeeded(e.Status)) {
                    main_window.frame.Navigate(new FinishedPage(main_window));
                }
                else if (cancelled || (e.Status & 0xFFFF) == HResult.UserCancelled) {
                    main_window.Close();
                }
                else {
                    show_error(e.Status);
                }
            });

            // While applying, closing only asks the engine to cancel; ApplyComplete closes the window.
            main_window.Closing += (sender, e) => {
                if (applying) {
                    cancelled = true;
                    e.Cancel = true;
                }
            };
            // Ending the dispatcher loop lets Run return from Dispatcher.Run and call Engine.Quit.
            main_window.Closed += (sender, e) => dispatcher.InvokeShutdown();

            main_window.Show();
            // A Help launch shows the help page and never starts detection.
            if (Command.Action == LaunchAction.Help) {
                main_window.frame.Navigate(new HelpPage(main_window));
            }
            else {
                Engine.Detect();
            }

            Dispatcher.Run();
            Engine.Quit(status);
        }

        /// <summary>
        /// Opens a file with the program associated with it. A name that begins with ':' lies in the
        /// install folder; any other lies beside the installer.
        /// </summary>
        public void ShowGuide(string file, string title) {
            // For example, ":docs\guide.pdf" opens docs\guide.pdf under the install folder.
            string path = file.StartsWith(":")
                ? Path.Combine(Model.InstallFolder, file.Substring(1))
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            try {
                Process.Start(new ProcessStartInfo(path));
            }
            catch (Win32Exception ex) when (ex.NativeErrorCode == HResult.NoAssociation) {
                MessageBox.Show("No program is associated with the file to show the " + title + ".",
                    "Failed to open link", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex) {
                MessageBox.Show("Unable to open the " + title + ". " + ex.Message,
                    "Failed to open link", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
