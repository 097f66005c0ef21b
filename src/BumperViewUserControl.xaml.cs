/*
 * Builds the bumper view from its XAML, then binds it to BumperViewViewModel.Instance, which
 * supplies the values its bindings read.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for BumperViewUserControl.xaml
    /// </summary>
    public partial class BumperViewUserControl : UserControl
    {
        public BumperViewUserControl()
        {
            this.InitializeComponent();
            this.DataContext = BumperViewViewModel.Instance;
        }
    }
}
