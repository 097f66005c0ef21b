/*
 * Binds the robot defaults view to the shared RobotDefaultsViewModel singleton once its XAML
 * components are built.
 */
using System.Windows.Controls;

namespace ZALVEFEN
{
    public partial class RobotDefaultsUserControl : UserControl
    {
        public RobotDefaultsUserControl()
        {
            InitializeComponent();
            DataContext = RobotDefaultsViewModel.Instance;
        }
    }
}
