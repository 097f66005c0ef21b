/*
 * Gives the operation selection part of the data history a single shared view model, built on the
 * first read of Instance.
 */
namespace ZALVEFEN
{
    /// <summary>
    /// The choice of operation shown in the data history.
    /// </summary>
    public class DataHistoryOperationSelectionViewModel : DataHistoryViewModel
    {
        private static readonly object lockObj = new object();

        private static volatile DataHistoryOperationSelectionViewModel instance;

        /// <summary>
        /// Declared new to hide DataHistoryViewModel.Instance; code that reads Instance through
        /// this type gets this object, not the base screen's.
        /// </summary>
        public static new DataHistoryOperationSelectionViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the object while this one waited.
                        if (instance == null)
                        {
                            instance = new DataHistoryOperationSelectionViewModel();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
