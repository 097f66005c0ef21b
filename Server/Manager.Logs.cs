using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Server.Events;
using Server.RobotAPI;
using Server.Serial_Connection;
using static Server.GlobalVariables;

namespace Server
{
    /// <summary>
    /// The robot's SD card and logs, the debug-log analyzer, and the translations table.
    /// </summary>
    public static partial class Manager
    {
        #region Variables
        /// <summary>
        /// Set by the GUI to an open-file dialog that returns the chosen path, or null. Load_debug_file
        /// calls it when it is given no path: Server references no WPF, so it cannot show the dialog.
        /// </summary>
        public static Func<string> Browse_debug_file;

        private const string Translations_file = "Translations.txt";
        private const string Language_file = "Language.txt";
        private const string Translations_header = "Source\tControl\tMax width\tFont weight\tFont family\tFont style\tFont stretch\tFont size\tTranslation";
        private const string Debug_records_file = "Debug_records.txt";
        #endregion

        #region SD card
        // An Sd_card request starts with the SdCardCommand byte:
        //   Get_files_name, int first index -> int files count, int n, n names (a page of the list)
        //   Read_less, string name, int offset -> bool found, then int length and the text from offset
        //   Delete_file, string name -> bool deleted

        public static void Get_sd_card_files_name()
        {
            Run_sd_card_command(() => Publish_sd_files(SdCardCommand.Get_files_name, null));
        }

        /// <summary>
        /// The screen shows one text, so the files are read into one; with several, each is headed
        /// by its name.
        /// </summary>
        public static void Get_sd_card_files_content(List<string> file_names)
        {
            Run_sd_card_command(() => Publisher.Instance.Publish_event(new SdCardEvent
            {
                Sd_card_command = SdCardCommand.Read_less,
                File_name = file_names.FirstOrDefault(),
                File_content = file_names.Count == 1 ? Read_sd_file(file_names[0])
                    : string.Join(Environment.NewLine, file_names.Select(name => "== " + name + " ==" + Environment.NewLine + Read_sd_file(name)))
            }));
        }

        /// <summary>
        /// One event per file: the screen selects the file after the one named. With no file chosen
        /// nothing is sent and no event follows to resume it, so periodic communication is not stopped.
        /// </summary>
        public static void Delete_sd_card_files(List<string> file_names)
        {
            if (file_names.Count == 0)
            {
                return;
            }
            Run_sd_card_command(() =>
            {
                foreach (string name in file_names)
                {
                    Send_request(ApiMessageId.Sd_card, Protocol.Payload(w => { w.Write((byte)SdCardCommand.Delete_file); w.Write(name); }));
                    Publish_sd_files(SdCardCommand.Delete_file, name);
                }
            });
        }

