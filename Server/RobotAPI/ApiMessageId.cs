namespace Server.RobotAPI
{
    /// <summary>
    /// The robot's API messages, named as the Extra functions screen names them (it picks a message
    /// and its inputs by these names). The value is the message id sent in each frame, and a
    /// message's position in a response list equals its id.
    /// </summary>
    public enum ApiMessageId
    {
        Robot_configuration = 0,
        Telemetry = 1,
        A2d = 2,
        Debug_print = 3,
        Reset = 4,
        Final_test_enable = 5,
        drive_motor = 6,
        Mow_motor = 7,
        Eeprom_param_get = 8,
        Eeprom_string_get = 9,
        Miscellaneous = 10,
        Fake_button_press = 11,
        Date_time = 12,
        Factory_default = 13,
        Mow_pwm = 14,
        Test_command = 15,
        Bit = 16,
        Calibration_state = 17,
        Sd_card = 18,
        Operation_log = 19,
        Last_operation = 20,
        Firmware_block = 21,
        rom_memory_test = 22,
        Eeprom_param_set = 23,
        eeprom_string_set = 24
    }

    /// <summary>
    /// What a factory default restores.
    /// </summary>
    public enum FactoryDefaultType { Unknown, Software, Hardware, Out_of_the_box, Service_mode, Release_mode, Software_Upgrade }
}
