using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using Server.RobotAPI;

namespace Server.Serial_Connection
{
    /// <summary>
    /// The text history of what the robot sent on its own (debug lines, analog data), which the
    /// debug screen shows. Manager adds the lines and raises RobotRX_DataAvailable for each.
    /// </summary>
    public partial class Protocol
    {
        private static readonly object lockObj = new object();

        #region Variables
        private static volatile Protocol instance;
        /// <summary>
        /// The screen rebuilds its text from the whole history on every line, so only the last ones are kept.
        /// </summary>
        private const int Max_history_lines = 500;
        #endregion

        #region Properties
        public static Protocol Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new Protocol();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// A queue, so the screen can enumerate it while the link thread adds lines.
        /// </summary>
        public ConcurrentQueue<string> Data_hist_messages { get; } = new ConcurrentQueue<string>();
        #endregion

        #region Methods
        /// <summary>
        /// The read loop of both ends of the serial link: hands on each valid frame while reading
        /// goes on, and ends when the port closes.
        /// </summary>
        public static void Read_frames(SerialPort port, Func<bool> reading, Action<KeyValuePair<ApiMessageId, byte[]>> on_frame)
        {
            Frame_reader reader = new Frame_reader();
            byte[] buffer = new byte[4096];
            while (reading())
            {
                int count;
                try
                {
                    count = port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    break;
                }
                reader.Add(buffer, count).ForEach(on_frame);
            }
        }

        internal void Add_history_line(string line)
        {
            Data_hist_messages.Enqueue(line);
            while (Data_hist_messages.Count > Max_history_lines && Data_hist_messages.TryDequeue(out _))
            {
            }
        }
        #endregion
    }
}
