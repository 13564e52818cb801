using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// SendKeys for the PowerTerm terminal emulator, which loses keys that arrive in a burst: the
    /// text is sent one key at a time, each waited for before the next, with Caps Lock held off.
    /// </summary>
    public class SendKeysPowerTermTransfer : IKeystrokeTransfer
    {
        private CapsLockHelper capsLockHelper;

        /// <summary>
        /// Creates a new instance of the <see cref="SendKeysPowerTermTransfer"/> class.
        /// </summary>
        public SendKeysPowerTermTransfer()
        {
            this.capsLockHelper = new CapsLockHelper();
        }

        /// <see cref="IKeystrokeTransfer.Transfer"/>
        public void Transfer(string dataToTransfer, IntPtr windowHandle)
        {
            // Check if there is data to transfer
            if (dataToTransfer == null || dataToTransfer == string.Empty)
            {
                return;
            }

            bool isCapsLockOn = capsLockHelper.IsCapsLockOn();
            if (isCapsLockOn)
            {
                capsLockHelper.ToggleCapsLock();
            }

            try
            {
                foreach (string key in splitKeys(dataToTransfer))
                {
                    SendKeys.SendWait(key);
                    SendKeyHelper.WaitForSendKeys();
                }
            }
            finally
            {
                // Toggle Caps Lock back
                if (isCapsLockOn)
                {
                    capsLockHelper.ToggleCapsLock();
                }
            }
        }

        /// <summary>
        /// Splits SendKeys text into single keys, each with its modifiers: "^+{F5}ab(cd)" gives
        /// "^+{F5}", "a", "b", "(cd)". A braced key may be a brace itself, as in "{}}".
        /// </summary>
        private static IEnumerable<string> splitKeys(string text)
        {
            int start = 0;
            int i = 0;
            while (i < text.Length)
            {
                char ch = text[i];
                if (ch == '+' || ch == '^' || ch == '%')
                {
                    // A modifier belongs to the key that follows
                    i++;
                    continue;
                }

                if (ch == '{')
                {
                    // The first character after "{" is part of the name even if it is "}"
                    int end = text.IndexOf('}', Math.Min(i + 2, text.Length - 1));
                    i = end < 0 ? text.Length : end + 1;
                }
                else if (ch == '(')
                {
                    int end = text.IndexOf(')', i);
                    i = end < 0 ? text.Length : end + 1;
                }
                else
                {
                    i++;
                }

                yield return text.Substring(start, i - start);
                start = i;
            }

            // Modifiers left without a key are sent as they are
            if (start < text.Length)
            {
                yield return text.Substring(start);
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
