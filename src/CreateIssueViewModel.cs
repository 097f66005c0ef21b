/*
 * Backs an issue report form: it holds the reporter's fields, loads the project, version and
 * department lists from JiraAPI when built, and takes photos from camera 0. Take_photo starts a
 * background thread that reads frames and pushes each one to Displayed_image through the
 * dispatcher captured at construction. Save_photos raises a flag that the loop clears after
 * writing one frame to the temp folder and listing its path in Images. Selecting a listed photo,
 * or Close_camera, clears is_camera_running, which ends that loop. All backing fields are static,
 * so every instance shares their values.
 */
using GalaSoft.MvvmLight.CommandWpf;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using Server;
using Server.Events;
using Server.Other_API;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;

namespace ZALVEFEN
{
    internal class CreateIssueViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();

        #region Variables
        /// <summary>
        /// volatile so that a thread taking the fast path of Instance sees the reference published
        /// inside the lock.
        /// </summary>
        private static volatile CreateIssueViewModel instance;

        /// <summary>
        /// The capture thread last started by Take_photo, kept so a later call can tell whether
        /// that thread is still alive.
        /// </summary>
        private Thread camera = null;

        private DispatcherTimer timer;
        /// <summary>
        /// Dispatcher of the thread that runs the constructor. The camera loop invokes through it,
        /// so the instance has to be built on the UI thread for the preview to update.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        private static string describe_feedback_foreground;
        private static string email_foreground;

        private static string feedback_content;
        /// <summary>
        /// The constructor sets this to { true, false }, so the first of the two options starts
        /// selected. Changing an element in place raises no change notification; only assigning a
        /// new array does.
        /// </summary>
        private static bool[] issue_type;
        private static string first_name;
        private static string last_name;
        private static string email;

        private static bool send_logs;
        private static bool valid_email;
        private static Visibility valid_email_visibilty;

        private static int failed_count;

        private static BitmapImage displayed_image;
        /// <summary>
        /// capture, frame and image are written directly by the camera thread, bypassing their
        /// property setters, so no change notification is raised from there.
        /// </summary>
        private static VideoCapture capture;
        private static Mat frame;
        private static Bitmap image;
        /// <summary>
        /// Written by the UI commands and by the camera thread. The loop checks it once per frame,
        /// so clearing it ends capture after the frame in progress.
        /// </summary>
        private static bool is_camera_running;

        /// <summary>
        /// Request flag: Save_photos sets it on the UI thread, and the camera loop clears it after
        /// saving one frame, so one request gives one file.
        /// </summary>
        private static bool save_photo;
        /// <summary>
        /// Paths of saved photos, bound to the UI and capped at six by Display_photo.
        /// </summary>
        private static ObservableCollection<string> images;

        private static ObservableCollection<string> project_type;
        private static ObservableCollection<string> detect_in_version;
        private static ObservableCollection<string> department;


        private static string project_type_selected;
        private static string detect_in_version_selected;
        private static string department_selected;
        /// <summary>
        /// Path of the photo chosen in the list. Delete_photo removes this entry, and Display_photo
        /// points it at each newly added photo.
        /// </summary>
        private static string picture_selected;
        #endregion

