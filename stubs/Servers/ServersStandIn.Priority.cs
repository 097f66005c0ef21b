// Stands in for "Priority", the serial-number database: it knows the robot serial numbers listed in
// the folder's priority/serials.txt (one a line) and records each mainboard replacement registered
// with it (a POST to /priority/serials/<serial>, whose body it keeps).
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Servers
{
    public partial class ServersStandIn
    {
        #region Methods
        /// <summary>
        /// GET /priority/ answers when the database is up; GET /priority/serials/SERIAL answers only for
        /// a known serial; a POST there registers a replacement of a known serial.
        /// </summary>
        partial void Register_priority()
        {
            Routes["/priority/"] = request =>
            {
                string serial = Uri.UnescapeDataString(request.Url.AbsolutePath.Substring("/priority/".Length));
                if (serial == string.Empty)
                {
                    return Encoding.UTF8.GetBytes("OK");
                }
                if (!serial.StartsWith("serials/"))
                {
                    return null;
                }
                serial = serial.Substring("serials/".Length);
                string serials_file = Path.Combine(Folder, "priority", "serials.txt");
                if (!File.Exists(serials_file) || !File.ReadAllLines(serials_file).Any(s => s.Trim().Equals(serial, StringComparison.OrdinalIgnoreCase)))
                {
                    return null;
                }
                if (request.HttpMethod == "POST")
                {
                    Record("priority_" + serial + ".txt", Read_body(request));
                }
                return Encoding.UTF8.GetBytes(serial);
            };
        }
        #endregion
    }
}
