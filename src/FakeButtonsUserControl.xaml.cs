/*
 * Code-behind that builds the fake-buttons view from its XAML and sets its data context, ending on
 * the FakeButtonsViewModel.Instance object.
 */
using System.Windows.Controls;


namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for FakeButtonsUserControl.xaml
    /// </summary>
    public partial class FakeButtonsUserControl : UserControl
    {
        public FakeButtonsUserControl()
        {
            InitializeComponent();
            DataContext = MainWindowViewModel.Instance;
            DataContext = FakeButtonsViewModel.Instance;
        }
    }
}
