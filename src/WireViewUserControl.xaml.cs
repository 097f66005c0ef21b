/*
 * Loads the wire control's XAML layout, then points its bindings at WireViewViewModel.Instance.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    public partial class WireViewUserControl : UserControl
    {
        public WireViewUserControl()
        {
            InitializeComponent();
            this.DataContext = WireViewViewModel.Instance;
        }
    }
}
