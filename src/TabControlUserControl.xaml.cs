/*
 * Binds the tab control view to the shared TabControlViewModel singleton once its XAML is built.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    public partial class TabControlUserControl : UserControl
    {
        public TabControlUserControl()
        {
            InitializeComponent();
            DataContext = TabControlViewModel.Instance;
        }
    }
}
