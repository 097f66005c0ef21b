/*
 * Wraps one string in a bindable property whose setter calls On_property_changed.
 */
namespace ZALVEFEN.Models
{
    public class EsbModel : ViewModelBase
    {
        private string esb = string.Empty;

        public string Esb
        {
            get { return esb; }
            set { esb = value; On_property_changed("Esb"); }
        }

        public EsbModel(string new_esb)
        {
            // Going through the setter replaces the empty-string initial value at once, and
            // passing null stores null.
            Esb = new_esb;
        }
    }
}
