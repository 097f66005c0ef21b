/*
 * Code-behind for the accelerometer and tilt panel: it builds the XAML content and binds it to the
 * shared AccelerometerViewViewModel.Instance.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for AccelerometerViewUserControl.xaml
    /// </summary>
    public partial class AccelerometerViewUserControl : UserControl
    {
    public AccelerometerViewUserControl()
        {
            InitializeComponent();

            this.DataContext = AccelerometerViewViewModel.Instance;
            
        }
    }
}
