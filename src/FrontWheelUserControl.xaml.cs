/*
 * Loads the front wheel panel from its markup, then sets its DataContext to a view model read from
 * a static member.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for FrontWheelUserControl.xaml
    /// </summary>
    public partial class FrontWheelUserControl : UserControl
    {
        public FrontWheelUserControl()
        {
            this.InitializeComponent();
            this.DataContext = FrontWheelViewModel.Instance;
        }
    }
}
