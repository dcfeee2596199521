using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.WebApplication
{
    /// <summary>
    /// A minimal SMTP server on a free port of 127.0.0.1 that keeps each message it receives (netDumbster, the
    /// served one, drops the connection on a message with attachments from Mono's SmtpClient).
    /// </summary>
    public class SmtpReceiver : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public List<string> Messages { get; } = new List<string>();

        public int Port { get; }

        public SmtpReceiver()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void serve()
        {
            try
            {
                using (var client = _listener.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                {
                    writer.WriteLine("220 ready");
                    for (var line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                    {
                        if (!line.StartsWith("DATA"))
                        {
                            writer.WriteLine("250 ok");
                            continue;
                        }
                        writer.WriteLine("354 go on");
                        var message = new StringBuilder();
                        for (var data = reader.ReadLine(); data != "."; data = reader.ReadLine())
                        {
                            message.AppendLine(data);
                        }
                        lock (Messages)
                        {
                            Messages.Add(message.ToString());
                        }
                        writer.WriteLine("250 ok");
                    }
                    writer.WriteLine("221 bye");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
