/*
 * Builds this control's XAML layout and sets its data context to ExtraFunctionViewModel.Instance
 * for its bindings.
 */
namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for ExtraFunctionUserControl.xaml
    /// </summary>
    public partial class ExtraFunctionUserControl
    {
        public ExtraFunctionUserControl()
        {
            this.InitializeComponent();
            this.DataContext = ExtraFunctionViewModel.Instance;
        }
    }
}
