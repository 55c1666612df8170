using System.Windows;

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// The installer's window: a frame that hosts the pages, and a button that closes it.
    /// </summary>
    public partial class MainWindow : Window
    {
        public QuarcUX Application { get; private set; }

        public Model Model { get { return Application.Model; } }

        public MainWindow(QuarcUX application) {
            Application = application;
            DataContext = application.Model;
            InitializeComponent();

            frame.Navigate(new DetectionPage(this));
        }

        private void button_cancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
