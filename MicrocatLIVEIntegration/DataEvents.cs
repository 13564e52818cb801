using System;

namespace MicrocatLIVEIntegration
{
  /// <summary>
  /// Tells this program's parts that the saved connection settings changed (client mode, where the
  /// service runs the listeners: it picks up the saved files through its own file watchers).
  /// </summary>
  public static class DataEvents
  {
    public static event EventHandler DataChanged;

    public static void RaiseDataChanged()
    {
      DataChanged?.Invoke(null, EventArgs.Empty);
    }
  }
}
