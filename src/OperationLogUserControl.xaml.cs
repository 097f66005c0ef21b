
/*
 * Builds the operation log panel from its markup and binds it to a view model held in a static
 * member rather than created here.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for OperationLogUserControl.xaml
    /// </summary>
    public partial class OperationLogUserControl : UserControl
    {
        public OperationLogUserControl()
        {
            this.InitializeComponent();
            this.DataContext = OperationLogViewModel.Instance;
        }
    }
}
