// Stand-in for the program's web servers, on this machine (UNITY_WEB_BASE points the engine
// stand-in's web requests here): the licence server (always refuses), the update server
// (VersionInfo.json from the folder), the telemetry endpoint (each body appended as one line to
// telemetry.log in the folder) and file downloads (the file of the folder named as the URL's last
// path segment).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn
{
    public class Server
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        Server(int port, string folder)
        {
            this.folder = folder;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static Server Start(int port, string folder)
        {
            // The listener reads the system code page once, when it builds its first request URI;
            // once the program has registered CodePagesEncodingProvider (FemNetController,
            // NNDownloader) that lookup calls Windows' GetCPInfoExW and fails under Mono, so a
            // server in the program's process reads it at its first start, before the program runs.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(HttpListener).Assembly.GetType("System.Net.HttpListenerRequestUriBuilder").TypeHandle);
            Server server = new Server(port, folder);
            server.listener.Start();
            new Thread(server.Serve) { IsBackground = true }.Start();
            return server;
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Stop() => listener.Close();

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception e) { Console.Error.WriteLine("server: " + e.Message); }
                finally { context.Response.Close(); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            Console.WriteLine("server: " + context.Request.HttpMethod + " " + path);
            if (path.EndsWith("/api/getapp"))
            {
                // No licence is ever granted here.
                Send(context, 200, "application/json", Encoding.UTF8.GetBytes("{\"status\":\"REFUSED\",\"days\":0}"));
            }
            else if (path.EndsWith("/api/save_data"))
            {
                lock (this)
                {
                    File.AppendAllText(Path.Combine(folder, "telemetry.log"), body.Replace("\n", " ") + "\n");
                }
                Send(context, 200, "application/json", Encoding.UTF8.GetBytes("{}"));
            }
            else
            {
                string file = Path.Combine(folder, Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1)));
                if (File.Exists(file))
                    Send(context, 200, "application/octet-stream", File.ReadAllBytes(file));
                else
                    Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
        }

        static void Send(HttpListenerContext context, int status, string type, byte[] data)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
        }
    }
}
