using System;
using System.Reflection;

namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// Sends keys through the late-bound COM object WScript.Shell, created once per instance. The
    /// window handle is not used, and the text follows WScript SendKeys syntax.
    /// </summary>
    public class SendKeysWindowsShell : IKeystrokeTransfer
    {
        private object windowsShell;
        private Type windowsShellType;

        /// <summary>
        /// Creates a new instance of the <see cref="SendKeysWindowsShell"/> class.
        /// </summary>
        public SendKeysWindowsShell()
        {
            // Initialise the shell
            windowsShellType = Type.GetTypeFromProgID("WScript.Shell");
            // Fails in the constructor if the ProgID is not registered, so the factory call throws
            // rather than Transfer.
            windowsShell = Activator.CreateInstance(windowsShellType);
        }

        /// <see cref="IKeystrokeTransfer.Transfer"/>
        public void Transfer(string dataToTransfer, IntPtr windowHandle)
        {
            // Check if there is data to tranfer 
            if (dataToTransfer == null || dataToTransfer == string.Empty)
            {
                return;
            }

            // Late-bound call, so a wrong member name only fails at run time.
            windowsShellType.InvokeMember("SendKeys", BindingFlags.InvokeMethod, null, windowsShell,
                new object[] { dataToTransfer });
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
