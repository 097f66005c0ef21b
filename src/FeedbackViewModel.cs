/*
 * Collects a name, email, feedback text and one of three feedback kinds, checks them, and sends
 * them with optional logs through Manager, then handles the answer that arrives on the Publisher
 * event bus. All backing fields are static, so every instance shares one form state.
 * Submit_feedback resets the retry counter and calls Send_feedback, which opens a process dialog
 * that runs Manager.Send_Feedback. When SendFeedbackResponseEvent arrives, success clears the
 * form, a first failure triggers one resend, and a second failure shows an error dialog.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Server;
using Server.Events;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace ZALVEFEN
{
    /// <summary>
    /// Feedback View Model class.
	/// Relays between the event bus and the feedback view.
    /// </summary>
    class FeedbackViewModel : ViewModelBase
    {
        #region SingeltonPattern

        private static readonly object lockObj = new object();

        private static volatile FeedbackViewModel instance;

        public static FeedbackViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new FeedbackViewModel();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion
        #region StaticFields



        private static string describe_feedback_foreground;
        private static string email_foreground;

        private static string feedback_content;
        /// <summary>
        /// Radio-style flags where index 0 is Comments, 1 is Bug_report and 2 is Questions, as
        /// mapped in Get_FeedbackType; the constructor starts with Comments selected.
        /// </summary>
        private static bool[] feedback_type;

        private static string first_name;
        private static string last_name;
        private static string email;

        private static bool send_logs;

        private static bool valid_email;
        private static Visibility valid_email_visibilty;

        /// <summary>
        /// Counts automatic resends within one submission; Submit_feedback sets it to 0 and
        /// Send_feedback_response_event resends only while it is below 1, so at most one resend
        /// happens.
        /// </summary>
        private static int failed_count;



        #endregion
        #region RelayCommands
        public RelayCommand Submit_feedback_command { get; set; }

        public RelayCommand Ensure_detach_log_files_command { get; set; }

        public RelayCommand<object> Validate_Email_address_command { get; set; }
        #endregion
        #region Binding Properties

        public string Describe_feedback_foreground
        {
            get { return describe_feedback_foreground; }
            set { describe_feedback_foreground = value; On_property_changed("Describe_feedback_foreground"); }
        }
        public string Email_foreground
        {
            get { return email_foreground; }
            set { email_foreground = value; On_property_changed("Email_foreground"); }
        }
        public string Feedback_content
        {
            get { return feedback_content; }
            set { feedback_content = value; On_property_changed("Feedback_content"); }
        }
        public bool[] Feedback_type
        {
            get { return feedback_type; }
            set { feedback_type = value; On_property_changed("Feedback_type"); }
        }
        public string First_name
        {
            get { return first_name; }
            set { first_name = value; On_property_changed("First_name"); }
        }
        public string Last_name
        {
            get { return last_name; }
            set { last_name = value; On_property_changed("Last_name"); }
        }
        public string Email
        {
            get { return email; }
            set { email = value; On_property_changed("Email"); }
        }

        public bool Send_logs
        {
            get { return send_logs; }
            set { send_logs = value; On_property_changed("Send_logs"); }
        }
        public bool Valid_email
        {
            get { return valid_email; }
            set { valid_email = value; On_property_changed("Valid_email"); }
        }

        public Visibility Valid_email_visibilty
        {
            get { return valid_email_visibilty; }
            set { valid_email_visibilty = value; On_property_changed("Valid_email_visibilty"); }
        }

        public int Failed_count
        {
            get { return failed_count; }
            set { failed_count = value; On_property_changed("Failed_count"); }
        }

        #endregion

        /// <summary>
        /// Initialize a new instance of the <see cref="FeedbackViewModel"/> class.
        /// </summary>
        public FeedbackViewModel()
        {
            // Every published event reaches Process_event_core, which acts only on
            // SendFeedbackResponseEvent.
            Publisher.Instance.Raise_custom_event += Process_event_core;
            Submit_feedback_command = new RelayCommand(Submit_feedback);
            Ensure_detach_log_files_command = new RelayCommand(Ensure_detach_log_files);
            Validate_Email_address_command = new RelayCommand<object>(Validate_Email_address);

            // Because the fields are static, each new instance resets the shared form to these
            // defaults.
            Send_logs = true;
            Feedback_type = new bool[] { true, false, false };
            First_name = string.Empty;
            Last_name = string.Empty;
            Email = string.Empty;
            Feedback_content = string.Empty;
            Valid_email_visibilty = Visibility.Collapsed;
        }

        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is SendFeedbackResponseEvent)
            {
                Send_feedback_response_event(event_to_process as SendFeedbackResponseEvent);
            }
        }

        private async void Send_feedback_response_event(SendFeedbackResponseEvent send_feedback_response_event)
        {
            if (send_feedback_response_event.Success)
            {
                // The process dialog is ended and closed, then a 500 ms pause comes before the
                // result dialog; the form is cleared only after the awaited Open_message_dialog
                // completes.
                Update_process_dialog(GlobalVariables.ProcesState.Finished);
                Close_message_dialog("Send_feedback_response_event");
                await Task.Delay(500);
                await Open_message_dialog(GuiVariables.DialogType.Ok, "Send Feedback", send_feedback_response_event.Message);
                First_name = string.Empty;
                Last_name = string.Empty;
                Email = string.Empty;
                Feedback_content = string.Empty;
                Valid_email_visibilty = Visibility.Collapsed;
            }
            else if (Failed_count < 1)
            {
                Failed_count += 1;
                Send_feedback(true);
            }
            else
            {
                Update_process_dialog(GlobalVariables.ProcesState.Finished);
                Close_message_dialog("Send_feedback_response_event");
                await Task.Delay(500);
                await Open_message_dialog(GuiVariables.DialogType.Ok, "Send Feedback", "The Action has Failed." + Environment.NewLine + send_feedback_response_event.Message);
            }
        }

        /// <summary>
        /// Submits the feedback to the server.
        /// </summary>
        private void Submit_feedback()
        {
            Failed_count = 0;
            Send_feedback();
        }
        /// <summary>
        /// Gets the type of the feedback.
        /// </summary>
        /// <returns>string.</returns>
        public string Get_FeedbackType()
        {
            // IndexOf returns the first true position: flags {false, true, false} give 1 and
            // "Bug_report"; all false gives -1 and the empty string.
            switch (Array.IndexOf(Feedback_type, true)) //Returns -1 when nothing was selected!
            {
                case 0:
                    {
                        return "Comments";
                    }
                case 1:
                    {
                        return "Bug_report";
                    }
                case 2:
                    {
                        // Resolving to Questions also makes the email indicator visible, so every
                        // call of this method can change Valid_email_visibilty.
                        Valid_email_visibilty = Visibility.Visible;
                        return "Questions";
                    }
                default:
                    {
                        return "";
                    }
            }
        }


        /// <summary>
        /// Sends the feedback.
        /// </summary>
        /// <param name="resend">if set to <c>true</c> [resend].</param>
        private async void Send_feedback(bool resend = false)
        {
            // The subject is, for example, "ZalveFen Automatic Comments"; with no type selected
            // it ends in a trailing space.
            string mail_subject = "ZalveFen Automatic " + Get_FeedbackType();
            string message = "First name: " + First_name + Environment.NewLine +
                "Last name: " + Last_name + Environment.NewLine + "Mail: " + Email + Environment.NewLine + "Feedback: " + Feedback_content;
            // Line breaks become HTML break tags, so "First name: A" plus a newline plus "Last
            // name: B" becomes "First name: A</br>Last name: B".
            message = message.Replace(System.Environment.NewLine, "</br>");
            // && binds tighter than ||, so this returns for Questions without a valid email, or
            // for any type when the feedback text is empty.
            if (Get_FeedbackType() == "Questions" && !Valid_email || Feedback_content == string.Empty)
                return;
            // For Comments or Bug_report an email is optional, but once one was entered it must be
            // valid to send. The indicator is not asked: a Questions submit leaves it visible.
            if ((Get_FeedbackType() == "Comments" || Get_FeedbackType() == "Bug_report") && !Valid_email && Email != string.Empty)
                return;
            // Email is kept until the send succeeds, so an automatic resend still carries it.

            // A first send passes Manager.Send_Feedback as the dialog's action; a resend calls
            // Manager directly because the dialog from the first attempt is still open. The lambda
            // calls Get_FeedbackType again when it runs.
            if (!resend)
                await Open_message_dialog(GuiVariables.DialogType.Process, "Send Feedback", "Please Wait...", null, null, GlobalVariables.DialogsUserButton.Yes, GlobalVariables.DialogsUserButton.No, 15, 15, () => Manager.Send_Feedback(mail_subject, message, Send_logs, Get_FeedbackType()));
            else
                Manager.Send_Feedback(mail_subject, message, Send_logs, Get_FeedbackType());
        }

        /// <summary>
        /// Runs when the box is unchecked: an Ok answer confirms the detach, and any other answer
        /// sets Send_logs back to true.
        /// </summary>
        private async void Ensure_detach_log_files()
        {
            if (await Open_message_dialog(GuiVariables.DialogType.Ok_cancel, "", "Are You Sure? These Logs will Help Us to Improve the Product.", null, null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel) != GlobalVariables.DialogsUserButton.Ok)
                Send_logs = true;
        }

        /// <summary>
        /// The parameter is used only for an empty-string test, while validity comes from the bound
        /// Email property; a null parameter throws at ToString.
        /// </summary>
        private void Validate_Email_address(object email)
        {
            Valid_email = Manager.Validate_Email_address(Email);
            // For Questions both Get_FeedbackType calls set the indicator Visible, the condition
            // is false, and the else branch then collapses it, so Questions ends with the
            // indicator Collapsed.
            if ((Get_FeedbackType() == "Comments" || Get_FeedbackType() == "Bug_report") && email.ToString() != "")
                Valid_email_visibilty = Visibility.Visible;
            else
                Valid_email_visibilty = Visibility.Collapsed;
        }
    }
}
