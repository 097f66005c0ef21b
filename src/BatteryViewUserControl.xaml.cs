/*
 * Builds the battery view from its XAML, then binds it to BatteryViewViewModel.Instance, which
 * supplies the values its bindings read.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for BatteryViewUserControl.xaml
    /// </summary>
    public partial class BatteryViewUserControl : UserControl
    {
        public BatteryViewUserControl()
        {
            this.InitializeComponent();
            this.DataContext = BatteryViewViewModel.Instance;
        }
    }
}
