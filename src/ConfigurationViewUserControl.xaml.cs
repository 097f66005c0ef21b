/*
 * Builds the configuration view from its XAML, then binds it to
 * ConfigurationViewViewModel.Instance, which supplies the values its bindings read.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for ConfigurationViewUserControl.xaml
    /// </summary>
    public partial class ConfigurationViewUserControl : UserControl
    {
        public ConfigurationViewUserControl()
        {
            this.InitializeComponent();
            this.DataContext = ConfigurationViewViewModel.Instance;
        }
    }
}
