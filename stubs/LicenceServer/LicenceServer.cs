// Stand-in for the licence server: on 127.0.0.1, as the HTTP proxy that http_proxy points at, it
// answers every activation or validation request with a refusal in the <retcode> element that
// Licensing reads. It never activates a licence.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LicenceServer
{
    public static class Program
    {
        /// <summary>The request line of the last request answered.</summary>
        public static string LastRequest = "";

        static void Main(string[] args)
        {
            Serve(int.Parse(args[0])).Join();
        }

        /// <summary>Listens on 127.0.0.1:port and answers in a background thread.</summary>
        public static Thread Serve(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (true) Answer(listener.AcceptTcpClient());
            });
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        static void Answer(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string request = reader.ReadLine() ?? "";
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                Console.WriteLine(request);
                byte[] body = Encoding.ASCII.GetBytes("<html><body><retcode>ERROR: licence refused</retcode></body></html>");
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
                LastRequest = request;
            }
        }
    }
}
