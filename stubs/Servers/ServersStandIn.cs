// Stands in for the outside servers the program talks to: the software-update server (version table
// and firmware files), the serial-number database "Priority", Jira's lists, remote access and the
// feedback mail server. It serves from the folder it is given and records what it receives there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace Servers
{
    /// <summary>
    /// One HTTP listener on localhost for every web server (each has its own path prefix, as the
    /// program's settings name them) and, in the mail part, one SMTP server.
    /// </summary>
    public partial class ServersStandIn
    {
        #region Variables
        private readonly HttpListener listener = new HttpListener();
        private Thread listen_thread;
        private int received_count;
        #endregion

        #region Properties
        /// <summary>The folder served from; what is received goes under its "Received" folder.</summary>
        public string Folder { get; }
        public int Http_port { get; }
        public int Smtp_port { get; }

        /// <summary>Path prefix (e.g. "/updates/") -> handler; a handler returning null answers 404.</summary>
        protected Dictionary<string, Func<HttpListenerRequest, byte[]>> Routes { get; } = new Dictionary<string, Func<HttpListenerRequest, byte[]>>();
        #endregion

        #region Events
        /// <summary>Parts with servers of their own (mail) start and stop them with the listener.</summary>
        protected event Action Starting, Stopping;
        #endregion

        #region Constructors
        public ServersStandIn(string folder, int http_port, int smtp_port)
        {
            Folder = Path.GetFullPath(folder);
            Http_port = http_port;
            Smtp_port = smtp_port;
            Directory.CreateDirectory(Folder);
            listener.Prefixes.Add($"http://localhost:{http_port}/");
            Register_updates();
            Register_priority();
            Register_jira();
            Register_remote();
            Register_mail();
        }
        #endregion

        #region Methods
        partial void Register_updates();
        partial void Register_priority();
        partial void Register_jira();
        partial void Register_remote();
        partial void Register_mail();

        public void Start()
        {
            listener.Start();
            Starting?.Invoke();
            listen_thread = new Thread(Listen) { IsBackground = true, Name = "Servers stand-in" };
            listen_thread.Start();
        }

        public void Stop()
        {
            Stopping?.Invoke();
            listener.Close();
            listen_thread?.Join(2000);
        }

        /// <summary>Saves what a server received as Received/NNNN_name, so a test or a person can read it.</summary>
        public string Record(string name, byte[] content)
        {
            string path = Path.Combine(Folder, "Received", $"{Interlocked.Increment(ref received_count):D4}_{name}");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>Reads the whole body of a request.</summary>
        protected static byte[] Read_body(HttpListenerRequest request)
        {
            using (MemoryStream body = new MemoryStream())
            {
                request.InputStream.CopyTo(body);
                return body.ToArray();
            }
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        /// <summary>Gives the request to the route with the longest prefix of its path.</summary>
        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            byte[] answer = null;
            try
            {
                Func<HttpListenerRequest, byte[]> route = Routes.Where(r => path.StartsWith(r.Key, StringComparison.OrdinalIgnoreCase))
                                                                .OrderByDescending(r => r.Key.Length).Select(r => r.Value).FirstOrDefault();
                answer = route?.Invoke(context.Request);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"{path}: {ex.Message}");
            }
            try
            {
                context.Response.StatusCode = answer == null ? 404 : 200;
                if (answer != null)
                {
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                }
                context.Response.Close();
            }
            catch (Exception) { }
        }
        #endregion
    }
}
