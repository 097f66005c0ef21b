/*
 * Builds this control's XAML layout and sets its data context to
 * DataHistorySystemViewViewModel.Instance, which the layout's bindings then use.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for DataHistorySystemViewUserControl.xaml
    /// </summary>
    public partial class DataHistorySystemViewUserControl : UserControl
    {
        public DataHistorySystemViewUserControl()
        {
            InitializeComponent();

            this.DataContext = DataHistorySystemViewViewModel.Instance;
        }
    }
}
