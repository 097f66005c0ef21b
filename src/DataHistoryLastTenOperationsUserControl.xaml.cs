/*
 * Builds the panel listing the last ten operations and binds it to a view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for DataHistoryLastTenOperationsUserControl.xaml
    /// </summary>
    public partial class DataHistoryLastTenOperationsUserControl : UserControl
    {
        public DataHistoryLastTenOperationsUserControl()
        {
            this.InitializeComponent();
            // Assigned after loading, replacing any DataContext set in the markup.
            this.DataContext = DataHistoryLastTenOperationsViewModel.Instance;
        }
    }
}
