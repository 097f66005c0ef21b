/*
 * Supplies one lazily built, shared view model for the robot settings part of the data history.
 */
namespace ZALVEFEN
{
    /// <summary>
    /// The robot settings part of the data history.
    /// </summary>
    public class DataHistorySettingsViewModel : DataHistoryViewModel
    {
        /// <summary>
        /// Each subclass has its own lock and field, so its singleton is separate from the base
        /// class's and from its siblings'.
        /// </summary>
        private static readonly object lockObj = new object();

        private static volatile DataHistorySettingsViewModel instance;

        public static new DataHistorySettingsViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new DataHistorySettingsViewModel();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
