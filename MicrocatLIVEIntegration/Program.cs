using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Belrera.Common;
using Belrera.DMSIntegration.Core;

// Names the single-instance lock and window message (SingleInstance, ProgramInfo.AssemblyGuid).
[assembly: Guid("6a0fed59-249f-491c-a494-1169ea0e5cc1")]

namespace MicrocatLIVEIntegration
{
  static class Program
  {
    /// <summary>
    /// The tray program. A second start asks the running one to open its Settings and ends. A login
    /// refused while the form is created (client mode) ends the start.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      MainForm mainForm = null;
      if (!SingleInstance.Start(() => mainForm?.BeginInvoke((MethodInvoker)mainForm.ShowFirstInstance)))
      {
        SingleInstance.ShowFirstInstance();
        return;
      }
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.ThreadException += (sender, e) => Log.Error.Exception(e.Exception);
      StompConfig.Load();
      mainForm = new MainForm(args.ToList(), ClientConfig.ConnectsToService);
      if (mainForm.DialogResult != DialogResult.Cancel)
      {
        Application.Run(mainForm);
      }
      SingleInstance.Stop();
    }
  }
}
