/*
 * Builds a table of Rule objects keyed by id from the rule elements under a rules XML element.
 * Each rule's result children become its option-to-value table. ProcessRule looks up a rule, reads
 * the caller's parameter named by the rule's Value and passes it to Rule.Execute. FindRule only
 * returns the stored rule or null.
 */
using System.Collections;
using System.Xml;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
	public class Rules : IMMPRules
	{
		private Hashtable rules;
		public Rules(XmlElement rules)
		{
			MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { rules });

			try
			{
				this.rules = new Hashtable();

				// Setup rules
				foreach (XmlNode ruleNode in rules.GetElementsByTagName("rule"))
				{
					// GetElementsByTagName searches all descendants, so rule and result elements
					// are collected at any depth below their parent.
					if (ruleNode is XmlElement)
					{
						string ruleId = XmlUtils.GetAttribute((XmlElement)ruleNode, "id");
						string ruleType = XmlUtils.GetAttribute((XmlElement)ruleNode, "type");
						string ruleValue = XmlUtils.GetAttribute((XmlElement)ruleNode, "value");
						Hashtable ruleResults = new Hashtable();

						foreach (XmlNode ruleResultNode in ((XmlElement)ruleNode).GetElementsByTagName("result"))
						{
							if (ruleResultNode is XmlElement)
							{
								string resultOption = XmlUtils.GetAttribute((XmlElement)ruleResultNode, "option");
								string resultValue = XmlUtils.GetAttribute((XmlElement)ruleResultNode, "value");
								
								// Hashtable.Add throws on a repeated option within one rule; a
								// missing option attribute becomes an empty-string key, because
								// GetAttribute returns empty.
								ruleResults.Add(resultOption, resultValue);
							}
						}

						Rule rule = new Rule(ruleType, ruleValue, ruleResults);
						// A duplicate rule id throws here, and the exception leaves the
						// constructor after the exit log in finally.
						this.rules.Add(ruleId, rule);
					}
				}
			}
			finally
			{
				MMPLog.Log(MMPLogType.ExitMethod);
			}
		}

		#region IMMPRules Members
        public string ProcessRule(string ruleId, Hashtable parameters)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { ruleId, parameters });

            string resultValue = string.Empty;

            try
            {
                // Returns the empty string when the id is unknown, the named parameter is absent
                // or its value is null. The parameters table must not be null. Example: a rule
                // with value "messageverb" reads parameters["messageverb"] and passes it to
                // Execute.
                if (rules.Contains(ruleId))
                {
                    Rule rule = (Rule)rules[ruleId];
                    if (rule != null && parameters.Contains(rule.Value))
                    {
                        string paramValue = (string)parameters[rule.Value];
                        // CI bug 573, 7430 Unable to process message into variant when paramValue is null
                        if (paramValue != null)
                        {
                            resultValue = rule.Execute(paramValue);
                        }
                    }
                }
                return resultValue;
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { resultValue });
            }
        }

		public Rule FindRule(string ruleId)
		{
			MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { ruleId });

			Rule rule = null;
			try
			{
				if (rules.Contains(ruleId))
				{
					rule = (Rule)rules[ruleId];
				}
				return rule;
			}
			finally
			{
				MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { rule });
			}
		}
		#endregion

		/// <summary>
		/// Lists each entry with Rule.ToString, giving text such as "Rules Collection (#r1: Rule -
		/// type=..., value=...)".
		/// </summary>
		public override string ToString()
		{
			string result = "Rules Collection";

			if (rules != null && rules.Count > 0)
			{
				int index = 0;
				result += " (";
				foreach (DictionaryEntry entry in rules)
				{
					if (index == 0)
					{
						result += string.Format("#{0}: {1}", entry.Key, entry.Value);
					}
					else
					{
						result += string.Format(", #{0}: {1}", entry.Key, entry.Value);
					}

					index++;
				}
				result += ")";
			}

			return result;
		}
	}

}
