/*
 * Builds the last robot operation panel from its markup, then binds it to a view model held in a
 * static member, not a new one.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for LastRobotOperationUserControl.xaml
    /// </summary>
    public partial class LastRobotOperationUserControl : UserControl
    {
        public LastRobotOperationUserControl()
        {
            this.InitializeComponent();
            this.DataContext = LastRobotOperationViewModel.Instance;
        }
    }
}
