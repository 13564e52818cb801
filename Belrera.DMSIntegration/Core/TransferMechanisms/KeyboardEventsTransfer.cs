using System;

using Belrera.DMSIntegration.VBKeys;

namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// Sends the text through the KeyboardEvents helper. The window handle is not used here.
    /// </summary>
    public class KeyboardEventsTransfer : IKeystrokeTransfer
    {
        private KeyboardEvents keyboardEvents;

        /// <summary>
        /// Creates a new instance of the <see cref="KeyboardEventsTransfer"/> class.
        /// </summary>
        public KeyboardEventsTransfer()
        {
            keyboardEvents = new KeyboardEvents();
        }

        /// <see cref="IKeystrokeTransfer.Transfer"/>
        public void Transfer(string dataToTransfer, IntPtr windowHandle)
        {
            // Check if there is data to transfer 
            if (dataToTransfer == null || dataToTransfer == string.Empty)
            {
                // Null or empty text sends nothing.
                return;
            }

            // Transfer the data 
            keyboardEvents.MicrocatSendKeys(dataToTransfer);
        }

        /// <summary>
        /// Gets a Boolean that represents whether this <see cref="IKeystrokeTransfer"/> is a 
        /// SendKeys implementation.   
        /// </summary>
        public bool IsSendKeysTransfer
        {
            // Reported as a SendKeys implementation, unlike the clipboard paste transfer.
            get { return true; }
        }
    }
}
