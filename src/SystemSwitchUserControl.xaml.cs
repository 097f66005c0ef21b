/*
 * Binds the system switch view to the shared SystemSwitchViewModel singleton once its XAML loads.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
	public partial class SystemSwitchUserControl : UserControl
	{
		public SystemSwitchUserControl()
		{
			InitializeComponent();
			DataContext = SystemSwitchViewModel.Instance;
		}
	}
}
