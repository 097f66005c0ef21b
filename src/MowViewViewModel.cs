/*
 * Drives the cutting motor panel. It listens to the server's publisher and, when the connected
 * mower model changes, rearranges which rows, background picture and text alignment the panel
 * shows. From each telemetry response it fills the motor readings and a Disable, Enable, Work or
 * Error state. The robot change handler and the telemetry handler switch over the same four
 * models, so a row shown for a model should also be filled in that model's telemetry branch. Three
 * commands run the other way: a border double click toggles the panel height, and the slider and
 * the stop button send a cutting motor power value through Manager.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Server;
using System;
using System.Windows;
using System.Windows.Media;

namespace ZALVEFEN
{
    /// <summary>
    /// One shared instance is reached through Instance. The constructor is public, though, and
    /// every instance that gets built subscribes to the publisher on its own.
    /// </summary>
    public class MowViewViewModel : ViewModelBase
    {
        #region Attributes

        /// <summary>
        /// Marked volatile so that a thread seeing a non-null reference outside the lock also sees
        /// a fully built object.
        /// </summary>
        private static volatile MowViewViewModel instance;
        private static readonly object lockObj = new Object();

        #endregion
        #region Properties

        public static MowViewViewModel Instance
        {
            get
            {
                // Checked once without the lock so later reads are cheap, and again inside the
                // lock so that two threads arriving together build only one instance.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null) { instance = new MowViewViewModel(); }
                    }
                }
                return instance;
            }
        }

        public RelayCommand<object> Border_double_click_command { get; set; }
        /// <summary>
        /// Bound to the slider's value change event, whose arguments carry both the old and the new
        /// value; only NewValue is sent on.
        /// </summary>
        public RelayCommand<RoutedPropertyChangedEventArgs<double>> Mow_motor_pwm_change_command { get; set; }
        public RelayCommand Stop_mow_motor_command { get; set; }

        private string mow_border_height;
        /// <summary>
        /// Held as text so the view's height binding can take either a number or "Auto". A null
        /// field reads as "Auto", and Border_resize flips the value between "Auto" and "40".
        /// </summary>
        public string Mow_border_height
        {
            get
            {
                if (mow_border_height == null)
                {
                    return "Auto";
                }
                else { return mow_border_height; }
            }
            set { mow_border_height = value; On_property_changed("Mow_border_height"); }
        }

        private string mow_left_direction;
        public string Mow_left_direction
        {
            get { return mow_left_direction; }
            // A null value is stored but raises no change notice, so the view keeps showing the
            // last reading. The same holds for every other setter here that has this null check.
            set { mow_left_direction = value; if (value != null) On_property_changed("Mow_left_direction"); }
        }

        private string mow_left_pwm;
        public string Mow_left_pwm
        {
            get { return mow_left_pwm; }
            set { mow_left_pwm = value; if (value != null) On_property_changed("Mow_left_pwm"); }
        }

        private string mow_left_current;
        public string Mow_left_current
        {
            get { return mow_left_current; }
            set { mow_left_current = value; if (value != null) On_property_changed("Mow_left_current"); }
        }

        private string mow_left_speed;
        public string Mow_left_speed
        {
            get { return mow_left_speed; }
            set { mow_left_speed = value; if (value != null) On_property_changed("Mow_left_speed"); }
        }

        private string mow_left_odometer;
        public string Mow_left_odometer
        {
            get { return mow_left_odometer; }
            set { mow_left_odometer = value; if (value != null) On_property_changed("Mow_left_odometer"); }
        }

        private bool? mow_left_ovc;							
        /// <summary>
        /// Stays null until the first RS telemetry arrives, and is true whenever the overcurrent
        /// parameter is nonzero; it feeds the Error state.
        /// </summary>
        public bool? Mow_left_ovc
        {
            get { return mow_left_ovc; }
            set { mow_left_ovc = value; On_property_changed("Mow_left_ovc"); }
        }

        private string mow_right_direction;
        public string Mow_right_direction
        {
            get { return mow_right_direction; }
            // Unlike the neighbouring reading setters, this one raises the notice even for null.
            set { mow_right_direction = value; On_property_changed("Mow_right_direction"); }
        }

        private string mow_right_pwm;
        public string Mow_right_pwm
        {
            get { return mow_right_pwm; }
            set { mow_right_pwm = value; if (value != null) On_property_changed("Mow_right_pwm"); }
        }

        private string mow_right_current;
        public string Mow_right_current
        {
            get { return mow_right_current; }
            set { mow_right_current = value; if (value != null) On_property_changed("Mow_right_current"); }
        }

        private string mow_right_speed;
        public string Mow_right_speed
        {
            get { return mow_right_speed; }
            set { mow_right_speed = value; if (value != null) On_property_changed("Mow_right_speed"); }
        }

        private string mow_right_odometer;
        public string Mow_right_odometer
        {
            get { return mow_right_odometer; }
            set { mow_right_odometer = value; if (value != null) On_property_changed("Mow_right_odometer"); }
        }

        private string mow_right_rpm;
        /// <summary>
        /// Filled only by the RK telemetry branch, and shown only when Mow_rpm_visibility is
        /// Visible, which only the RK layout sets.
        /// </summary>
        public string Mow_right_rpm
        {
            get { return mow_right_rpm; }
            set { mow_right_rpm = value; On_property_changed("Mow_right_rpm"); }
        }

        private bool? mow_right_ovc;
        public bool? Mow_right_ovc
        {
            get { return mow_right_ovc; }
            set { mow_right_ovc = value; On_property_changed("Mow_right_ovc"); }
        }

        private GuiVariables.ComponentState mow_state;
        /// <summary>
        /// Disable from construction until the first telemetry for a handled model, then Work,
        /// Enable or Error on each response.
        /// </summary>
        public GuiVariables.ComponentState State
        {
            get { return mow_state; }
            set { mow_state = value; On_property_changed("State"); }
        }

        private Visibility mow_direction_visibility;
        /// <summary>
        /// Visibility fields start at the enum's zero value, Visible. Until a robot change event
        /// arrives, every row is therefore shown except rpm and the slider, which the constructor
        /// collapses.
        /// </summary>
        public Visibility Mow_direction_visibility
        {
            get { return mow_direction_visibility; }
            set { mow_direction_visibility = value; On_property_changed("Mow_direction_visibility"); }
        }

        private Visibility mow_speed_visibility;
        public Visibility Mow_speed_visibility
        {
            get { return mow_speed_visibility; }
            set { mow_speed_visibility = value; On_property_changed("Mow_speed_visibility"); }
        }

        private Visibility mow_odometer_visibility;
        public Visibility Mow_odometer_visibility
        {
            get { return mow_odometer_visibility; }
            set { mow_odometer_visibility = value; On_property_changed("Mow_odometer_visibility"); }
        }

        private Visibility mow_rpm_visibility;
        public Visibility Mow_rpm_visibility
        {
            get { return mow_rpm_visibility; }
            set { mow_rpm_visibility = value; On_property_changed("Mow_rpm_visibility"); }
        }

        private Visibility mow_left_visibility;
        /// <summary>
        /// Hides or shows the whole left motor column, while the *_left_visibility fields below
        /// control its single rows; only the RS layout shows any of them.
        /// </summary>
        public Visibility Mow_left_visibility
        {
            get { return mow_left_visibility; }
            set { mow_left_visibility = value; On_property_changed("Mow_left_visibility"); }
        }

        private Visibility mow_direction_left_visibility;
        public Visibility Mow_direction_left_visibility
        {
            get { return mow_direction_left_visibility; }
            set { mow_direction_left_visibility = value; On_property_changed("Mow_direction_left_visibility"); }
        }

        private Visibility mow_pwm_left_visibility;
        public Visibility Mow_pwm_left_visibility
        {
            get { return mow_pwm_left_visibility; }
            set { mow_pwm_left_visibility = value; On_property_changed("Mow_pwm_left_visibility"); }
        }

        private Visibility mow_current_left_visibility;
        public Visibility Mow_current_left_visibility
        {
            get { return mow_current_left_visibility; }
            set { mow_current_left_visibility = value; On_property_changed("Mow_current_left_visibility"); }
        }

        private Visibility mow_speed_left_visibility;
        public Visibility Mow_speed_left_visibility
        {
            get { return mow_speed_left_visibility; }
            set { mow_speed_left_visibility = value; On_property_changed("Mow_speed_left_visibility"); }
        }

        private Visibility mow_odometer_left_visibility;
        public Visibility Mow_odometer_left_visibility
        {
            get { return mow_odometer_left_visibility; }
            set { mow_odometer_left_visibility = value; On_property_changed("Mow_odometer_left_visibility"); }
        }

        private Visibility mow_ovc_left_visibility;
        public Visibility Mow_ovc_left_visibility
        {
            get { return mow_ovc_left_visibility; }
            set { mow_ovc_left_visibility = value; On_property_changed("Mow_ovc_left_visibility"); }
        }

        private Visibility mow_motor_pwm_slider_visibility;
        /// <summary>
        /// Visible only in the RK layout; the slider and stop commands themselves do not check the
        /// model.
        /// </summary>
        public Visibility Mow_motor_pwm_slider_visibility
        {
            get { return mow_motor_pwm_slider_visibility; }
            set { mow_motor_pwm_slider_visibility = value; On_property_changed("Mow_motor_pwm_slider_visibility"); }
        }

        private string background_image_path;
        public string Background_image_path
        {
            get { return background_image_path; }
            set { background_image_path = value; if (value != null) On_property_changed("Background_image_path"); }
        }

        /// <summary>
        /// These background fields are static, so their values are shared by all instances of this
        /// class, while the change notice comes only from the instance whose setter ran.
        /// </summary>
        private static AlignmentX grid_default_background_image_alignment_x;
        public AlignmentX Grid_default_background_image_alignment_x
        {
            get { return grid_default_background_image_alignment_x; }
            set { grid_default_background_image_alignment_x = value; On_property_changed("Grid_default_background_image_alignment_x"); }
        }

        private static AlignmentY grid_default_background_image_alignment_y;
        public AlignmentY Grid_default_background_image_alignment_y
        {
            get { return grid_default_background_image_alignment_y; }
            set { grid_default_background_image_alignment_y = value; On_property_changed("Grid_default_background_image_alignment_y"); }
        }

        private static Stretch grid_default_background_image_stretch;
        public Stretch Grid_default_background_image_stretch
        {
            get { return grid_default_background_image_stretch; }
            set { grid_default_background_image_stretch = value; On_property_changed("Grid_default_background_image_stretch"); }
        }

        private static TileMode grid_default_background_tile_mode;
        public TileMode Grid_default_background_image_tile_mode
        {
            get { return grid_default_background_tile_mode; }
            set { grid_default_background_tile_mode = value; On_property_changed("Grid_default_background_image_tile_mode"); }
        }

        private static double grid_default_background_opacity;
        /// <summary>
        /// Set to 0 in the constructor and not changed anywhere else in this class.
        /// </summary>
        public double Grid_default_background_image_opacity
        {
            get { return grid_default_background_opacity; }
            set { grid_default_background_opacity = value; On_property_changed("Grid_default_background_image_opacity"); }
        }

        private HorizontalAlignment text_horizontal_aligment;
        public HorizontalAlignment Text_horizontal_aligment
        {
            get { return text_horizontal_aligment; }
            set { text_horizontal_aligment = value; On_property_changed("Text_horizontal_aligment"); }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Subscribes to the publisher, so events reach this object from construction on. It then
        /// sets starting values that match the RS layout: the RS picture anchored left, centered
        /// text, and rpm and slider collapsed.
        /// </summary>
        public MowViewViewModel()
        {
            Publisher.Instance.Raise_custom_event += Process_event_core;

            State = GuiVariables.ComponentState.Disable;

            Border_double_click_command = new RelayCommand<object>(Border_resize);
            Mow_motor_pwm_change_command = new RelayCommand<RoutedPropertyChangedEventArgs<double>>(Mow_motor_pwm_change);
            Stop_mow_motor_command = new RelayCommand(Stop_mow_motor);

            Background_image_path = "/SystemView Background/RS Mow.png";
            Grid_default_background_image_alignment_x = AlignmentX.Left;
            Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            Grid_default_background_image_stretch = Stretch.None;
            Grid_default_background_image_tile_mode = TileMode.Tile;
            Grid_default_background_image_opacity = 0;

            Mow_motor_pwm_slider_visibility = Visibility.Collapsed;
            Mow_rpm_visibility = Visibility.Collapsed;
            Mow_border_height = "Auto";

            Text_horizontal_aligment = HorizontalAlignment.Center;
        }

        #endregion
        #region Core Functions

        #region Process Event

        /// <summary>
        /// Dispatches by runtime type, and any other event type is ignored. The as casts cannot
        /// give null here because each one follows a matching is test.
        /// </summary>
        private void Process_event_core(object sender, Server.Events.BaseEventArgs event_to_process)
        {
            // If event is Live Event for Robot discretionary output
            if (event_to_process is Server.Events.TelemetryResponseEvent)
            {
                Handle_telemetry_response_event(event_to_process as Server.Events.TelemetryResponseEvent);
            }
            // If event is Inline Selected Robot Change Event
            else if (event_to_process is Server.Events.ConnectedRobotChangeEvent)
            {
                Handle_selected_robot_change_event(event_to_process as Server.Events.ConnectedRobotChangeEvent);
            }
        }

        /// <summary>
        /// Changes only the layout: it reads no telemetry and leaves the current readings and State
        /// as they are. An unknown model goes to the default branch and keeps the previous layout.
        /// </summary>
        private void Handle_selected_robot_change_event(Server.Events.ConnectedRobotChangeEvent selected_robot_change_event)
        {
            // Put here what to do when Inline Selected Robot change event has arrived
            switch (selected_robot_change_event.Robot_type)
            {
                // RS telemetry reports a left and a right motor, so both columns and all their
                // rows show, with the picture anchored left and the text centered.
                case GlobalVariables.RobotType.RS:
                    Grid_default_background_image_alignment_x = AlignmentX.Left;
                    Background_image_path = "/SystemView Background/RS Mow.png";
                    Text_horizontal_aligment = HorizontalAlignment.Center;

                    Mow_direction_visibility = Visibility.Visible;
                    Mow_speed_visibility = Visibility.Visible;
                    Mow_odometer_visibility = Visibility.Visible;
                    Mow_left_visibility = Visibility.Visible;
                    Mow_rpm_visibility = Visibility.Collapsed;

                    Mow_direction_left_visibility = Visibility.Visible;
                    Mow_pwm_left_visibility = Visibility.Visible;
                    Mow_current_left_visibility = Visibility.Visible;
                    Mow_speed_left_visibility = Visibility.Visible;
                    Mow_odometer_left_visibility = Visibility.Visible;
                    Mow_ovc_left_visibility = Visibility.Visible;

                    Mow_motor_pwm_slider_visibility = Visibility.Collapsed;
                    break;

                // RC shows a single column, the right one, with direction, speed and odometer, and
                // all left rows collapsed.
                case GlobalVariables.RobotType.RC:
                    Grid_default_background_image_alignment_x = AlignmentX.Center;
                    Background_image_path = "/SystemView Background/RC Mow.png";
                    Text_horizontal_aligment = HorizontalAlignment.Left;

                    Mow_direction_visibility = Visibility.Visible;
                    Mow_speed_visibility = Visibility.Visible;
                    Mow_odometer_visibility = Visibility.Visible;
                    Mow_left_visibility = Visibility.Collapsed;
                    Mow_rpm_visibility = Visibility.Collapsed;

                    Mow_direction_left_visibility = Visibility.Collapsed;
                    Mow_pwm_left_visibility = Visibility.Collapsed;
                    Mow_current_left_visibility = Visibility.Collapsed;
                    Mow_speed_left_visibility = Visibility.Collapsed;
                    Mow_odometer_left_visibility = Visibility.Collapsed;
                    Mow_ovc_left_visibility = Visibility.Collapsed;

                    Mow_motor_pwm_slider_visibility = Visibility.Collapsed;
                    break;

                // RX collapses direction, speed, odometer and the left column, leaving only the
                // pwm, current and overcurrent rows that its telemetry branch fills.
                case GlobalVariables.RobotType.RX:
                    Grid_default_background_image_alignment_x = AlignmentX.Center;
                    Background_image_path = "/SystemView Background/RX Mow.png";
                    Text_horizontal_aligment = HorizontalAlignment.Left;

                    Mow_direction_visibility = Visibility.Collapsed;
                    Mow_speed_visibility = Visibility.Collapsed;
                    Mow_odometer_visibility = Visibility.Collapsed;
                    Mow_left_visibility = Visibility.Collapsed;
                    Mow_rpm_visibility = Visibility.Collapsed;

                    Mow_direction_left_visibility = Visibility.Collapsed;
                    Mow_pwm_left_visibility = Visibility.Collapsed;
                    Mow_current_left_visibility = Visibility.Collapsed;
                    Mow_speed_left_visibility = Visibility.Collapsed;
                    Mow_odometer_left_visibility = Visibility.Collapsed;
                    Mow_ovc_left_visibility = Visibility.Collapsed;

                    Mow_motor_pwm_slider_visibility = Visibility.Collapsed;
                    break;

                // RK shows direction and rpm in place of speed and odometer, and is the only
                // layout with the power slider.
                case GlobalVariables.RobotType.RK:
                    Grid_default_background_image_alignment_x = AlignmentX.Left;
                    Background_image_path = "/SystemView Background/RK Mow.png";
                    Text_horizontal_aligment = HorizontalAlignment.Left;

                    Mow_direction_visibility = Visibility.Visible;
                    Mow_speed_visibility = Visibility.Collapsed;
                    Mow_odometer_visibility = Visibility.Collapsed;
                    Mow_left_visibility = Visibility.Collapsed;
                    Mow_rpm_visibility = Visibility.Visible;

                    Mow_direction_left_visibility = Visibility.Collapsed;
                    Mow_pwm_left_visibility = Visibility.Collapsed;
                    Mow_current_left_visibility = Visibility.Collapsed;
                    Mow_speed_left_visibility = Visibility.Collapsed;
                    Mow_odometer_left_visibility = Visibility.Collapsed;
                    Mow_ovc_left_visibility = Visibility.Collapsed;

                    Mow_motor_pwm_slider_visibility = Visibility.Visible;
                    break;

                // Default case (never)
                default:
                    break;
            }
        }

        #endregion
        #region Handle Received Server Event 

        /// <summary>
        /// Update class variables with 
        /// robot data for display in view
        /// </summary>
        /// <param name="telemetry_response_event">telemetry response event object</param>
        public void Handle_telemetry_response_event(Server.Events.TelemetryResponseEvent telemetry_response_event)
        {
            // Every read below can throw: a key missing from the dictionary raises
            // KeyNotFoundException, and a bad position raises ArgumentOutOfRangeException. The
            // catch passes the exception to Manager.Catch_exception. Properties set before the
            // failure keep their new values, while the later ones and State keep the old ones.
            try
            {
                // The reads go through a new collection built from the event's list, so adding or
                // removing items in the event's list afterwards does not move the entries read
                // here.
                System.Collections.ObjectModel.ObservableCollection<GlobalVariables.ResponseInfoType> response_info_copy =
                    new System.Collections.ObjectModel.ObservableCollection<GlobalVariables.ResponseInfoType>(telemetry_response_event.Response_info);

                // Picks the telemetry message's entry in the response list.
                // telemetry_data_dictionary then maps a field name to its position in that entry's
                // api_parameters, so each read goes list, then entry, then parameter.
                int api_message_id = Manager.Get_api_message_id("Telemetry", GlobalVariables.DeviceType.Robot);
                System.Collections.Generic.Dictionary<string, int> telemetry_data_dictionary = telemetry_response_event.Telemetry_data_dictionary;

                // The branch follows Connected_robot_type rather than anything in the event. A
                // model with no case here changes nothing.
                switch (Connected_robot_type)
                {
                    case GlobalVariables.RobotType.RS:
                        Mow_left_direction = GlobalFunctions.Convert_robot_mow_direction_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_left_direction"]].parameter);
                        Mow_left_pwm = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_left_pwm"]].parameter.ToString();
                        Mow_left_current = GlobalFunctions.Convert_robot_current_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_left_current"]].parameter);
                        Mow_left_speed = GlobalFunctions.Convert_robot_speed_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_left_speed"]].parameter);
                        Mow_left_odometer = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_left_odometer_ticks"]].parameter.ToString();
                        // Any nonzero parameter counts as overcurrent: 0 gives false, while 1 or 5
                        // give true.
                        Mow_left_ovc = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_left_overcurrent"]].parameter == 0 ? false : true;

                        Mow_right_direction = GlobalFunctions.Convert_robot_mow_direction_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_right_direction"]].parameter);
                        Mow_right_pwm = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_right_pwm"]].parameter.ToString();
                        Mow_right_current = GlobalFunctions.Convert_robot_current_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_right_current"]].parameter);
                        Mow_right_speed = GlobalFunctions.Convert_robot_speed_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_right_speed"]].parameter);
                        Mow_right_odometer = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_right_odometer_ticks"]].parameter.ToString();
                        Mow_right_ovc = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_right_overcurrent"]].parameter == 0 ? false : true;

                        // Work when either motor's raw pwm parameter is above zero, otherwise
                        // Enable. The test reads the numbers again rather than the pwm strings.
                        // For example, left 0 and right 150 give Work.
                        if(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_left_pwm"]].parameter > 0 ||
                           response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_right_pwm"]].parameter > 0)
                            State = GuiVariables.ComponentState.Work;
                        else
                            State = GuiVariables.ComponentState.Enable;

                        // Overcurrent outranks the running state, so it is checked last. With left
                        // pwm 150 and right overcurrent 1, State becomes Work and then Error, and
                        // each assignment raises its own change notice.
                        if (Mow_left_ovc == true || Mow_right_ovc == true)
                            State = GuiVariables.ComponentState.Error;
                        break;

                    // RC's single motor is shown in the right column, so its keys without a side
                    // prefix fill the Mow_right_* properties.
                    case GlobalVariables.RobotType.RC:
                        Mow_right_direction = GlobalFunctions.Convert_robot_mow_direction_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_direction"]].parameter);
                        Mow_right_pwm = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_pwm"]].parameter.ToString();
                        Mow_right_current = GlobalFunctions.Convert_robot_current_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_current"]].parameter);
                        Mow_right_speed = GlobalFunctions.Convert_robot_speed_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_speed"]].parameter);
                        Mow_right_odometer = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_odometer_ticks"]].parameter.ToString();
                        Mow_right_ovc = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_overcurrent"]].parameter == 0 ? false : true;

                        if(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_pwm"]].parameter > 0)
                            State = GuiVariables.ComponentState.Work;
                        else
                            State = GuiVariables.ComponentState.Enable;

                        if (Mow_right_ovc == true)
                            State = GuiVariables.ComponentState.Error;
                        break;

                    // RX reads only pwm, current and overcurrent, and leaves direction, speed and
                    // odometer at their last values.
                    case GlobalVariables.RobotType.RX:
                        Mow_right_pwm = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_pwm"]].parameter.ToString();
                        Mow_right_current = GlobalFunctions.Convert_robot_current_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_current"]].parameter);
                        Mow_right_ovc = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_overcurrent"]].parameter == 0 ? false : true;

                        if (response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_pwm"]].parameter > 0)
                            State = GuiVariables.ComponentState.Work;
                        else
                            State = GuiVariables.ComponentState.Enable;

                        if (Mow_right_ovc == true)
                            State = GuiVariables.ComponentState.Error;
                        break;

                    // RK fills the right column's pwm, current and overcurrent here, then
                    // direction and measured rpm below, and uses the same Work, Enable and Error
                    // rule as RC and RX.
                    case GlobalVariables.RobotType.RK:
                        Mow_right_pwm = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_pwm"]].parameter.ToString();
                        Mow_right_current = GlobalFunctions.Convert_robot_current_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_current"]].parameter);
                        Mow_right_ovc = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_overcurrent"]].parameter == 0 ? false : true;

                        Mow_left_direction = GlobalFunctions.Convert_robot_mow_direction_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_right_direction"]].parameter);
                        Mow_right_direction = GlobalFunctions.Convert_robot_mow_direction_to_string(response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_right_direction"]].parameter);
                        // The rpm is shown as the raw parameter text, with no conversion function
                        // applied.
                        Mow_right_rpm = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_right_measured_rpm"]].parameter.ToString();

                        if (response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["mow_pwm"]].parameter > 0)
                            State = GuiVariables.ComponentState.Work;
                        else
                            State = GuiVariables.ComponentState.Enable;

                        if (Mow_right_ovc == true)
                            State = GuiVariables.ComponentState.Error;
                        break;

                    // Default case (never)
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Server.Manager.Catch_exception(ex, "Handle_telemetry_response_event");
            }
        }

        #endregion
        #region Inline Functions
        /// <summary>
        /// Compares the raw field rather than the property and flips the value: "Auto" becomes
        /// "40", "40" becomes "Auto", and a null field also becomes "Auto".
        /// </summary>
        private void Border_resize(object name)
        {
            if (mow_border_height == "Auto")
                Mow_border_height = "40";
            else
                Mow_border_height = "Auto";
        }

        /// <summary>
        /// Runs on every slider value change, so dragging the slider sends one power request per
        /// change, each carrying the slider's new value unchanged.
        /// </summary>
        private void Mow_motor_pwm_change(RoutedPropertyChangedEventArgs<double> pwm)
        {
            Manager.Robot_set_mow_pwm(pwm.NewValue);
        }

        /// <summary>
        /// Sends power 0 through the same call the slider uses; the slider's own position is not
        /// reset here.
        /// </summary>
        private void Stop_mow_motor()
        {
            Manager.Robot_set_mow_pwm(0);
        }

        #endregion
        #endregion
    }
}
