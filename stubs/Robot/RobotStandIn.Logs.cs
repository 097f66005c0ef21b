// Stands in for the robot's SD card and logs: the files on its card (debug logs), its
// operation-event and battery run-time logs, and the list of its last operations.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Server.RobotAPI;
using Server.Serial_Connection;
using static Server.GlobalVariables;

namespace Robot
{
    public partial class RobotStandIn
    {
        #region Variables
        private const int Sd_names_per_answer = 20;
        private const int Sd_chars_per_answer = 4096;

        /// <summary>
        /// The card's files by name: more than one page of names, each file longer than one answer.
        /// </summary>
        private readonly SortedDictionary<string, string> sd_files = new SortedDictionary<string, string>();
        private readonly DataTable operation_events = Protocol.New_table("Time", "Event", "Code");
        private readonly DataTable battery_run_time = Protocol.New_table("Time", "Run time [min]", "Battery [mV]");
        private readonly DataTable last_operations = Protocol.New_table("Start", "Duration [min]", "Area [m2]", "End reason");
        #endregion

        partial void Register_logs()
        {
            DateTime start = DateTime.Today.AddHours(9);
            for (int file = 1; file <= 25; file++)
            {
                sd_files["LOG" + file.ToString("D3") + ".TXT"] = string.Join("\n", Enumerable.Range(0, 200).Select(line =>
                    start.AddSeconds(line).ToString("HH:mm:ss:ff", CultureInfo.InvariantCulture) + (line % 10 == 0 ? " Robot state " + line : " BATTERY: " + (28 - line / 100.0).ToString(CultureInfo.InvariantCulture) + ", 1.2, " + (30 + file))));
            }
            string[] events = { "Start mowing", "Lift", "Bumper", "Back to base", "Charging" };
            for (int i = 0; i < 10; i++)
            {
                operation_events.Rows.Add(start.AddMinutes(-i * 47), events[i % events.Length], (i % events.Length + 1).ToString());
                battery_run_time.Rows.Add(start.AddDays(-i), (90 + i).ToString(), (28400 - i * 10).ToString());
                last_operations.Rows.Add(start.AddHours(-i * 5), (60 + i).ToString(), (400 + i * 3).ToString(), events[(i + 3) % events.Length]);
            }
            Handlers[ApiMessageId.Sd_card] = Sd_card_request;
            Handlers[ApiMessageId.Operation_log] = request =>
            {
                OperationLogCommand command = (OperationLogCommand)request[0];
                DataTable log = command == OperationLogCommand.Get_events || command == OperationLogCommand.Erase_events ? operation_events : battery_run_time;
                if (command >= OperationLogCommand.Erase_events)
                {
                    log.Rows.Clear();
                }
                return Protocol.Payload(w => Protocol.Write_table(w, log));
            };
            Handlers[ApiMessageId.Last_operation] = request => Protocol.Payload(w => Protocol.Write_table(w, last_operations));
        }

        /// <summary>
        /// Lists a page of names, sends a part of a file from an offset, or deletes a file.
        /// </summary>
        private byte[] Sd_card_request(byte[] request)
        {
            BinaryReader reader = Protocol.Reader(request);
            switch ((SdCardCommand)reader.ReadByte())
            {
                case SdCardCommand.Get_files_name:
                    List<string> page = sd_files.Keys.Skip(reader.ReadInt32()).Take(Sd_names_per_answer).ToList();
                    return Protocol.Payload(w =>
                    {
                        w.Write(sd_files.Count);
                        w.Write(page.Count);
                        page.ForEach(name => w.Write(name));
                    });
                case SdCardCommand.Read_less:
                    bool found = sd_files.TryGetValue(reader.ReadString(), out string content);
                    int offset = reader.ReadInt32();
                    return Protocol.Payload(w =>
                    {
                        w.Write(found);
                        if (found)
                        {
                            w.Write(content.Length);
                            w.Write(content.Substring(offset, Math.Min(Sd_chars_per_answer, content.Length - offset)));
                        }
                    });
                default:
                    bool deleted = sd_files.Remove(reader.ReadString());
                    return Protocol.Payload(w => w.Write(deleted));
            }
        }
    }
}
