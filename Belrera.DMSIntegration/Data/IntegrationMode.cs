using System;

namespace Belrera.DMSIntegration.Data
{
  /// <summary>
  /// The type of DMS integration.
  /// </summary>
  [Serializable]
  public enum IntegrationMode
  {
    /// <summary>
    /// Interactive DMS integration is active.
    /// </summary>
    //#Interactive
    [Belrera.Common.Languages.LexiconDescription(4594, "Interactive")]
    Interactive,
    /// <summary>
    /// Batch DMS integration is active.
    /// </summary>
    //#Batch
    [Belrera.Common.Languages.LexiconDescription(4517, "Batch")]
    Batch,
    /// <summary>
    /// DMS integration is not active.
    /// </summary>
    //#None
    [Belrera.Common.Languages.LexiconDescription(167, "None")]
    None,
  }
}
