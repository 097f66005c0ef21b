/*
 * Holds the data history's operation data view model as one lazily created object shared by every
 * caller of Instance.
 */
namespace ZALVEFEN
{
    /// <summary>
    /// The data of one operation in the data history.
    /// </summary>
    public class DataHistoryOperationDataViewModel : DataHistoryViewModel
    {
        private static readonly object lockObj = new object();

        private static volatile DataHistoryOperationDataViewModel instance;

        public static new DataHistoryOperationDataViewModel Instance
        {
            get
            {
                // Double-checked locking: the volatile field is tested without the lock, and again
                // under it, so racing first calls construct only one object.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new DataHistoryOperationDataViewModel();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
