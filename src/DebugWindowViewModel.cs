namespace ZALVEFEN
{
    /// <summary>
    /// The debug tab and popup; it follows Debug_window_actual_height and Debug_window_max_width.
    /// </summary>
    public class DebugWindowViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();

        private static volatile DebugWindowViewModel instance;

        public static DebugWindowViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new DebugWindowViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// A debug type's id is its member's index in the robot's MiscDebugType list; the debug
        /// command converter passes it with each debug command.
        /// </summary>
        public int Get_debug_id(string enum_item)
        {
            return Server.Manager.Get_index_of_enum_value("MiscDebugType", enum_item);
        }
    }
}
