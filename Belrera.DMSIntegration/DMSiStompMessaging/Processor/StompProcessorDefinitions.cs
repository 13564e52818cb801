namespace Belrera.DMSIntegration.DMSiStompMessaging.Processor
{
    /// <summary>
    /// No member is 0, so default(ErrorCode) is not a named value.
    /// </summary>
    public enum ErrorCode
    {
        DMSiRuntimeException              = 501,   // DMSi runtime exception when a command is being processed
        DMSiConnectionNotExist            = 502,   // DMSi reverse connection cannot be found
        DMSiNoConnectionConfigured        = 503,   // DMSi has no connection configured so it cannot process request
        DMSiConnectionIsNotWebSocket      = 502,   // DMSi reverse connection isn't using a web socket
        UnsupportedContentEncoding        = 504    // DMSi reverse connection isn't using expected content encoding
    }

    /// <summary>
    /// DMSiNoConnection is 0, so an unassigned ErrorReason reads as DMSiNoConnection.
    /// </summary>
    public enum ErrorReason
    {
        DMSiNoConnection                  =  0,     // DMSi has no connection, this error reason is used only in a processor instead of a registration point
        DMSiConnectionNotFound            =  1,     // There is no DMSi reverse connection for the requested connection id from native
        DMSiMessageHandlingError          =  2,     // There is an exception in the processing that is happenning in DMSi
        DMSiConnectionIsNotWebSocket      =  3,     // When a specified DMSi reverse connection isn't using a web socket
        UnsupportedContentEncoding        =  4      // When a specified DMSi reverse connection isn't using expected content encoding
    }

}
