/*
 * Code-behind that builds the feedback view from its XAML and binds it to the
 * FeedbackViewModel.Instance object for its data bindings.
 */
using System.Windows.Controls;
using Server;
using System.Windows;
using System.Windows.Threading;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for FeedbackUserControl.xaml
    /// </summary>
    public partial class FeedbackUserControl : UserControl
    {
        public FeedbackUserControl()
        {
            InitializeComponent();
            DataContext = FeedbackViewModel.Instance;
        }
    }
}
