// Stand-in for the game's content server: serves the files of data/ over HTTP on 127.0.0.1.
// Usage: dotnet run --project stubs/Server -- [port] [data folder]
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace GameServerStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8642;
            var root = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data"));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/ serving " + root);
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                Task.Run(() => Serve(context, root));
            }

            return 0;
        }

        private static void Serve(HttpListenerContext context, string root)
        {
            var relative = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            // the test API (debug builds) serves the same data
            if (relative.StartsWith("db_test/")) relative = "db/" + relative.Substring(8);
            var path = Path.GetFullPath(Path.Combine(root, relative));
            if (!path.StartsWith(root) || !File.Exists(path))
            {
                // a method without extension is served from its .json file
                path = path + ".json";
            }

            var found = path.StartsWith(root) && File.Exists(path);
            context.Response.StatusCode = found ? 200 : 404;
            Console.WriteLine("GET /" + relative + " -> " + context.Response.StatusCode);
            if (found)
            {
                var bytes = File.ReadAllBytes(path);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            context.Response.Close();
        }
    }
}
