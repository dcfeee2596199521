using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Tests.WebApplication
{
    /// <summary>
    /// The web application started with its start script (nginx and fastcgi-mono-server4) on free ports,
    /// from a copy whose PSIMDB is the test database; stopped at the end.
    /// </summary>
    public class WebApplicationHost : IDisposable
    {
        public string Folder { get; }

        public string Url { get; }

        public WebApplicationHost()
        {
            var source = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(source, "Back-end.sln")))
            {
                source = Path.GetDirectoryName(source.TrimEnd('/'));
            }
            source = Path.Combine(source, "007_ReportingWebUIReportViewer");
            Folder = Path.Combine(Path.GetTempPath(), "webapp-" + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var target = Folder + file.Substring(source.Length);
                if (!Regex.IsMatch(target, "/(obj|src|App_Data)/"))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            }
            var config = Path.Combine(Folder, "Web.config");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "connectionString=\"[^\"]*\"",
                "connectionString=\"" + ConfigurationManager.ConnectionStrings["PSIMDB"].ConnectionString + "\""));
            var port = FreePort();
            Url = "http://127.0.0.1:" + port;
            script(port + " " + FreePort());
            for (var i = 0; i < 120 && new Browser(this).Get("/Account/LogOn").Status != 200; i++)
            {
                Thread.Sleep(500);
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            script("stop");
        }

        private void script(string arguments)
        {
            Process.Start(new ProcessStartInfo("bash", Path.Combine(Folder, "start.sh") + " " + arguments) { UseShellExecute = false }).WaitForExit();
        }
    }

    /// <summary>
    /// A browser session on the application, logged on when a user is given.
    /// </summary>
    public class Browser
    {
        private readonly WebApplicationHost _host;
        private readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();

        public Browser(WebApplicationHost host, string user = null, string password = null)
        {
            _host = host;
            if (user != null)
            {
                Post("/Account/LogOn", "name=" + user + "&password=" + password + "&rememberMe=false");
            }
        }

        public int Status { get; private set; }

        public string Location { get; private set; }

        public string Body { get; private set; }

        public HttpWebResponse Response { get; private set; }

        public Browser Get(string path)
        {
            return send(path, null);
        }

        public Browser Post(string path, string form)
        {
            return send(path, form);
        }

        private Browser send(string path, string form)
        {
            var request = (HttpWebRequest)WebRequest.Create(_host.Url + path);
            request.AllowAutoRedirect = false;
            request.Headers["Cookie"] = string.Join("; ", _cookies.Select(c => c.Key + "=" + c.Value));
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                var bytes = Encoding.UTF8.GetBytes(form);
                request.GetRequestStream().Write(bytes, 0, bytes.Length);
            }
            try
            {
                Response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                Response = (HttpWebResponse)e.Response;
            }
            catch (WebException)
            {
                Status = 0;
                return this;
            }
            using (Response)
            using (var reader = new StreamReader(Response.GetResponseStream()))
            {
                Status = (int)Response.StatusCode;
                Location = Response.Headers["Location"];
                // The log-on cookie comes with an empty domain, which CookieContainer refuses and browsers take.
                foreach (Match cookie in Regex.Matches(Response.Headers["Set-Cookie"] ?? string.Empty, @"(?:^|,)\s*([^=;,\s]+)=([^;,]*)"))
                {
                    _cookies[cookie.Groups[1].Value] = cookie.Groups[2].Value;
                }
                Body = reader.ReadToEnd();
            }
            return this;
        }
    }
}
