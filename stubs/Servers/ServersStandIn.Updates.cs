// Stands in for the software-update server: it serves what lies under the folder's "updates"
// folder, that is the version table (versions.txt: one release a line, "robot type;release id;
// test id;file name;ESBs separated by commas"), the firmware files it names and the robots'
// notifications (notifications/<robot type>.txt, one a line).
using System;
using System.IO;

namespace Servers
{
    public partial class ServersStandIn
    {
        #region Methods
        partial void Register_updates()
        {
            Routes["/updates/"] = request => Serve_file(request.Url.AbsolutePath);
        }

        /// <summary>Answers with the file at the request's path under the folder; null (404) when there is none.</summary>
        protected byte[] Serve_file(string url_path)
        {
            string file = Path.Combine(Folder, Uri.UnescapeDataString(url_path).TrimStart('/'));
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
        #endregion
    }
}
