namespace ZALVEFEN
{
    /// <summary>
    /// The data history screen and the base of its parts, which follow its size through Data_history_actual_height and Data_history_max_width.
    /// </summary>
    public class DataHistoryViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();

        private static volatile DataHistoryViewModel instance;

        public static DataHistoryViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new DataHistoryViewModel();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
