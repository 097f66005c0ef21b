/*
 * Shows live drive telemetry for the connected robot, either as text values for the left and right
 * drives or as a chart of the left drive current over time. The constructor subscribes to the
 * shared publisher, and each incoming event goes through Process_event_core to either the
 * telemetry handler or the robot-change handler. The static Is_parameters_view flag is flipped by
 * Switch_view and decides, for each telemetry event, whether the text properties are updated or a
 * chart point is appended. Every property setter raises On_property_changed so bound WPF controls
 * refresh; most string setters skip this when given null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using LiveCharts.Wpf;
using LiveCharts;
using LiveCharts.Definitions.Series;

namespace ZALVEFEN
{
    /// <summary>
    /// A view model reached through the lazily created Instance singleton; the constructor is
    /// public, so further instances can exist, and they share the static fields below.
    /// </summary>
    public class DriveViewViewModel : ViewModelBase
    {

        /// <summary>
        /// Marked volatile so the unlocked null check in Instance sees a fully published object
        /// written by another thread.
        /// </summary>
        private static volatile DriveViewViewModel instance;
        private static readonly object lockObj = new object();

        private string drive_border_height;
        private Visibility parameters_view;
        private Visibility graph_view;

        /// <summary>
        /// Holds a single line series whose values are filled only while the graph view is active.
        /// </summary>
        public SeriesCollection drive_parameters;
        public List<string> labels;

        /// <summary>
        /// Static, so every instance shares one view mode; it is read on each telemetry event and
        /// toggled only by Switch_view.
        /// </summary>
        private static bool Is_parameters_view;

        private string drive_heading_direction;
        private string drive_distance;
        private string drive_left_direction;
        private string drive_left_pwm;
        private string drive_left_current;
        private string drive_left_speed;
        private string drive_left_odometer;
        private bool? drive_left_ovc;
        private string drive_right_direction;
        private string drive_right_pwm;
        private string drive_right_current;
        private string drive_right_speed;
        private string drive_right_odometer;
        private bool? drive_right_ovc;
        private GuiVariables.ComponentState drive_state;

        private string background_image_path;
        /// <summary>
        /// These background settings are static, so writing one through any instance changes what
        /// all instances report, while the notification goes only to the instance whose setter ran.
        /// </summary>
        private static AlignmentX grid_default_background_image_alignment_x;
        private static AlignmentY grid_default_background_image_alignment_y;
        private static Stretch grid_default_background_image_stretch;
        private static TileMode grid_default_background_tile_mode;
        private static double grid_default_background_opacity;

        /// <summary>
        /// Uses double-checked locking: the outer check avoids taking the lock once the instance
        /// exists, and the inner check stops two threads that both saw null from each constructing
        /// one.
        /// </summary>
        public static DriveViewViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new DriveViewViewModel();
                        }
                    }
                }

                return instance;
            }
        }

        public RelayCommand<object> Border_double_click_command { get; set; }
        public RelayCommand Switch_view_command { get; set; }

        /// <summary>
        /// Bound as a height, either "Auto" or a fixed number as text; a null field still reads as
        /// "Auto", so the binding never receives null.
        /// </summary>
        public string Drive_border_height
        {
            get
            {
                if (drive_border_height == null)
                    return "Auto";
                else
                    return drive_border_height;
            }
            set
            {
                drive_border_height = value;
                On_property_changed("Drive_border_height");
            }
        }

        public Visibility Parameters_view
        {
            get
            {
                return parameters_view;
            }
            set
            {
                parameters_view = value;
                On_property_changed("Parameters_view");
            }
        }

        public Visibility Graph_view
        {
            get
            {
                return graph_view;
            }
            set
            {
                graph_view = value;
                On_property_changed("Graph_view");
            }
        }

        public SeriesCollection Drive_parameters
        {
            get
            {
                return drive_parameters;
            }
            set
            {
                drive_parameters = value;
                On_property_changed("Drive_parameters");
            }
        }

        public List<string> Labels
        {
            get
            {
                return labels;
            }
            set
            {
                labels = value;
                On_property_changed("Labels");
            }
        }

        /// <summary>
        /// Like the other string properties here, a null value is stored but raises no
        /// notification, so the bound control keeps showing its previous text.
        /// </summary>
        public string Drive_heading_direction
        {
            get
            {
                return drive_heading_direction;
            }
            set
            {
                drive_heading_direction = value;
                if (value != null)
                {
                    On_property_changed("Drive_heading_direction");
                }
            }
        }

        public string Drive_distance
        {
            get
            {
                return drive_distance;
            }
            set
            {
                drive_distance = value;
                if (value != null)
                {
                    On_property_changed("Drive_distance");
                }
            }
        }

        public string Drive_left_direction
        {
            get
            {
                return drive_left_direction;
            }
            set
            {
                drive_left_direction = value;
                if (value != null)
                {
                    On_property_changed("Drive_left_direction");
                }
            }
        }

        public string Drive_left_pwm
        {
            get
            {
                return drive_left_pwm;
            }
            set
            {
                drive_left_pwm = value;
                if (value != null)
                {
                    On_property_changed("Drive_left_pwm");
                }
            }
        }

        public string Drive_left_current
        {
            get
            {
                return drive_left_current;
            }
            set
            {
                drive_left_current = value;
                if (value != null)
                {
                    On_property_changed("Drive_left_current");
                }
            }
        }

        public string Drive_left_speed
        {
            get
            {
                return drive_left_speed;
            }
            set
            {
                drive_left_speed = value;
                if (value != null)
                {
                    On_property_changed("Drive_left_speed");
                }
            }
        }

        public string Drive_left_odometer
        {
            get
            {
                return drive_left_odometer;
            }
            set
            {
                drive_left_odometer = value;
                if (value != null)
                {
                    On_property_changed("Drive_left_odometer");
                }
            }
        }

        /// <summary>
        /// Set from the telemetry handler as true when the overcurrent parameter is nonzero; unlike
        /// the string properties it notifies even for null.
        /// </summary>
        public bool? Drive_left_ovc
        {
            get
            {
                return drive_left_ovc;
            }
            set
            {
                drive_left_ovc = value;
                On_property_changed("Drive_left_ovc");
            }
        }

        public string Drive_right_direction
        {
            get
            {
                return drive_right_direction;
            }
            set
            {
                drive_right_direction = value;
                if (value != null)
                {
                    On_property_changed("Drive_right_direction");
                }
            }
        }

        public string Drive_right_pwm
        {
            get
            {
                return drive_right_pwm;
            }
            set
            {
                drive_right_pwm = value;
                if (value != null)
                {
                    On_property_changed("Drive_right_pwm");
                }
            }
        }

        public string Drive_right_current
        {
            get
            {
                return drive_right_current;
            }
            set
            {
                drive_right_current = value;
                if (value != null)
                {
                    On_property_changed("Drive_right_current");
                }
            }
        }

        public string Drive_right_speed
        {
            get
            {
                return drive_right_speed;
            }
            set
            {
                drive_right_speed = value;
                if (value != null)
                {
                    On_property_changed("Drive_right_speed");
                }
            }
        }

        public string Drive_right_odometer
        {
            get
            {
                return drive_right_odometer;
            }
            set
            {
                drive_right_odometer = value;
                if (value != null)
                {
                    On_property_changed("Drive_right_odometer");
                }
            }
        }

        public bool? Drive_right_ovc
        {
            get
            {
                return drive_right_ovc;
            }
            set
            {
                drive_right_ovc = value;
                On_property_changed("Drive_right_ovc");
            }
        }

        /// <summary>
        /// Written by the telemetry handler as Work, Enable or Error, and set to Disable by the
        /// constructor until the first telemetry event arrives.
        /// </summary>
        public GuiVariables.ComponentState State
        {
            get
            {
                return drive_state;
            }
            set
            {
                drive_state = value;
                On_property_changed("State");
            }
        }

        public string Background_image_path
        {
            get
            {
                return background_image_path;
            }
            set
            {
                background_image_path = value;
                if (value != null)
                {
                    On_property_changed("Background_image_path");
                }
            }
        }

        public AlignmentX Grid_default_background_image_alignment_x
        {
            get
            {
                return grid_default_background_image_alignment_x;
            }
            set
            {
                grid_default_background_image_alignment_x = value;
                On_property_changed("Grid_default_background_image_alignment_x");
            }
        }

        public AlignmentY Grid_default_background_image_alignment_y
        {
            get
            {
                return grid_default_background_image_alignment_y;
            }
            set
            {
                grid_default_background_image_alignment_y = value;
                On_property_changed("Grid_default_background_image_alignment_y");
            }
        }

        public Stretch Grid_default_background_image_stretch
        {
            get
            {
                return grid_default_background_image_stretch;
            }
            set
            {
                grid_default_background_image_stretch = value;
                On_property_changed("Grid_default_background_image_stretch");
            }
        }

        public TileMode Grid_default_background_image_tile_mode
        {
            get
            {
                return grid_default_background_tile_mode;
            }
            set
            {
                grid_default_background_tile_mode = value;
                On_property_changed("Grid_default_background_image_tile_mode");
            }
        }

        public double Grid_default_background_image_opacity
        {
            get
            {
                return grid_default_background_opacity;
            }
            set
            {
                grid_default_background_opacity = value;
                On_property_changed("Grid_default_background_image_opacity");
            }
        }

        /// <summary>
        /// Subscribes to the publisher first, then sets defaults; the background starts as the RS
        /// image until a robot-change event picks another.
        /// </summary>
        public DriveViewViewModel()
        {
            // The subscription is never removed, so the publisher keeps this instance alive and
            // keeps calling it for as long as the publisher lives.
            Publisher.Instance.Raise_custom_event += Process_event_core;
            State = GuiVariables.ComponentState.Disable;

            Border_double_click_command = new RelayCommand<object>(Border_resize);
            Switch_view_command = new RelayCommand(Switch_view);

            Background_image_path = "/SystemView Background/RS Drive.png";
            Grid_default_background_image_alignment_x = AlignmentX.Right;
            Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            Grid_default_background_image_stretch = Stretch.None;
            Grid_default_background_image_tile_mode = TileMode.Tile;
            // Opacity 0 makes the background image fully transparent until a binding or caller
            // raises it.
            Grid_default_background_image_opacity = 0;

            // The chart starts with one empty line series; the graph branch of the telemetry
            // handler appends to index 0, so this series must exist before any telemetry arrives.
            Drive_parameters = new SeriesCollection
            {
                new LineSeries
                {
                    Values = new ChartValues<long> (),
                }
            };
            
            Labels = new List<string>();
            
            // Starts in parameters view, and the two visibility values are kept opposite so only
            // one panel shows at a time.
            Is_parameters_view = true;
            Parameters_view = Visibility.Visible;
            Graph_view = Visibility.Collapsed;

            Drive_border_height = "Auto";
        }

        /// <summary>
        /// Dispatches by event type; any other event type is ignored.
        /// </summary>
        private void Process_event_core(Object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is TelemetryResponseEvent)
            {
                Handle_telemetry_response_event((TelemetryResponseEvent)event_to_process);
            }
            else if (event_to_process is ConnectedRobotChangeEvent)
            {
                Handle_selected_robot_change_event((ConnectedRobotChangeEvent)event_to_process);
            }
        }

        /// <summary>
        /// Chooses the background image for the robot type; all four known types align right, and
        /// any other type leaves the current image and alignment unchanged.
        /// </summary>
        private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
        {
            switch (selected_robot_change_event.Robot_type)
            {
                case GlobalVariables.RobotType.RS:
                    Grid_default_background_image_alignment_x = AlignmentX.Right;
                    Background_image_path = "/SystemView Background/RS Drive.png";
                    break;

                case GlobalVariables.RobotType.RC:
                    Grid_default_background_image_alignment_x = AlignmentX.Right;
                    Background_image_path = "/SystemView Background/RC Drive.png";
                    break;

                case GlobalVariables.RobotType.RX:
                    Grid_default_background_image_alignment_x = AlignmentX.Right;
                    Background_image_path = "/SystemView Background/RX Drive.png";
                    break;

                case GlobalVariables.RobotType.RK:
                    Grid_default_background_image_alignment_x = AlignmentX.Right;
                    Background_image_path = "/SystemView Background/RK Drive.png";
                    break;
            }
        }

        /// <summary>
        /// Every telemetry field is read from one response entry, selected by the robot's
        /// "Telemetry" message id, and one parameter slot, selected by the name lookup; a missing
        /// name, a bad index or a failed conversion throws, and the catch passes the exception to
        /// Manager so no property after the failing one is updated for that event.
        /// </summary>
        public void Handle_telemetry_response_event(TelemetryResponseEvent telemetry_response_event)
        {
            try
            {
                // Copies the event's response list into a new collection, so indexing below works
                // on that copy.
                ObservableCollection<GlobalVariables.ResponseInfoType> response_info = new ObservableCollection<GlobalVariables.ResponseInfoType>(telemetry_response_event.Response_info);
                // The returned id is used directly as an index into response_info, so it must be a
                // valid position in that list.
                int telemetry_response_info_id = Manager.Get_api_message_id("Telemetry", GlobalVariables.DeviceType.Robot);
                // Maps telemetry field names to parameter positions; the dictionary indexer throws
                // KeyNotFoundException for a name it lacks.
                Dictionary<string, int> telemetry_data_dictionary = telemetry_response_event.Telemetry_data_dictionary;

                // Only one of the two branches runs per event, so text values freeze while the
                // graph shows and the chart gets no points while the text shows.
                if (Is_parameters_view)
                {
                    Drive_heading_direction = GlobalFunctions.Convert_robot_angle_to_string(response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["robot_heading_direction"]].parameter);
                    Drive_distance = GlobalFunctions.Convert_robot_distance_to_string(response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["robot_drive_distance"]].parameter);
                    Drive_left_direction = GlobalFunctions.Convert_robot_drive_direction_to_string(response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_left_direction"]].parameter);
                    Drive_left_pwm = GlobalFunctions.Convert_robot_pwm_to_string(response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_left_pwm"]].parameter);
                    Drive_left_current = GlobalFunctions.Convert_robot_current_to_string(response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_left_current"]].parameter);
                    Drive_left_speed = response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_left_speed"]].parameter.ToString();
                    Drive_left_odometer = response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_left_odometer_ticks"]].parameter.ToString();
                    // Any nonzero raw value counts as overcurrent, for example 0 gives false and 1
                    // or 255 gives true.
                    Drive_left_ovc = response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_left_overcurrent"]].parameter != 0;
                    Drive_right_direction = GlobalFunctions.Convert_robot_drive_direction_to_string(response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_right_direction"]].parameter);
                    Drive_right_pwm = GlobalFunctions.Convert_robot_pwm_to_string(response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_right_pwm"]].parameter);
                    Drive_right_current = GlobalFunctions.Convert_robot_current_to_string(response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_right_current"]].parameter);
                    Drive_right_speed = response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_right_speed"]].parameter.ToString();
                    Drive_right_odometer = response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_right_odometer_ticks"]].parameter.ToString();
                    Drive_right_ovc = response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_right_overcurrent"]].parameter != 0;

                    // Work when either drive's raw PWM is above zero, otherwise Enable; a zero or
                    // negative PWM on both sides gives Enable.
                    if (response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_left_pwm"]].parameter > 0 || response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_right_pwm"]].parameter > 0)
                        State = GuiVariables.ComponentState.Work;
                    else
                        State = GuiVariables.ComponentState.Enable;

                    // Overcurrent overrides the state chosen above: with left PWM 0, right PWM 5
                    // and right overcurrent 1, State is first set to Work and then to Error,
                    // raising two notifications. Both values were just assigned from comparisons,
                    // so the casts never meet null here.
                    if ((bool)Drive_left_ovc || (bool)Drive_right_ovc)
                        State = GuiVariables.ComponentState.Error;
                }
                else // graph view
                {
                    // Appends the raw left-drive current, not the formatted string, as one chart
                    // point; nothing removes points, so the series grows with each event received
                    // in graph view.
                    Drive_parameters[0].Values.Add(response_info[telemetry_response_info_id].api_parameters[telemetry_data_dictionary["drive_left_current"]].parameter);
                    // One label is added per point so labels and values stay paired by index; the
                    // format gives 24-hour time with hundredths, for example 14:03:07:42.
                    Labels.Add(DateTime.Now.ToString("HH:mm:ss:ff"));
                }
            }
            catch (Exception exception)
            {
                // Swallows the exception after reporting it, so one malformed telemetry message
                // does not stop later events from being handled.
                Manager.Catch_exception(exception, "Handle_telemetry_response_event");
            }
        }
        
        /// <summary>
        /// Toggles the bordered area between automatic height and a fixed 40; the command argument
        /// is not used.
        /// </summary>
        private void Border_resize(object name)
        {
            // Compares the backing field rather than the property, so a null field goes to the
            // else branch and becomes "Auto".
            if (drive_border_height == "Auto")
                Drive_border_height = "40";
            else
                Drive_border_height = "Auto";
        }

        /// <summary>
        /// Flips the shared view flag and sets both visibilities together so exactly one panel is
        /// visible.
        /// </summary>
        private void Switch_view()
        {
            // Because the flag is static, switching here also changes which branch the telemetry
            // handler takes for every instance.
            Is_parameters_view = !Is_parameters_view;
            if (Is_parameters_view)
            {
                Parameters_view = Visibility.Visible;
                Graph_view = Visibility.Collapsed;
            }
            else
            {
                Parameters_view = Visibility.Collapsed;
                Graph_view = Visibility.Visible;
            }
        }
    }
}
