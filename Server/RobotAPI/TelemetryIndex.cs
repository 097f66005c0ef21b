/*
 * Names the positions of the robot's telemetry values and the kinds of its debug prints, with both
 * enums counting up from zero by implicit values. The tilt and battery panels look telemetry
 * values up by these names as strings, so each name is tied both to a position in the robot's
 * stream and to string keys in the view models.
 */
namespace Server.RobotAPI
{
    /// <summary>
    /// The values of the Telemetry message, in the order the robot sends them (value = position).
    /// The names are the keys the screens look up in TelemetryResponseEvent.Telemetry_data_dictionary.
    /// </summary>
    public enum TelemetryIndex
    {
        /// <summary>
        /// Each member is one more than the one before: accelerometer_x_reading is 0 and
        /// battery_capacity is 3. Inserting, removing or reordering a name shifts every later
        /// value, so the list must follow the robot's order exactly.
        /// </summary>
        accelerometer_x_reading, accelerometer_y_reading, accelerometer_z_reading, battery_capacity,
        /// <summary>
        /// Absolute and plain cell voltages alternate. battery_cell_1_absolute_voltage is 6 and
        /// battery_cell_1_voltage is 7, on through battery_cell_8_voltage at 21. The battery panel
        /// reads one of the two sets, chosen by its checkbox.
        /// </summary>
        battery_capacity_charge, battery_capacity_max, battery_cell_1_absolute_voltage, battery_cell_1_voltage,
        battery_cell_2_absolute_voltage, battery_cell_2_voltage, battery_cell_3_absolute_voltage,
        battery_cell_3_voltage, battery_cell_4_absolute_voltage, battery_cell_4_voltage,
        battery_cell_5_absolute_voltage, battery_cell_5_voltage, battery_cell_6_absolute_voltage,
        battery_cell_6_voltage, battery_cell_7_absolute_voltage, battery_cell_7_voltage,
        battery_cell_8_absolute_voltage, battery_cell_8_voltage, battery_current, battery_state, battery_temperature,
        /// <summary>
        /// battery_voltage (25) and battery_state (23) feed the battery panel's text and state.
        /// Renaming them, or any other name a panel looks up, makes that lookup throw
        /// KeyNotFoundException and ends the panel's update partway.
        /// </summary>
        battery_voltage, bumper_left_reading, bumper_right_reading, bumper_state, bumper_x_reading, bumper_y_reading,
        bumper_z_reading, charge_battery_cell_voltage_balance, charge_current, charge_pwm, charge_source,
        charge_stage, charge_voltage, coprocessor_software_version, coprocessor_software_version_test_id,
        drive_left_current, drive_left_direction, drive_left_odometer_ticks, drive_left_overcurrent, drive_left_pwm,
        drive_left_speed, drive_right_current, drive_right_direction, drive_right_odometer_ticks,
        drive_right_overcurrent, drive_right_pwm, drive_right_speed, ds_ir_detect_front, ds_ir_detect_rear,
        front_wheel_dropoff_reading, front_wheel_dropoff_state, front_wheel_odometer_ticks, get_robot_current_date,
        get_robot_current_rtc_time, handle_reading, handle_state, hardware_version_id, humidity_reading,
        lift_reading, lift_reading_front_left, lift_reading_front_right, lift_reading_rear, lift_state,
        mainboard_temperature, model_id, mow_current, mow_direction, mow_left_current, mow_left_direction,
        mow_left_odometer_ticks, mow_left_overcurrent, mow_left_pwm, mow_left_speed, mow_left_temperature,
        mow_odometer_ticks, mow_overcurrent, mow_pwm, mow_right_current, mow_right_direction, mow_right_measured_rpm,
        mow_right_odometer_ticks, mow_right_overcurrent, mow_right_pwm, mow_right_speed, mow_right_temperature,
        mow_speed, mow_temperature, rear_wire_left_amplitude, rear_wire_left_count,
        rear_wire_left_double_frequency_magnitude, rear_wire_left_frequency_magnitude, rear_wire_left_gain,
        rear_wire_left_linear_amplitude, rear_wire_left_phase_shift, rear_wire_right_amplitude,
        rear_wire_right_count, rear_wire_right_double_frequency_magnitude, rear_wire_right_frequency_magnitude,
        rear_wire_right_gain, rear_wire_right_linear_amplitude, rear_wire_right_phase_shift, rear_wire_state,
        robot_buttons, robot_drive_distance, robot_heading_direction, slope_state, software_version_id,
        software_version_test_id, system_switch_on_off, system_switch_voltage, tilt_angle_horizontal,
        tilt_angle_vertical, tilt_state, wire_gain_left, wire_gain_right, wire_left_agc_voltage, wire_left_amplitude,
        wire_left_double_frequency_magnitude, wire_left_frequency_magnitude, wire_left_gain, wire_left_in_out_count,
        wire_left_linear_amplitude, wire_left_phase_shift, wire_left_relative_amplitude, wire_right_agc_voltage,
        wire_right_amplitude, wire_right_double_frequency_magnitude, wire_right_frequency_magnitude, wire_right_gain,
        wire_right_in_out_count, wire_right_linear_amplitude, wire_right_phase_shift, wire_right_relative_amplitude,
        Wire_state
    }

    /// <summary>
    /// The robot's debug-print kinds, as the debug window names them (spaces become underscores).
    /// None is 0, so a kind's bit in the robot's debug mask is its value less one.
    /// </summary>
    public enum MiscDebugType
    {
        /// <summary>
        /// General is 1 and so bit 0 of the mask, and Gsm is 10 and so bit 9. A kind added after
        /// Gsm takes the next bit.
        /// </summary>
        None, General, Wire, Drive, Mow, Battery, Charging, Bumper, Lift, Navigation, Gsm
    }
}
