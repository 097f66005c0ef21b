/*
 * Builds this control's XAML layout and sets its data context to
 * DataHistoryOperationSelectionViewModel.Instance, which the layout's bindings then read and
 * write.
 */
using Server;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for DataHistoryOperationSelectionUserControl.xaml
    /// </summary>
    public partial class DataHistoryOperationSelectionUserControl : UserControl
    {
        public DataHistoryOperationSelectionUserControl()
        {
            InitializeComponent();

            this.DataContext = DataHistoryOperationSelectionViewModel.Instance;
        }
    }
}
