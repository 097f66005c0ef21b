/*
 * Builds this control's XAML layout and sets its data context to
 * DataHistoryOperationDataViewModel.Instance, so every binding in the layout reads from that
 * object.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for DataHistoryOperationDataUserControl.xaml
    /// </summary>
    public partial class DataHistoryOperationDataUserControl : UserControl
    {
        public DataHistoryOperationDataUserControl()
        {
            InitializeComponent();

            this.DataContext = DataHistoryOperationDataViewModel.Instance;
        }
    }
}
