/*
 * Builds this control's XAML layout, then binds every binding in it to the object in
 * CreateIssueViewModel.Instance.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for CreateIssueUserControl.xaml
    /// </summary>
    public partial class CreateIssueUserControl : UserControl
    {
        public CreateIssueUserControl()
        {
            InitializeComponent();

            DataContext = CreateIssueViewModel.Instance;
        }
    }
}
