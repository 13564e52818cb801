using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.Core.AddField
{
   /// <summary>
   /// Keys a user can pick as a special key. The order differs from SendKeysCodes, where Enter and
   /// the keypad keys sit elsewhere. Map each member by name, never by position.
   /// </summary>
   public enum SpecialKeys
   {
        [LexiconDescription(_id: 845, _defaultText: "Backspace")]
        Backspace = 0,
        [LexiconDescription(_id: 6206, _defaultText: "Break")]
        Break = 1,
        [LexiconDescription(_id: 6208, _defaultText: "Caps Lock")]
        CapsLock = 2,
        [LexiconDescription(_id: 6250, _defaultText: "Del or Delete")]
        Delete = 3,
        [LexiconDescription(_id: 6261, _defaultText: "Down Arrow")]
        Down = 4,
        [LexiconDescription(_id: 368, _defaultText: "End")]
        End = 5,
        [LexiconDescription(_id: 83, _defaultText: "Enter")]
        Enter = 6,
        [LexiconDescription(_id: 86, _defaultText: "Esc")]
        Esc = 7,
        [LexiconDescription(_id: 115, _defaultText: "Help")]
        Help = 8,
        [LexiconDescription(_id: 367, _defaultText: "Home")]
        Home = 9,
        [LexiconDescription(_id: 6307, _defaultText: "Ins or Insert")]
        Insert = 10,
        [LexiconDescription(_id: 6323, _defaultText: "Left Arrow")]
        Left = 11,
        [LexiconDescription(_id: 6366, _defaultText: "Num Lock")]
        NumLock = 12,
        [LexiconDescription(_id: 370, _defaultText: "Page Down")]
        PgDn = 13,
        [LexiconDescription(_id: 369, _defaultText: "Page Up")]
        PgUp = 14,
        [LexiconDescription(_id: 1287, _defaultText: "Print Screen")]
        PrtSc = 15,
        [LexiconDescription(_id: 6406, _defaultText: "Right Arrow")]
        Right = 16,
        [LexiconDescription(_id: 6408, _defaultText: "Scroll Lock")]
        ScrollLock = 17,
        /// <summary>
        /// Id 270 is also used by FormatWith.Tab, so both share one translated text.
        /// </summary>
        [LexiconDescription(_id: 270, _defaultText: "Tab")]
        Tab = 18,
        [LexiconDescription(_id: 6482, _defaultText: "Up Arrow")]
        Up = 19,
        /// <summary>
        /// F10 to F16 have ids 6268 to 6274, below F2's 6275. Ids cannot be computed from the key
        /// number.
        /// </summary>
        [LexiconDescription(_id: 6267, _defaultText: "F1")]
        F1 = 20,
        [LexiconDescription(_id: 6275, _defaultText: "F2")]
        F2 = 21,
        [LexiconDescription(_id: 6276, _defaultText: "F3")]
        F3 = 22,
        [LexiconDescription(_id: 6277, _defaultText: "F4")]
        F4 = 23,
        [LexiconDescription(_id: 6278, _defaultText: "F5")]
        F5 = 24,
        [LexiconDescription(_id: 6279, _defaultText: "F6")]
        F6 = 25,
        [LexiconDescription(_id: 6280, _defaultText: "F7")]
        F7 = 26,
        [LexiconDescription(_id: 6281, _defaultText: "F8")]
        F8 = 27,
        [LexiconDescription(_id: 6282, _defaultText: "F9")]
        F9 = 28,
        [LexiconDescription(_id: 6268, _defaultText: "F10")]
        F10 = 29,
        [LexiconDescription(_id: 6269, _defaultText: "F11")]
        F11 = 30,
        [LexiconDescription(_id: 6270, _defaultText: "F12")]
        F12 = 31,
        [LexiconDescription(_id: 6271, _defaultText: "F13")]
        F13 = 32,
        [LexiconDescription(_id: 6272, _defaultText: "F14")]
        F14 = 33,
        [LexiconDescription(_id: 6273, _defaultText: "F15")]
        F15 = 34,
        [LexiconDescription(_id: 6274, _defaultText: "F16")]
        F16 = 35,
        /// <summary>
        /// These are the keypad operator keys. In SendKeys a bare "+" is the Shift prefix, not a
        /// plus sign.
        /// </summary>
        [LexiconDescription(_id: 6312, _defaultText: "Keypad Add")]
        Add = 36,
        [LexiconDescription(_id: 6315, _defaultText: "Keypad Subtract")]
        Subtract = 37,
        [LexiconDescription(_id: 6314, _defaultText: "Keypad Multiply")]
        Multiply = 38,
        [LexiconDescription(_id: 6313, _defaultText: "Keypad Divide")]
        Divide = 39,
        /// <summary>
        /// Letters a to z all use id -1 and their own character as text. The lowercase names make
        /// ToString() return that character. Values 40 to 65 are contiguous, so value minus 40 is
        /// the letter's alphabet offset, e.g. m = 52 gives 12.
        /// </summary>
        [LexiconDescription(_id: -1, _defaultText: "a")]
        a = 40,
        [LexiconDescription(_id: -1, _defaultText: "b")]
        b = 41,
        [LexiconDescription(_id: -1, _defaultText: "c")]
        c = 42,
        [LexiconDescription(_id: -1, _defaultText: "d")]
        d = 43,
        [LexiconDescription(_id: -1, _defaultText: "e")]
        e = 44,
        [LexiconDescription(_id: -1, _defaultText: "f")]
        f = 45,
        [LexiconDescription(_id: -1, _defaultText: "g")]
        g = 46,
        [LexiconDescription(_id: -1, _defaultText: "h")]
        h = 47,
        [LexiconDescription(_id: -1, _defaultText: "i")]
        i = 48,
        [LexiconDescription(_id: -1, _defaultText: "j")]
        j = 49,
        [LexiconDescription(_id: -1, _defaultText: "k")]
        k = 50,
        [LexiconDescription(_id: -1, _defaultText: "l")]
        l = 51,
        [LexiconDescription(_id: -1, _defaultText: "m")]
        m = 52,
        [LexiconDescription(_id: -1, _defaultText: "n")]
        n = 53,
        [LexiconDescription(_id: -1, _defaultText: "o")]
        o = 54,
        [LexiconDescription(_id: -1, _defaultText: "p")]
        p = 55,
        [LexiconDescription(_id: -1, _defaultText: "q")]
        q = 56,
        [LexiconDescription(_id: -1, _defaultText: "r")]
        r = 57,
        [LexiconDescription(_id: -1, _defaultText: "s")]
        s = 58,
        [LexiconDescription(_id: -1, _defaultText: "t")]
        t = 59,
        [LexiconDescription(_id: -1, _defaultText: "u")]
        u = 60,
        [LexiconDescription(_id: -1, _defaultText: "v")]
        v = 61,
        [LexiconDescription(_id: -1, _defaultText: "w")]
        w = 62,
        [LexiconDescription(_id: -1, _defaultText: "x")]
        x = 63,
        [LexiconDescription(_id: -1, _defaultText: "y")]
        y = 64,
        [LexiconDescription(_id: -1, _defaultText: "z")]
        z = 65,

   }
}
