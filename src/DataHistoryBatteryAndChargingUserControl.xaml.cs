/*
 * Builds the battery and charging history panel from its markup and binds it to a view model read
 * from a static member.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LiveCharts.Wpf;
using Color = System.Windows.Media.Color;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for DataHistoryBatteryAndChargingUserControl.xaml
    /// </summary>
    public partial class DataHistoryBatteryAndChargingUserControl : UserControl
    {

        public DataHistoryBatteryAndChargingUserControl()
        {
            this.InitializeComponent();
            // Set after InitializeComponent, so it overrides any DataContext the markup assigns.
            this.DataContext = DataHistoryBatteryAndChargingViewModel.Instance;
        }
    }
}
