/*
 * Keeps a second copy from starting while another copy already shows a window, and sets the app up
 * from the entry assembly's name. A named mutex, taken when the class is first used, tells
 * Application_Startup whether another process already holds that name. Startup then picks the icon
 * folder and user type and loads translations. Exit calls Manager in turn to stop the script
 * process, close the COM port and release the Excel file. Unhandled UI exceptions are shown in a
 * dialog instead of ending the app.
 */
using Server;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace ZALVEFEN
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private const int SW_MAXIMIZE = 3;
        private const int SW_SHOWNORMAL = 1;
        /// <summary>
        /// The mutex is created with initial ownership and kept in a static field, so this process
        /// holds the name for its lifetime. createdNew is false when another process already owns
        /// it.
        /// </summary>
        private static Mutex singleInstanceMutex = new Mutex(true, Unique, out createdNew);
        private const string Unique = "Zalvefen App";
        private static bool createdNew;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Manager.Kill_ble_java_script_process(); //Force kill java script.exe
            Manager.Close_com_port(true);
            Manager.Robot_debug_enable(true, "Application_Exit");
            Manager.Release_excel_file();
            // Blocks shutdown until Manager signals this event or 15000 ms pass, whichever comes
            // first, so exit waits at most 15 seconds.
            Manager.Close_app_auto_reset_event.WaitOne(15000);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (!createdNew)
            {
                //Create array with all procceses with name zalvefen.
                var current_processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                // Only the first process with a window is used. If none has a window yet, the loop
                // does nothing and this copy starts normally.
                foreach (Process p in current_processes.Where(p => p.MainWindowHandle != IntPtr.Zero))
                {
                    //Show the running instance's window without activating it and close this one
                    ShowWindow(p.MainWindowHandle, 4);
                    Current.Shutdown();
                    return;
                }
            }
            // GetName().ToString() is "Name, Version=..., Culture=..., PublicKeyToken=...". The
            // split keeps the simple name, and ToUpper makes the tests below case-insensitive:
            // "Zalvefen_Dev" becomes "ZALVEFEN_DEV".
            string current_app = Assembly.GetEntryAssembly().GetName().ToString().Split(',')[0].ToUpper();
            // DEV is tested before BETA, so a name holding both, such as ZALVEFEN_DEV_BETA, gets
            // the Dev user type. ZALVEFEN_BETA gets Operator, and any other name gets View.
            if (current_app.Contains("DEV"))
            {
                ViewModelBase.Button_icons_path = @"C:\RenbeLio\Zalvefen\Project\Files\Buttons Icon\Beta\";
                Manager.User_type = GlobalVariables.UserType.Dev;
            }
            else if (current_app.Contains("BETA"))
            {
                ViewModelBase.Button_icons_path = @"C:\RenbeLio\Zalvefen\Project\Files\Buttons Icon\Beta\";
                Manager.User_type = GlobalVariables.UserType.Operator;
            }
            else
            {
                ViewModelBase.Button_icons_path = @"C:\RenbeLio\Zalvefen\Project\Files\Buttons Icon\";
                Manager.User_type = GlobalVariables.UserType.View;
            }
                
            Manager.Load_default_app_translations();
        }

        private async void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled must be set before the await. The async void handler returns to the
            // dispatcher at its first await, and the dispatcher reads Handled at that point to
            // decide whether the exception ends the app.
            e.Handled = true;
            await RobotDiagnosticTestViewModel.Instance.Open_message_dialog(GuiVariables.DialogType.Custom, "",
                                                                            "The process has failed. Please close and reopen the application",
                                                                            null, null, GlobalVariables.DialogsUserButton.Close,
                                                                            GlobalVariables.DialogsUserButton.Cancel, 15, 15, null, false,
                                                                            null, null, "", GlobalVariables.DialogsUserButton.None, Visibility.Collapsed);

            // Runs only after the dialog closes, so the exception is logged after the user has
            // answered.
            Manager.Catch_exception(e.Exception, nameof(App_DispatcherUnhandledException),
                                                     70,
                                                     "DispatcherUnhandledException");
        }
    }
}
