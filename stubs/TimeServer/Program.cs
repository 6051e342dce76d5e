// Stand-in for the network time server that TimeManager.CheckNewDay asks: answers every GET with "0=" and the Unix time in milliseconds.
// It takes requests the way an HTTP proxy does, so http_proxy=http://127.0.0.1:PORT brings the game's request here.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class TimeServer
{
    public static void Main(string[] args)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 0);
        listener.Start();
        Console.WriteLine(((IPEndPoint)listener.LocalEndpoint).Port);
        Serve(listener).Wait();
    }

    /// <summary>Answers each connection's request with the current time.</summary>
    public static async Task Serve(TcpListener listener)
    {
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Answer(client));
        }
    }

    static void Answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }
            string body = "0=" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
            stream.Write(reply, 0, reply.Length);
        }
    }
}
