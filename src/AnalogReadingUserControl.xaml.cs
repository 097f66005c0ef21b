/*
 * Builds the analog reading view from its XAML and binds it to the shared, lazily created
 * AnalogReadingViewModel singleton.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for AnalogReadingUserControl.xaml
    /// </summary>
    public partial class AnalogReadingUserControl : UserControl
    {
        public AnalogReadingUserControl()
        {
            InitializeComponent();
            DataContext = AnalogReadingViewModel.Instance;
        }
    }
}
