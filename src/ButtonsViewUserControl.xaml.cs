/*
 * Builds the buttons view from its XAML, then binds it to ButtonsViewViewModel.Instance, which
 * supplies the values its bindings read.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for ButtonsViewUserControl.xaml
    /// </summary>
    public partial class ButtonsViewUserControl : UserControl
    {
        public ButtonsViewUserControl()
        {
            this.InitializeComponent();
            this.DataContext = ButtonsViewViewModel.Instance;
        }
    }
}