        /// <summary>
        /// Builds the shared instance lazily on first read. The constructor is also public, so
        /// other instances can be made, but they share the same static fields.
        /// </summary>
        public static CreateIssueViewModel Instance
        {
            get
            {
                //Double checking pattern of Singletone.
                //First check of "instance"  for speed purpose.
                //If another thread has instansiate the object other treads wiil have to wait untill lock is released
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null) //second check to make sure that there is only one instance of the object
                        {
                            instance = new CreateIssueViewModel();
                        }
                    }
                }
                return instance;
            }
        }


        #region Commands
        public RelayCommand Save_photo_command { get; set; }
        public RelayCommand Take_photo_command { get; set; }
        public RelayCommand Ensure_detach_log_files_command { get; set; }
        public RelayCommand<object> Validate_Email_address_command { get; set; }
        public RelayCommand<SelectionChangedEventArgs> Selection_change_command { get; set; }
        public RelayCommand Delete_photo_command { get; set; }
        public RelayCommand Close_camera_command { get; set; }
        #endregion

        #region Properties
        public string Describe_feedback_foreground
        {
            get => describe_feedback_foreground;

            set
            {
                describe_feedback_foreground = value;
                On_property_changed(nameof(Describe_feedback_foreground));
            }
        }

        public string Email_foreground
        {
            get => email_foreground;

            set
            {
                email_foreground = value;
                On_property_changed(nameof(Email_foreground));
            }
        }

        public string Feedback_content
        {
            get => feedback_content;

            set
            {
                feedback_content = value;
                On_property_changed(nameof(Feedback_content));
            }
        }

        public bool[] Issue_type
        {
            get => issue_type;

            set
            {
                issue_type = value;
                On_property_changed(nameof(Issue_type));
            }
        }

        public string First_name
        {
            get => first_name;

            set
            {
                first_name = value;
                On_property_changed(nameof(First_name));
            }
        }

        public string Last_name
        {
            get => last_name;

            set
            {
                last_name = value;
                On_property_changed(nameof(Last_name));
            }
        }

        public string Email
        {
            get => email;

            set
            {
                email = value;
                On_property_changed(nameof(Email));
            }
        }

        public bool Send_logs
        {
            get => send_logs;

            set
            {
                send_logs = value;
                On_property_changed(nameof(Send_logs));
            }
        }

        public bool Valid_email
        {
            get => valid_email;

            set
            {
                valid_email = value;
                On_property_changed(nameof(Valid_email));
            }
        }

        public Visibility Valid_email_visibilty
        {
            get => valid_email_visibilty;

            set
            {
                valid_email_visibilty = value;
                On_property_changed(nameof(Valid_email_visibilty));
            }
        }

        public int Failed_count
        {
            get => failed_count;

            set
            {
                failed_count = value;
                On_property_changed(nameof(Failed_count));
            }
        }

        public BitmapImage Displayed_image
        {
            get => displayed_image;
            set
            {
                displayed_image = value;
                On_property_changed(nameof(Displayed_image));
            }
        }

        public VideoCapture Capture
        {
            get => capture;
            set
            {
                capture = value;
                On_property_changed(nameof(Capture));
            }
        }

        public Mat Frame
        {
            get => frame;
            set
            {
                frame = value;
                On_property_changed(nameof(Frame));
            }
        }

        public Bitmap Image
        {
            get => image;
            set
            {
                image = value;
                On_property_changed(nameof(Image));
            }
        }

        public bool Is_camera_running
        {
            get => is_camera_running;

            set
            {
                is_camera_running = value;
                On_property_changed(nameof(Is_camera_running));
            }
        }

        public bool Save_photo
        {
            get => save_photo;

            set
            {
                save_photo = value;
                On_property_changed(nameof(Save_photo));
            }
        }

        public ObservableCollection<string> Images
        {
            get => images;
            set
            {
                images = value;
                On_property_changed(nameof(Images));
            }
        }

        public ObservableCollection<string> Project_type
        {
            get => project_type;

            set
            {
                project_type = value;
                On_property_changed(nameof(Project_type));
            }
        }
        public ObservableCollection<string> Detect_in_version
        {
            get => detect_in_version;

            set
            {
                detect_in_version = value;
                On_property_changed(nameof(Detect_in_version));
            }
        }
        public ObservableCollection<string> Department
        {
            get => department;

            set
            {
                department = value;
                On_property_changed(nameof(Department));
            }
        }

        public string Project_type_selected
        {
            get => project_type_selected;

            set
            {
                project_type_selected = value;
                On_property_changed(nameof(Project_type_selected));
            }
        }
        public string Detect_in_version_selected
        {
            get => detect_in_version_selected;

            set
            {
                detect_in_version_selected = value;
                On_property_changed(nameof(Detect_in_version_selected));
            }
        }
        public string Department_selected
        {
            get => department_selected;

            set
            {
                department_selected = value;
                On_property_changed(nameof(Department_selected));
            }
        }
        public string Picture_selected
        {
            get => picture_selected;

            set
            {
                picture_selected = value;
                On_property_changed(nameof(Picture_selected));
            }
        }


        #endregion

        public CreateIssueViewModel()
        {
            Publisher.Instance.Raise_custom_event += Process_event_core;

            Save_photo_command = new RelayCommand(Save_photos);
            Take_photo_command = new RelayCommand(Take_photo);
            Ensure_detach_log_files_command = new RelayCommand(Ensure_detach_log_files);

            // Defaults for a fresh form: logs attached, first issue type chosen, empty text fields
            // and the e-mail hint hidden.
            Send_logs = true;
            Issue_type = new bool[] { true, false };
            First_name = String.Empty;
            Last_name = String.Empty;
            Email = String.Empty;
            Feedback_content = String.Empty;
            Valid_email_visibilty = Visibility.Collapsed;

            _dispatcher = Dispatcher.CurrentDispatcher;
            Images = new ObservableCollection<string>();

            Selection_change_command = new RelayCommand<SelectionChangedEventArgs>(Selection_change);
            Delete_photo_command = new RelayCommand(Delete_photo);
            Close_camera_command = new RelayCommand(Close_camera);

            // Called synchronously, so construction, and therefore the first read of Instance,
            // waits for the three JiraAPI calls. An exception from them is not caught here and
            // leaves the constructor.
            Get_jira_data();
        }

        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {

        }

        /// <summary>
        /// Only raises the request; the running capture loop does the saving. If the camera is off,
        /// the flag stays set and the first frame after the next Take_photo is saved.
        /// </summary>
        private void Save_photos()
        {
            Save_photo = true;
        }

        private void Selection_change(SelectionChangedEventArgs e)
        {
            try
            {
                // Clearing the flag stops the live preview so the chosen file stays shown, and the
                // next Take_photo starts a new capture thread. When the selection is cleared,
                // AddedItems is empty, so indexing it throws and the catch leaves the current
                // image in place.
                Is_camera_running = false;
                Displayed_image = new BitmapImage(new Uri(e.AddedItems[0].ToString()));
            }
            catch (Exception ex)
            {
            }
        }

        private void Delete_photo()
        {
            try
            {
                // Only the list entry is removed; the photo file stays in the temp folder. A path
                // that is not listed, or null, leaves the list unchanged.
                Images.Remove(Picture_selected);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Clearing the flag ends the capture loop, so it does not go on reading the released
        /// device. capture is null until Take_photo has run.
        /// </summary>
        private void Close_camera()
        {
            Is_camera_running = false;
            capture?.Release();
        }

        private void Get_jira_data()
        {
            // Each list is replaced as a whole, so the bound views get one change notification per
            // list.
            Project_type = new ObservableCollection<string>(JiraAPI.Get_project_type_list());
            Detect_in_version = new ObservableCollection<string>(JiraAPI.Get_detect_list());
            Department = new ObservableCollection<string>(JiraAPI.Get_department_list());
        }

        /// <summary>
        /// Runs when the box is unchecked: OK confirms the detach, and Cancel or closing attaches
        /// the logs again.
        /// </summary>
        private async void Ensure_detach_log_files()
        {
            if (await Open_message_dialog(GuiVariables.DialogType.Ok_cancel, "",
                                          "Are You Sure? These Logs will Help Us to Improve the Product.",
                                          null, null, GlobalVariables.DialogsUserButton.Ok,
                                          GlobalVariables.DialogsUserButton.Cancel, 15, 15,
                                          null, false, null, null, "", GlobalVariables.DialogsUserButton.None, Visibility.Collapsed)
                                          != GlobalVariables.DialogsUserButton.Ok)
                Send_logs = true;
        }

        /// <summary>
        /// While the capture thread still runs, only the flag is raised, so it keeps reading the
        /// device it opened. Otherwise (first call, a picture was selected, the camera was closed
        /// or failed to open) a new capture thread is started. It is a background thread, so it
        /// does not keep the program alive after the window closes.
        /// </summary>
        private void Take_photo()
        {
            {
                if (camera != null && camera.IsAlive)
                {
                    Is_camera_running = true;
                }
                else
                {
                    camera = new Thread(new ThreadStart(CaptureCameraCallback)) { IsBackground = true };
                    camera.Start();
                }
            }
        }

        /// <summary>
        /// Runs on the background camera thread until is_camera_running is false. The device left
        /// open by an earlier run is released before device 0 is opened once. If it fails to open,
        /// the thread ends without reading a frame. frame is reused for every read. A failing frame
        /// is swallowed and the loop goes on.
        /// </summary>
        private void CaptureCameraCallback()
        {
            frame = new Mat();
            capture?.Release();
            capture = new VideoCapture();
            capture.Open(0);
            // Set before the loop so the first test passes. From here on, the UI side clears it.
            is_camera_running = true;

            if (capture.IsOpened())
            {
                while (is_camera_running)
                {
                    try
                    {
                        capture.Read(frame);

                        // The previous frame's bitmap is no longer shown or saved.
                        image?.Dispose();
                        image = BitmapConverter.ToBitmap(frame);


                        // Invoke is synchronous: the camera thread waits until the UI thread has
                        // encoded image. Because of this, the Dispose at the top of the next pass
                        // cannot hit a bitmap that is still being read.
                        _dispatcher.Invoke(() =>
                        {
                            Displayed_image = BitmapToImageSource(image);
                        });

                        // Read through the property, since the UI thread may set it at any time.
                        // The frame shown just above is the one that gets saved.
                        if (Save_photo)
                        {
                            // Named by the time of the shot, so a name stays unique after a photo
                            // is deleted and no listed photo is overwritten.
                            string photo_path = @"C:\RenbeLio\Zalvefen\Project\Files\Temp\Display_photo_" + DateTime.Now.Ticks;
                            image.Save(photo_path);

                            // Display_photo blocks on the application dispatcher until the path is
                            // either listed or refused.
                            Display_photo(photo_path);
                            // Cleared only after Save returns. If Save throws, the flag stays set
                            // and the following frame is saved instead.
                            Save_photo = false;
                        }

                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Images is bound to the UI, so it is changed only through the application dispatcher.
        /// At most 6 pictures are listed: from 6 on, a new path is not added.
        /// </summary>
        public void Display_photo(String path)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // With six paths already listed, the file is still on disk but is not shown,
                    // and Picture_selected keeps its old value.
                    if (Images.Count < 6)
                    {
                        Picture_selected = path;
                        Images.Add(Picture_selected);
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Called inside the dispatcher lambda, so the BitmapImage is created on the UI thread that
        /// owns the bound property.
        /// </summary>
        private BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            BitmapImage bitmapimage = new BitmapImage();
            try
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    // The bitmap is encoded as BMP into memory, and the stream is rewound to 0 so
                    // the decoder reads it from the start.
                    bitmap.Save(memory, ImageFormat.Bmp);
                    memory.Position = 0;
                    bitmapimage = new BitmapImage();
                    bitmapimage.BeginInit();
                    bitmapimage.StreamSource = memory;
                    // OnLoad makes EndInit decode the whole stream at once, so the image stays
                    // usable after the using block disposes the stream.
                    bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapimage.EndInit();

                    return bitmapimage;
                }
            }
            catch (Exception ex)
            {
                // Any exception is swallowed and the last BitmapImage created is returned, so the
                // preview gets an object even when encoding fails.
                return bitmapimage;
            }
        }
    }
}
