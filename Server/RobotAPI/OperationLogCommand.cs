namespace Server.RobotAPI
{
    /// <summary>
    /// The first payload byte of an Operation_log request: which log, and whether to read or erase
    /// it. An erase is answered with the emptied log. (An Sd_card request starts with the byte of
    /// GlobalVariables.SdCardCommand instead.)
    /// </summary>
    public enum OperationLogCommand : byte { Get_events, Get_battery_run_time, Erase_events, Erase_battery_run_time }
}
