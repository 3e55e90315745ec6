using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Savings.Tests
{
    /// <summary>
    /// A bad link between the app and its server: passes each request on, but answers 503 to the
    /// paths that start with one of the failing prefixes and drops the connection of those that
    /// start with a dropping one. Counts the requests per path.
    /// </summary>
    public sealed class FlakyLink : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly HttpClient http = new HttpClient();
        readonly string server;
        readonly ConcurrentQueue<string> paths = new ConcurrentQueue<string>();

        public string Url { get; }

        /// <summary>The path prefixes answered 503; an empty list heals the link.</summary>
        public string[] Failing { get; set; }

        public string[] Dropping { get; set; } = new string[0];

        public FlakyLink(string server, params string[] failing)
        {
            this.server = server;
            Failing = failing;
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>How many requests asked for a path starting with this prefix.</summary>
        public int Asked(string prefix) => paths.Count(p => Under(p, prefix));

        static bool Under(string path, params string[] prefixes) =>
            prefixes.Any(f => path.StartsWith(f, StringComparison.OrdinalIgnoreCase));

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                var path = ctx.Request.Url.PathAndQuery.TrimStart('/');
                paths.Enqueue(path);
                if (Under(path, Dropping))
                {
                    ctx.Response.Abort();
                    continue;
                }
                if (Under(path, Failing))
                {
                    ctx.Response.StatusCode = 503;
                    ctx.Response.Close();
                    continue;
                }
                var request = new HttpRequestMessage(new HttpMethod(ctx.Request.HttpMethod), server + path);
                var body = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
                if (ctx.Request.HttpMethod != "GET") request.Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json");
                var response = await http.SendAsync(request);
                var answer = await response.Content.ReadAsByteArrayAsync();
                ctx.Response.StatusCode = (int)response.StatusCode;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                await ctx.Response.OutputStream.WriteAsync(answer, 0, answer.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
            http.Dispose();
        }
    }
}
