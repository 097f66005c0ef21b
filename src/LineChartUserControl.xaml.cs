/*
 * Builds a line chart from its markup and gives every instance a fresh view model of its own.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ZALVEFEN
{
	public partial class LineChartUserControl : UserControl
	{
		public LineChartUserControl()
		{
			this.InitializeComponent();
			this.DataContext = new LineChartViewModel();
		}

		private void LineChart_AccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
		{

		}
	}
}
