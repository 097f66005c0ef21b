namespace ZALVEFEN
{
    /// <summary>
    /// The data history dashboard, refreshed when its main tab is selected.
    /// </summary>
    public class DataHistoryDashboardViewModel : DataHistoryViewModel
    {
        private static readonly object lockObj = new object();

        private static volatile DataHistoryDashboardViewModel instance;

        public static new DataHistoryDashboardViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new DataHistoryDashboardViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Called each time the data history tab is selected. The dashboard keeps no robot field
        /// of its own, so there is nothing to refresh from the connected robot yet.
        /// </summary>
        public void Check_for_connected_robot_information()
        {
        }
    }
}
