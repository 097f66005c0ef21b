/*
 * Keeps one remote control view model for the whole program, made on first use of Instance.
 */
namespace ZALVEFEN
{
    /// <summary>
    /// The remote control flyout; it follows the shared style and size changes.
    /// </summary>
    public class RemoteControlViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();

        /// <summary>
        /// Volatile, because the first check reads it without taking the lock.
        /// </summary>
        private static volatile RemoteControlViewModel instance;

        public static RemoteControlViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        // Checked again inside the lock, since another thread may have made it in
                        // the meantime.
                        if (instance == null)
                        {
                            instance = new RemoteControlViewModel();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
