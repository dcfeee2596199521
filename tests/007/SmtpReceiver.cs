/*
 * Test SMTP responder on loopback. A background thread accepts a single connection and greets it.
 * Every command gets a 250 reply, except DATA, whose lines up to the lone "." are collected into
 * Messages. Reading stops at QUIT or at the end of the stream. Port gives the OS-chosen port for
 * the mail settings, and Dispose stops the listener. Only the first connection is ever served, so
 * a test has to send all its mail in one session.
 */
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
    /// A minimal SMTP server on a free port of 127.0.0.1 keeping the messages of one connection
    /// (netDumbster drops the connection on Mono's messages with attachments).
    /// </summary>
    public class SmtpReceiver : IDisposable
    {
        /// <summary>
        /// Port 0 makes the OS choose a free port once Start is called.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        /// <summary>
        /// The reader thread adds to this list under a lock on the list itself, so a reader should
        /// take the same lock or wait until sending has finished.
        /// </summary>
        public readonly List<string> Messages = new List<string>();

        public SmtpReceiver()
        {
            _listener.Start();
            new Thread(() =>
            {
                using (var client = _listener.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                {
                    writer.WriteLine("220 ready");
                    for (var line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                    {
                        if (line.StartsWith("DATA"))
                        {
                            writer.WriteLine("354 go on");
                            var message = new StringBuilder();
                            // The closing "." line is not stored; every other line is appended
                            // with AppendLine's newline, exactly as received.
                            for (var data = reader.ReadLine(); data != "."; data = reader.ReadLine())
                            {
                                message.AppendLine(data);
                            }
                            lock (Messages)
                            {
                                Messages.Add(message.ToString());
                            }
                        }
                        // After DATA, this reply acknowledges the message. Every other command,
                        // such as HELO, MAIL or RCPT, gets it unconditionally, so no sender or
                        // recipient is ever refused.
                        writer.WriteLine("250 ok");
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
