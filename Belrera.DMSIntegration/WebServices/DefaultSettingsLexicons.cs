/*
 * Names three default settings, each tagged with a numeric lexicon code and an English label.
 */
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.WebServices
{
    public enum defaultSettingsLexicons
    {
        [LexiconDescription(8181, "Enterprise Code")]
        EnterpriseCode,

        [LexiconDescription(8182, "Company Number")]
        CompanyNumber,

        [LexiconDescription(2640, "Server Name")]
        ServerName
    }
}
