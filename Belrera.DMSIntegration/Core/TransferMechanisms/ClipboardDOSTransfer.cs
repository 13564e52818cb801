using System;
using System.Threading;
using System.Windows.Forms;

namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// Sends text to a DOS console window, which does not paste on Ctrl+V: the text is put on the
    /// clipboard and the console's own Paste command (system menu Edit, Paste) is sent to the
    /// window.
    /// </summary>
    public class ClipboardDOSTransfer : IKeystrokeTransfer
    {
        private const int WM_COMMAND = 0x0111;
        /// <summary>
        /// Command id of Paste in the console window's Edit menu.
        /// </summary>
        private const int ConsolePasteCommand = 0xFFF1;

        /// <summary>
        /// Creates a new instance of the <see cref="ClipboardDOSTransfer"/> class.
        /// </summary>
        public ClipboardDOSTransfer()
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

            // Without a window there is nowhere to send the command
            if (windowHandle == IntPtr.Zero)
            {
                return;
            }

            Clipboard.SetText(dataToTransfer);

            // Sleep for 100 ms to ensure Windows has had time to assign the text to the system clipboard
            Thread.Sleep(100);

            // SendMessage returns once the console has pasted the text
            Win32APIHelper.SendMessage(windowHandle, WM_COMMAND, ConsolePasteCommand, 0, false);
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
