using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using static Server.GlobalVariables;

namespace ZALVEFEN
{
    /// <summary>
    /// The shared message dialog's content. Update_message_dialog rewrites it for every dialog;
    /// its buttons report the press to the view model that opened the dialog.
    /// </summary>
    public class CustomDialogViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();

        #region Variables
        private static volatile CustomDialogViewModel instance;

        private string title, main_Text, sub_Text, sub_text_const, gif_image_path, image_path, ok_button_content, cancel_button_content, skip_button_content,
            properties_text, properties_text_untranslated, input_text_box_content, custom_content_selected_item;
        private Visibility progressbar_Visiblity, ok_button_visibility, cancel_button_visibility, input_Visiblity, content_control_visibility, combobox_Visiblity, skip_button_visibility;
        private bool progressbar_indeterminate;
        private double message_dialog_max_height;
        private int? main_text_Font_Size;
        private int sub_text_Font_Size;
        private object dialog_custom_content;
        private List<string> selection_combobox_items_source;
        #endregion

        #region Properties
        public static CustomDialogViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new CustomDialogViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        public RelayCommand Ok_button_command { get; set; }
        public RelayCommand Cancel_button_command { get; set; }
        public RelayCommand Skip_button_command { get; set; }

        /// <summary>
        /// Set as the Command of the buttons a caller puts in Dialog_custom_content, and run by a pick
        /// in the selection list; the parameter is the choice the caller reads back from
        /// Custom_content_selected_item.
        /// </summary>
        public ICommand Custom_content_handler_command { get; set; }

        public string Title { get { return title; } set { title = value; On_property_changed(); } }
        public string Main_Text { get { return main_Text; } set { main_Text = value; On_property_changed(); } }
        public string Sub_Text { get { return sub_Text; } set { sub_Text = value; On_property_changed(); } }
        public string Sub_text_const { get { return sub_text_const; } set { sub_text_const = value; On_property_changed(); } }
        public string Gif_image_path { get { return gif_image_path; } set { gif_image_path = value; On_property_changed(); } }
        public string Image_path { get { return image_path; } set { image_path = value; On_property_changed(); } }
        public string Ok_button_content { get { return ok_button_content; } set { ok_button_content = value; On_property_changed(); } }
        public string Cancel_button_content { get { return cancel_button_content; } set { cancel_button_content = value; On_property_changed(); } }
        public string Skip_button_content { get { return skip_button_content; } set { skip_button_content = value; On_property_changed(); } }
        public string Properties_text { get { return properties_text; } set { properties_text = value; On_property_changed(); } }
        public string Properties_text_untranslated { get { return properties_text_untranslated; } set { properties_text_untranslated = value; On_property_changed(); } }
        public string Input_text_box_content { get { return input_text_box_content; } set { input_text_box_content = value; On_property_changed(); } }
        public string Custom_content_selected_item { get { return custom_content_selected_item; } set { custom_content_selected_item = value; On_property_changed(); } }

        public Visibility Progressbar_Visiblity { get { return progressbar_Visiblity; } set { progressbar_Visiblity = value; On_property_changed(); } }
        public Visibility Ok_button_visibility { get { return ok_button_visibility; } set { ok_button_visibility = value; On_property_changed(); } }
        public Visibility Cancel_button_visibility { get { return cancel_button_visibility; } set { cancel_button_visibility = value; On_property_changed(); } }
        public Visibility Input_Visiblity { get { return input_Visiblity; } set { input_Visiblity = value; On_property_changed(); } }
        public Visibility Content_control_visibility { get { return content_control_visibility; } set { content_control_visibility = value; On_property_changed(); } }
        public Visibility Combobox_Visiblity { get { return combobox_Visiblity; } set { combobox_Visiblity = value; On_property_changed(); } }
        public Visibility Skip_button_visibility { get { return skip_button_visibility; } set { skip_button_visibility = value; On_property_changed(); } }

        public bool Progressbar_indeterminate { get { return progressbar_indeterminate; } set { progressbar_indeterminate = value; On_property_changed(); } }
        public double Message_dialog_max_height { get { return message_dialog_max_height; } set { message_dialog_max_height = value; On_property_changed(); } }
        public int? Main_text_Font_Size { get { return main_text_Font_Size; } set { main_text_Font_Size = value; On_property_changed(); } }
        public int Sub_text_Font_Size { get { return sub_text_Font_Size; } set { sub_text_Font_Size = value; On_property_changed(); } }
        public object Dialog_custom_content { get { return dialog_custom_content; } set { dialog_custom_content = value; On_property_changed(); } }
        public List<string> Selection_combobox_items_source { get { return selection_combobox_items_source; } set { selection_combobox_items_source = value; On_property_changed(); } }
        #endregion

        private CustomDialogViewModel()
        {
            Ok_button_command = new RelayCommand(() => Button_press(Ok_button_content));
            Cancel_button_command = new RelayCommand(() => Button_press(Cancel_button_content));
            Skip_button_command = new RelayCommand(() => Button_press(Skip_button_content));
            Custom_content_handler_command = new RelayCommand<string>(Custom_content_handler);
        }

        /// <summary>
        /// A button's content is its DialogsUserButton's name, so a Yes_no dialog's first button
        /// reports Yes. Pressed_button is what the dialog's opener gets back; the bounce closes the
        /// dialog, which ends its wait, or hands the button to Manager while an action runs.
        /// </summary>
        private void Button_press(string button_content)
        {
            Pressed_button = (DialogsUserButton)Enum.Parse(typeof(DialogsUserButton), button_content);
            Dialog_View_model.Bounce_dialog_button_press(Pressed_button);
        }

        /// <summary>
        /// The choice is stored before the dialog closes, and reported as Ok so that the opener
        /// does not take it for a Cancel. The selection list also reports the empty selection a new
        /// list brings, which is no choice.
        /// </summary>
        private void Custom_content_handler(string selected_item)
        {
            if (string.IsNullOrEmpty(selected_item))
            {
                return;
            }
            Custom_content_selected_item = selected_item;
            Button_press(DialogsUserButton.Ok.ToString());
        }
    }
}
