/*
 * Registers the scheduler as a Windows service running under the LocalService account with
 * automatic start, then starts it once installation completes. The constructor runs the designer
 * setup first, since that creates the two installers it then configures. The Committed handler
 * starts the service by the same name that InitializeComponent gave the service installer.
 */
using System.Collections.Generic;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Security.AccessControl;

namespace Reporting.SchedulerService {
  [System.ComponentModel.RunInstaller(true)]
  public class ProjectInstaller : System.Configuration.Install.Installer {

    private System.ComponentModel.IContainer components;
    private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
    private System.ServiceProcess.ServiceInstaller serviceInstaller1;

    public ProjectInstaller() {
      InitializeComponent();
      serviceProcessInstaller1.Account = ServiceAccount.LocalService;
      serviceInstaller1.StartType = ServiceStartMode.Automatic;
      this.Committed += new InstallEventHandler(ProjectInstaller_Committed);
    }

    /// <summary>
    /// Runs only after the whole install has committed, so the service is already registered before
    /// Start is called on it.
    /// </summary>
    void ProjectInstaller_Committed(object sender, InstallEventArgs e) {
      using (ServiceController controller = new ServiceController(StarterService.STARTER_SERVICE_NAME)) {
        controller.Start();
      }
    }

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
      this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
      this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
      // 
      // serviceProcessInstaller1
      // 
      this.serviceProcessInstaller1.Password = null;
      this.serviceProcessInstaller1.Username = null;
      // 
      // serviceInstaller1
      // 
      this.serviceInstaller1.ServiceName = StarterService.STARTER_SERVICE_NAME;
      // 
      // ProjectInstaller
      // 
      this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

    }

    #endregion
  }
}
