using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.Core.AddField
{
   public enum FormatPrice
   {
        [LexiconDescription(_id: 6364, _defaultText: "No delimiter", Context = "Add Field price Format With : no delimiter  combo option")]
        NoDelimiter = 0,
        /// <summary>
        /// This entry and the next share id -9999, so only their default text tells them apart.
        /// </summary>
        [LexiconDescription(_id: -9999, _defaultText: "No Currency Symbol",   Context = "Add Field price Format With : no currency symbol combo option")]
        NoCurrencySymbol = 1,
        [LexiconDescription(_id: -9999, _defaultText: "No Delimiter, No Currency Symbol",   Context = "Add Field price Format With : no delimiter and no currencysymbol combo option")]
        NoDelimiterNoCurrencySymbol = 2,
   }
}
