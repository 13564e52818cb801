using System;
using System.Collections.Generic;
using System.Threading;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.VBKeys
{
    /// <summary>
    /// Types text written in SendKeys syntax with keybd_event (Win32), key by key, into whatever
    /// window has the focus. Supported: the modifiers "+" (Shift), "^" (Ctrl) and "%" (Alt),
    /// "~" (Enter), named keys such as "{ENTER}" or "{F5}", a repeat count as in "{TAB 3}", escaped
    /// characters such as "{+}", and modifier groups as in "+(ab)".
    /// </summary>
    public class KeyboardEvents
    {
        private const byte VK_SHIFT = 0x10;
        private const byte VK_CONTROL = 0x11;
        private const byte VK_MENU = 0x12;

        /// <summary>
        /// Bits of the shift state returned by VkKeyScan in its high byte.
        /// </summary>
        private const int ShiftBit = 1;
        private const int CtrlBit = 2;
        private const int AltBit = 4;

        /// <summary>
        /// Time given to the target window between two keys.
        /// </summary>
        private const int KeyDelay = 10;

        private static readonly Dictionary<string, byte> namedKeys = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase)
        {
            { "BACKSPACE", 0x08 }, { "BS", 0x08 }, { "BKSP", 0x08 },
            { "BREAK", 0x03 },
            { "CAPSLOCK", 0x14 },
            { "DELETE", 0x2E }, { "DEL", 0x2E },
            { "DOWN", 0x28 },
            { "END", 0x23 },
            { "ENTER", 0x0D },
            { "ESC", 0x1B },
            { "HELP", 0x2F },
            { "HOME", 0x24 },
            { "INSERT", 0x2D }, { "INS", 0x2D },
            { "LEFT", 0x25 },
            { "NUMLOCK", 0x90 },
            { "PGDN", 0x22 },
            { "PGUP", 0x21 },
            { "PRTSC", 0x2C },
            { "RIGHT", 0x27 },
            { "SCROLLLOCK", 0x91 }, { "SCROLL", 0x91 },
            { "TAB", 0x09 },
            { "UP", 0x26 },
            { "ADD", 0x6B },
            { "SUBTRACT", 0x6D },
            { "MULTIPLY", 0x6A },
            { "DIVIDE", 0x6F },
        };

        public KeyboardEvents()
        {
        }

        /// <summary>
        /// Types the text. Characters that have no key on the current keyboard layout are skipped.
        /// </summary>
        public void MicrocatSendKeys(string keys)
        {
            int modifiers = 0;
            int i = 0;
            while (i < keys.Length)
            {
                char ch = keys[i];
                switch (ch)
                {
                    case '+':
                        modifiers |= ShiftBit;
                        i++;
                        continue;
                    case '^':
                        modifiers |= CtrlBit;
                        i++;
                        continue;
                    case '%':
                        modifiers |= AltBit;
                        i++;
                        continue;
                    case '~':
                        pressKey(0x0D, modifiers);
                        i++;
                        break;
                    case '{':
                        {
                            // The first character after "{" is part of the name even if it is "}"
                            int end = keys.IndexOf('}', Math.Min(i + 2, keys.Length - 1));
                            if (end < 0)
                            {
                                end = keys.Length;
                            }
                            sendBraced(keys.Substring(i + 1, Math.Max(0, end - i - 1)), modifiers);
                            i = end + 1;
                        }
                        break;
                    case '(':
                        {
                            // The modifiers are held for every key of the group
                            int end = keys.IndexOf(')', i);
                            if (end < 0)
                            {
                                end = keys.Length;
                            }
                            foreach (char groupChar in keys.Substring(i + 1, end - i - 1))
                            {
                                pressCharacter(groupChar, modifiers);
                            }
                            i = end + 1;
                        }
                        break;
                    default:
                        pressCharacter(ch, modifiers);
                        i++;
                        break;
                }
                modifiers = 0;
            }
        }

        /// <summary>
        /// "ENTER", "F5", "TAB 3" (three tabs) or a single character such as "+".
        /// </summary>
        private void sendBraced(string content, int modifiers)
        {
            int count = 1;
            int space = content.LastIndexOf(' ');
            if (space > 0 && int.TryParse(content.Substring(space + 1), out count))
            {
                content = content.Substring(0, space);
            }
            else
            {
                count = 1;
            }

            for (int n = 0; n < count; n++)
            {
                byte virtualKey;
                int functionKey;
                if (namedKeys.TryGetValue(content, out virtualKey))
                {
                    pressKey(virtualKey, modifiers);
                }
                else if (content.Length > 1 && (content[0] == 'F' || content[0] == 'f') && int.TryParse(content.Substring(1), out functionKey) && functionKey >= 1 && functionKey <= 16)
                {
                    // VK_F1 is 0x70
                    pressKey((byte)(0x70 + functionKey - 1), modifiers);
                }
                else if (content.Length == 1)
                {
                    pressCharacter(content[0], modifiers);
                }
            }
        }

        private void pressCharacter(char ch, int modifiers)
        {
            int keyScan = Win32APIHelper.VkKeyScan(ch);
            // -1 in both bytes: no key produces this character
            if ((keyScan & 0xFFFF) == 0xFFFF)
            {
                return;
            }

            pressKey((byte)(keyScan & 0xFF), modifiers | ((keyScan >> 8) & 0xFF));
        }

        /// <summary>
        /// Holds the modifiers down around one press and release of the key.
        /// </summary>
        private void pressKey(byte virtualKey, int modifiers)
        {
            if ((modifiers & ShiftBit) != 0) keyDown(VK_SHIFT);
            if ((modifiers & CtrlBit) != 0) keyDown(VK_CONTROL);
            if ((modifiers & AltBit) != 0) keyDown(VK_MENU);

            keyDown(virtualKey);
            keyUp(virtualKey);

            if ((modifiers & AltBit) != 0) keyUp(VK_MENU);
            if ((modifiers & CtrlBit) != 0) keyUp(VK_CONTROL);
            if ((modifiers & ShiftBit) != 0) keyUp(VK_SHIFT);

            Thread.Sleep(KeyDelay);
        }

        private static void keyDown(byte virtualKey)
        {
            Win32APIHelper.keybd_event(virtualKey, (byte)Win32APIHelper.MapVirtualKey(virtualKey, 0), 0, UIntPtr.Zero);
        }

        private static void keyUp(byte virtualKey)
        {
            Win32APIHelper.keybd_event(virtualKey, (byte)Win32APIHelper.MapVirtualKey(virtualKey, 0), Win32APIHelper.KEYEVENTF_KEYUP, UIntPtr.Zero);
        }
    }
}
