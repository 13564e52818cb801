using System;

namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// Reads and toggles the Caps Lock state of the keyboard (Win32).
    /// </summary>
    public class CapsLockHelper
    {
        private const byte VK_CAPITAL = 0x14;
        private const byte CapsLockScanCode = 0x45;
        private const uint KEYEVENTF_EXTENDEDKEY = 0x1;

        /// <summary>
        /// The low bit of the key state is the toggle state of the key.
        /// </summary>
        public bool IsCapsLockOn()
        {
            return (Win32APIHelper.GetKeyState(VK_CAPITAL) & 0x1) != 0;
        }

        /// <summary>
        /// Presses and releases Caps Lock once.
        /// </summary>
        public void ToggleCapsLock()
        {
            Win32APIHelper.keybd_event(VK_CAPITAL, CapsLockScanCode, KEYEVENTF_EXTENDEDKEY, UIntPtr.Zero);
            Win32APIHelper.keybd_event(VK_CAPITAL, CapsLockScanCode, KEYEVENTF_EXTENDEDKEY | Win32APIHelper.KEYEVENTF_KEYUP, UIntPtr.Zero);
        }
    }
}
