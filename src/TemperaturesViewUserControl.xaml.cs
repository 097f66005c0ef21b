/*
 * Loads the temperatures control's XAML layout, then points its bindings at the view model's
 * static Instance.
 */
using System.Windows.Controls;


namespace ZALVEFEN
{
    public partial class TemperaturesViewUserControl : UserControl
    {
        public TemperaturesViewUserControl()
        {
            InitializeComponent();

            this.DataContext = TemperaturesViewViewModel.Instance;
        }

    }
}
