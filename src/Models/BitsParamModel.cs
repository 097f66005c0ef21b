namespace ZALVEFEN.Models
{
    /// <summary>
    /// One row of the BIT test grid: an input the user edits and the output and error the robot
    /// reports for it. The row number and input name are fixed when the row is made, so only the
    /// other fields notify.
    /// </summary>
    public class BitsParamModel : ViewModelBase
    {
        public int Row_number { get; set; }

        public string Input_name { get; set; }

        private string input_value;

        public string Input_value
        {
            get { return input_value; }
            set { input_value = value; On_property_changed("Input_value"); }
        }

        private string output_name;

        public string Output_name
        {
            get { return output_name; }
            set { output_name = value; On_property_changed("Output_name"); }
        }

        private string output_value;

        public string Output_value
        {
            get { return output_value; }
            set { output_value = value; On_property_changed("Output_value"); }
        }

        private string error_message;

        public string Error_message
        {
            get { return error_message; }
            set { error_message = value; On_property_changed("Error_message"); }
        }
    }
}
