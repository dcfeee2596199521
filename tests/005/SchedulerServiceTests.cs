/*
 * Runs the scheduler service as its own mono-service process from a temporary copy of its
 * assembly. The copied config is rewritten so the repeat interval is 400 ms and the target URL is
 * a loopback listener owned by the test. A background thread answers each connection with an empty
 * HTTP 200 and counts it. The test waits for three requests, stops the service through the process
 * id in its lock file, and checks that the count stays flat afterwards. The finally block stops
 * the service again if the lock file still exists, then stops the listener, which also ends the
 * accepting thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Tests.SchedulerService
{
    /// <summary>Runs alone: the service's timing is not to compete with the other tests' processes.</summary>
    [CollectionDefinition("Service", DisableParallelization = true)]
    public class ServiceCollection
    {
    }

    [Collection("Service")]
    public class SchedulerServiceTests
    {
        [Fact]
        public void RequestsTheUrlAtOnceThenEveryIntervalUntilStopped()
        {
            // A fresh directory lets the rewritten config sit beside the assembly without touching
            // the build output.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scheduler-" + Guid.NewGuid())).FullName;
            var exe = typeof(Reporting.SchedulerService.StarterService).Assembly.Location;
            File.Copy(exe, Path.Combine(dir, Path.GetFileName(exe)));
            // Port 0 lets the OS pick a free port; it is read back and written into the config.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Both replacements only take effect if the shipped config holds exactly these literal
            // values. Otherwise the text passes through unchanged, and the service would wait a
            // full interval or call a different address.
            var config = File.ReadAllText(exe + ".config")
                .Replace("RepeatInterval=\"60000\"", "RepeatInterval=\"400\"")
                .Replace("http://127.0.0.1:8080/", "http://127.0.0.1:" + port + "/");
            File.WriteAllText(Path.Combine(dir, Path.GetFileName(exe) + ".config"), config);

            var requests = 0;
            new Thread(() =>
            {
                while (true)
                {
                    // An IOException from a dropped connection skips that request and keeps
                    // accepting. Any other exception, such as the SocketException that stopping
                    // the listener raises in AcceptTcpClient, ends the thread.
                    try
                    {
                        using (var client = listener.AcceptTcpClient())
                        {
                            var stream = client.GetStream();
                            // One read of up to 4096 bytes stands for the whole request; its
                            // content is never checked, only that a connection arrived.
                            stream.Read(new byte[4096], 0, 4096);
                            Interlocked.Increment(ref requests);
                            var answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nConnection: close\r\nContent-Length: 0\r\n\r\n");
                            stream.Write(answer, 0, answer.Length);
                        }
                    }
                    catch (IOException)
                    {
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }) { IsBackground = true }.Start();

            var lockFile = Path.Combine(dir, "service.lock");
            try
            {
                // -l names the lock file where mono-service writes the process id, which is read
                // later to stop it; -d makes the copy its working directory. Run fails the test
                // unless the launcher exits with 0.
                Run("mono-service", "-l:" + lockFile + " -d:" + dir + " " + Path.GetFileName(exe));
                var started = Stopwatch.StartNew();
                // Three requests are expected: one at once, then one at about 400 ms and one at
                // about 800 ms. The 20 s limit only absorbs a slow start-up.
                while (requests < 3 && started.ElapsedMilliseconds < 20000)
                {
                    Thread.Sleep(50);
                }
                Assert.True(requests >= 3, "the first request at once, then one every RepeatInterval");

                // SIGTERM goes to the pid from the lock file. The 1 s pause lets a request already
                // in flight land before the count is sampled.
                Run("kill", "-TERM " + File.ReadAllText(lockFile).Trim());
                Thread.Sleep(1000);
                var afterStop = requests;
                // 1200 ms spans three 400 ms intervals, so a service that kept running would add
                // requests during this pause.
                Thread.Sleep(1200);
                Assert.Equal(afterStop, requests);
            }
            finally
            {
                // The lock file is still here when an assertion failed before the kill, so the
                // service may still be running; it is stopped without waiting.
                if (File.Exists(lockFile))
                {
                    Process.Start("kill", "-TERM " + File.ReadAllText(lockFile).Trim());
                }
                listener.Stop();
            }
        }

        /// <summary>
        /// Runs a command to completion and fails the test on any non-zero exit code.
        /// </summary>
        private static void Run(string file, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
