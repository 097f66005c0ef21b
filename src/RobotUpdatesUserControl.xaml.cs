/*
 * Binds the updates view to the shared RobotUpdatesViewModel singleton once its XAML is built.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
	public partial class RobotUpdatesUserControl : UserControl
	{
		public RobotUpdatesUserControl()
		{
			InitializeComponent();
			DataContext = RobotUpdatesViewModel.Instance;
		}
	}
}
