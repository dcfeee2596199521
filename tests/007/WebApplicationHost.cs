/*
 * Starts a copy of the web application for the HTTP tests and provides a small cookie-keeping
 * client for it. WebApplicationHost climbs from the test binaries to the folder holding
 * Back-end.sln and copies the web project into a temp folder, skipping obj, src and App_Data. It
 * points every connectionString in Web.config at the test PSIMDB and the incident address at
 * IncidentPort. It then runs start.sh with two free ports and polls the log-on page until it
 * answers 200. Browser does not follow redirects. It records the status, Location, body and
 * Set-Cookie of the last response and sends back every cookie it has collected.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Tests.WebApplication
{
    /// <summary>
    /// The web application started with its start script on free ports, from a copy whose PSIMDB is the
    /// test database and whose ManagerIncidentUrl is 127.0.0.1:IncidentPort; stopped at the end.
    /// </summary>
    public class WebApplicationHost : IDisposable
    {
        /// <summary>
        /// This folder must not exist yet; each copied file's path is its path relative to the
        /// source appended to it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "webapp-" + Guid.NewGuid().ToString("N"));
        public readonly string Url = "http://127.0.0.1:" + FreePort();
        public readonly int IncidentPort = FreePort();

        public WebApplicationHost()
        {
            var source = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one directory per step. The trailing '/' is trimmed because GetDirectoryName
            // of a path ending in a separator returns that same directory.
            while (!File.Exists(Path.Combine(source, "Back-end.sln")))
            {
                source = Path.GetDirectoryName(source.TrimEnd('/'));
            }
            source = Path.Combine(source, "007_ReportingWebUIReportViewer");
            // The pattern matches '/'-separated paths, so obj, src and App_Data are skipped at any
            // depth.
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories).Where(f => !Regex.IsMatch(f, "/(obj|src|App_Data)/")))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Folder + file.Substring(source.Length)));
                File.Copy(file, Folder + file.Substring(source.Length));
            }
            var config = Path.Combine(Folder, "Web.config");
            // Every connectionString attribute in Web.config gets the PSIMDB string of the test
            // configuration, and the literal incident address text is swapped for IncidentPort.
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "connectionString=\"[^\"]*\"",
                "connectionString=\"" + ConfigurationManager.ConnectionStrings["PSIMDB"].ConnectionString + "\"").Replace("127.0.0.1:5080", "127.0.0.1:" + IncidentPort));
            script(Url.Split(':')[2] + " " + FreePort());
            // Up to 120 tries, 500 ms apart, which is about a minute; Status 0 means there was no
            // response at all. If the application never answers, the constructor returns anyway
            // and the tests fail on their own requests.
            for (var i = 0; i < 120 && new Browser(this).Get("/Account/LogOn").Status != 200; i++)
            {
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Binding to port 0 and stopping at once yields a port that was free at that moment.
        /// </summary>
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
            // start.sh with "stop" ends the application it started.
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
        /// <summary>
        /// Cookies are kept by name, so a later Set-Cookie with the same name replaces the earlier
        /// value.
        /// </summary>
        private readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();

        public int Status;
        public string Location, Body, SetCookie;

        public Browser(WebApplicationHost host, string user = null, string password = null)
        {
            _host = host;
            if (user != null)
            {
                Post("/Account/LogOn", "name=" + user + "&password=" + password + "&rememberMe=false");
            }
        }

        /// <summary>
        /// Sends a POST when form is given and a GET otherwise. Redirects are not followed, so
        /// their target is left in Location.
        /// </summary>
        public Browser Get(string path, string form = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(_host.Url + path);
            request.AllowAutoRedirect = false;
            // The header is empty until the first response has set a cookie.
            request.Headers["Cookie"] = string.Join("; ", _cookies.Select(c => c.Key + "=" + c.Value));
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                var bytes = Encoding.UTF8.GetBytes(form);
                request.GetRequestStream().Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                // A WebException for a 4xx or 5xx status still carries the response, which is then
                // read like a success. With no response at all, Status becomes 0 and Location,
                // Body and SetCookie keep the previous request's values.
                response = (HttpWebResponse)e.Response;
                if (response == null)
                {
                    Status = 0;
                    return this;
                }
            }
            using (response)
            {
                Status = (int)response.StatusCode;
                Location = response.Headers["Location"];
                // An empty string keeps the regex below and callers' Contains calls working when
                // no cookie is set.
                SetCookie = response.Headers["Set-Cookie"] ?? string.Empty;
                Body = new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
            // The log-on cookie comes with an empty domain, which CookieContainer refuses and browsers take.
            foreach (Match cookie in Regex.Matches(SetCookie, @"(?:^|,)\s*([^=;,\s]+)=([^;,]*)"))
            {
                // A pair is taken only at the start or after a comma, so attributes following ';'
                // are skipped. For example, "a=1; path=/, b=2" stores a as 1 and b as 2.
                _cookies[cookie.Groups[1].Value] = cookie.Groups[2].Value;
            }
            return this;
        }

        public Browser Post(string path, string form)
        {
            return Get(path, form);
        }
    }
}
