/*
 * The feedback mail and the remote-access link, both with servers the settings name.
 * Feedback goes by SMTP (Smtp_host, Smtp_port) from Feedback_sender to Feedback_email, the core's log
 * files attached when asked. A remote-access session is plain HTTP to Remote_access_server:
 *   open?serial=S&station=T -> the session id; close?session=ID;
 *   request?session=ID&type=N -> the next request of the remote side ("get_settings"), or nothing;
 *   telemetry?session=ID and settings?session=ID take name=value lines.
 * While a session is open a worker polls for requests every http_pull_data_interval ms and pushes the
 * latest telemetry (which comes at the Robot_enable_telemetry interval) with the robot's type (lost at
 * the Robot_check_connection interval). On connecting, and on each "get_settings", it reads the robot's
 * EEPROM through Robot_enable_get_settings and sends the values.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Server.Events;
using Server.RobotAPI;

namespace Server
{
    public static partial class Manager
    {
        #region Variables
        private static readonly HttpClient http_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static readonly object remote_lock = new object();
        /// <summary>Set when the open session ends; each session has its own, so an ending worker never waits for a lock.</summary>
        private static ManualResetEvent remote_stop;
        private static readonly AutoResetEvent remote_settings_returned = new AutoResetEvent(false);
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
                        foreach (string log in Directory.GetFiles(Data_folder, "*.log", SearchOption.AllDirectories))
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
        /// http_server_type goes to the server with each poll; get_configuration_waiting_time is how many
        /// poll intervals the robot's settings may take (150 x 100 ms: the 15 s the screens' dialogs wait).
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
                    remote_session_id = Http_request(Remote_url("open", null) + "serial=" + Uri.EscapeDataString(robot_serial_number ?? "")
                                                     + "&station=" + Uri.EscapeDataString(station_name ?? ""));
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
                Http_request(Remote_url("close", session_id), "");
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
                Remote_send_settings(session_id, stop);
                while (!stop.WaitOne(http_pull_data_interval))
                {
                    string telemetry = remote_telemetry;
                    if (telemetry != null)
                    {
                        remote_telemetry = null;
                        Http_request(Remote_url("telemetry", session_id), "Robot_type=" + Connected_robot_type + "\n" + telemetry);
                    }
                    if (Http_request(Remote_url("request", session_id) + "type=" + http_server_type) == "get_settings")
                    {
                        Remote_send_settings(session_id, stop);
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
        private static void Remote_send_settings(string session_id, ManualResetEvent stop)
        {
            remote_settings_returned.Reset();
            Robot_enable_get_settings();
            if (WaitHandle.WaitAny(new WaitHandle[] { remote_settings_returned, stop }, get_configuration_waiting_time * http_pull_data_interval) != 0)
            {
                return;
            }
            Http_request(Remote_url("settings", session_id), string.Join("\n", Get_robot_eeprom_param_names()
                .Select(param => param.Value + "=" + Get_robot_eeprom_parameter_value_by_index((short)param.Key, false))));
        }

        /// <summary>
        /// Runs on the raising thread (the robot link's), so it only keeps what the worker sends: the
        /// latest telemetry, and whether the settings came back.
        /// </summary>
        private static void Remote_event_handler(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is TelemetryResponseEvent telemetry)
            {
                remote_telemetry = string.Join("\n", telemetry.Telemetry_data_dictionary.Select(value => value.Key + "="
                    + telemetry.Response_info[(int)ApiMessageId.Telemetry].api_parameters[value.Value].parameter));
            }
            else if (event_to_process is ConnectedRobotChangeEvent)
            {
                remote_telemetry = remote_telemetry ?? "";
            }
            else if (event_to_process is EepromParametersResponseEvent settings && settings.All_params_requested && settings.All_params_returned == true)
            {
                remote_settings_returned.Set();
            }
        }

        private static string Remote_url(string command, string session_id)
        {
            return Get_setting("Remote_access_server") + command + "?" + (session_id == null ? "" : "session=" + session_id + "&");
        }

        /// <summary>GET (no body) or POST of text to a server; a failure status throws.</summary>
        internal static string Http_request(string url, string body = null)
        {
            using (HttpResponseMessage response = (body == null ? http_client.GetAsync(url) : http_client.PostAsync(url, new StringContent(body, Encoding.UTF8))).GetAwaiter().GetResult())
            {
                return response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }
        #endregion
    }
}
