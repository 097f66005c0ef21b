/*
 * Builds this MahApps.Metro dialog's XAML layout and sets its data context to the object in
 * CustomDialogViewModel.Instance.
 */
namespace ZALVEFEN
{
    using MahApps.Metro.Controls.Dialogs;

    /// <summary>
    /// Interaction logic for CustomDialogUserControl.xaml
    /// </summary>
    public partial class CustomDialogUserControl : BaseMetroDialog
    {
        public CustomDialogUserControl()
        {
            this.InitializeComponent();
            this.DataContext = CustomDialogViewModel.Instance;
        }
    }
}
