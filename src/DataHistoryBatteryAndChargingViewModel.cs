/*
 * Keeps one shared battery-and-charging data history view model, created on the first read of
 * Instance. A lock plus a second null check make concurrent first readers get the same object.
 */
namespace ZALVEFEN
{
    public class DataHistoryBatteryAndChargingViewModel : DataHistoryViewModel
    {
        /// <summary>
        /// Volatile, so a thread that skips the lock because the field is already set sees the
        /// fully built object.
        /// </summary>
        static volatile DataHistoryBatteryAndChargingViewModel instance;
        private static readonly object lockObj = new object();
        public static DataHistoryBatteryAndChargingViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)               //double check for null pointer
                        {
                            instance = new DataHistoryBatteryAndChargingViewModel();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
