using System.Collections;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// Decides the result of rule, based on matching up a parameter with a specific value or Decides
    /// if a System field is empty or not
    /// </summary>
    public interface IMMPRules
    {
        /// <summary>
        /// Rules returns string.Empty when no result applies, never null.
        /// </summary>
        string ProcessRule(string ruleId, Hashtable parameters);

        /// <summary>
        /// Rules returns null for an unknown id.
        /// </summary>
        Rule FindRule(string ruleId);
    }
}
