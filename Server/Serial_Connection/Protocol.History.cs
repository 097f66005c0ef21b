using System.Collections.Generic;

namespace Server.Serial_Connection
{
    /// <summary>
    /// The data-history lines received from the robot, which the tab view rebuilds its text from
    /// on each RobotRX_DataAvailable.
    /// </summary>
    public partial class Protocol
    {
        private static readonly object lockObj = new object();

        private static volatile Protocol instance;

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

        public List<string> Data_hist_messages { get; } = new List<string>();
    }
}
