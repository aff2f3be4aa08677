// Stand-in for the product's web server: serves the files of one folder on 127.0.0.1,
// each with the Content-Disposition header that UpdaterFunctions reads the file name from.
// Usage: UpdateServer.exe <port> <folder>
using System.IO;
using System.Net;
using System.Threading;

namespace UpdateServer
{
    public static class Program
    {
        static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(int port, string folder)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    Serve(listener.GetContext(), folder);
                }
            }) { IsBackground = true }.Start();
        }

        static void Serve(HttpListenerContext context, string folder)
        {
            string name = Path.GetFileName(context.Request.Url.AbsolutePath);
            string path = Path.Combine(folder, name);
            using (HttpListenerResponse response = context.Response)
            {
                response.KeepAlive = false;
                if (!File.Exists(path))
                {
                    response.StatusCode = 404;
                    return;
                }
                response.AddHeader("Content-Disposition", "attachment; filename=" + name);
                byte[] data = File.ReadAllBytes(path);
                response.ContentLength64 = data.Length;
                try
                {
                    response.OutputStream.Write(data, 0, data.Length);
                }
                catch (IOException)
                {
                    // the client hung up early: the updater's check reads the headers only
                }
            }
        }
    }
}
