using System.Text;
using System.Windows.Forms;

namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// Helpers for text that goes out through SendKeys.
    /// </summary>
    public static class SendKeyHelper
    {
        /// <summary>
        /// The characters SendKeys gives a meaning of their own.
        /// </summary>
        private const string ReservedChars = "+^%~(){}[]";

        /// <summary>
        /// Wraps each reserved character in braces so SendKeys types it literally, e.g. "50%+"
        /// gives "50{%}{+}" and "}" gives "{}}".
        /// </summary>
        public static string EscapeReservedChars(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            StringBuilder escaped = new StringBuilder(text.Length);
            foreach (char ch in text)
            {
                if (ReservedChars.IndexOf(ch) >= 0)
                {
                    escaped.Append('{').Append(ch).Append('}');
                }
                else
                {
                    escaped.Append(ch);
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// Lets the keys of the previous SendKeys call be handled before the next ones are sent.
        /// </summary>
        public static void WaitForSendKeys()
        {
            SendKeys.Flush();
        }
    }
}
