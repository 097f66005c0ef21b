/*
 * Two bindable models: one holding a parameter name, and a named row holding a list of those
 * parameter models.
 */
using System.Collections.Generic;

namespace ZALVEFEN.Models
{
    public class DebugParametersModel : ViewModelBase
    {
        private string parameter_Name;

        public string Parameter_Name
        {
            get { return parameter_Name; }
            set { parameter_Name = value; On_property_changed("Parameter_Name"); }
        }

        public DebugParametersModel(string name)
        {
                Parameter_Name = name;
        }
    }

    public class DebugRowsModel : ViewModelBase
    {
        /// <summary>
        /// Plain auto-property, so changing the row name later sends no notification.
        /// </summary>
        public string Row_name { get; set; }

        private List<DebugParametersModel> row_params;

        public List<DebugParametersModel> Row_params
        {
            get { return row_params; }
            set { row_params = value; On_property_changed("Row_params"); }
        }

        /// <summary>
        /// The list starts empty, so Row_params is non-null unless a caller assigns null. Adding to
        /// the List sends no notification, and only replacing the whole list calls
        /// On_property_changed.
        /// </summary>
        public DebugRowsModel(string row_name)
        {
                Row_name = row_name;
                Row_params = new List<DebugParametersModel>();
        }



    }
}
