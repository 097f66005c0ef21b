/*
 * Creates the data history dashboard view and binds it to its view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for DataHistoryDashboardUserControl.xaml
    /// </summary>
    public partial class DataHistoryDashboardUserControl : UserControl
    {
        public DataHistoryDashboardUserControl()
        {
            this.InitializeComponent();
            // Taken from a static member rather than created for each control.
            this.DataContext = DataHistoryDashboardViewModel.Instance;
        }
    }
}
