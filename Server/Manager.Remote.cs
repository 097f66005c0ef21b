/*
 * The feedback mail and the remote-access link, both with servers the settings name.
 * Feedback goes by SMTP (Smtp_host, Smtp_port) from Feedback_sender to Feedback_email, the program's log
 * files attached when asked. A remote-access session is plain HTTP to Remote_access_server:
 *   open?serial=S&station=T -> the session id; close?session=ID;
 *   request?session=ID&type=N -> the next request of the remote side ("get_settings"), or nothing;
 *   telemetry?session=ID and settings?session=ID take name=value lines.
 * While a session is open a worker polls for requests every http_pull_data_interval ms and pushes the
 * latest telemetry (which comes at the Robot_enable_telemetry interval) with the robot's type (lost at
 * the Robot_check_connection interval). get_configuration_waiting_time ms after connecting, and on each
 * "get_settings", it reads the robot's EEPROM through Robot_enable_get_settings, reporting each
 * parameter as RemoteAccessEvent progress, and sends the values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Server.Events;

namespace Server
{
    public static partial class Manager
    {
        #region Variables
        private static readonly object remote_lock = new object();
        /// <summary>Set when the open session ends; each session has its own, so an ending worker never waits for a lock.</summary>
        private static ManualResetEvent remote_stop;
        /// <summary>The parameters read for the remote side, kept only on the session's worker while it reads them.</summary>
        [ThreadStatic] private static List<string> remote_settings;
        [ThreadStatic] private static bool remote_settings_returned;
        private static string remote_session_id, remote_serial_number, remote_station_name;
        private static volatile string remote_telemetry;
        private static int http_server_type = 2, get_configuration_waiting_time = 150, http_pull_data_interval = 100;
        #endregion

        #region Feedback
        /// <summary>
        /// Mails the feedback form to the support address. The screen's process dialog closes only
        /// on SendFeedbackResponseEvent, so it is raised on every path.
        /// </summary>
        public static void Send_Feedback(string subject, string html_message, bool send_logs, string feedback_type)
        {
            SendFeedbackResponseEvent response = new SendFeedbackResponseEvent { Message = "Feedback sent, thank you." };
            try
            {
                using (MailMessage mail = new MailMessage(Get_setting("Feedback_sender"), Get_setting("Feedback_email"), subject, html_message) { IsBodyHtml = true })
                using (SmtpClient smtp = new SmtpClient(Get_setting("Smtp_host"), int.Parse(Get_setting("Smtp_port"))))
                {
                    mail.Headers.Add("X-Feedback-Type", feedback_type);
                    if (send_logs)
                    {
                        foreach (string log in Directory.GetFiles(Data_folder, "ADMT_Gui*.log"))
                        {
                            // The log may be open for writing: copy it while sharing it.
                            MemoryStream copy = new MemoryStream();
                            using (FileStream file = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                file.CopyTo(copy);
                            }
                            copy.Position = 0;
                            mail.Attachments.Add(new Attachment(copy, Path.GetFileName(log)));
                        }
                    }
                    smtp.Send(mail);
                }
                response.Success = true;
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Send_Feedback");
                response.Message = ex.Message;
            }
            Publisher.Instance.Publish_event(response);
        }

        /// <summary>Checks only the form of an address (name@domain.tld): whether it exists shows when mail bounces.</summary>
        public static bool Validate_Email_address(string email)
        {
            return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
        #endregion

        #region Remote access
        /// <summary>
        /// http_server_type goes to the server with each poll; get_configuration_waiting_time (ms) lets the
        /// screen open its waiting dialog before the settings' progress comes.
        /// </summary>
        public static void Set_incoming_timer_interval(int http_server_type, int get_configuration_waiting_time, int http_pull_data_interval)
        {
            Manager.http_server_type = http_server_type;
            Manager.get_configuration_waiting_time = get_configuration_waiting_time;
            Manager.http_pull_data_interval = http_pull_data_interval;
        }

        /// <summary>
        /// Opens a session (closing one still open) or closes it. Either way it ends in a
        /// RemoteAccessEvent: the session id and connected, or not connected with the reason.
        /// </summary>
        public static void Remote_access(bool start, string robot_serial_number, string station_name)
        {
            lock (remote_lock)
            {
                Remote_access_close(null);
                if (!start)
                {
                    return;
                }
                try
                {
                    remote_session_id = Remote_request("open?serial=" + Uri.EscapeDataString(robot_serial_number ?? "") + "&station=" + Uri.EscapeDataString(station_name ?? ""));
                }
                catch (Exception ex)
                {
                    Catch_exception(ex, "Remote_access");
                    Publisher.Instance.Publish_event(new RemoteAccessEvent { Robot_serial_number = robot_serial_number, Station_name = station_name, User_message = ex.Message });
                    return;
                }
                remote_serial_number = robot_serial_number;
                remote_station_name = station_name;
                remote_telemetry = null;
                remote_stop = new ManualResetEvent(false);
                Publisher.Instance.Raise_custom_event += Remote_event_handler;
                string session_id = remote_session_id;
                ManualResetEvent stop = remote_stop;
                new Thread(() => Remote_session(session_id, stop)) { IsBackground = true, Name = "Remote access" }.Start();
                Publisher.Instance.Publish_event(new RemoteAccessEvent { Robot_serial_number = robot_serial_number, Station_name = station_name, Session_id = remote_session_id, Is_connected = true });
            }
        }

        /// <summary>Ends the open session, if any, and says so; the reason is null when the user asked.</summary>
        private static void Remote_access_close(string reason)
        {
            string session_id = remote_session_id;
            if (session_id == null)
            {
                return;
            }
            remote_session_id = null;
            remote_stop.Set();
            Publisher.Instance.Raise_custom_event -= Remote_event_handler;
            try
            {
                Remote_request("close?session=" + session_id, "");
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Remote_access_close");
            }
            Publisher.Instance.Publish_event(new RemoteAccessEvent { Robot_serial_number = remote_serial_number, Station_name = remote_station_name, User_message = reason });
        }

        /// <summary>The session's worker: the robot's settings first (the screen waits for them), then polls.</summary>
        private static void Remote_session(string session_id, ManualResetEvent stop)
        {
            try
            {
                if (!stop.WaitOne(get_configuration_waiting_time))
                {
                    Remote_send_settings(session_id);
                }
                while (!stop.WaitOne(http_pull_data_interval))
                {
                    string telemetry = remote_telemetry;
                    if (telemetry != null)
                    {
                        remote_telemetry = null;
                        Remote_request("telemetry?session=" + session_id, "Robot_type=" + Connected_robot_type + "\n" + telemetry);
                    }
                    if (Remote_request("request?session=" + session_id + "&type=" + http_server_type) == "get_settings")
                    {
                        Remote_send_settings(session_id);
                    }
                }
            }
            catch (Exception ex)
            {
                if (stop.WaitOne(0))
                {
                    return;   // ended meanwhile: the server no longer knows the session
                }
                Catch_exception(ex, "Remote_session");
                lock (remote_lock)
                {
                    if (remote_session_id == session_id)
                    {
                        Remote_access_close(ex.Message);
                    }
                }
            }
        }

        /// <summary>Reads the robot's EEPROM parameters and sends them as name=value lines.</summary>
        private static void Remote_send_settings(string session_id)
        {
            remote_settings = new List<string>();
            Robot_enable_get_settings();   // raises its events on this thread, to Remote_event_handler
            string settings = string.Join("\n", remote_settings);
            remote_settings = null;
            if (remote_settings_returned)
            {
                Remote_request("settings?session=" + session_id, settings);
            }
        }

        /// <summary>
        /// Telemetry comes on the robot link's thread, so it is only kept for the worker to send;
        /// the settings' events come on the worker's own thread while it reads them.
        /// </summary>
        private static void Remote_event_handler(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is TelemetryResponseEvent telemetry)
            {
                remote_telemetry = string.Join("\n", telemetry.Telemetry_data_dictionary.Select(value => value.Key + "=" + Get_robot_telemetry_by_index(value.Value)));
            }
            else if (event_to_process is ConnectedRobotChangeEvent)
            {
                remote_telemetry = remote_telemetry ?? "";
            }
            else if (remote_settings != null && event_to_process is EepromParameterResponseEvent param)
            {
                remote_settings.Add(param.Param_name + "=" + param.Param_value);
                Publisher.Instance.Publish_event(new RemoteAccessEvent { Is_update_setting_process = true, Recived_eeprom_index = remote_settings.Count,
                                                                         Eeprom_count = Get_robot_eeprom_param_names().Count, User_message = param.Param_name });
            }
            else if (remote_settings != null && event_to_process is EepromParametersResponseEvent settings)
            {
                remote_settings_returned = settings.All_params_returned == true;
            }
        }

        /// <summary>A GET (no body) or POST of text to the remote-access server; a failure status throws.</summary>
        private static string Remote_request(string command, string body = null)
        {
            return Encoding.UTF8.GetString(Http_request(Get_setting("Remote_access_server") + command, body == null ? null : Encoding.UTF8.GetBytes(body)));
        }
        #endregion
    }
}
