/*
 * Reacts to publisher events for the tab control. Thread events flag or clear the current
 * background worker and restore the mouse cursor. Robot change events call a layout routine for
 * each robot type. RX data events rebuild a newline-terminated history text from the protocol's
 * message list. Process_event_core dispatches by event type and ignores all others, and every read
 * and write of the history text takes lockObj.
 */
using System.Windows;
using Server;
using Server.Events;
using Server.Serial_Connection;

namespace ZALVEFEN
{
    public partial class TabControlViewModel : ViewModelBase
    {
        #region Properties
        string tmp_data_hist_message;
        public string Tmp_data_hist_message
        {
            get
            {
                // The lock covers one read or write at a time, not a sequence of them such as the
                // rebuild in Handle_data_hist_message.
                lock (lockObj)
                {
                    return tmp_data_hist_message;
                }
            }
            set
            {
                lock (lockObj)
                {
                    tmp_data_hist_message = value;
                    // Notification is raised while the lock is still held; a handler reading the
                    // property on the same thread re-enters it, which C# lock allows.
                    On_property_changed("Tmp_data_hist_message");
                }
            }
        }

        /// <summary>
        /// The running background job: ThreadAbort asks it to stop and ThreadClosing clears it.
        /// </summary>
        public class Thread_worker
        {
            /// <summary>
            /// Set to true only by the ThreadAbort handler. Nothing here resets it to false, so a
            /// worker object stays flagged once asked to stop.
            /// </summary>
            public bool Stop_request;
        }

        /// <summary>
        /// Null when no job is running; the ThreadClosing handler resets it.
        /// </summary>
        public Thread_worker Current_thread_worker { get; set; }
		#endregion

		#region Event Handlers

		private void Process_event_core(object sender, BaseEventArgs event_to_process)
		{
			if (event_to_process is ThreadEvent)
			{
				Handle_thread_event(event_to_process as ThreadEvent);
			}
			else if (event_to_process is ConnectedRobotChangeEvent)
			{
				Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
			}
            else if (event_to_process is RobotRX_DataAvailable)
			{
                Handle_data_hist_message(event_to_process as RobotRX_DataAvailable);
			}
		}

		private void Handle_thread_event(ThreadEvent thread_event)
		{
			// Other event types pass through without effect.
			switch (thread_event.Event_type)
			{
				case GlobalVariables.EventType.ThreadAbort:
					{
						// This only raises the flag; no thread is interrupted here.
						Current_thread_worker.Stop_request = true;
						break;
					}
				case GlobalVariables.EventType.ThreadClosing:
					{
						Current_thread_worker = null;

						// Clears any override cursor, so the normal pointer returns once the job
						// has closed.
						Default_mouse_cursor();
						break;
					}
			}
		}

		private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
		{
			// R1000, R1200 and YM801 share one general layout call and differ only in the button
			// call. Unlisted types do nothing.
			switch (selected_robot_change_event.Robot_type)
			{
				case GlobalVariables.RobotType.R1000:
					{
						R1000_and_R1200_and_YM801_visibilities();
						R1000_buttons_visibilities();
						break;
					}
				case GlobalVariables.RobotType.R1200:
					{
						R1000_and_R1200_and_YM801_visibilities();
						R1200_buttons_visibilities();
						break;
					}
				case GlobalVariables.RobotType.YM801:
					{
						R1000_and_R1200_and_YM801_visibilities();
						YM801_buttons_visibilities();
						break;
					}
				case GlobalVariables.RobotType.F15_E:
					{
						F15_E_visibilities();
						F15_E_buttons_visibilities();
						break;
					}
			}
		}

        private void Handle_data_hist_message(RobotRX_DataAvailable data_available)
        {
            // Clearing first rebuilds the whole history each time instead of appending only the
            // new data. Each += goes through the setter, so one notification fires per message.
            // For example, messages "a" and "b" give "a\nb\n".
            Tmp_data_hist_message = "";
            foreach (string str in Protocol.Instance.Data_hist_messages)
                Tmp_data_hist_message += str + "\n";
        }

        #endregion

        #region Layouts
        /// <summary>
        /// Called from the thread event handler, off the UI thread, when the job ends.
        /// </summary>
        private void Default_mouse_cursor()
        {
            // Invoke blocks until the UI thread has run the reset, because Mouse.OverrideCursor
            // must be set on the dispatcher thread.
            Application.Current.Dispatcher.Invoke(() => System.Windows.Input.Mouse.OverrideCursor = null);
        }

        /// <summary>
        /// These models' tab layouts: this view model has no visibility of its own for them (their
        /// panels are switched by SystemViewViewModel), so these change nothing.
        /// </summary>
        private void R1000_and_R1200_and_YM801_visibilities() { }
        private void R1000_buttons_visibilities() { }
        private void R1200_buttons_visibilities() { }
        private void YM801_buttons_visibilities() { }
        private void F15_E_visibilities() { }
        private void F15_E_buttons_visibilities() { }
        #endregion
    }
}
