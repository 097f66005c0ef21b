/*
 * Builds the drive view and binds it to a view model from a static member.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
	public partial class DriveViewUserControl : UserControl
	{
        public DriveViewUserControl()
		{
			this.InitializeComponent();
            this.DataContext = DriveViewViewModel.Instance;
			
		}
	}
}
