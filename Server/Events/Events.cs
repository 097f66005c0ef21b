using System;
using System.Collections.Generic;
using System.Data;
using static Server.GlobalVariables;

namespace Server.Events
{
    /// <summary>
    /// The base of every event the Publisher raises. Each event derives from it directly, so a
    /// handler's chain of type tests never takes one event for another.
    /// </summary>
    public class BaseEventArgs : EventArgs
    {
        public DateTime Publish_time { get; set; }
    }

    /// <summary>
    /// A telemetry answer: Response_info is indexed by message id, Telemetry_data_dictionary gives
    /// each value's position.
    /// </summary>
    public class TelemetryResponseEvent : BaseEventArgs
    {
        public List<ResponseInfoType> Response_info { get; set; }
        public Dictionary<string, int> Telemetry_data_dictionary { get; set; }
    }

    /// <summary>
    /// A robot was connected, or lost (None).
    /// </summary>
    public class ConnectedRobotChangeEvent : BaseEventArgs
    {
        public RobotType Robot_type { get; set; }
    }

    /// <summary>
    /// The tables the screens build their buttons and choices from.
    /// </summary>
    public class ServerPropertiesEvent : BaseEventArgs
    {
        public List<TestType> Tests_type_table { get; set; }
        public List<SoftwareVersionType> Software_verions_table { get; set; }
    }

    public class EepromParametersResponseEvent : BaseEventArgs
    {
        public bool All_params_requested { get; set; }
        public bool? All_params_returned { get; set; }
        public bool Get_settings_init { get; set; }
    }

    public class EepromParameterResponseEvent : BaseEventArgs
    {
        public string Param_name { get; set; }
        public long Param_value { get; set; }
    }

    /// <summary>
    /// The EEPROM strings: Response_info[9] holds them at the positions Eeprom_string_dictionary gives.
    /// </summary>
    public class EepromStringResponseEvent : BaseEventArgs
    {
        public Dictionary<string, int> Eeprom_string_dictionary { get; set; }
        public List<ResponseInfoType> Response_info { get; set; }
        public bool All_strings_returned { get; set; }
    }

    public class LoadSettingsResultEvent : BaseEventArgs
    {
        public bool Sucess { get; set; }
    }

    /// <summary>
    /// A test step for the user, or the test's end; Test.Test_state tells which.
    /// </summary>
    public class TestResultEvent : BaseEventArgs
    {
        public string Image_path { get; set; }
        public string User_message { get; set; }
        public DialogsUserButton Ok_button_text { get; set; }
        public DialogsUserButton Cancel_button_text { get; set; }
        public TestType Test { get; set; }
    }

    /// <summary>
    /// One result of a running test or calibration.
    /// </summary>
    public class UpdateTestTreeEvent : BaseEventArgs
    {
        public bool Is_test { get; set; }
        public bool Is_calibration { get; set; }
        public TestTreeType Test_tree { get; set; }
    }

    public class TestTreeType
    {
        public int Test_id { get; set; }
        public int Command_id { get; set; }
        public int Result_index { get; set; }
        public string Test_Name { get; set; }
        public string Command_Name { get; set; }
        public string Result_Name { get; set; }
        public string Result_value { get; set; }
        public string Result_min_value { get; set; }
        public string Result_max_value { get; set; }
    }

    public class RobotConfigurationEvent : BaseEventArgs
    {
        public RobotType Robot_type { get; set; }
        public int Robot_configuration { get; set; }
    }

    public class SendFeedbackResponseEvent : BaseEventArgs
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class OperationLogResponseEvent : BaseEventArgs
    {
        public DataTable Operation_events_log_table { get; set; }
        public DataTable Battery_run_time_log_table { get; set; }
    }

    public class SdCardEvent : BaseEventArgs
    {
        public SdCardCommand Sd_card_command { get; set; }
        public List<SdFileType> Sd_files { get; set; }
        public int Files_count { get; set; }
        public string File_content { get; set; }
        public string File_name { get; set; }
    }

    public class RomCrcTestEvent : BaseEventArgs
    {
        public bool Pass { get; set; }
        public string Message { get; set; }
    }

    public class MainboardReplecementEvent : BaseEventArgs
    {
        public bool Software_update_fail { get; set; }
        public bool Need_software_update { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// A message for the user during a long flow; with an image the user answers Yes or No.
    /// </summary>
    public class UserMessageEvent : BaseEventArgs
    {
        public string Header { get; set; }
        public string Message { get; set; }
        public string Image_path { get; set; }
    }

    public class UpdateProgressBarEvent : BaseEventArgs
    {
        public double Status_bar_percent { get; set; }
        public ProcesState Proces_state { get; set; }
        public string Message { get; set; }
    }

    public class ThreadEvent : BaseEventArgs
    {
        public EventType Event_type { get; set; }
    }

    public class SoftwareUpdatesEvent : BaseEventArgs
    {
        public bool Check_Fail { get; set; }
        public bool Have_update { get; set; }
        public string Version_name { get; set; }
        public string Error_message { get; set; }
    }

    public class RobotResponseEvent : BaseEventArgs
    {
    }

    public class RemoteAccessEvent : BaseEventArgs
    {
        public bool Is_update_setting_process { get; set; }
        public int Recived_eeprom_index { get; set; }
        public int Eeprom_count { get; set; }
        public string User_message { get; set; }
        public string Robot_serial_number { get; set; }
        public string Station_name { get; set; }
        public string Session_id { get; set; }
        public bool Is_connected { get; set; }
    }

    public class FactoryDefaultEvent : BaseEventArgs
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class DebugFileAnalizeEvent : BaseEventArgs
    {
        public List<DebugFileDataType> Standard_debug_file_data { get; set; }
        public List<DateTimeStringPair> Undefined_debug_file_data { get; set; }
        public List<string> Fixed_debugs { get; set; }
        public List<string> Unfixed_debugs { get; set; }
    }

    /// <summary>
    /// A point picked on a chart; the log analyzer shows the lines around its time.
    /// </summary>
    public class ChartSelectedPointEvent : BaseEventArgs
    {
        public LiveCharts.ChartPoint Point { get; set; }
    }

    public class BurningResponseEvent : BaseEventArgs
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class BitTestResultsEvent : BaseEventArgs
    {
        public List<string> Output_names { get; set; }
        public List<string> Output_values { get; set; }
        public List<string> Errors_messages { get; set; }
    }

    public class BitTestInputsEvent : BaseEventArgs
    {
        public List<string> Input_names { get; set; }
        public List<string> Input_values { get; set; }
    }

    /// <summary>
    /// New messages stand in Protocol.Instance.Data_hist_messages.
    /// </summary>
    public class RobotRX_DataAvailable : BaseEventArgs
    {
    }
}
