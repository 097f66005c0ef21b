/*
 * Binds the robot tests view to its shared view model, assigned before InitializeComponent rather
 * than after.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
	public partial class RobotTestsUserControl : UserControl
	{
		public RobotTestsUserControl()
		{
			DataContext = RobotTestsViewModel.Instance;
			InitializeComponent();
		}
	}
}
