/*
 * Binds the SD card view to the shared SdCardViewModel singleton once its XAML is built.
 */
using System.Windows.Controls;
using System.Windows;
using Server;

namespace ZALVEFEN
{
	public partial class SdCardUserControl : UserControl
	{
		public SdCardUserControl()
		{
			InitializeComponent();
			DataContext = SdCardViewModel.Instance;
		}
	}
}
