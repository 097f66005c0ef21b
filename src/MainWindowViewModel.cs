using Server;
using Server.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO.Ports;
using static Server.GlobalVariables;

namespace ZALVEFEN
{
    /// <summary>
    /// The main window's view model: its connection bar and flyouts. Made once with the window,
    /// it sets up the shared dialog and the user tier for every screen.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();

        #region Variables
        private static volatile MainWindowViewModel instance;
        #endregion

        #region Properties
        public static MainWindowViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new MainWindowViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Choosing a port opens the link off the UI thread ("Auto" waits for each port's robot in
        /// turn); Manager then asks the robot who it is and raises ConnectedRobotChangeEvent.
        /// </summary>
        public new string Selected_port
        {
            get { return base.Selected_port; }
            set
            {
                base.Selected_port = value;
                new System.Threading.Thread(() => Manager.Open_com_port(value)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// The converter writes a label's translation over its own text once, when the label is made,
        /// so a new choice shows from the next start: Manager keeps it at exit.
        /// </summary>
        public new KeyValuePair<string, string> Selected_languages
        {
            get { return base.Selected_languages; }
            set
            {
                base.Selected_languages = value;
                Selected_language = (LanguagesType)Enum.Parse(typeof(LanguagesType), value.Key);
            }
        }
        #endregion

        /// <summary>
        /// Init_params runs here, once: it subscribes the base to the server properties and makes
        /// the dialog every screen opens. The tier was set by App before the window loaded.
        /// </summary>
        private MainWindowViewModel()
        {
            Init_params();
            Set_user_type(Manager.User_type);
            Publisher.Instance.Raise_custom_event += Process_event_core;

            // "Auto" stands first, as the burning screen expects of the list.
            Ports_name = new ObservableCollection<string>(new[] { "Auto" }.Concat(SerialPort.GetPortNames()));
            Connection_types = new ObservableCollection<ConnectionType> { ConnectionType.SERIAL_PORT_CONNECTION };
            Selected_connection_type = ConnectionType.SERIAL_PORT_CONNECTION;
            // Blank is the labels' own English; the list shows the language kept from the last run.
            All_languages = new Dictionary<string, string> { { nameof(LanguagesType.Blank), "English" }, { nameof(LanguagesType.German), "Deutsch" } };
            Selected_languages = All_languages.First(language => language.Key == Selected_language.ToString());

            // The log analyzer's browse lets the user pick the file here, since Server has no UI.
            Manager.Browse_debug_file = () => { var file_dialog = new Microsoft.Win32.OpenFileDialog(); return file_dialog.ShowDialog() == true ? file_dialog.FileName : null; };
        }

        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is ConnectedRobotChangeEvent)
            {
                Handle_connected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
            }
            else if (event_to_process is EepromParametersResponseEvent)
            {
                All_settings_recived_background = (event_to_process as EepromParametersResponseEvent).All_params_returned == true ? "#FF008F4A" : "";
            }
        }

        /// <summary>
        /// None means the robot was lost. The type is shared by every screen through the base. The
        /// tabs' streams depend on the connection, so they are chosen again.
        /// </summary>
        private void Handle_connected_robot_change_event(ConnectedRobotChangeEvent connected_robot_change_event)
        {
            Connected_robot_type = connected_robot_change_event.Robot_type;
            Robot_connected = connected_robot_change_event.Robot_type != RobotType.None;
            Robot_connection_background = Robot_connected ? "#FF008F4A" : "";
            All_settings_recived_background = "";
            TabControlViewModel.Instance.Tab_control_selection_change();
        }
    }
}
