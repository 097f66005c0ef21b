namespace ZALVEFEN
{
    /// <summary>
    /// The analog data tab; the tab control turns the robot's analog stream on while it is shown.
    /// </summary>
    public class AnalogReadingViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();

        private static volatile AnalogReadingViewModel instance;

        public static AnalogReadingViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new AnalogReadingViewModel();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
