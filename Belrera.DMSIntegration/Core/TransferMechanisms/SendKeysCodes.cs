namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// A Container for constants representing the actual sending keys
    /// </summary>
    public static class SendKeysCodes
    {
        /// <summary>
        /// Modifier prefixes in SendKeys syntax. Each applies to the key that follows, e.g. CTRL +
        /// SHIFT + TAB_KEY gives "^+{TAB}".
        /// </summary>
        public const string SHIFT = "+";
        public const string ALT = "%";
        public const string CTRL = "^";

        /// <summary>
        /// Named keys must stay in braces, or their letters are typed literally. A literal +, %, ^
        /// or ~ also needs braces, e.g. "{+}", because bare "~" sends Enter.
        /// </summary>
        public const string ENTER_KEY = "{ENTER}";
        public const string BACKSPACE_KEY = "{BACKSPACE}";
        public const string BREAK_KEY = "{BREAK}";
        public const string CAPS_LOCK_KEY = "{CAPSLOCK}";
        public const string DELETE_KEY = "{DELETE}";
        public const string DOWN_ARROW_KEY = "{DOWN}";
        public const string EEND_KEY = "{END}";
        public const string ESC_KEY = "{ESC}";
        public const string HELP_KEY = "{HELP}";
        public const string HOME_KEY = "{HOME}";
        public const string INSERT_KEY = "{INS}";
        public const string LEFT_ARROW_KEY = "{LEFT}";
        public const string NUM_LOCK_KEY = "{NUMLOCK}";
        public const string PAGE_DOWN_KEY = "{PGDN}";
        public const string PAGE_UP_KEY = "{PGUP}";
        public const string PRINT_SCREEN_KEY = "{PRTSC}";
        public const string RIGHT_ARROW_KEY = "{RIGHT}";
        public const string SCROLL_LOCK_KEY = "{SCROLL}";
        public const string TAB_KEY = "{TAB}";
        public const string UP_ARROW_KEY = "{UP}";
        /// <summary>
        /// SendKeys names function keys only up to F16.
        /// </summary>
        public const string F1_KEY = "{F1}";
        public const string F2_KEY = "{F2}";
        public const string F3_KEY = "{F3}";
        public const string F4_KEY = "{F4}";
        public const string F5_KEY = "{F5}";
        public const string F6_KEY = "{F6}";
        public const string F7_KEY = "{F7}";
        public const string F8_KEY = "{F8}";
        public const string F9_KEY = "{F9}";
        public const string F10_KEY = "{F10}";
        public const string F11_KEY = "{F11}";
        public const string F12_KEY = "{F12}";
        public const string F13_KEY = "{F13}";
        public const string F14_KEY = "{F14}";
        public const string F15_KEY = "{F15}";
        public const string F16_KEY = "{F16}";
        public const string KEYPAD_SUBTRACT_KEY = "{SUBTRACT}";
        public const string KEYPAD_MULTIPLY_KEY = "{MULTIPLY}";
        public const string KEYPAD_DIVIDE_KEY = "{DIVIDE}";
        public const string KEYPAD_ADD_KEY = "{ADD}";
    }
}
