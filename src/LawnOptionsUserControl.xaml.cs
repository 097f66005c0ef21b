/*
 * Builds the lawn options panel and binds it to its view model's static member.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
	public partial class LawnOptionsUserControl : UserControl
	{
        public LawnOptionsUserControl()
        {
            this.InitializeComponent();
            this.DataContext = LawnOptionsViewModel.Instance;
        }
	}
}
