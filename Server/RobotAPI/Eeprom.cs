namespace Server.RobotAPI
{
    /// <summary>
    /// The robot's EEPROM parameters. The value is the index the screens pass and the robot keeps;
    /// the indexes run on without gaps, because the parameter search of the Extra functions screen
    /// looks up every index up to the highest.
    /// </summary>
    public enum EepromParameterId
    {
        API_EEPROM_PARAM_ID_ENABLE_GSM = 0,
        API_EEPROM_PARAM_ID_ACTIVE_WIRE_SIGNAL_TYPE_ID = 1,
        API_EEPROM_PARAM_ID_MOW_HEIGHT = 2,
        API_EEPROM_PARAM_ID_MOW_MOTOR_PWM = 3,
        API_EEPROM_PARAM_ID_DRIVE_SPEED = 4,
        API_EEPROM_PARAM_ID_RAIN_SENSOR_ENABLE = 5,
        API_EEPROM_PARAM_ID_RAIN_DELAY_MINUTES = 6,
        API_EEPROM_PARAM_ID_BUMPER_SENSITIVITY = 7,
        API_EEPROM_PARAM_ID_LANGUAGE_ID = 8
    }

    /// <summary>
    /// The robot's EEPROM strings; the value is the id and the position in the strings response.
    /// </summary>
    public enum EepromStringId
    {
        API_EEPROM_STRING_ID_ROBOT_SERIAL_NUMBER = 0,
        API_EEPROM_STRING_ID_MAINBOARD_SERIAL_NUMBER = 1,
        API_EEPROM_STRING_ID_MAINBOARD_VERSION_NAME = 2
    }

    /// <summary>
    /// The commands of the Miscellaneous message, picked by name on the Extra functions screen.
    /// </summary>
    public enum MiscellaneousCommand
    {
        MISC_RESET_ODOMETERS = 0,
        MISC_STOP_MOTORS = 1
    }
}
