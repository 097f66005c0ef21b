/*
 * Builds this control's XAML layout, then sets its data context to
 * DataHistoryParametersViewViewModel.Instance so the layout's bindings resolve against it.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for DataHistoryParametersViewUserControl.xaml
    /// </summary>
    public partial class DataHistoryParametersViewUserControl : UserControl
    {
        public DataHistoryParametersViewUserControl()
        {
            InitializeComponent();

            this.DataContext = DataHistoryParametersViewViewModel.Instance;
        }
    }
}
