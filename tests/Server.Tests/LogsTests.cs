/*
 * Runs Manager's SD-card, operation-log, debug-log and translation calls as the screens do, and
 * checks the events Publisher raises, which are caught with RobotFixture.Wait_for. Tests that need
 * a robot call fixture.Connect first, which stops the previous robot and starts a new one of the
 * given type, so deletions and erasures stay within one test. Shared static state, such as
 * periodic communication, the Browse_debug_file hook and Selected_language, is set back by each
 * test that changes it. This matters because all classes in the "Robot" collection share one
 * fixture and one Manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Server.Events;
using Xunit;
using static Server.GlobalVariables;

namespace Server.Tests
{
    /// <summary>
    /// The SD card, operation logs, debug-log analyzer and translations, through Manager as the
    /// screens call it.
    /// </summary>
    [Collection("Robot")]
    public class LogsTests
    {
        private readonly RobotFixture fixture;

        public LogsTests(RobotFixture fixture)
        {
            this.fixture = fixture;
        }

        #region SD card
        [Fact]
        public void Sd_card_files_are_listed_read_and_deleted()
        {
            fixture.Connect(RobotType.RX);
            SdCardEvent listed = fixture.Wait_for<SdCardEvent>(Manager.Get_sd_card_files_name);
            Assert.Equal(SdCardCommand.Get_files_name, listed.Sd_card_command);
            // The robot starts with 25 files, and the event's count and list must agree.
            Assert.Equal(25, listed.Files_count);
            Assert.Equal(25, listed.Sd_files.Count);

            string name = listed.Sd_files[1].Name;
            string content = fixture.Wait_for<SdCardEvent>(() => Manager.Get_sd_card_files_content(new List<string> { name })).File_content;
            // The read must return the whole file, over 4096 characters; 200 pieces after
            // splitting on '\n' means 199 newlines, as "a\nb" gives 2.
            Assert.True(content.Length > 4096);
            Assert.Equal(200, content.Split('\n').Length);

            SdCardEvent deleted = fixture.Wait_for<SdCardEvent>(() => Manager.Delete_sd_card_files(new List<string> { name }));
            Assert.Equal(SdCardCommand.Delete_file, deleted.Sd_card_command);
            Assert.Equal(name, deleted.File_name);
            // A delete answers with the list as it now stands: the name is gone and the count
            // falls from 25 to 24.
            Assert.DoesNotContain(deleted.Sd_files, file => file.Name == name);
            Assert.Equal(24, deleted.Files_count);

            SdCardEvent read_deleted = fixture.Wait_for<SdCardEvent>(() => Manager.Get_sd_card_files_content(new List<string> { name }));
            // A name no longer on the card is answered with Read_less and a message in place of
            // the content.
            Assert.Equal(SdCardCommand.Read_less, read_deleted.Sd_card_command);
            Assert.Equal(name + " is not on the SD card", read_deleted.File_content);
            // Turns periodic communication back on so the keep-alive runs for later tests.
            Manager.Robot_enable_periodic_communication(true, 0);
        }

        [Fact]
        public void A_delete_with_no_file_chosen_leaves_telemetry_and_the_keep_alive_running()
        {
            fixture.Connect(RobotType.RX);
            Manager.Robot_enable_telemetry(true, 50);
            try
            {
                Manager.Delete_sd_card_files(new List<string>());
                // Frames already on their way when the stream would have stopped.
                Thread.Sleep(300);
                // The empty action only listens: a telemetry frame within 1000 ms after the pause
                // shows the stream outlived the call.
                Assert.NotNull(fixture.Wait_for<TelemetryResponseEvent>(() => { }, null, 1000));
                // A robot is reported lost only while the keep-alive polls it, so RobotType.None
                // after Answering goes false proves polling survived; ?. turns a timeout into a
                // null that fails the comparison.
                Assert.Equal(RobotType.None, fixture.Wait_for<ConnectedRobotChangeEvent>(() => fixture.Robot.Answering = false)?.Robot_type);
            }
            finally
            {
                // In finally so that a failed assert still leaves the stream off and polling on
                // for the next test.
                Manager.Robot_enable_telemetry(false);
                Manager.Robot_enable_periodic_communication(true, 0);
            }
        }
        #endregion

        #region Operation logs
        [Fact]
        public void Operation_logs_arrive_as_tables_and_an_erase_raises_them_as_the_robot_now_holds_them()
        {
            fixture.Connect(RobotType.RX);
            OperationLogResponseEvent logs = fixture.Wait_for<OperationLogResponseEvent>(Manager.Get_operation_log_data);
            Assert.Equal(10, logs.Operation_events_log_table.Rows.Count);
            Assert.Equal(typeof(DateTime), logs.Battery_run_time_log_table.Columns[0].DataType);
            Assert.Equal(10, logs.Battery_run_time_log_table.Rows.Count);

            // Erasing one log raises both tables again: the battery rows are gone while the 10
            // operation events stay.
            logs = fixture.Wait_for<OperationLogResponseEvent>(Manager.Erase_battery_run_time_log_data);
            Assert.Empty(logs.Battery_run_time_log_table.Rows);
            Assert.Equal(10, logs.Operation_events_log_table.Rows.Count);

            // After the second erase both tables are empty, so each erase clears only its own log.
            logs = fixture.Wait_for<OperationLogResponseEvent>(Manager.Erase_operation_log_data);
            Assert.Empty(logs.Operation_events_log_table.Rows);
            Assert.Empty(logs.Battery_run_time_log_table.Rows);
        }

        [Fact]
        public void A_silent_robot_gives_no_log_tables()
        {
            fixture.Connect(RobotType.RX);
            // Set before the request, so the event still comes, but with both tables null.
            fixture.Robot.Answering = false;
            OperationLogResponseEvent logs = fixture.Wait_for<OperationLogResponseEvent>(Manager.Get_operation_log_data);
            Assert.Null(logs.Operation_events_log_table);
            Assert.Null(logs.Battery_run_time_log_table);
            Assert.Null(Manager.Last_robot_operation_get_tables());
        }

        [Fact]
        public void Last_robot_operations_arrive_as_a_table()
        {
            fixture.Connect(RobotType.RX);
            Assert.Equal(10, Manager.Last_robot_operation_get_tables().Rows.Count);
        }
        #endregion

        #region Debug log analyzer
        private static readonly string Sample_log = Path.Combine(AppContext.BaseDirectory, "Data", "Sample_debug.log");

        [Fact]
        public void A_debug_log_yields_its_records_and_undefined_lines()
        {
            DebugFileAnalizeEvent analysis = fixture.Wait_for<DebugFileAnalizeEvent>(() => Manager.Load_debug_file(RobotType.RX, Sample_log));
            Assert.Equal(new[] { "BATTERY", "MOTORS", "BLADE" }, analysis.Standard_debug_file_data.Select(debug => debug.Debug_name));
            Assert.Equal(new[] { "Fixed debugs:", "BATTERY", "MOTORS" }, analysis.Fixed_debugs);
            Assert.Equal(new[] { "Unfixed debugs:", "BLADE" }, analysis.Unfixed_debugs);

            // Voltage gathers one value per BATTERY line, 28.4 and 28.3, and the first was stamped
            // 10:00:00.500.
            DebugFileParamType voltage = analysis.Standard_debug_file_data[0].Debug_parameters.Single(param => param.Name == "Voltage");
            Assert.Equal(new[] { 28.4, 28.3 }, voltage.Values.Select(value => value.Value));
            Assert.Equal(new TimeSpan(0, 10, 0, 0, 500), voltage.Values[0].Timestamp.TimeOfDay);
            DebugFileParamType rpm = analysis.Standard_debug_file_data[2].Debug_parameters.Single(param => param.Name == "rpm");
            Assert.Equal(new[] { 2950.0, 3010.0 }, rpm.Values.Select(value => value.Value));

            // A BATTERY line short of a value and a GPS line (a record of other robot types) match no record.
            Assert.Equal(new[] { "Robot start", "BATTERY: 28.2, 1.3", "GPS: 32.08, 34.78, 7", "Bumper pressed" },
                analysis.Undefined_debug_file_data.Select(line => line.String));
            // Undefined lines keep their timestamps; the fourth, "Bumper pressed", was stamped
            // 10:00:03.500.
            Assert.Equal(new TimeSpan(0, 10, 0, 3, 500), analysis.Undefined_debug_file_data[3].DateTime.TimeOfDay);
        }

        [Fact]
        public void The_robot_type_chooses_the_fixed_records()
        {
            DebugFileAnalizeEvent analysis = fixture.Wait_for<DebugFileAnalizeEvent>(() => Manager.Load_debug_file(RobotType.RS, Sample_log));
            // For RS the GPS record is fixed too, whereas for RX its line lands among the
            // undefined ones.
            Assert.Equal(new[] { "Fixed debugs:", "BATTERY", "MOTORS", "GPS" }, analysis.Fixed_debugs);
        }

        [Fact]
        public void Without_a_path_the_user_picks_the_file_and_picking_none_raises_nothing()
        {
            try
            {
                // Manager calls this static hook for a path when given null; returning null is the
                // user picking nothing.
                Manager.Browse_debug_file = () => null;
                // With a 0 ms timeout only an event raised before Load_debug_file returns counts,
                // and none may be raised.
                Assert.Null(fixture.Wait_for<DebugFileAnalizeEvent>(() => Manager.Load_debug_file(RobotType.RX, null), null, 0));
                Manager.Browse_debug_file = () => Sample_log;
                Assert.Equal(3, fixture.Wait_for<DebugFileAnalizeEvent>(() => Manager.Load_debug_file(RobotType.RX, null)).Standard_debug_file_data.Count);
            }
            finally
            {
                Manager.Browse_debug_file = null;
            }
        }
        #endregion

        #region Translations
        [Fact]
        public void An_added_language_key_is_in_the_table_after_saving_and_loading()
        {
            Manager.Load_default_app_translations();
            // The source string holds a tab and a newline, which must survive saving and loading.
            Manager.Add_language_key(new TranslationRowType("Start\ttest\nnow", "Start_button", 120, "Bold", "Segoe UI", "Normal", "Normal", 14.5, -1, false));
            // A second add with the same source string replaces the first: after reloading exactly
            // one key matches, and it has this call's width of 130.
            Manager.Add_language_key(new TranslationRowType("Start\ttest\nnow", "Start_button", 130, "Bold", "Segoe UI", "Normal", "Normal", 14.5, -1, true));
            Manager.Release_excel_file();
            Manager.Load_default_app_translations();

            TranslationRowType key = Languages_dictionary.Keys.Single(row => row.Source_string == "Start\ttest\nnow");
            Assert.Equal(("Start_button", 130.0, 14.5, ""), (key.Controller_name, key.Max_witdh, key.Font_size, Languages_dictionary[key]));
        }

        [Fact]
        public void The_shipped_translations_load_whole_and_the_chosen_language_is_kept()
        {
            File.Delete(Path.Combine(Manager.Data_folder, "Translations.txt"));
            Manager.Load_default_app_translations();
            // Every shipped line but one becomes an entry, so for example 101 lines give 100
            // entries.
            Assert.Equal(File.ReadLines(Manager.Shipped_file("Translations.txt")).Count() - 1, Languages_dictionary.Count);
            Assert.DoesNotContain(string.Empty, Languages_dictionary.Values);
            Assert.Equal("Größe", Languages_dictionary.Single(pair => pair.Key.Controller_name == "SizeTextBlock").Value);
            try
            {
                // Selected_language is static; set to German, saved, blanked and reloaded, it
                // comes back as German, so the choice is read from the saved file.
                Selected_language = LanguagesType.German;
                Manager.Release_excel_file();
                Selected_language = LanguagesType.Blank;
                Manager.Load_default_app_translations();
                Assert.Equal(LanguagesType.German, Selected_language);
            }
            finally
            {
                // Blank is saved again so that German does not carry into later tests.
                Selected_language = LanguagesType.Blank;
                Manager.Release_excel_file();
            }
        }
        #endregion
    }
}
