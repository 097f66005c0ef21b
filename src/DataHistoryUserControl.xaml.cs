/*
 * Builds this control's XAML layout and sets its data context to DataHistoryViewModel.Instance,
 * which its bindings then read.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for DataHistoryUserControl.xaml
    /// </summary>
    public partial class DataHistoryUserControl : UserControl
    {
        public DataHistoryUserControl()
        {
            InitializeComponent();

            this.DataContext = DataHistoryViewModel.Instance;
        }
    }
}
