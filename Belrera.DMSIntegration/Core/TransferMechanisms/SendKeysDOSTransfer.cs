using System;

namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// Posts each character straight to the given window as WM_CHAR, so the target needs no focus
    /// and no key translation happens.
    /// </summary>
    public class SendKeysDOSTransfer : IKeystrokeTransfer
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SendKeysDOSTransfer"/> class.
        /// </summary>
        public SendKeysDOSTransfer()
        {
        }

        /// <see cref="IKeystrokeTransfer.Transfer"/>
        public void Transfer(string dataToTransfer, IntPtr windowHandle)
        {
            // Check if there is data to transfer
            if (dataToTransfer == null || dataToTransfer == string.Empty)
            {
                return;
            }

            // Without a window there is nowhere to send messages, so nothing is sent.
            if (windowHandle == IntPtr.Zero)
            {
                return;
            }

            foreach (char ch in dataToTransfer.ToCharArray())
            {
                // One message per UTF-16 code unit, so a surrogate pair goes out as two messages.
                Win32APIHelper.SendMessage(windowHandle, Win32APIHelper.WM_CHAR, Convert.ToUInt16(ch), 0, true);
            }
        }

        /// <summary>
        /// Gets a Boolean that represents whether this <see cref="IKeystrokeTransfer"/> is a 
        /// SendKeys implementation.   
        /// </summary>
        public bool IsSendKeysTransfer
        {
            get { return true; }
        }
    }
}
