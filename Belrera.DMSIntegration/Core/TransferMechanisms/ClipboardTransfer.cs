using System;
using System.Threading;
using System.Windows.Forms;

namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// Sends text by putting it on the clipboard and pasting it into the active window with
    /// Ctrl+V. Used for both Clipboard and ClipboardBatch. The Clipboard class needs an STA thread.
    /// </summary>
    public class ClipboardTransfer : IKeystrokeTransfer
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ClipboardTransfer"/> class.
        /// </summary>
        public ClipboardTransfer()
        {
        }

        /// <see cref="IKeystrokeTransfer.Transfer"/>
        public void Transfer(string dataToTransfer, IntPtr windowHandle)
        {
            // Always clear the clipboard, so stale text is never pasted later
            Clipboard.Clear();

            // Check if there is data to transfer
            if (dataToTransfer == null || dataToTransfer == string.Empty)
            {
                return;
            }

            // Set the data to send to the Clipboard for transfer. SetText retries while another
            // program holds the clipboard open.
            Clipboard.SetText(dataToTransfer);

            // Sleep for 100 ms to ensure Windows has had time to assign the text to the system clipboard
            Thread.Sleep(100);

            // Paste into the window activated by the caller
            SendKeys.SendWait("^v");
        }

        /// <summary>
        /// Gets a Boolean that represents whether this <see cref="IKeystrokeTransfer"/> is a 
        /// SendKeys implementation.   
        /// </summary>
        public bool IsSendKeysTransfer
        {
            get { return false; }
        }
    }
}
