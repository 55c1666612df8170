using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Windows;
using System.Windows.Controls;

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// The Detection page of the installer.
    /// </summary>
    public partial class DetectionPage : Page
    {
        /// <summary>
        /// The window argument is not used; the page only shows the busy animation while detection
        /// runs.
        /// </summary>
        public DetectionPage(MainWindow main_window) {
            InitializeComponent();
        }
    }
}
