namespace MicrocatLIVEIntegration.Properties
{
  using System;

  /// <summary>
  /// The strongly typed resources of Properties/Resources.resx (written by hand in the form the
  /// resource designer gives).
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  internal class Resources
  {
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal Resources()
    {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (object.ReferenceEquals(resourceMan, null))
        {
          resourceMan = new global::System.Resources.ResourceManager("MicrocatLIVEIntegration.Properties.Resources", typeof(Resources).Assembly);
        }
        return resourceMan;
      }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
    {
      get { return resourceCulture; }
      set { resourceCulture = value; }
    }

    internal static System.Drawing.Icon Chain_Icon_green
    {
      get { return ((System.Drawing.Icon)(ResourceManager.GetObject("Chain_Icon_green", resourceCulture))); }
    }

    internal static System.Drawing.Icon Chain_Icon_red
    {
      get { return ((System.Drawing.Icon)(ResourceManager.GetObject("Chain_Icon_red", resourceCulture))); }
    }

    /// <summary>
    /// The test order of the Test Settings menu (Order.Create's XML; the part number is replaced).
    /// </summary>
    internal static string sampleOrder
    {
      get { return ResourceManager.GetString("sampleOrder", resourceCulture); }
    }
  }
}
