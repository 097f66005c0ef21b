/*
 * Reads the create-issue form's lists from Jira's REST interface, at the address the settings name
 * (Jira_server): each list is a JSON array of names at that address plus the list's name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Server.Other_API
{
    /// <summary>
    /// The choices of the create-issue screen's three combo boxes, as Jira keeps them.
    /// </summary>
    public static class JiraAPI
    {
        #region Methods
        public static IEnumerable<string> Get_project_type_list() => Get_list("project_types");

        public static IEnumerable<string> Get_detect_list() => Get_list("versions");

        public static IEnumerable<string> Get_department_list() => Get_list("departments");

        /// <summary>
        /// The screen fills its form from these lists in its constructor, so an unreachable server
        /// gives an empty list (and a log line) rather than a screen that cannot open.
        /// </summary>
        private static List<string> Get_list(string name)
        {
            try
            {
                byte[] json = Manager.Http_request(Manager.Get_setting("Jira_server") + name);
                return (List<string>)new DataContractJsonSerializer(typeof(List<string>)).ReadObject(new MemoryStream(json));
            }
            catch (Exception ex)
            {
                Manager.Catch_exception(ex, "JiraAPI.Get_list", message: name);
                return new List<string>();
            }
        }
        #endregion
    }
}
