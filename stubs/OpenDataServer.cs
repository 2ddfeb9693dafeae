// Stand-in for the weather open-data service (opendata.cwb.gov.tw/opendataapi): an HTTP server on
// 127.0.0.1 that answers "?dataid=X" with the file X.xml of a folder. The earthquake feed
// (E-A0015-001) goes out zipped, as the real service sends it; the others as plain XML.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Stubs
{
    public sealed class OpenDataServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public string Folder { get; }

        /// <summary>The service address, to put into the settings (API.Settings.OpenDataUrl).</summary>
        public string Url { get; }

        public OpenDataServer(string folder)
        {
            Folder = folder;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/opendataapi";
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                string dataid = Path.GetFileName(context.Request.QueryString["dataid"] ?? "");
                string file = Path.Combine(Folder, dataid + ".xml");
                if (dataid == "" || !File.Exists(file)) context.Response.StatusCode = 404;
                else
                {
                    byte[] body = dataid == "E-A0015-001" ? Zip(file) : File.ReadAllBytes(file);
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }

        private static byte[] Zip(string file)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                zip.CreateEntryFromFile(file, Path.GetFileName(file));
            return stream.ToArray();
        }

        public void Dispose() => listener.Close();
    }
}
