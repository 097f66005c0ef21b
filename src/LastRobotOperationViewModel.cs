/*
 * Holds the robot's recent operations table together with the display settings bound to it.
 * Import_data_command sets only the table, to what Manager.Last_robot_operation_get_tables
 * returns. The table and settings are public properties that raise change notifications when
 * assigned, and one lazily created instance is shared through Instance.
 */
using System.Data;
using System.Globalization;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;

namespace ZALVEFEN
{
    /// <summary>
    /// Last Robot Operation View Model class.
	/// Relays between the event bus and the Last Robot Operation view.
    /// </summary>
    /// <seealso cref="ZALVEFEN.ViewModelBase" />
    public class LastRobotOperationViewModel : ViewModelBase
    {
        #region Singelton
        private static readonly object lockObj = new object();
        private static volatile LastRobotOperationViewModel instance;
        public static LastRobotOperationViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new LastRobotOperationViewModel();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion
        #region global vars
        private DataTable last_robot_operation_table;
        /// <summary>
        /// Being const, the value 1125 is compiled into any code that reads it.
        /// </summary>
        public const int MAX_SCREEN_WIDTH = 1125;
        #endregion
        #region relay command
        public RelayCommand Import_data_command { get; set; }
        #endregion
        #region Binding properties
        public DataTable Last_robot_operation_table
        {
            get { return last_robot_operation_table; }
            set
            {
                // A null assignment is ignored entirely: the previous table stays and no
                // notification is raised, unlike the other properties here.
                if (value != null)
                {
                    last_robot_operation_table = value;
                    On_property_changed("Last_robot_operation_table");
                }
            }
        }
        private Visibility last_operation_visibility;
        public Visibility Last_operation_visibility
        {
            get { return last_operation_visibility; }
            set
            {
                last_operation_visibility = value;
                On_property_changed("Last_operation_visibility");
            }
        }
        private CultureInfo time_format;
        /// <summary>
        /// The constructor sets no culture, so this is null until it is assigned.
        /// </summary>
        public CultureInfo Time_format
        {
            get { return time_format; }
            set
            {
                time_format = value;
                On_property_changed("Time_format");
            }
        }
        private int column_last_operations_max_width;

        /// <summary>
        /// Starts at 0 until it is assigned.
        /// </summary>
        public int Column_last_operations_max_width
        {
            get { return column_last_operations_max_width; }
            set
            {
                column_last_operations_max_width = value;
                On_property_changed("Column_last_operations_max_width");
            }
        }

        private int number_of_operations;

        public int Number_of_operations
        {
            get { return number_of_operations; }
            set
            {
                number_of_operations = value;
                On_property_changed("Number_of_operations");
            }
        }
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="LastRobotOperationViewModel"/> class.
        /// </summary>
        public LastRobotOperationViewModel()
        {
            Import_data_command = new RelayCommand(Import_data);
            // Starts at 10 operations with the section hidden, until something sets
            // Last_operation_visibility to Visible.
            Number_of_operations = 10;
            Last_operation_visibility = Visibility.Collapsed;
        }

        #region command handlers
        /// <summary>
        /// Imports the data.
        /// </summary>
        private void Import_data()
        {
            // A null table (no answer) is ignored by the setter, so the last table stays.
            Last_robot_operation_table = Manager.Last_robot_operation_get_tables();
        }

        #endregion



    }
}
