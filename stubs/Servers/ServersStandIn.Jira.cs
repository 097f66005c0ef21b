// Stands in for Jira's REST interface: the create-issue form's lists (project_types, versions,
// departments), each served as a JSON array of names from the file jira/<list>.json in the folder.
using System.IO;

namespace Servers
{
    public partial class ServersStandIn
    {
        partial void Register_jira()
        {
            Routes["/jira/"] = request =>
            {
                string file = Path.Combine(Folder, "jira", Path.GetFileName(request.Url.AbsolutePath) + ".json");
                return File.Exists(file) ? File.ReadAllBytes(file) : null;
            };
        }
    }
}
