namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// Maps the configured transfer option to a mechanism. Every path returns an instance; null is
    /// never returned.
    /// </summary>
    public static class KeystrokeTransferFactory
    {
        /// <summary>
        /// Creates an instance of the requested keystroke transfer mechanism.
        /// </summary>
        /// <param name="useAlternativeToSendKeys">
        /// A true/false representing whether the send keys is using that 
        /// built into the application (i.e. <see cref="SendKeysTransfer"/> or 
        /// an alternative. 
        /// </param>
        /// <param name="transferMethod">
        /// The <see cref="SendKeysUsing"/> object that represents the alternative 
        /// to send keys mechanism to use.  
        /// </param>
        public static IKeystrokeTransfer CreateKeystrokeTransfer(
            bool useAlternativeToSendKeys, SendKeysUsing transferMethod)
        {
            // When the alternative is off, transferMethod is ignored and standard SendKeys is
            // used.
            if (!useAlternativeToSendKeys)
            {
                return new SendKeysTransfer(false);
            }

            switch (transferMethod)
            {
                case SendKeysUsing.Clipboard:
                // Clipboard and ClipboardBatch share one implementation.
                case SendKeysUsing.ClipboardBatch:
                    return new ClipboardTransfer();
                case SendKeysUsing.ClipboardDOS:
                    return new ClipboardDOSTransfer();
                case SendKeysUsing.SendKeysDOS:
                    return new SendKeysDOSTransfer();
                case SendKeysUsing.SendKeysPowerTerm:
                    return new SendKeysPowerTermTransfer();
                case SendKeysUsing.KeyboardEvents:
                    return new KeyboardEventsTransfer();
                case SendKeysUsing.SendKeysSendInput:
                    // Same class as the default, but switched to SendInput mode.
                    return new SendKeysTransfer(true);
                case SendKeysUsing.SendKeysShell:
                    return new SendKeysWindowsShell();
                case SendKeysUsing.SendKeysPasteID:
                    return new ClipboardPasteIDTransfer();
                // Unrecognised values fall back to standard SendKeys rather than failing.
                default:
                    return new SendKeysTransfer(false);
            }
        }
    }
}
