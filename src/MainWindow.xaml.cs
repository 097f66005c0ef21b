using MahApps.Metro.Controls;

using System.Windows;
using System.Windows.Controls;


namespace ZALVEFEN {
    public partial class MainWindow: MetroWindow {
        public MainWindow()
        {
            InitializeComponent();

            // The window uses the single shared view model, never its own copy.
            DataContext = MainWindowViewModel.Instance;
        }
    }
}
