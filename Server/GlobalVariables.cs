using System;
using System.Collections.Generic;

namespace Server
{
    /// <summary>
    /// The types and tables that the program and the library share. Each enum holds one member per
    /// meaning: every screen switches on the same value, and ToString() is shown to the user.
    /// </summary>
    public static class GlobalVariables
    {
        #region Enums
        /// <summary>
        /// The robot models. The numbers are the ones the tests table and the version table use.
        /// The models after RK have no screen of their own and keep their names.
        /// </summary>
        public enum RobotType
        {
            None = 0, RS = 1, RC = 2, RX = 3, RK = 4,
            Rx_typeC_evo, RK_LongLife, R1000, R1200, YM801, F15_E, RMP200, RMP400, RCV, ROBOT_TYPE_RI,
            Aerix, LE, Axis, Vacuum, VIO, Majordomo, Robosapien, MARS, PHOBOS, Guardian, Maguro, Cetus, OPF,
            RB_V2_Dual_Motor
        }

        /// <summary>
        /// A dialog's buttons; ToString() is the button's label.
        /// </summary>
        public enum DialogsUserButton { None, Ok, Cancel, Yes, No, Skip, Exit, Close, Retry, Error }

        /// <summary>
        /// The state of a process dialog; the dialog's wait ends only on Finished.
        /// </summary>
        public enum ProcesState { Not_Active, Processing, Finished }

        /// <summary>
        /// The user's tier: what the screens show and which commands Manager allows.
        /// </summary>
        public enum UserType { View, Operator, Dev, Super_user, Friendly, USER_TYPE_UT }

        /// <summary>
        /// The device a message is meant for; the robot's own telemetry is the same whatever the device.
        /// </summary>
        public enum DeviceType { None, Robot, BUMPER, Transiver, RC_ROBOT_TYPE }

        /// <summary>
        /// How the program reaches the robot.
        /// </summary>
        public enum ConnectionType { None, SERIAL_PORT_CONNECTION }

        /// <summary>
        /// A test step's state: Diagnostic asks the user and goes on, the others end the test.
        /// </summary>
        public enum TestState { Diagnostic, Canceled, Passed, Failed }

        /// <summary>
        /// The robot's keypad buttons; the value is the byte the robot is sent.
        /// </summary>
        public enum ConnectedRobotButtons : byte { Robot_go_button, Robot_cancel_button, Robot_up_button, Robot_down_button, Robot_settings_button, Robot_home_button }

        public enum ImageType { Status, Action, Flag, Button_state, Operation, Searching }

        public enum EventType { ThreadAbort, ThreadClosing }

        public enum SdCardCommand { Get_files_name, Read_less, Delete_file }

        /// <summary>
        /// Blank shows the controls' own texts; the other language is the translations table's.
        /// </summary>
        public enum LanguagesType { Blank, German }
        #endregion

        #region Classes
        /// <summary>
        /// One test or calibration of the tests table.
        /// </summary>
        public class TestType
        {
            public int Test_id;
            public int Robot_type;
            public int Robot_configuration;
            public int Software_release_id;
            public int Software_test_id;
            public int Api_version_id;
            public int Indication_id;
            public string Test_message;
            public string Test_image_path;
            public string Button_image_path;
            public string Button_text;
            public List<TestCommandType> Test_commands = new List<TestCommandType>();
            public bool Show_on_debug_mode;
            public bool Show_on_release_version;
            public bool Show_on_beta_version;
            public bool Show_on_dev_version;
            public bool Show_in_tests;
            public bool Show_in_calibrations;
            public bool Show_in_bit_test;
            public bool Show_in_bit_calibration;
            /// <summary>
            /// The state of a running test, read through TestResultEvent.Test.
            /// </summary>
            public TestState Test_state;
        }

        /// <summary>
        /// One command of a test: the API message it sends and the result it checks.
        /// </summary>
        public class TestCommandType
        {
            public int Test_id;
            public int Command_id;
            public int Api_message_type;
            public string Command_name;
            public string Result_name;
            public long Min_value;
            public long Max_value;
            public string User_message;
            public string Image_path;
        }

        /// <summary>
        /// One API message's decoded values, indexed as the message defines them.
        /// </summary>
        public class ResponseInfoType
        {
            public List<ApiParameterType> api_parameters = new List<ApiParameterType>();
        }

        /// <summary>
        /// One value of an API message: a number, or the text of an EEPROM string.
        /// </summary>
        public class ApiParameterType
        {
            public long parameter;
            public string parameter_string;
        }

        /// <summary>
        /// One firmware release on the update server, for the robot type and the ESBs it fits.
        /// </summary>
        public class SoftwareVersionType
        {
            public int Robot_type;
            public List<string> esb = new List<string>();
            public long Software_release_id;
            public long Software_test_id;
            public string File_name;
        }

        /// <summary>
        /// One file of the robot's SD card; its content is kept once read.
        /// </summary>
        public class SdFileType
        {
            public string Name { get; set; }
            public string Content { get; set; }
        }

        /// <summary>
        /// One translation key: a text shown in a named control, with the font it is shown in.
        /// </summary>
        public class TranslationRowType
        {
            public string Source_string;
            public string Controller_name;
            public double Max_witdh;
            public string Font_weight;
            public string Font_family;
            public string Font_style;
            public string Font_stretch;
            public double Font_size;
            public int Row_index;
            public bool Known;

            public TranslationRowType(string source_string, string controller_name, double max_width, string font_weight, string font_family,
                string font_style, string font_stretch, double font_size, int row_index, bool known)
            {
                Source_string = source_string;
                Controller_name = controller_name;
                Max_witdh = max_width;
                Font_weight = font_weight;
                Font_family = font_family;
                Font_style = font_style;
                Font_stretch = font_stretch;
                Font_size = font_size;
                Row_index = row_index;
                Known = known;
            }
        }

        /// <summary>
        /// A series that the log analyzer drags onto a chart.
        /// </summary>
        public class GraphType
        {
            public string Name;
            public List<Graph> Graphs;

            public GraphType(string name, List<Graph> graphs)
            {
                Name = name;
                Graphs = graphs;
            }

            public class Graph
            {
                public List<Parameter> Parameters;

                public Graph(List<Parameter> parameters)
                {
                    Parameters = parameters;
                }
            }

            public class Parameter
            {
                public DateTime Timestamp;
                public double Value;
                public string Time_format;
                public string Text;

                public Parameter(DateTime timestamp, double value, string time_format, string text)
                {
                    Timestamp = timestamp;
                    Value = value;
                    Time_format = time_format;
                    Text = text;
                }
            }
        }

        /// <summary>
        /// One kind of record of a robot debug log, with its parameters' time series.
        /// </summary>
        public class DebugFileDataType
        {
            public string Debug_name;
            public List<DebugFileParamType> Debug_parameters = new List<DebugFileParamType>();
        }

        public class DebugFileParamType
        {
            public string Name;
            public List<DebugFileValueType> Values = new List<DebugFileValueType>();
        }

        public class DebugFileValueType
        {
            public DateTime Timestamp;
            public double Value;
        }

        /// <summary>
        /// A debug log line that matches no record, with its time.
        /// </summary>
        public class DateTimeStringPair
        {
            public DateTime DateTime;
            public string String;
        }
        #endregion

        #region Variables
        /// <summary>
        /// Translation key to translated text ("" when there is none).
        /// </summary>
        public static Dictionary<TranslationRowType, string> Languages_dictionary = new Dictionary<TranslationRowType, string>();

        public static LanguagesType Selected_language = LanguagesType.Blank;
        #endregion
    }
}
