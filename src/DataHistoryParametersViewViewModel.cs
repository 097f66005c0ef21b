/*
 * Keeps one shared view model for the data history's parameters view, created lazily when Instance
 * is first read.
 */
namespace ZALVEFEN
{
    /// <summary>
    /// The parameters view of the data history.
    /// </summary>
    public class DataHistoryParametersViewViewModel : DataHistoryViewModel
    {
        private static readonly object lockObj = new object();

        private static volatile DataHistoryParametersViewViewModel instance;

        public static new DataHistoryParametersViewViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new DataHistoryParametersViewViewModel();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
