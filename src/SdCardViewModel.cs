/*
 * Lists the files on an SD card and reads or deletes the selected ones. The commands only send
 * requests through Manager. The answers arrive later as SdCardEvent objects from Publisher, and
 * Handle_sd_card_event applies them on the UI thread. Selected_files links the two sides: the list
 * selection sets it, each request names its files, and replies use it to place read content or
 * choose the next file after a delete.
 */
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    public class SdCardViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();

        #region Variables
        private static volatile SdCardViewModel instance;

        private static List<GlobalVariables.SdFileType> all_files;
        private static string selected_file_name;

        /// <summary>
        /// Text form of how many files the card reported beyond those in the list; each listing
        /// reply sets it to that difference.
        /// </summary>
        private static string missed_files;

        private static string file_content;

        /// <summary>
        /// Files picked in the list. Requests use all of them, but a read reply is stored on the
        /// first one only.
        /// </summary>
        List<GlobalVariables.SdFileType> Selected_files;
        #endregion

        #region Properties
        public static SdCardViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new SdCardViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        public RelayCommand<SelectionChangedEventArgs> Files_selected_changed_command { get; set; }
        public RelayCommand Get_files_name_command { get; set; }
        public RelayCommand Read_files_command { get; set; }
        public RelayCommand Delete_file_command { get; set; }

        public List<GlobalVariables.SdFileType> All_files
        {
            get => all_files;

            set
            {
                all_files = value;
                On_property_changed(nameof(All_files));
            }
        }

        public string Selected_file_name
        {
            get => selected_file_name;

            set
            {
                selected_file_name = value;
                On_property_changed(nameof(Selected_file_name));
            }
        }

        public string Missed_files
        {
            get => missed_files;

            set
            {
                missed_files = value;
                On_property_changed(nameof(Missed_files));
            }
        }

        public string File_content
        {
            get => file_content;

            set
            {
                file_content = value;
                On_property_changed(nameof(File_content));
            }
        }
        #endregion

        public SdCardViewModel()
        {
            Publisher.Instance.Raise_custom_event += Process_event_core;

            Get_files_name_command = new RelayCommand(Get_files_name);
            Files_selected_changed_command = new RelayCommand<SelectionChangedEventArgs>(Files_selected_changed);
            Read_files_command = new RelayCommand(Read_files);
            Delete_file_command = new RelayCommand(Delete_file);

            Missed_files = "120";
            Selected_files = new List<GlobalVariables.SdFileType>();
            All_files = new List<GlobalVariables.SdFileType>();
        }

        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is SdCardEvent)
            {
                Handle_sd_card_event(event_to_process as SdCardEvent);
            }
        }

        /// <summary>
        /// Runs on the UI thread because it replaces bound lists. Every SD card event re-enables
        /// periodic communication before it is handled. The lambda is not async, so a failure
        /// reaches the caller, where the publisher logs it, and is not lost in a discarded task.
        /// </summary>
        public void Handle_sd_card_event(SdCardEvent sd_card_event)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Manager.Robot_enable_periodic_communication(true, 0);

                switch(sd_card_event.Sd_card_command)
                {
                    case GlobalVariables.SdCardCommand.Get_files_name:
                        {
                            // With Files_count 120 and 100 files in the reply, Missed_files
                            // becomes "20".
                            All_files = new List<GlobalVariables.SdFileType>(sd_card_event.Sd_files);
                            Missed_files = (sd_card_event.Files_count - All_files.Count).ToString();
                        }
                        break;
                    case GlobalVariables.SdCardCommand.Read_less:
                        {

                            // The reply is written to the entry matching the first selected file,
                            // where Files_selected_changed later finds it. Selecting that file
                            // again therefore shows its content without a new read.
                            var sd_file = All_files.Find((file) => file == Selected_files[0]);
                            sd_file.Content = sd_card_event.File_content;
                            File_content = sd_file.Content;
                        }
                        break;
                    case GlobalVariables.SdCardCommand.Delete_file:
                        {
                            var next_selection = new List<GlobalVariables.SdFileType>();                    
                            // The next selection is taken from the old list before it is replaced.
                            // Deleting the file at index 2 of 5 selects the one at index 3, and
                            // deleting the last file leaves nothing selected.
                            var next_index = All_files.IndexOf(All_files.Find((file) => file.Name == sd_card_event.File_name)) + 1;
                            if (next_index < All_files.Count) next_selection.Add(All_files[next_index]);
                            Selected_files = next_selection;

                            All_files = new List<GlobalVariables.SdFileType>(sd_card_event.Sd_files);

                            On_property_changed(nameof(All_files));
                        }
                        break;
                }
            });
        }

        public void Files_selected_changed(SelectionChangedEventArgs selection_changed_event_args)
        {
            try
            {
                // AddedItems holds only the items added by this change, not the whole selection.
                // When an item is only removed, AddedItems is empty, so [0] throws and the catch
                // keeps the previous content.
                Selected_files = selection_changed_event_args.AddedItems.OfType<GlobalVariables.SdFileType>().ToList();
                File_content = All_files.Find((file) => file == Selected_files[0]).Content;
            }
            catch (Exception ex)
            {
            }
        }

        public void Get_files_name()
        {            
            // Cleared before the request so the list shows empty until the reply arrives.
            Missed_files = "";
            All_files = new List<GlobalVariables.SdFileType>();

            Manager.Get_sd_card_files_name();
        }

        public void Read_files()
        {
            // Sends the names of every selected file; with none selected, the list sent is empty.
            Manager.Get_sd_card_files_content(Selected_files.Select(file => file.Name).ToList());
        }

        public void Delete_file()
        {
            // Names the files the same way as Read_files. The list is refreshed only when the
            // Delete_file reply arrives.
            Manager.Delete_sd_card_files(Selected_files.Select(file => file.Name).ToList());            
        }
    }
}
