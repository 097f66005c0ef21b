namespace Server.RobotAPI
{
    /// <summary>
    /// The robot's API messages. The value is the message id sent in each frame, and a message's
    /// position in a response list equals its id.
    /// </summary>
    public enum ApiMessageId
    {
        Identity = 0,
        Telemetry = 1,
        Analog_data = 2,
        Debug_print = 3,
        Reset = 4,
        Final_test_enable = 5,
        Drive_motors = 6,
        Mow_motors = 7,
        Eeprom_param = 8,
        Eeprom_string = 9,
        Miscellaneous = 10,
        Fake_button = 11,
        Date_time = 12,
        Factory_default = 13,
        Mow_pwm = 14,
        Test_command = 15,
        Bit_test = 16,
        Calibration_state = 17,
        Sd_card = 18,
        Operation_log = 19,
        Last_operation = 20,
        Firmware_block = 21,
        Rom_crc = 22
    }

    /// <summary>
    /// What a factory default restores.
    /// </summary>
    public enum FactoryDefaultType { Unknown, Software, Hardware, Out_of_the_box, Service_mode, Release_mode, Software_Upgrade }
}
