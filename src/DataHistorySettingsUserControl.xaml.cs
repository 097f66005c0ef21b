/*
 * Builds this control's XAML layout and sets its data context to
 * DataHistorySettingsViewModel.Instance, which the layout's bindings then use.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for DataHistorySettingsUserControl.xaml
    /// </summary>
    public partial class DataHistorySettingsUserControl : UserControl
    {
        public DataHistorySettingsUserControl()
        {
            InitializeComponent();

            this.DataContext = DataHistorySettingsViewModel.Instance;
        }
    }
}
