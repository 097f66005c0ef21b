/*
 * Builds the LogAnalizer panel from its markup and binds it to a view model obtained through a
 * static member.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for LogAnalizerUserControl.xaml
    /// </summary>
    public partial class LogAnalizerUserControl : UserControl
    {
        public LogAnalizerUserControl()
        {
            this.InitializeComponent();
            this.DataContext = LogAnalizerViewModel.Instance;
        }
    }
}
