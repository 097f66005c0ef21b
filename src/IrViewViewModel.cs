/*
 * View-model for the IR sensor panel, exposing bindable properties whose setters raise
 * property-changed notifications. The constructor subscribes Process_event_core to the publisher's
 * custom events and sets default background, state, border and image values. Telemetry responses
 * are forwarded to Handle_telemetry_response_event, which, for a Robosapien robot, reads the front
 * and rear IR parameters and updates the detection flags and State. A double-click command toggles
 * the border height between "Auto" and "40". The state and grid background backing fields are
 * static, so every instance shares them, while the other fields belong to each instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using static Server.GlobalVariables;
using static ZALVEFEN.GuiVariables;
using System.Windows.Media;

namespace ZALVEFEN
{
    /// <summary>
    /// IR View ViewModel
    /// </summary>
    public class IrViewViewModel : ViewModelBase
    {
        /// <summary>
        /// Static thread-safe multithread instance of the class.
        /// </summary>
        private static volatile IrViewViewModel instance;
        private static readonly object lockObj = new object();
        /// <summary>
        /// Double-checked creation: the unlocked null test skips the lock once an instance exists,
        /// and the second test inside the lock stops two threads that both saw null from each
        /// creating one.
        /// </summary>
        public static IrViewViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new IrViewViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Box and objects height property.
        /// </summary>
        private string ir_border_height;
        /// <summary>
        /// Border double click command.
        /// </summary>
        public RelayCommand<object> Border_double_click_command { get; set; }
        /// <summary>
        /// Border height property.
        /// </summary>
        public string Ir_border_height
        {
            // A null field reads as "Auto", so bindings always get a height string; Border_resize
            // tests the raw field, not this getter.
            get { if (ir_border_height == null) return "Auto"; else return ir_border_height; }
            set
            {
                ir_border_height = value;
                On_property_changed("Ir_border_height");
            }
        }

        /// <summary>
        /// IR image path property.
        /// </summary>
        private string ir_image_path;
        /// <summary>
        /// IR image path
        /// </summary>
        public string Ir_image_path
        {
            get
            {
                return ir_image_path;
            }
            set
            {
                ir_image_path = value;
                On_property_changed("Ir_image_path");
            }
        }

        /// <summary>
        /// Component state property.
        /// </summary>
        private static ComponentState state;
        /// <summary>
        /// The backing field is static, so assigning State on any instance changes the value every
        /// instance reports, though only this instance raises the notification.
        /// </summary>
        public ComponentState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                On_property_changed("State");
            }
        }

        private bool ir_detect_front;
        /// <summary>
        /// True when the front IR parameter in the latest Robosapien telemetry is nonzero.
        /// </summary>
        public bool Ir_detect_front
        {
            get
            {
                return ir_detect_front;
            }
            set
            {
                ir_detect_front = value;
                On_property_changed("Ir_detect_front");
            }
        }

        private bool ir_detect_rear;
        /// <summary>
        /// True when the rear IR parameter in the latest Robosapien telemetry is nonzero.
        /// </summary>
        public bool Ir_detect_rear
        {
            get
            {
                return ir_detect_rear;
            }
            set
            {
                ir_detect_rear = value;
                On_property_changed("Ir_detect_rear");
            }
        }

        #region ---- Grid Background properties ----
        private string background_image_path;
        public string Background_image_path
        {
            get
            {
                return background_image_path;
            }
            set
            {
                background_image_path = value;
                // Assigning null still clears the field but raises no notification, so bindings
                // keep showing the previous path.
                if (value != null) On_property_changed("Background_image_path");
            }
        }

        private static AlignmentX grid_default_background_image_alignment_x;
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

        private static AlignmentY grid_default_background_image_alignment_y;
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

        private static Stretch grid_default_background_image_stretch;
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

        private static TileMode grid_default_background_tile_mode;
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

        private static double grid_default_background_opacity;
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

        #endregion ---- Grid Background properties ----

        #region ---- Grid Components Main Window constructor and default values setting ----
        public IrViewViewModel()
        {
            // Subscribing here routes every custom event the publisher raises afterwards into
            // Process_event_core.
            Publisher.Instance.Raise_custom_event += Process_event_core;

            // The false argument is MvvmLight's keepTargetAlive flag, so the command does not keep
            // a strong reference to the target of Border_resize.
            Border_double_click_command = new RelayCommand<object>(Border_resize, false);

            Background_image_path = "/SystemView Background/RS IR.png";
            Grid_default_background_image_alignment_x = AlignmentX.Center;
            Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            Grid_default_background_image_stretch = Stretch.None;
            Grid_default_background_image_tile_mode = TileMode.Tile;
            // With opacity 0, anything bound to this value draws the background image fully
            // transparent, even though a path is set.
            Grid_default_background_image_opacity = 0;

            // Starts disabled; only a Robosapien telemetry response moves it to Work or Enable.
            State = ComponentState.Disable;
            Ir_border_height = "Auto";
            Ir_image_path = "/Icons/RS IR.gif";
        }
        #endregion ---- Grid Components Main Window constructor and default values setting ----

        /// <summary>
        /// Processes event to the right handler according to the event type.
        /// </summary>
        /// <param name="sender">Event generator.</param>
        /// <param name="event_to_process">The event that is processed.</param>
        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            // Checking the event type.
            // Found a match.
            if (event_to_process is TelemetryResponseEvent)
            // Calling the right event handler method.
            {
                // Events of any other type are ignored; the as cast cannot yield null here because
                // the is test has just passed.
                Handle_telemetry_response_event(event_to_process as TelemetryResponseEvent);
            }
        }

        /// <summary>
        /// Handles the telemetry response event.
        /// </summary>
        /// <param name="telemetry_response_event"></param>
        public void Handle_telemetry_response_event(TelemetryResponseEvent telemetry_response_event)
        {
            // A missing dictionary key or an out-of-range index throws inside this block and is
            // reported by Manager.Catch_exception. Flags already assigned before the throw keep
            // their new values, and later ones keep their old values.
            try
            {
                // Temporary variables.
                ObservableCollection<ResponseInfoType> response_info = 
                    new ObservableCollection<ResponseInfoType>(telemetry_response_event.Response_info);
                // The message id is used directly as an index into response_info, so the response
                // list must be ordered so that each message id equals its position.
                int telemetry_response_id = Manager.Get_api_message_id("Telemetry", DeviceType.Robot);
                // Maps telemetry parameter names to positions in api_parameters; the two IR
                // lookups below depend on the names "ds_ir_detect_front" and "ds_ir_detect_rear"
                // being present.
                Dictionary<string, int> telemetry_data_dictionary = telemetry_response_event.Telemetry_data_dictionary;

                // Checking what is the connected robot type.
                switch (Connected_robot_type)
                {
                    // If is a Robosapien Robot:
                    case RobotType.Robosapien:

                        // IR Front sensor value.
                        Ir_detect_front = response_info[telemetry_response_id].api_parameters[telemetry_data_dictionary["ds_ir_detect_front"]].parameter != 0;

                        // IR Rear sensor value.
                        Ir_detect_rear = response_info[telemetry_response_id].api_parameters[telemetry_data_dictionary["ds_ir_detect_rear"]].parameter != 0;

                        // Only the Robosapien case is handled; for any other robot type nothing
                        // changes. State tests for exactly 1 while the flags test for nonzero. For
                        // example, front = 1 and rear = 0 gives Work, and front = 0 and rear = 0
                        // gives Enable. With front = 2 and rear = 0, Ir_detect_front is true but
                        // State is Enable.
                        if (response_info[telemetry_response_id].api_parameters[telemetry_data_dictionary["ds_ir_detect_front"]].parameter == 1 ||
                            response_info[telemetry_response_id].api_parameters[telemetry_data_dictionary["ds_ir_detect_rear"]].parameter == 1)
                            State = ComponentState.Work;
                        else
                            State = ComponentState.Enable;
                        break;
                }
            }
            catch (Exception ex)
            {
                // The exception is passed on with the method name and the code 301 and is not
                // rethrown, so a bad telemetry message never reaches the publisher.
                Manager.Catch_exception(ex, "Handle_telemetry_response_event", 301);
            }
        }

        /// <summary>
        /// Box double click event.
        /// </summary>
        /// <param name="name"></param>
        private void Border_resize(object name)
        {
            // The constructor sets "Auto", so the first double-click gives "40" and the second
            // gives "Auto" again. Any other field value, including null, is reset to "Auto".
            if (ir_border_height == "Auto")
                Ir_border_height = "40";
            else
                Ir_border_height = "Auto";
        }
    }
}
