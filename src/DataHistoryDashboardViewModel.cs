using Server;

namespace ZALVEFEN
{
    /// <summary>
    /// The data history dashboard, refreshed when its main tab is selected.
    /// </summary>
    public class DataHistoryDashboardViewModel : DataHistoryViewModel
    {
        private static readonly object lockObj = new object();

        private static volatile DataHistoryDashboardViewModel instance;

        public static new DataHistoryDashboardViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new DataHistoryDashboardViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        private static string robot_serial_number;

        /// <summary>
        /// The serial box (RobotSerialTextBox): the robot whose history is asked for.
        /// </summary>
        public string Robot_serial_number
        {
            get { return robot_serial_number; }
            set
            {
                robot_serial_number = value;
                On_property_changed();
            }
        }

        /// <summary>
        /// Called each time the data history tab is selected. A connected robot's serial number, as
        /// its EEPROM holds it (read on connecting), fills the serial box; with none, the box keeps
        /// what was typed.
        /// </summary>
        public void Check_for_connected_robot_information()
        {
            if (Robot_connected)
                Robot_serial_number = Manager.Get_robot_eeprom_string_value_by_id(Manager.Get_index_of_enum_value("EepromStringId", "API_EEPROM_STRING_ID_ROBOT_SERIAL_NUMBER"));
        }
    }
}
