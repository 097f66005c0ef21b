/*
 * Binds the system view to the shared SystemViewViewModel singleton once its XAML is built.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
	public partial class SystemViewUserControl : UserControl
	{
		public SystemViewUserControl()
		{
			InitializeComponent();
			DataContext = SystemViewViewModel.Instance;
		}
	}
}
