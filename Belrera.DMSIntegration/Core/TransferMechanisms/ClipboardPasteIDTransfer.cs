using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// Sends text by putting it on the clipboard and firing the target window's own Paste menu
    /// command, rather than by typing it.
    /// </summary>
    public class ClipboardPasteIDTransfer : IKeystrokeTransfer
    {
        /// <summary>
        /// The menu text to look for comes from the lexicon, so a localised Paste item still
        /// matches.
        /// </summary>
        private enum lexicons
        {
            [LexiconDescriptionAttribute(4629, "Paste")]
            paste,
        }
        
        [DllImport("user32.dll")]
        private static extern IntPtr GetParent([In] IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetMenu([In]IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu([In] IntPtr hWnd, [In][MarshalAs(UnmanagedType.Bool)] bool bRevert);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern int GetMenuItemCount([In]IntPtr hMenu);

        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        private static extern int GetMenuItemID([In]IntPtr hMenu, int nPos);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int GetMenuStringW([In] IntPtr hMenu, int uIDItem, [Out][MarshalAs(UnmanagedType.LPWStr)] StringBuilder lpString, int cchMax, uint flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetSubMenu([In] IntPtr hMenu, int nPos);

        /// <summary>
        /// SendMessage is synchronous, so this returns only after the target has handled the
        /// command.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int SendMessageW([In] IntPtr hWnd, uint Msg, uint wParam, int lParam);

        private const int WM_COMMAND = 0x0111;
        private const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Tells GetMenuStringW that the item argument is a position, which is how findFromMenu
        /// passes its loop index.
        /// </summary>
        private const int MF_BYPOSITION = 0x400;

        /// <summary>
        /// Creates a new instance of the <see cref="ClipboardPasteIDTransfer"/> class.
        /// </summary>
        public ClipboardPasteIDTransfer()
        {
        }

        /// <summary>
        /// The clipboard is emptied even when there is nothing to send, so stale text is never
        /// pasted later. The Clipboard class needs an STA thread.
        /// </summary>
        public void Transfer(string dataToTransfer, IntPtr windowHandle)
        {
            // Always clear the clipboard, regardless of if there is data to transfer 
            Clipboard.Clear();

            // Check if there is data to transfer 
            if (dataToTransfer == null || dataToTransfer == string.Empty)
            {
                return;
            }

            // Set the data to send to the Clipboard for transfer 
            Clipboard.SetText(dataToTransfer);

            // Sleep for 100 ms to ensure Windows has had time to assign the text to the system clipboard
            Thread.Sleep(100);

            // Now search for the Paste ID - default to the main menu, then try the system menu

            uint message = WM_COMMAND;
            // Checks the main menu bar first. If no Paste item is found there, the system menu is
            // searched and WM_SYSCOMMAND is sent instead.
            short id = FindPasteID(windowHandle, message);
            if (0 == id)
            {
                message = WM_SYSCOMMAND;
                id = FindPasteID(windowHandle, message);
            }

            SendMessageW(windowHandle, message, (uint)(ushort)id, 0);

            // We do not really need to clear the clipboard now, but just in case...
            Clipboard.Clear();
        }




        /// <summary>
        /// Gets a Boolean that represents whether this <see cref="IKeystrokeTransfer"/> is a 
        /// SendKeys implementation.   
        /// </summary>
        public bool IsSendKeysTransfer
        {
            get { return false; }
        }

        /// <summary>
        /// Depth-first search; the first matching item wins, and 0 means no match. Comparison is
        /// upper-case, with '&amp;' accelerator markers removed so "&amp;Paste" matches. Items
        /// containing LINK or SPECIAL are skipped so "Paste Link" and "Paste Special" are not
        /// chosen.
        /// </summary>
        private int findFromMenu(IntPtr hMenu)
        {
            // Loop through all items, with sub-menus
            // Look for the first item that contains "Paste" but not "link" or "special"

            int i,id;

            string pasteText = LexiconDescriptionAttribute.GetLexiconizedDescription(lexicons.paste).ToUpper();
            string linkText = "LINK";
            string specialText = "SPECIAL";
            System.Text.StringBuilder builder = new StringBuilder(128);

            // Strings longer than the builder's 128 characters are cut off, which only affects
            // matching.
            for (i = 0; i < GetMenuItemCount(hMenu); i++)
            {
                id = GetMenuItemID(hMenu, i);

                // GetMenuItemID gives -1 for an item that opens a sub-menu, so those are searched
                // recursively instead.
                if (id != -1)
                {
                    GetMenuStringW(hMenu, i, builder, builder.Capacity, MF_BYPOSITION);
                    string itemText = builder.ToString();
                    itemText = itemText.Replace("&", "");
                    itemText = itemText.ToUpper();

                    if (itemText.Contains(pasteText) &&
                        !itemText.Contains(linkText) &&
                        !itemText.Contains(specialText))
                    {
                        return id;
                    }
                }
                else
                {
                    IntPtr newMenu = GetSubMenu(hMenu, i);
                    id = findFromMenu(newMenu);
                    if (0 != id)
                    {
                        return id;
                    }
                }
            }
            return 0;
        }


        private short FindPasteID(IntPtr hwnd, uint message)
        {
            short id;
            IntPtr hwndparent;
            
            // Reduce to the main window
            for (hwndparent = hwnd; hwndparent != IntPtr.Zero; hwndparent = GetParent(hwnd))
            {
                hwnd = hwndparent;
            }

            if (IntPtr.Zero == hwnd)
            {
                return 0;
            }

            IntPtr menu;

            if (WM_COMMAND == message)
            {
                menu = GetMenu(hwnd);
            }
            else if (WM_SYSCOMMAND == message)
            {
                menu = GetSystemMenu(hwnd,false);
            }
            else
            {
                return 0;
            }

            // Menu command IDs travel in the low word of wParam, so only 16 bits are kept.
            id = (short)findFromMenu(menu);
            if(0 != id )
            {
                return id;
            }
            return 0;
        }
    }
}
