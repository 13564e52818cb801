using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.Core.AddField
{
   public enum PadWith
   {
        /// <summary>
        /// Space is 0, so an unassigned PadWith means space padding.
        /// </summary>
        [LexiconDescription(_id: 5164, _defaultText: "Space",   Context = "Field Layout Padded With: space combo option")]
        Space = 0,
        [LexiconDescription(_id: 6499, _defaultText: "Zero",   Context = "Field Layout Padded With: zero  combo option")]
        Zero = 1,
   }
}
