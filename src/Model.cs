/*
 * Holds the installer's feature tree and the user's choices, which the pages bind to and the
 * engine callbacks in QuarcUX read. The constructor builds a fixed tree of features and then fills
 * in names, descriptions and sizes from the bundle data file. FindFeature maps a bundle package id
 * to its node by searching that tree. The three preset methods check or uncheck only the top-level
 * features. InstallFolder is the one property here that raises change notification.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// What the pages show and the engine callbacks read: the feature tree and the choices made.
    /// </summary>
    public class Model : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field of InstallFolder; the setter raises PropertyChanged only when the new
        /// value differs, so setting the same path twice notifies once.
        /// </summary>
        private string install_folder;

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Top-level nodes in this order: quarc_core, license_server, then each third-party
        /// application. The presets walk only these, and the preset test relies on the order.
        /// </summary>
        public ObservableCollection<Feature> Features { get; private set; }

        /// <summary>
        /// The top-level features of the third-party applications; the same objects as in Features.
        /// </summary>
        public ObservableCollection<Feature> ThirdPartyApplications { get; private set; }

        public LaunchAction PlannedAction { get; set; }

        public string InstallFolder {
            get { return install_folder; }
            set {
                if (value != install_folder) {
                    install_folder = value;
                    NotifyPropertyChanged("InstallFolder");
                }
            }
        }

        public string ErrorMessage { get; set; }

        public string LogFile { get; set; }

        /// <summary>
        /// Leaf identifiers are the bundle's package ids; their names, descriptions and sizes come
        /// from the BootstrapperApplicationData.xml that Burn puts beside this assembly.
        /// </summary>
        public Model() {
            // Created first so that each application's leaves can take it as their dependency.
            Feature quarc_core = new Feature("quarc_core");
            ThirdPartyApplications = new ObservableCollection<Feature> {
                NewApplication("simulink_2012b", "Simulink 2012b", quarc_core),
                NewApplication("simulink_2013a", "Simulink 2013a", quarc_core),
            };
            Features = new ObservableCollection<Feature> { quarc_core, new Feature("license_server") };
            foreach (Feature application in ThirdPartyApplications) {
                Features.Add(application);
            }

            XNamespace ns = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";
            XDocument data = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BootstrapperApplicationData.xml"));
            // A package whose Package attribute matches no feature leaves the tree unchanged.
            foreach (XElement package in data.Root.Elements(ns + "WixPackageProperties")) {
                Feature feature = FindFeature((string)package.Attribute("Package"));
                if (feature != null) {
                    feature.Name = (string)package.Attribute("DisplayName");
                    feature.Description = (string)package.Attribute("Description");
                    // The nullable cast yields null when the attribute is absent, so a package
                    // without a size counts as 0.
                    feature.InstalledSize = (ulong?)package.Attribute("InstalledSize") ?? 0;
                }
            }
        }

        /// <summary>
        /// For simulink_2012b this builds the application node with leaves simulink_2012b_vxworks
        /// and simulink_2012b_qnx, each taking quarc_core as its dependency.
        /// </summary>
        private static Feature NewApplication(string identifier, string name, Feature quarc_core) {
            Feature application = new Feature(identifier, name, "", true);
            application.Children.Add(new Feature(identifier + "_vxworks", quarc_core));
            application.Children.Add(new Feature(identifier + "_qnx", quarc_core));
            return application;
        }

        public Feature FindFeature(string identifier) {
            return FindFeature(Features, identifier);
        }

        /// <summary>
        /// Depth-first and pre-order: a node is tested before its children and the first match
        /// wins. Returns null when nothing matches, as for a package with no feature.
        /// </summary>
        private static Feature FindFeature(Collection<Feature> features, string identifier) {
            foreach (Feature feature in features) {
                Feature found = feature.Identifier == identifier ? feature : FindFeature(feature.Children, identifier);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks each visible top-level feature and unchecks the rest; as FeatureTests shows,
        /// setting a parent also sets its children.
        /// </summary>
        public void SetDefaultFeatures() {
            foreach (Feature feature in Features) {
                feature.IsChecked = feature.IsVisible;
            }
        }

        public void SetServerFeatures() {
            foreach (Feature feature in Features) {
                feature.IsChecked = feature.Identifier == "license_server";
            }
        }

        /// <summary>
        /// With simulink_2013a hidden, this leaves quarc_core and simulink_2012b checked and
        /// license_server and simulink_2013a unchecked.
        /// </summary>
        public void SetClientFeatures() {
            foreach (Feature feature in Features) {
                feature.IsChecked = feature.IsVisible && feature.Identifier != "license_server";
            }
        }
    }
}
