
/*
 * Loads the rain sensor panel from its markup and binds it to a view model obtained through a
 * static member.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for RainSensorUserControl.xaml
    /// </summary>
    public partial class RainSensorUserControl : UserControl
    {
        public RainSensorUserControl()
        {
            this.InitializeComponent();
            this.DataContext = RainSensorViewModel.Instance;
        }
    }
}
