/*
 * Turns a string command parameter from the view into one of four emulated robot buttons and sends
 * it to the robot through Manager, but only when the current user type is Admin. One lazily
 * created instance is shared through Instance, and the constructor binds Fake_button_command to
 * Fake_button.
 */
using Server;
using Server.Events;
using GalaSoft.MvvmLight.Command;

namespace ZALVEFEN
{
    public class FakeButtonsViewModel : ViewModelBase
    {
        #region Singelton
        private static readonly object lockObj = new object();
        /// <summary>
        /// Marked volatile so a thread reading instance outside the lock sees a fully built object
        /// once another thread has assigned it.
        /// </summary>
        private static volatile FakeButtonsViewModel instance;
        public static FakeButtonsViewModel Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock after the first creation,
                // and the inner check stops two threads that both passed the outer check from each
                // creating an instance.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new FakeButtonsViewModel();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion
        #region Relay Command
        public RelayCommand<string> Fake_button_command { get; set; }
        #endregion
        public FakeButtonsViewModel()
        {
            Fake_button_command = new RelayCommand<string>(Fake_button);
        }

        private void Fake_button(string button)
        {
            GlobalVariables.ConnectedRobotButtons button_to_emulate;
            // Matching is case-sensitive, so "go", null or any unknown parameter reaches default
            // and returns without sending anything.
            switch (button)
            {
                case "GO":
                    {
                        button_to_emulate = GlobalVariables.ConnectedRobotButtons.Robot_go_button;
                    }
                    break;
                case "CANCEL":
                    {
                        button_to_emulate = GlobalVariables.ConnectedRobotButtons.Robot_cancel_button;
                    }
                    break;
                case "UP":
                    {
                        button_to_emulate = GlobalVariables.ConnectedRobotButtons.Robot_up_button;
                    }
                    break;
                case "DOWN":
                    {
                        button_to_emulate = GlobalVariables.ConnectedRobotButtons.Robot_down_button;
                    }
                    break;
                default:
                    {
                        return;
                    }
            }
            // The enum value is narrowed to its underlying byte before sending; for other user
            // types the press is dropped with no message.
            if (ViewModelBase.User_type == GlobalVariables.UserType.Super_user)
                Manager.Robot_fake_button_press((byte)button_to_emulate);
        }
    }
}
