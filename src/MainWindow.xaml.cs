using MahApps.Metro.Controls;

namespace ZALVEFEN {
    public partial class MainWindow: MetroWindow {
        public MainWindow()
        {
            InitializeComponent();

            // The window uses the single shared view model, never its own copy.
            DataContext = MainWindowViewModel.Instance;
            // Every screen is made and subscribed by now, so the tables loaded at the start reach the
            // burning screen's ESB list before any robot connects; loaded off the UI thread.
            new System.Threading.Thread(Server.Manager.Load_server_properties) { IsBackground = true }.Start();
        }
    }
}
