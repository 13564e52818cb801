using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
  /// <summary>
  /// Each member's LexiconDescription pairs a dictionary id with the default text, so the id, not
  /// the member name, selects the localised string. Keep existing ids unchanged when renaming or
  /// reordering, and give any new message its own id.
  /// </summary>
  public enum IntegrationMessageBoxMessages
  {
    //#Cannot make selected integration module Active, because it has not been configured.
    [LexiconDescription(4522, "Cannot make selected integration module Active, because it has not been configured.")]
    CannotMakeActive,
    //#Integration Module.
    [LexiconDescription(4590, "Integration Module.")]
    Title,
    //#Selected integration module has not been configured. Please go to the Options dialog and configure an Intergration module.
    [LexiconDescription(4676, "Selected integration module has not been configured. Please go to the Options dialog and configure an Intergration module.")]
    NotConfigured,
    //#Incorrect Configuration Values.
    [LexiconDescription(4580, "Incorrect Configuration Values.")]
    ValidationTitle,
    //#The passwords entered do not match. Please try again.
    [LexiconDescription(4701, "The passwords entered do not match. Please try again.")]
    PasswordsDontMatch,
    //#Connection to DMS failed.
    [LexiconDescription(4544, "Connection to DMS failed.")]
    ConnectionFailed,
    //#Logon Failed.
    [LexiconDescription(4606, "Logon Failed.")]
    LogonFailed,
  }
}
