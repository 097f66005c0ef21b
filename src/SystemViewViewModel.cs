/*
 * Holds per-panel visibility flags and a lift row index for the system view, and resets them
 * whenever the publisher reports a different connected robot type. A single lazily created
 * instance subscribes to Publisher.Instance in its constructor, so the first read of Instance is
 * what starts listening. Each robot change event then flows through Process_event_core into a
 * switch that writes all seven visibility properties. Every setter raises a change notification,
 * so bound views update. The constructor's starting values match the R1000 layout.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Server;
using Server.Events;

namespace ZALVEFEN
{
	public class SystemViewViewModel : ViewModelBase
	{
		#region Singelton
		/// <summary>
		/// Guards creation only; once the instance exists, reads of Instance take no lock.
		/// </summary>
		private static readonly object lockObj = new object();
		/// <summary>
		/// Volatile, so a thread passing the unlocked null check sees a fully published reference.
		/// </summary>
		private static volatile SystemViewViewModel instance;
		public static SystemViewViewModel Instance
		{
			get
			{
                // The first check skips the lock after the instance has been created.
                if (instance == null)
				{
					lock (lockObj)
					{
                        // The second check, inside the lock, stops two threads that both saw null
                        // from building two instances, which would attach the handler to the
                        // publisher twice.
                        if (instance == null)
						{
                            instance = new SystemViewViewModel();
						}
					}
				}
                return instance;
			}
		}
		#endregion

		#region Constructors
		private SystemViewViewModel()
		{
			// The handler is attached exactly once, because this private constructor runs only
			// through Instance.
			Publisher.Instance.Raise_custom_event += Process_event_core;

            // These values match the R1000 case below, so the view shows that layout before any
            // robot change event arrives.
            BumperViewVisibility = Visibility.Visible;
            HandleViewVisibility = Visibility.Visible;
            IrViewVisibility = Visibility.Visible;
            FrontWheelViewVisibility = Visibility.Visible;
            SystemSwitchViewVisibility = Visibility.Visible;
            RainSensorViewVisibility = Visibility.Visible;
            Lift_View_Visibility = Visibility.Collapsed;
            // The index is 0 here and for YM801; only F15_E sets it to 1.
            Lift_row_number = 0;
		}
        #endregion

        #region Properties
        private Visibility handleViewVisibility;
        /// <summary>
        /// Each setter in this region stores the value and notifies by name even when the value is
        /// unchanged; the string must match the property name exactly for bindings to refresh.
        /// </summary>
        public Visibility HandleViewVisibility
        {
            get { return handleViewVisibility; }
            set
            {
                handleViewVisibility = value;
                On_property_changed("HandleViewVisibility");
            }
        }

        private Visibility bumperViewVisibility;
        public Visibility BumperViewVisibility
        {
            get { return bumperViewVisibility; }
            set
            {
                bumperViewVisibility = value;
                On_property_changed("BumperViewVisibility");
            }
        }

        private Visibility irViewVisibility;
        public Visibility IrViewVisibility
        {
            get { return irViewVisibility; }
            set
            {
                irViewVisibility = value;
                On_property_changed("IrViewVisibility");
            }
        }

        private Visibility frontWheelViewVisibility;
        public Visibility FrontWheelViewVisibility
        {
            get { return frontWheelViewVisibility; }
            set
            {
                frontWheelViewVisibility = value;
                On_property_changed("FrontWheelViewVisibility");
            }
        }

        private Visibility systemSwitchViewVisibility;
        public Visibility SystemSwitchViewVisibility
        {
            get { return systemSwitchViewVisibility; }
            set
            {
                systemSwitchViewVisibility = value;
                On_property_changed("SystemSwitchViewVisibility");
            }
        }

        private Visibility rainSensorViewVisibility;
        public Visibility RainSensorViewVisibility
        {
            get { return rainSensorViewVisibility; }
            set
            {
                rainSensorViewVisibility = value;
                On_property_changed("RainSensorViewVisibility");
            }
        }

        private Visibility lift_View_Visibility;
        public Visibility Lift_View_Visibility
        {
            get { return lift_View_Visibility; }
            set
            {
                lift_View_Visibility = value;
                On_property_changed("Lift_View_Visibility");
            }
        }

        private int lift_row_number;
        /// <summary>
        /// This class sets it only to 0 or 1. R1000 and R1200 events leave it unchanged, since they
        /// collapse the lift view.
        /// </summary>
        public int Lift_row_number
        {
            get { return lift_row_number; }
            set
            {
                lift_row_number = value;
                On_property_changed("Lift_row_number");
            }
        }
		#endregion

		#region Core
		private void Process_event_core(object sender, BaseEventArgs event_to_process)
		{
			// Events of any other type are ignored.
			if (event_to_process is ConnectedRobotChangeEvent)
			{
				Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
			}
		}

		private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
		{
			// A robot type with no case here changes nothing, so the previous layout stays.
			switch (selected_robot_change_event.Robot_type)
			{
				// R1000 shows every panel except the lift view.
				case GlobalVariables.RobotType.R1000:
					{
                        BumperViewVisibility = Visibility.Visible;
                        HandleViewVisibility = Visibility.Visible;
                        IrViewVisibility = Visibility.Visible;
                        FrontWheelViewVisibility = Visibility.Visible;
						SystemSwitchViewVisibility = Visibility.Visible;
						RainSensorViewVisibility = Visibility.Visible;
                        Lift_View_Visibility = Visibility.Collapsed;
						break;
					}
				// R1200 hides bumper, handle and IR, but keeps front wheel, system switch and rain
				// sensor visible.
				case GlobalVariables.RobotType.R1200:
					{
						BumperViewVisibility = Visibility.Collapsed;
                        HandleViewVisibility = Visibility.Collapsed;
                        IrViewVisibility = Visibility.Collapsed;
                        FrontWheelViewVisibility = Visibility.Visible;
						SystemSwitchViewVisibility = Visibility.Visible;
						RainSensorViewVisibility = Visibility.Visible;
                        Lift_View_Visibility = Visibility.Collapsed;
						break;
					}
				// YM801 collapses everything except the lift view, which it places at index 0.
				case GlobalVariables.RobotType.YM801:
					{
						BumperViewVisibility = Visibility.Collapsed;
                        HandleViewVisibility = Visibility.Collapsed;
                        IrViewVisibility = Visibility.Collapsed;
                        FrontWheelViewVisibility = Visibility.Collapsed;
						SystemSwitchViewVisibility = Visibility.Collapsed;
						RainSensorViewVisibility = Visibility.Collapsed;
                        Lift_View_Visibility = Visibility.Visible;
                        Lift_row_number = 0;
						break;
					}
				// F15_E combines the lift view, at index 1, with the bumper, front wheel and
				// system switch panels.
				case GlobalVariables.RobotType.F15_E:
					{
						BumperViewVisibility = Visibility.Visible;
                        HandleViewVisibility = Visibility.Collapsed;
                        IrViewVisibility = Visibility.Collapsed;
                        FrontWheelViewVisibility = Visibility.Visible;
						SystemSwitchViewVisibility = Visibility.Visible;
						RainSensorViewVisibility = Visibility.Collapsed;
                        Lift_View_Visibility = Visibility.Visible;
                        Lift_row_number = 1;
						break;
					}
			}
		}
        #endregion
	}
}
