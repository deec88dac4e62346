// Stand-in web server (see WebServer.cs): `dotnet run --project stubs/WebServer -- [port]`.
using System;

namespace WebServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            var server = new WebServer(port);
            server.Start();
            Console.WriteLine("listening on " + server.URL + "; end with Enter");
            Console.ReadLine();
            server.Stop();
        }
    }
}
