/*
 * Builds the debug window view from its XAML and binds it to the shared, lazily created
 * DebugWindowViewModel singleton.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for DebugWindowUserControl.xaml
    /// </summary>
    public partial class DebugWindowUserControl : UserControl
    {
        public DebugWindowUserControl()
        {
            InitializeComponent();
            DataContext = DebugWindowViewModel.Instance;
        }
    }
}
