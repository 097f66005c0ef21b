namespace ZALVEFEN
{
    /// <summary>
    /// The enums that only the screens use.
    /// </summary>
    public static class GuiVariables
    {
        /// <summary>
        /// A panel's state, shown by its view: Disable until the first telemetry arrives.
        /// </summary>
        public enum ComponentState { Disable, Enable, Work, Error }

        /// <summary>
        /// The shared dialog's layouts; Open_message_dialog sets the buttons and areas of each.
        /// </summary>
        public enum DialogType { Custom, Ok, Ok_cancel, Yes_no, Process, Input, Selection }

        /// <summary>
        /// The panel dropped onto the system view flyout; Default while none is.
        /// </summary>
        public enum SystemViewParts { Default, Front_Wheel, System_Switch, Bumper, Rain_Sensor, Accelerometer, Buttons, Battery, Configuration, Handle, Drive, Mow, Temperatures, IR, Wire, Charging, Lift }
    }
}
