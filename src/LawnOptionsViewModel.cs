/*
 * Keeps one lazily created, shared view model for the lawn options screen, deriving from
 * ViewModelBase.
 */
namespace ZALVEFEN
{
    /// <summary>
    /// The lawn options screen; it follows the shared style and size changes.
    /// </summary>
    public class LawnOptionsViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();

        private static volatile LawnOptionsViewModel instance;

        public static LawnOptionsViewModel Instance
        {
            get
            {
                // The unlocked check avoids taking the lock once the object exists; the second
                // check under the lock stops two racing first callers from each creating one.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new LawnOptionsViewModel();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
