
/*
 * Loads the lift view from its markup and sets its DataContext to a view model read from a static
 * member.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for LiftViewUserControl.xaml
    /// </summary>
    public partial class LiftViewUserControl : UserControl
    {
        public LiftViewUserControl()
        {
            this.InitializeComponent();
            this.DataContext = LiftViewViewModel.Instance;
        }
    }
}
