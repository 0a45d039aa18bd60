using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Spider.Tests
{
    /// <summary>
    /// A small web site on 127.0.0.1 for the tests: each path gives its bytes; any other path is a 404.
    /// It keeps the path of every request, and answers each after Delay milliseconds. A text added with
    /// a charset is served with that charset named.
    /// </summary>
    sealed class TestSite : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, byte[]> _pages = new Dictionary<string, byte[]>();
        readonly List<string> _requests = new List<string>();
        readonly Dictionary<string, string> _charsets = new Dictionary<string, string>();

        public TestSite()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add(Root);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; }

        public string Root => $"http://127.0.0.1:{Port}/";

        /// <summary>The folder that the spider saves this site's pages in: the host with the ':' removed.</summary>
        public string Folder => $"127.0.0.1{Port}";

        public int Delay { get; set; }

        /// <summary>The number of requests for the path, or for any path when it is null.</summary>
        public int Requests(string path = null)
        {
            lock (_requests)
                return _requests.FindAll(p => path == null || p == "/" + path).Count;
        }

        public TestSite Add(string path, string text, Encoding encoding = null, string charset = null)
        {
            lock (_pages)
                _charsets["/" + path] = charset;
            return Add(path, (encoding ?? Encoding.UTF8).GetBytes(text));
        }

        public TestSite Add(string path, byte[] bytes)
        {
            lock (_pages)
                _pages["/" + path] = bytes;
            return this;
        }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); } catch { return; }
                lock (_requests)
                    _requests.Add(context.Request.Url.AbsolutePath);
                Thread.Sleep(Delay);
                byte[] body;
                string charset;
                lock (_pages)
                {
                    _pages.TryGetValue(context.Request.Url.AbsolutePath, out body);
                    _charsets.TryGetValue(context.Request.Url.AbsolutePath, out charset);
                }
                if (charset != null)
                    context.Response.ContentType = "text/html; charset=" + charset;
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null)
                {
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
