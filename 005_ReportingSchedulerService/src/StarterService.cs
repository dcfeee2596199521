using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;
using System.Net;
using System.Threading;
using System.Net.NetworkInformation;

namespace Reporting.SchedulerService {
  public class StarterService : ServiceBase {

    public const string STARTER_SERVICE_NAME = "Reporting.SchedulerService";

    private Timer _taskTimer;
    private IContainer components;

    #region Main Function

    /// <summary>
    /// A debugger decides the mode: without one the process hands control to the Service Control
    /// Manager, with one it runs in the console.
    /// </summary>
    static void Main(string[] args)
    {
        StarterService service = new StarterService();

        // Without a debugger, run as a regular Windows service.
        if (!Debugger.IsAttached)
        {
            Run(service);
            return;
        }

        // Debugging code: allow debugging without installing the service.
        DebugRun(service, args);
    }
    /// <summary>
    /// Calls OnStart and OnStop directly, since no Service Control Manager drives them in console
    /// mode.
    /// </summary>
    private static void DebugRun(StarterService service, string[] args) {
      service.OnStart(args);

      Console.WriteLine("Service running in debug mode.");
      Console.WriteLine("  Q.  Quit");
      while (true) {
        String line = Console.ReadLine();
        // Only an exact capital "Q" quits; any other line, including "q", keeps the service
        // running.
        if (line == "Q") {
          break;
        }
        Thread.Sleep(500);
      }

      service.OnStop();
    }
    #endregion

    #region Constructors
    public StarterService() {
      InitializeComponent();

      // Name the Windows Service
      ServiceName = STARTER_SERVICE_NAME;

      // Configure automatic logging
      EventLog.Source = STARTER_SERVICE_NAME;
      // With AutoLog on, start and stop events are written to the Application log under the
      // service name.
      EventLog.Log = "Application";
      AutoLog = true;

      _taskTimer = new Timer();

    }
    #endregion

    #region ServiceBase Overridables
    /// <summary>
    /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
    /// </summary>
    /// <param name="args">Data passed by the start command.</param>
    protected override void OnStart(string[] args) {
      // Interval is in milliseconds; the default of 5000 fires every five seconds. If the section
      // is missing, Instance is null and this line throws.
      _taskTimer.Interval = StarterServiceConfigSection.Instance.RepeatInterval;
      // OnStop removes this handler, so each start and stop pair leaves exactly one subscription.
      _taskTimer.Elapsed += taskTimer_Elapsed;
      _taskTimer.Enabled = true;

      // Fire the timer immediately upon startup
      taskTimer_Elapsed(this, null);
    }

    /// <summary>
    /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
    /// </summary>
    protected override void OnStop() {
      _taskTimer.Enabled = false;
      _taskTimer.Elapsed -= taskTimer_Elapsed;
    }

    #endregion

    #region Timer Event Handler
    /// <summary>
    /// Requests the configured URL so that the scheduled tasks are executed.
    /// </summary>
    private void taskTimer_Elapsed(object sender, ElapsedEventArgs e) {
        try
        {
            string url = StarterServiceConfigSection.Instance.Url;
            using (WebClient httpClient = new WebClient())
            {
                Uri uri = new Uri(url);
                // The response body is discarded; only the server-side effect of the request matters.
                httpClient.DownloadString(uri);
            }
        }
        catch (WebException ex)
        {
            EventLog.WriteEntry(ex.Message, EventLogEntryType.Warning);
        }
        catch (Exception ex)
        {
            EventLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);
        }
    }
    #endregion

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      components = new Container();
    }
    #endregion
  }
}
