/*
 * Drives a debug-log analysis screen. The user picks a robot type and loads a file by browsing or
 * by drag-drop, which hands the work to Manager.Load_debug_file. The results return through
 * Publisher as a DebugFileAnalizeEvent, which fills the debug-type list, the row counts and the
 * text-debug list. Choosing a debug type lists its parameters, and pressing on a parameter or text
 * entry builds a GraphType and starts a drag so a chart can receive it. A ChartSelectedPointEvent
 * selects the text entry nearest in time to the clicked point. All state lives in static fields,
 * so instances share it, and each constructor call adds another publisher handler and resets that
 * state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using static Server.GlobalVariables.GraphType;
using System.Windows.Input;
using static Server.GlobalVariables;


namespace ZALVEFEN
{
    public class LogAnalizerViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();
        /// <summary>
        /// Volatile, so the unlocked null check in Instance never sees a half-built object.
        /// </summary>
        private static volatile LogAnalizerViewModel instance;
        public static LogAnalizerViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new LogAnalizerViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        //commands
        public RelayCommand Browse_debug_command { get; set; }
        public RelayCommand<SelectionChangedEventArgs> Debug_type_selected_changed_command { get; set; }
        public RelayCommand<SelectionChangedEventArgs> Undefined_debug_selected_changed_command { get; set; }
        public RelayCommand<MouseButtonEventArgs> Debug_param_selected_changed_command { get; set; }
        public RelayCommand<MouseButtonEventArgs> Undefined_debug_param_selected_changed_command { get; set; }
        public RelayCommand Add_chart_command { get; set; }
        public RelayCommand Clear_parameters_command { get; set; }
        public RelayCommand Clear_Charts_command { get; set; }
        public RelayCommand<DragEventArgs> Debug_file_droped_command { get; set; }
        public RelayCommand<TextChangedEventArgs> Undefined_debug_filter_text_changed_command { get; set; }
        public RelayCommand<KeyEventArgs> Undefined_debug_filter_next_command { get; set; }
        public RelayCommand<bool> Change_selected_undefined_debug_command { get; set; }

        /// <summary>
        /// Decoded debug types from the last analysis event, searched by name when a debug type or
        /// parameter is picked.
        /// </summary>
        public static List<DebugFileDataType> Standard_debug_file_data;
        /// <summary>
        /// Timestamped text entries from the last analysis event. The field is null until the first
        /// analysis event arrives, and chart-point handling checks for that.
        /// </summary>
        public static List<DateTimeStringPair> Undefined_debug_file_data;
        public static DebugFileDataType Selected_debug;
        public static string Selected_debug_name;
        /// <summary>
        /// Position of the current match within UnDefined_selected_list. Filter text changes reset
        /// it to 0, and Change_selected_undefined_debug moves it with wrap-around.
        /// </summary>
        public static int UnDefined_selected_index;
        /// <summary>
        /// Display strings that match the current filter text, used for stepping with the arrow
        /// keys.
        /// </summary>
        public static List<string> UnDefined_selected_list;

        #region [property]
        private static ObservableCollection<string> robots_type;
        private static string selected_robot_type;
        private static ObservableCollection<string> debug_types_list;
        private static ObservableCollection<string> debug_parameters_list;
        private static ObservableCollection<LineChartUserControl> line_charts;
        private static List<String> undefined_debugs;
        /// <summary>
        /// On each analysis event this is set to the same list object as Undefined_debugs, not to a
        /// copy.
        /// </summary>
        private static List<String> undefined_debugs_filtered;
        private static string selected_UnDefined_debug;
        private static string fixed_rows_count;
        private static string fixed_rows_count_tooltip;
        private static string unfixed_rows_count;
        private static string unfixed_rows_count_tooltip;
        private static string undefined_debug_filter;
        /// <summary>
        /// Decides whether a drag from the text-debug list carries every entry or only the selected
        /// ones. It starts as true.
        /// </summary>
        private static bool drag_all_Undefined_debug;


        /// <summary>
        /// Each setter writes the shared static field and raises a change notification under a
        /// literal name. That name must match the property name for bindings to refresh.
        /// </summary>
        public ObservableCollection<string> Robots_type { get { return robots_type; } set { robots_type = value; On_property_changed("Robots_type"); } }
        public string Selected_robot_type { get { return selected_robot_type; } set { selected_robot_type = value; On_property_changed("Selected_robot_type"); } }
        public ObservableCollection<string> Debug_types_list { get { return debug_types_list; } set { debug_types_list = value; On_property_changed("Debug_types_list"); } }
        public ObservableCollection<string> Debug_parameters_list { get { return debug_parameters_list; } set { debug_parameters_list = value; On_property_changed("Debug_parameters_list"); } }
        public ObservableCollection<LineChartUserControl> Line_charts { get { return line_charts; } set { line_charts = value; On_property_changed("Line_charts"); } }
        public List<String> Undefined_debugs { get { return undefined_debugs; } set { undefined_debugs = value; On_property_changed("Undefined_debugs"); } }
        public List<String> Undefined_debugs_filtered { get { return undefined_debugs_filtered; } set { undefined_debugs_filtered = value; On_property_changed("Undefined_debugs_filtered"); } }
        public string Selected_UnDefined_debug { get { return selected_UnDefined_debug; } set { selected_UnDefined_debug = value; On_property_changed("Selected_UnDefined_debug"); } }
        public string Fixed_rows_count { get { return fixed_rows_count; } set { fixed_rows_count = value; On_property_changed("Fixed_rows_count"); } }
        public string Fixed_rows_count_tooltip { get { return fixed_rows_count_tooltip; } set { fixed_rows_count_tooltip = value; On_property_changed("Fixed_rows_count_tooltip"); } }
        public string Unfixed_rows_count { get { return unfixed_rows_count; } set { unfixed_rows_count = value; On_property_changed("Unfixed_rows_count"); } }
        public string Unfixed_rows_count_tooltip { get { return unfixed_rows_count_tooltip; } set { unfixed_rows_count_tooltip = value; On_property_changed("Unfixed_rows_count_tooltip"); } }
        public string Undefined_debug_filter { get { return undefined_debug_filter; } set { undefined_debug_filter = value; On_property_changed("Undefined_debug_filter"); } }
        public bool Drag_all_Undefined_debug { get { return drag_all_Undefined_debug; } set { drag_all_Undefined_debug = value; On_property_changed("Drag_all_Undefined_debug"); } }
        #endregion

        public LogAnalizerViewModel()
        {
            // The handler is attached before any state is set, so analysis results and chart
            // clicks reach Process_event_core. Every new instance attaches another handler.
            Publisher.Instance.Raise_custom_event += Process_event_core;

            Browse_debug_command = new RelayCommand(Browse_debug);
            Debug_type_selected_changed_command = new RelayCommand<SelectionChangedEventArgs>(debug_type_selected_changed);
            Undefined_debug_selected_changed_command = new RelayCommand<SelectionChangedEventArgs>(Undefined_debug_selected_changed);
            Debug_param_selected_changed_command = new RelayCommand<MouseButtonEventArgs>(Debug_param_selected_changed);
            Undefined_debug_param_selected_changed_command = new RelayCommand<MouseButtonEventArgs>(Undefined_debug_param_selected_changed);
            Add_chart_command = new RelayCommand(Add_chart);
            Clear_parameters_command = new RelayCommand(Clear_parameters);
            Clear_Charts_command = new RelayCommand(Clear_Charts);
            Debug_file_droped_command = new RelayCommand<DragEventArgs>(Debug_file_droped);
            Undefined_debug_filter_text_changed_command = new RelayCommand<TextChangedEventArgs>(Undefined_debug_filter_text_changed);
            Undefined_debug_filter_next_command = new RelayCommand<KeyEventArgs>(Undefined_debug_filter_next);
            Change_selected_undefined_debug_command = new RelayCommand<bool>(Change_selected_undefined_debug);

            // These statics are shared, so building a second instance also wipes the data held by
            // the first.
            Standard_debug_file_data = new List<DebugFileDataType> { };
            Selected_debug = new DebugFileDataType();
            Selected_debug_name = string.Empty;
            Undefined_debugs = new List<String>();
            Undefined_debugs_filtered = new List<String>();
            // Empty until a file is analysed, so arrow keys in the filter box find nothing to step.
            UnDefined_selected_list = new List<string>();

            Selected_UnDefined_debug = string.Empty;

            // The screen starts with one empty chart to drop parameters onto.
            Line_charts = new ObservableCollection<LineChartUserControl>();
            Line_charts.Add(new LineChartUserControl());

            List<string> robot_type_names = Enum.GetNames(typeof(RobotType)).ToList();
            // None is left out so the user cannot pick it; OPF is the default.
            robot_type_names.Remove(RobotType.None.ToString());
            Robots_type = new ObservableCollection<string>(robot_type_names);
            Selected_robot_type = RobotType.OPF.ToString();
            Fixed_rows_count = "0";
            Fixed_rows_count_tooltip = "";
            Unfixed_rows_count = "0";
            Unfixed_rows_count_tooltip = "";

            // By default, a drag from the text-debug list carries all entries.
            Drag_all_Undefined_debug = true;
        }

        /// <summary>
        /// Routes publisher events by type. Any event that is not an analysis or chart-point event
        /// is ignored.
        /// </summary>
        private  void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is DebugFileAnalizeEvent)
            {
                Handle_debug_file_analize_event(event_to_process as DebugFileAnalizeEvent);
            }
            else if (event_to_process is ChartSelectedPointEvent)
            {
                Handle_chart_selected_point_event(event_to_process as ChartSelectedPointEvent);
            }
        }
        /// <summary>
        /// Replaces every list from the analysis result and resets the filter and selection, so
        /// nothing from the previous file stays visible.
        /// </summary>
        public void Handle_debug_file_analize_event(DebugFileAnalizeEvent debug_file_analize_event)
        {
            Debug_types_list = new ObservableCollection<string>(debug_file_analize_event.Standard_debug_file_data.Select(debug_names => debug_names.Debug_name).ToList());
            Standard_debug_file_data = debug_file_analize_event.Standard_debug_file_data;
            Undefined_debug_file_data = debug_file_analize_event.Undefined_debug_file_data;
            // The shown count is one less than the list length. For example, a Fixed_debugs list
            // of 5 shows "4", while the tooltip still joins all 5 entries, one per line.
            Fixed_rows_count = (debug_file_analize_event.Fixed_debugs.Count - 1).ToString();
            Fixed_rows_count_tooltip = String.Join(Environment.NewLine, debug_file_analize_event.Fixed_debugs);
            Unfixed_rows_count = (debug_file_analize_event.Unfixed_debugs.Count() - 1).ToString();
            Unfixed_rows_count_tooltip = String.Join(Environment.NewLine, debug_file_analize_event.Unfixed_debugs);
            // Builds each display string as "HH:mm:ss:ff - text". For example, 12:30:05.42 with
            // "stop" gives "12:30:05:42 - stop". Chart-point matching and selected-item dragging
            // rebuild the same format to find entries.
            Undefined_debugs = (Undefined_debug_file_data.Select(d => d.DateTime.ToString("HH:mm:ss:ff") + " - " + d.String).ToList());
            Undefined_debugs_filtered = Undefined_debugs;
            Undefined_debug_filter = string.Empty;
            Selected_UnDefined_debug = string.Empty;
            // Navigation starts empty, so the arrow keys find nothing to step until filter text is
            // typed.
            UnDefined_selected_list = new List<string>();
        }


        public void Handle_chart_selected_point_event(ChartSelectedPointEvent chart_selected_point_event)
        {
            // Skips the lookup when no file has been analysed or the file had no text entries.
            if (Undefined_debug_file_data != null && Undefined_debug_file_data.Count > 0)
            {
                LiveCharts.ChartPoint clicked_chart_point = chart_selected_point_event.Point;
                // The cast expects the chart series to hold DateTimePoint values. Any other point
                // type throws here.
                DateTime timestamp = ((LiveCharts.Defaults.DateTimePoint)clicked_chart_point.Instance).DateTime;
                // Picks the entry with the smallest absolute tick distance. For example, with
                // entries at 10:00:00.00 and 10:00:01.00, a click at 10:00:00.70 picks the second
                // one (0.3 s against 0.7 s). OrderBy is stable, so on a tie the earlier entry
                // wins.
                DateTime closesttime = Undefined_debug_file_data.Select(undefined_timestamp => undefined_timestamp.DateTime).ToList().OrderBy(x => Math.Abs((timestamp.Ticks) - x.Ticks)).First();
                // The match uses the display text before the first '-', which still ends with the
                // space from " - ". E.g. "12:30:05:42 - stop" splits to "12:30:05:42 ". Entries
                // within the same hundredth of a second resolve to the first in the list. With no
                // match (the display list was cleared) nothing is selected.
                Selected_UnDefined_debug = Undefined_debugs.ToArray().FirstOrDefault(debug => debug.ToString().Split('-')[0] == closesttime.ToString("HH:mm:ss:ff") + " ")?.ToString();
            }
        }

        /// <summary>
        /// Clears the visible lists before loading and passes null as the path, unlike the drop
        /// handler, which always passes a file path. Enum.Parse relies on Selected_robot_type being
        /// one of the enum names offered in Robots_type.
        /// </summary>
        public void Browse_debug()
        {
            Clear_all();
            Manager.Load_debug_file((RobotType)Enum.Parse(typeof(RobotType), Selected_robot_type), null);
        }
        /// <summary>
        /// Uses the first newly selected name to find its debug type and list its parameter names.
        /// An empty AddedItems or an unknown name throws, the exception is swallowed, and the
        /// parameter list stays as it was.
        /// </summary>
        public void debug_type_selected_changed(SelectionChangedEventArgs selection_changed_event_args)
        {
            try
            {
                Selected_debug_name = selection_changed_event_args.AddedItems[0].ToString();
                Selected_debug = Standard_debug_file_data.Find(debug => debug.Debug_name == Selected_debug_name);
                Debug_parameters_list = new ObservableCollection<string>(Selected_debug.Debug_parameters.Select(param => param.Name));
            }
            catch (Exception exc)
            {

            }
        }
        /// <summary>
        /// Scrolls the newly selected text entry into view. A change with nothing added throws
        /// inside the try and is ignored.
        /// </summary>
        public void Undefined_debug_selected_changed(SelectionChangedEventArgs selection_changed_event_args)
        {
            try
            {
                (selection_changed_event_args.OriginalSource as ListBox).ScrollIntoView(selection_changed_event_args.AddedItems[0]);
            }
            catch
            {

            }
        }
        public void Debug_param_selected_changed(MouseButtonEventArgs selection_changed_event_args)
        {
            try
            {
                // Marks the mouse event handled so it stops routing past this handler.
                selection_changed_event_args.Handled = true;
                var debug_params_source = (ListBox)selection_changed_event_args.Source;
                // Finds the item under the pointer by hit-testing instead of reading SelectedItem.
                string selected_param_name = (string)GetDataFromListBox(debug_params_source, selection_changed_event_args.GetPosition(debug_params_source));
                DebugFileParamType dataObject = Selected_debug.Debug_parameters.Find(param => param.Name == selected_param_name);
                List<DateTime> timetamp_list = dataObject.Values.Select(x => x.Timestamp).ToList();
                List<double> values_list = dataObject.Values.Select(y => y.Value).ToList();
                // Timestamps and values come from the same Values list, so the two lists are the
                // same length and pair one to one.
                List<Parameter> parameter_list = timetamp_list.ZipAll(values_list, (a, b) => new Parameter(a, b, "HH.mm.ss.ff", "")).ToList();
                List<Graph> graph_list = new List<Graph> { new Graph(parameter_list) };
                GraphType graph = new GraphType(dataObject.Name, graph_list);
                // DoDragDrop blocks until the drop ends. The payload is a one-graph GraphType
                // named after the parameter.
                if (graph != null) DragDrop.DoDragDrop(debug_params_source, graph, DragDropEffects.Move);
            }
            catch (Exception exc)
            {

            }
        }
        public void Undefined_debug_param_selected_changed(MouseButtonEventArgs selection_changed_event_args)
        {
            try
            {
                var debug_params_source = (ListBox)selection_changed_event_args.Source;
                GraphType graph;
                List<Parameter> parameter_list = new List<Parameter>();
                List<Graph> graph_list = new List<Graph>();
                // In this branch all entries are dragged in file order, whatever the filter or the
                // selection. Each entry gets value 0 and keeps its text as the label.
                if (Drag_all_Undefined_debug)
                {
                    List<DateTime> undefined_debug_timetamp_list = Undefined_debug_file_data.Select(x => x.DateTime).ToList();
                    List<string> undefined_debug_strings_list = Undefined_debug_file_data.Select(x => x.String).ToList();
                    parameter_list = undefined_debug_timetamp_list.ZipAll(undefined_debug_strings_list,
                        (a, b) => new Parameter(a, 0, "HH.mm.ss.ff", b)).ToList();
                }
                else
                {
                    foreach (var debug_pair_item in Undefined_debug_file_data)
                    {
                        // Rebuilds the display string to compare it with the ListBox selection.
                        // Two entries with the same timestamp and text give the same string, so
                        // selecting one of them includes both.
                        if (debug_params_source.SelectedItems.Contains(debug_pair_item.DateTime.ToString("HH:mm:ss:ff") + " - " + debug_pair_item.String))
                        {
                            parameter_list.Add(new Parameter(debug_pair_item.DateTime, 0, "HH:mm:ss:ff", debug_pair_item.String));
                        }
                    }
                }

                graph_list = new List<Graph> { new Graph(parameter_list) };
                // Whichever branch ran, the entries travel as a single graph named "Text Debugs".
                graph = new GraphType("Text Debugs", graph_list);
                if (graph != null) DragDrop.DoDragDrop(debug_params_source, graph, DragDropEffects.Move);
            }
            catch (Exception exc)
            {

            }
        }
        public void Add_chart()
        {
            // Appends a new empty chart below the existing ones.
            Line_charts.Add(new LineChartUserControl());
        }
        public void Clear_parameters()
        {
            Debug_parameters_list = new ObservableCollection<string>();
        }
        public void Clear_Charts()
        {
            // Replacing the collection sends one notification instead of one per removal. The
            // empty chart that follows keeps a drop target on screen, as the constructor does.
            Line_charts = new ObservableCollection<LineChartUserControl>();
            Add_chart();
        }
        public void Debug_file_droped(DragEventArgs drag_event_args)
        {
            // Lists are cleared even when the drop carries no usable file.
            Clear_all();
            string file_path = string.Empty;
            if (drag_event_args.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first path is used when several files are dropped.
                file_path = ((string[])drag_event_args.Data.GetData(DataFormats.FileDrop))[0];
            }
            else if (drag_event_args.Data.GetDataPresent("FileGroupDescriptor"))
            {
                //see the shell structures defined in the shlobj.h MSDN documentation file.
                Stream descriptor_stream = (Stream)drag_event_args.Data.GetData("FileGroupDescriptor");
                byte[] fileGroupDescriptor = new byte[512];
                descriptor_stream.Read(fileGroupDescriptor, 0, 512);
                StringBuilder fileName = new StringBuilder("");
                // Bytes are read from offset 76 until a zero byte or the end of the 512-byte
                // buffer, each byte taken as one character, so only the first item's name is used.
                for (int i = 76; i < fileGroupDescriptor.Length && fileGroupDescriptor[i] != 0; i++)
                {
                    fileName.Append(Convert.ToChar(fileGroupDescriptor[i]));
                }
                descriptor_stream.Close();
                string Tempname = Path.GetTempPath();
                // GetFileName strips any folder part, so the copy lands directly in the temp
                // folder. FileMode.Create overwrites a file of the same name.
                string Filename = Path.Combine(Tempname, Path.GetFileName(fileName.ToString()));

                // The contents are read from position 0 and written out whole.
                MemoryStream contents_stream = (MemoryStream)drag_event_args.Data.GetData("FileContents", true);
                byte[] fileBytes = new byte[contents_stream.Length];
                contents_stream.Position = 0;
                contents_stream.Read(fileBytes, 0, (int)contents_stream.Length);
                FileStream fs = new FileStream(Filename, FileMode.Create);
                fs.Write(fileBytes, 0, fileBytes.Length);
                fs.Close();
                FileInfo fileInfo = new FileInfo(Filename);
                file_path = fileInfo.FullName;
            }
            // If neither format was present the path stays empty and nothing is loaded, but the
            // earlier Clear_all has already emptied the lists.
            if (file_path != string.Empty) Manager.Load_debug_file((RobotType)Enum.Parse(typeof(RobotType), Selected_robot_type), file_path);
        }

        public void Undefined_debug_filter_text_changed(TextChangedEventArgs text_changed_event_args)
        {
            // Matching is a case-sensitive substring search over all display strings, not over
            // Undefined_debugs_filtered. Empty text matches every entry.
            string text = (text_changed_event_args.OriginalSource as System.Windows.Controls.TextBox).Text;
            UnDefined_selected_list = Undefined_debugs.FindAll(a => a.Contains(text));
            UnDefined_selected_index = 0;
            // The first match is selected. When nothing matches, the previous selection stays.
            if (UnDefined_selected_list.Count > 0) Selected_UnDefined_debug = UnDefined_selected_list[UnDefined_selected_index];
        }
        /// <summary>
        /// Up and Left step back. Down, Right and Return step forward. Any other key does nothing.
        /// </summary>
        public void Undefined_debug_filter_next(KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.Key == Key.Up || keyEventArgs.Key == Key.Left)
            {
                Change_selected_undefined_debug(false);
            }
            else if (keyEventArgs.Key == Key.Down || keyEventArgs.Key == Key.Right || keyEventArgs.Key == Key.Return)
            {
                Change_selected_undefined_debug(true);
            }
        }
        public void Change_selected_undefined_debug(bool next)
        {
            if (next)
            {
                // Navigation wraps around: with three matches, next from index 2 goes to 0 and
                // previous from 0 goes to 2. With no matches the index ends at 0 or -1 and nothing
                // is selected. UnDefined_selected_list starts empty and is set by the analysis
                // event and the filter.
                if (UnDefined_selected_index < UnDefined_selected_list.Count - 1) UnDefined_selected_index++;
                else UnDefined_selected_index = 0;
            }
            else
            {
                if (UnDefined_selected_index >= 1) UnDefined_selected_index--;
                else UnDefined_selected_index = UnDefined_selected_list.Count - 1;
            }

            if (UnDefined_selected_list.Count > 0) Selected_UnDefined_debug = UnDefined_selected_list[UnDefined_selected_index];
        }

        /// <summary>
        /// Hit-tests the point, then walks up the visual tree until an element is an item container
        /// and returns that container's data item.
        /// </summary>
        private static object GetDataFromListBox(System.Windows.Controls.ListBox source, Point point)
        {
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.
                        ItemFromContainer(element);

                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.
                            GetParent(element) as UIElement;
                    }

                    // Reaching the ListBox itself means the click was on no item, such as padding
                    // or empty space, so null is returned.
                    if (element == source)
                    {
                        return null;
                    }
                }
                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Resets the lists, the selection and the fixed-row figures before a new load. The
        /// unfixed-row figures, the stored file data and the charts keep their values until the
        /// next analysis event.
        /// </summary>
        public void Clear_all()
        {
            Debug_types_list = new ObservableCollection<string>();
            Debug_parameters_list = new ObservableCollection<string>();
            Undefined_debugs = new List<String>();
            Undefined_debugs_filtered = new List<String>();
            Selected_UnDefined_debug = string.Empty;
            Fixed_rows_count_tooltip = string.Empty;
            Fixed_rows_count = string.Empty;
        }
    }
}
