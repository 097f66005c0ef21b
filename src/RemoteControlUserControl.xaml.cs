/*
 * Builds the remote control panel from its markup, then sets its DataContext to a view model read
 * from a static member.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for RemoteControlUserControl.xaml
    /// </summary>
    public partial class RemoteControlUserControl : UserControl
    {
        public RemoteControlUserControl()
        {
            this.InitializeComponent();
            this.DataContext = RemoteControlViewModel.Instance;
        }
    }
}
