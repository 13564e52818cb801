namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    /// <summary>
    /// getDealerMessageBody MessageName element names.
    /// </summary>
    public static class CommonElementNames
    {
        /// <summary>
        /// This is static readonly rather than const, so callers read the value at run time.
        /// </summary>
        public static readonly string ErrorCode = "ErrorCode";
    }
}
