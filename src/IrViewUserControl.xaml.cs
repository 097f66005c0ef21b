/*
 * Code-behind that builds the IR view from its XAML and binds it to the IrViewViewModel.Instance
 * object.
 */
using System.Windows.Controls;
using static Server.GlobalVariables;
using Server;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for IrViewUserControl.xaml
    /// </summary>
    public partial class IrViewUserControl : UserControl
    {
        public IrViewUserControl()
        {
            InitializeComponent();
            DataContext = IrViewViewModel.Instance;
        }
    }
}
