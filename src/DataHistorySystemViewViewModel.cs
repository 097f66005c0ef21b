/*
 * Provides the data history's system view with a single view model, constructed the first time
 * Instance is read.
 */
namespace ZALVEFEN
{
    /// <summary>
    /// The system view part of the data history.
    /// </summary>
    public class DataHistorySystemViewViewModel : DataHistoryViewModel
    {
        private static readonly object lockObj = new object();

        /// <summary>
        /// volatile makes the object written under the lock visible to threads that read the field
        /// outside it.
        /// </summary>
        private static volatile DataHistorySystemViewViewModel instance;

        public static new DataHistorySystemViewViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new DataHistorySystemViewViewModel();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
