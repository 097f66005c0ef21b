/*
 * Loads the handle view from its markup and points its bindings at a view model obtained through a
 * static member.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for HandleViewUserControl.xaml
    /// </summary>
    public partial class HandleViewUserControl : UserControl
    {
        public HandleViewUserControl()
        {
            this.InitializeComponent();
            this.DataContext = HandleViewViewModel.Instance;
        }
    }
}
