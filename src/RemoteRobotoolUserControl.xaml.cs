/*
 * Loads the RemoteRobotool panel from its markup and binds it to a view model obtained through a
 * static member.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for RemoteRobotoolUserControl.xaml
    /// </summary>
    public partial class RemoteRobotoolUserControl : UserControl
    {
        public RemoteRobotoolUserControl()
        {
            this.InitializeComponent();
            this.DataContext = RemoteRobotoolViewModel.Instance;
        }
    }
}
