namespace Belrera.DMSIntegration.BOM
{
    using System;
    /// <summary>
    /// Evens for the data communication, mirrored to commmands.
    /// </summary>
    [Serializable]
    public enum CustomerEventId { Changed = 0, Search = 1 }

    /// <summary>
    /// Type of the search event.
    /// </summary>
    [Serializable]
    public enum CustomerSearchType { Start = 0, Stop = 1 }
}
