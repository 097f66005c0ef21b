/*
 * Keeps one lazily created, shared view model that exposes a bindable list of operation schema
 * controls. Set_Last_ten_operation copies a caller's list into a new ObservableCollection and
 * assigns it through the property. The property raises a change notification, so the bound view
 * switches to the new collection. The constructor is public, but the backing field is static, so
 * every instance shares the same collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using GalaSoft.MvvmLight.Command;

namespace ZALVEFEN
{
    public class DataHistoryLastTenOperationsViewModel : DataHistoryViewModel
    {
        private static readonly object lockObj = new object();
        /// <summary>
        /// Volatile, so a thread that reads the field outside the lock sees a fully constructed
        /// object once the field is non-null.
        /// </summary>
        private static volatile DataHistoryLastTenOperationsViewModel instance;
        /// <summary>
        /// Static, so it is shared by the singleton and by any instance made through the public
        /// constructor.
        /// </summary>
        private static ObservableCollection<DataHistoryOperationSchemaUserControl> last_ten_operation_source;
        public static DataHistoryLastTenOperationsViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new DataHistoryLastTenOperationsViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        //command
        public RelayCommand<object> new_command { get; set; }

        #region [property]
        public ObservableCollection<DataHistoryOperationSchemaUserControl> Last_ten_operation_source { get { return last_ten_operation_source; } set { last_ten_operation_source = value; On_property_changed("Last_ten_operation_source"); } }
        #endregion

        public void Set_Last_ten_operation(List<DataHistoryOperationSchemaUserControl> collection)
        {
            // The list is copied into a new collection, so later changes to the caller's list do
            // not reach the view. Assigning through the property raises one notification for the
            // whole replacement.
            Last_ten_operation_source = new ObservableCollection<DataHistoryOperationSchemaUserControl>(collection);
        }
        public DataHistoryLastTenOperationsViewModel()
        {
        }
    }
}
