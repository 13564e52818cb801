using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.Core.AddField
{
   /// <summary>
   /// Delimiter choices for a part number. Each id is a lexicon text id, not a delimiter character,
   /// and the enum value is the option itself.
   /// </summary>
   public enum FormatWith
   {
        /// <summary>
        /// Id 6364 is also used by FormatPrice.NoDelimiter, so both options share one translated
        /// text.
        /// </summary>
        [LexiconDescription(_id: 6364, _defaultText: "No delimiter",   Context = "Add Field part number Format With : no delimiter  combo option")]
        NoDelimiter = 0,
        [LexiconDescription(_id: 5164, _defaultText: "Space",   Context = "Add Field part number Format With : space  combo option")]
        Space = 1,
        /// <summary>
        /// Id 270 is shared with SpecialKeys.Tab.
        /// </summary>
        [LexiconDescription(_id: 270, _defaultText: "Tab",   Context = "Add Field part number Format With : tab  combo option")]
        Tab = 2,
        [LexiconDescription(_id: 5165, _defaultText: "Dash",   Context = "Add Field part number Format With : dash  combo option")]
        Dash = 3,
        [LexiconDescription(_id: 5166, _defaultText: "Dot",   Context = "Add Field part number Format With : dot combo option")]
        Dot = 4,
        [LexiconDescription(_id: 5167, _defaultText: "Asterisk",   Context = "Add Field part number Format With : asterisk  combo option")]
        Asterisk = 5,
        [LexiconDescription(_id: 5168, _defaultText: "Caret",   Context = "Add Field part number Format With : caret  combo option")]
        Caret = 6,
        [LexiconDescription(_id: 5169, _defaultText: "Slash",   Context = "Add Field part number Format With : slash  combo option")]
        Slash = 7,
        [LexiconDescription(_id: 5170, _defaultText: "Underscore",   Context = "Add Field part number Format With : underscore combo option")]
        Underscore = 8,
        [LexiconDescription(_id: 5171, _defaultText: "Backslash",   Context = "Add Field part number Format With : backslash combo option")]
        Backslash = 9,
   }
}
