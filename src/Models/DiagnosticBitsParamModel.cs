namespace ZALVEFEN.Models
{
    /// <summary>
    /// One result of a diagnostic test, keyed by test, command and result index. Only the value is
    /// replaced by later tree updates, so only it notifies.
    /// </summary>
    public class DiagnosticBitsParamModel : ViewModelBase
    {
        public int Test_id { get; set; }
        public int Command_id { get; set; }
        public int Result_index { get; set; }
        public string Test_name { get; set; }
        public string Command_name { get; set; }
        public string Result_name { get; set; }
        public string Result_min_value { get; set; }
        public string Result_max_value { get; set; }

        private string result_value;

        public string Result_value
        {
            get { return result_value; }
            set { result_value = value; On_property_changed("Result_value"); }
        }
    }
}