        /// <summary>
        /// The periodic messages are stopped so the card's answers have the link to themselves; the
        /// screen's SdCardEvent handler starts them again. A worker thread runs the exchange, so a
        /// long file does not freeze the screen (its handler marshals itself).
        /// </summary>
        private static void Run_sd_card_command(Action command)
        {
            Robot_enable_periodic_communication(false, 0);
            new Thread(() =>
            {
                try
                {
                    command();
                }
                catch (Exception ex)
                {
                    Catch_exception(ex, nameof(Run_sd_card_command));
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The list comes a page at a time with the card's files count. A page that does not come
        /// ends the list: the screen shows the files missed as count minus received.
        /// </summary>
        private static void Publish_sd_files(SdCardCommand command, string file_name)
        {
            List<SdFileType> files = new List<SdFileType>();
            int files_count = 0;
            byte[] answer;
            while ((answer = Send_request(ApiMessageId.Sd_card, Protocol.Payload(w => { w.Write((byte)SdCardCommand.Get_files_name); w.Write(files.Count); }))) != null)
            {
                BinaryReader reader = Protocol.Reader(answer);
                files_count = reader.ReadInt32();
                int page_count = reader.ReadInt32();
                for (int i = 0; i < page_count; i++)
                {
                    files.Add(new SdFileType { Name = reader.ReadString() });
                }
                if (page_count == 0 || files.Count >= files_count)
                {
                    break;
                }
            }
            Publisher.Instance.Publish_event(new SdCardEvent { Sd_card_command = command, Sd_files = files, Files_count = files_count, File_name = file_name });
        }

        /// <summary>
        /// A file longer than one frame holds comes in parts, each asked for by its offset.
        /// </summary>
        private static string Read_sd_file(string name)
        {
            StringBuilder content = new StringBuilder();
            while (true)
            {
                byte[] answer = Send_request(ApiMessageId.Sd_card, Protocol.Payload(w => { w.Write((byte)SdCardCommand.Read_less); w.Write(name); w.Write(content.Length); }));
                if (answer == null)
                {
                    return "The robot did not answer while reading " + name;
                }
                BinaryReader reader = Protocol.Reader(answer);
                if (!reader.ReadBoolean())
                {
                    return name + " is not on the SD card";
                }
                int length = reader.ReadInt32();
                string part = reader.ReadString();
                content.Append(part);
                if (part.Length == 0 || content.Length >= length)
                {
                    return content.ToString();
                }
            }
        }
        #endregion

        #region Operation logs
        /// <summary>
        /// A log the robot does not send stays null, and the screen hides its table.
        /// </summary>
        public static void Get_operation_log_data()
        {
            Publisher.Instance.Publish_event(new OperationLogResponseEvent
            {
                Operation_events_log_table = Request_table(ApiMessageId.Operation_log, (byte)OperationLogCommand.Get_events),
                Battery_run_time_log_table = Request_table(ApiMessageId.Operation_log, (byte)OperationLogCommand.Get_battery_run_time)
            });
        }

        /// <summary>
        /// The screen is then given both logs as the robot now holds them, as on connect.
        /// </summary>
        public static void Erase_operation_log_data()
        {
            Request_table(ApiMessageId.Operation_log, (byte)OperationLogCommand.Erase_events);
            Get_operation_log_data();
        }

        /// <summary>
        /// Followed by both logs, as the operation events' erase.
        /// </summary>
        public static void Erase_battery_run_time_log_data()
        {
            Request_table(ApiMessageId.Operation_log, (byte)OperationLogCommand.Erase_battery_run_time);
            Get_operation_log_data();
        }

        /// <summary>
        /// The robot's recent operations, or null when it does not answer (the screen then keeps
        /// its table).
        /// </summary>
        public static DataTable Last_robot_operation_get_tables()
        {
            return Request_table(ApiMessageId.Last_operation);
        }

        private static DataTable Request_table(ApiMessageId id, params byte[] payload)
        {
            byte[] answer = Send_request(id, payload);
            return answer == null ? null : Protocol.Read_table(Protocol.Reader(answer));
        }
        #endregion

        #region Debug log analyzer
        // A robot debug log has one print a line: its time as "HH:mm:ss:ff" (the analyzer's own
        // format), a space, and the text. A text that is a record is one of
        //   NAME: v1, v2, ...         a fixed record: Data/Debug_records.txt names its values for the robot type
        //   NAME: p1=v1, p2=v2, ...   an unfixed record: it names its values itself
        // with numbers written in the invariant culture. Every other line is undefined and kept with
        // its time; a line with no time takes the time before it.

        /// <summary>
        /// With no path the user picks the file; if none is picked, no event is raised: the analyzer
        /// would show a count of -1 for empty name lists, whose first item is their title.
        /// </summary>
        public static void Load_debug_file(RobotType robot_type, string file_path)
        {
            try
            {
                file_path = file_path ?? Browse_debug_file?.Invoke();
                if (string.IsNullOrEmpty(file_path))
                {
                    return;
                }
                Dictionary<string, string[]> layouts = Read_table_file(Shipped_file(Debug_records_file))
                    .Where(cells => cells[0] == "*" || cells[0].Split(',').Contains(robot_type.ToString()))
                    .ToDictionary(cells => cells[1], cells => cells[2].Split(','));
                DebugFileAnalizeEvent analysis = new DebugFileAnalizeEvent
                {
                    Standard_debug_file_data = new List<DebugFileDataType>(),
                    Undefined_debug_file_data = new List<DateTimeStringPair>(),
                    Fixed_debugs = new List<string> { "Fixed debugs:" },
                    Unfixed_debugs = new List<string> { "Unfixed debugs:" }
                };
                DateTime time = DateTime.Today;
                foreach (string line in File.ReadLines(file_path))
                {
                    string text = line;
                    Match timed = Regex.Match(line, @"^(\d\d:\d\d:\d\d:\d\d) (.*)$");
                    if (timed.Success && DateTime.TryParseExact(timed.Groups[1].Value, "HH:mm:ss:ff", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime line_time))
                    {
                        time = line_time;
                        text = timed.Groups[2].Value;
                    }
                    if (!Add_debug_record(analysis, layouts, time, text))
                    {
                        analysis.Undefined_debug_file_data.Add(new DateTimeStringPair { DateTime = time, String = text });
                    }
                }
                Publisher.Instance.Publish_event(analysis);
            }
            catch (Exception ex)
            {
                Catch_exception(ex, nameof(Load_debug_file), 0, file_path);
            }
        }

        /// <summary>
        /// Adds the text's values to its record's series, if the text is a record whose values are
        /// all numbers and, for a fixed record, as many as its layout names.
        /// </summary>
        private static bool Add_debug_record(DebugFileAnalizeEvent analysis, Dictionary<string, string[]> layouts, DateTime time, string text)
        {
            Match record = Regex.Match(text, @"^(\w+): (.+)$");
            if (!record.Success)
            {
                return false;
            }
            string name = record.Groups[1].Value;
            string[] items = record.Groups[2].Value.Split(',').Select(item => item.Trim()).ToArray();
            bool is_fixed = layouts.TryGetValue(name, out string[] names);
            if (!is_fixed)
            {
                names = items.Select(item => Regex.Match(item, @"^(\w+)=").Groups[1].Value).ToArray();
                items = items.Select(item => item.Substring(item.IndexOf('=') + 1)).ToArray();
            }
            double[] values = new double[items.Length];
            if (names.Length != items.Length || names.Contains("")
                || Enumerable.Range(0, items.Length).Any(i => !double.TryParse(items[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])))
            {
                return false;
            }
            DebugFileDataType debug = analysis.Standard_debug_file_data.Find(data => data.Debug_name == name);
            if (debug == null)
            {
                analysis.Standard_debug_file_data.Add(debug = new DebugFileDataType { Debug_name = name });
                (is_fixed ? analysis.Fixed_debugs : analysis.Unfixed_debugs).Add(name);
            }
            for (int i = 0; i < names.Length; i++)
            {
                DebugFileParamType parameter = debug.Debug_parameters.Find(param => param.Name == names[i]);
                if (parameter == null)
                {
                    debug.Debug_parameters.Add(parameter = new DebugFileParamType { Name = names[i] });
                }
                parameter.Values.Add(new DebugFileValueType { Timestamp = time, Value = values[i] });
            }
            return true;
        }
        #endregion

        #region Translations
        // The translations table: a title line, then one key a line, tab-separated, in the columns of
        // Translations_header. Tabs, line ends and backslashes in a text are written \t, \n, \r, \\.

        /// <summary>
        /// The copy saved in the data folder wins over the table shipped with the program. The language
        /// chosen in the last run is taken before any label is made: a label is translated only once.
        /// </summary>
        public static void Load_default_app_translations()
        {
            try
            {
                string saved = Path.Combine(Data_folder, Translations_file);
                Languages_dictionary.Clear();
                foreach (string[] cells in Read_table_file(File.Exists(saved) ? saved : Shipped_file(Translations_file)))
                {
                    Languages_dictionary.Add(new TranslationRowType(cells[0], cells[1], double.Parse(cells[2], CultureInfo.InvariantCulture), cells[3], cells[4],
                        cells[5], cells[6], double.Parse(cells[7], CultureInfo.InvariantCulture), Languages_dictionary.Count, true), cells[8]);
                }
                if (File.Exists(Path.Combine(Data_folder, Language_file)))
                {
                    Selected_language = (LanguagesType)Enum.Parse(typeof(LanguagesType), File.ReadAllText(Path.Combine(Data_folder, Language_file)));
                }
            }
            catch (Exception ex)
            {
                Catch_exception(ex, nameof(Load_default_app_translations));
            }
        }

        /// <summary>
        /// A known key (same text in the same control) is replaced by the new one with its new width
        /// and font, keeping its translation and row; a new key gets an empty translation.
        /// </summary>
        public static void Add_language_key(TranslationRowType row)
        {
            TranslationRowType key = Languages_dictionary.Keys.FirstOrDefault(known => known.Source_string == row.Source_string && known.Controller_name == row.Controller_name);
            string translation = string.Empty;
            row.Row_index = Languages_dictionary.Count;
            if (key != null)
            {
                translation = Languages_dictionary[key];
                row.Row_index = key.Row_index;
                Languages_dictionary.Remove(key);
            }
            Languages_dictionary.Add(row, translation);
        }

        /// <summary>
        /// Saves the table and the chosen language at exit to the data folder, so the shipped table need
        /// not be writable.
        /// </summary>
        public static void Release_excel_file()
        {
            try
            {
                File.WriteAllText(Path.Combine(Data_folder, Language_file), Selected_language.ToString());
                File.WriteAllLines(Path.Combine(Data_folder, Translations_file), new[] { Translations_header }.Concat(Languages_dictionary.OrderBy(pair => pair.Key.Row_index)
                    .Select(pair => string.Join("\t", new[] { pair.Key.Source_string, pair.Key.Controller_name, pair.Key.Max_witdh.ToString("R", CultureInfo.InvariantCulture),
                        pair.Key.Font_weight, pair.Key.Font_family, pair.Key.Font_style, pair.Key.Font_stretch, pair.Key.Font_size.ToString("R", CultureInfo.InvariantCulture), pair.Value }
                        .Select(cell => (cell ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"))))));
            }
            catch (Exception ex)
            {
                Catch_exception(ex, nameof(Release_excel_file));
            }
        }
        #endregion

        #region Data files
        /// <summary>
        /// The rows of a tab-separated table file, after its title line.
        /// </summary>
        private static IEnumerable<string[]> Read_table_file(string path)
        {
            return File.ReadLines(path).Skip(1).Where(line => line != string.Empty)
                .Select(line => line.Split('\t').Select(cell => Regex.Replace(cell, @"\\(.)", escape => escape.Groups[1].Value == "t" ? "\t"
                    : escape.Groups[1].Value == "n" ? "\n" : escape.Groups[1].Value == "r" ? "\r" : escape.Groups[1].Value)).ToArray());
        }
        #endregion
    }
}
