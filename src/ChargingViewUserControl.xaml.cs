/*
 * Builds the charging view from its XAML, then binds it to ChargingViewViewModel.Instance, which
 * supplies the values its bindings read.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for ChargingViewUserControl.xaml
    /// </summary>
    public partial class ChargingViewUserControl : UserControl
    {
        public ChargingViewUserControl()
        {
            this.InitializeComponent();
            this.DataContext = ChargingViewViewModel.Instance;
        }
    }
}
