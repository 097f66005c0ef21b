/*
 * Binds the diagnostic test view to the shared RobotDiagnosticTestViewModel singleton once its
 * XAML components are built.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    public partial class RobotDiagnosticTestUserControl : UserControl
    {
        public RobotDiagnosticTestUserControl()
        {
            InitializeComponent();
            DataContext = RobotDiagnosticTestViewModel.Instance;
        }
    }
}
