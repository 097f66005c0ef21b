// Stands in for the remote-access server: it opens and closes the program's sessions, hands a session
// the requests posted for it (by a test or a line typed on the console here, by a remote technician in
// truth), and records what the program pushes (Received/NNNN_<session>.session and .settings, and the
// latest Received/<session>.telemetry).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;

namespace Servers
{
    public partial class ServersStandIn
    {
        /// <summary>Open sessions: id -> the requests waiting for the program's next poll.</summary>
        private readonly ConcurrentDictionary<string, ConcurrentQueue<string>> remote_sessions = new ConcurrentDictionary<string, ConcurrentQueue<string>>();

        /// <summary>Queues a request (e.g. "get_settings") for a session; false if it is not open.</summary>
        public bool Post_remote_request(string session_id, string request)
        {
            if (!remote_sessions.TryGetValue(session_id, out ConcurrentQueue<string> requests))
            {
                return false;
            }
            requests.Enqueue(request);
            return true;
        }

        /// <summary>Queues a request for every open session, as a person at the console names none; how many took it.</summary>
        public int Post_remote_request(string request)
        {
            return remote_sessions.Keys.Count(session_id => Post_remote_request(session_id, request));
        }

        /// <summary>
        /// /remote/open?serial=&amp;station= answers a new session id; close, request (the next posted
        /// request, or nothing), telemetry and settings name the session; an unknown session is a 404.
        /// </summary>
        partial void Register_remote()
        {
            Routes["/remote/"] = request =>
            {
                string command = request.Url.Segments[^1], session = request.QueryString["session"];
                if (command == "open")
                {
                    session = Guid.NewGuid().ToString("N");
                    remote_sessions[session] = new ConcurrentQueue<string>();
                    Record(session + ".session", Encoding.UTF8.GetBytes(request.QueryString["serial"] + "\n" + request.QueryString["station"]));
                    return Encoding.UTF8.GetBytes(session);
                }
                if (session == null || !remote_sessions.TryGetValue(session, out ConcurrentQueue<string> requests))
                {
                    return null;
                }
                switch (command)
                {
                    case "close":
                        remote_sessions.TryRemove(session, out _);
                        return Array.Empty<byte>();
                    case "request":
                        return Encoding.UTF8.GetBytes(requests.TryDequeue(out string next) ? next : "");
                    case "telemetry":   // the latest only: it comes several times a second
                        File.WriteAllBytes(Path.Combine(Folder, "Received", session + ".telemetry"), Read_body(request));
                        return Array.Empty<byte>();
                    case "settings":
                        Record(session + ".settings", Read_body(request));
                        return Array.Empty<byte>();
                }
                return null;
            };
        }
    }
}
