/*
 * Loads the mow view from its markup, then sets its DataContext to a view model read from a static
 * member.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for MowViewUserControl.xaml
    /// </summary>
    public partial class MowViewUserControl : UserControl
    {
        public MowViewUserControl()
        {
            this.InitializeComponent();
            this.DataContext = MowViewViewModel.Instance;
        }
    }
}
