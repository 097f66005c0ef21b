/*
 * Builds this control's XAML layout and gives each control its own new
 * DataHistoryOperationSchemaModel as data context, unlike the controls here that bind to a static
 * Instance.
 */
using ZALVEFEN.Models;
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for DataHistoryOperationSchemaUserControl.xaml
    /// </summary>
    public partial class DataHistoryOperationSchemaUserControl : UserControl
    {
        public DataHistoryOperationSchemaUserControl()
        {
            InitializeComponent();

            this.DataContext = new DataHistoryOperationSchemaModel();
        }

    }
}
