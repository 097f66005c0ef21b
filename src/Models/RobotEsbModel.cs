/*
 * Groups a robot name with two independent lists, one of strings and one of EsbModel items, each
 * exposed through a property whose setter calls On_property_changed.
 */
using System.Collections.Generic;

namespace ZALVEFEN.Models
{
    public class RobotEsbModel : ViewModelBase
    {
        /// <summary>
        /// Plain auto-property, so changing the name sends no notification.
        /// </summary>
        public string Robot_name { get; set; }
        private List<string> esb_list;

        public List<string> Esb_list
        {
            get { return esb_list; }
            set { esb_list = value; On_property_changed("Esb_list"); }
        }

        private List<EsbModel> esb_list_model;

        public List<EsbModel> Esb_list_model
        {
            get { return esb_list_model; }
            set { esb_list_model = value; On_property_changed("Esb_list_model"); }
        }


        /// <summary>
        /// Both lists start empty and non-null. Nothing here keeps Esb_list and Esb_list_model in
        /// step, and adding to either list sends no notification.
        /// </summary>
        public RobotEsbModel(string robot_name)
        {
            Robot_name = robot_name;
            Esb_list_model = new List<EsbModel>();
            Esb_list = new List<string>();
        }
    }
}
