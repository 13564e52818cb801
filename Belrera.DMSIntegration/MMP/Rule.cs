/*
 * Holds one rule read from the specification: its type, the parameter name it reads (Value) and a
 * table mapping option strings to result strings. Execute picks a result from that table according
 * to the type, and both the constructor and Execute log their entry and exit through MMPLog.
 */
using System.Collections;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
	public class Rule
	{
		public Rule(string type, string value, Hashtable results)
		{
			MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { type, value, results });

			try
			{
				this.type = type;
				this.value = value;
				this.results = results;
			}
			finally
			{
				MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { this.type, this.value, this.results });
			}
		}


		public string Value
		{
			get { return value; }
		}

		public Hashtable Results
		{
			get { return results; }
		}

		public string Execute(string option)
		{
			MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { option });

			string resultValue = string.Empty;

			try
			{
				// For fieldempty, a null or empty option gives results["true"] and anything else
				// gives results["false"]; a missing key gives null. For parameterchoice, keys
				// match case-insensitively, so option "YES" finds key "yes". No match, or an
				// unknown type, returns the empty string.
				switch (type)
				{
					case "fieldempty":
						if (option == null || option == string.Empty)
						{
							resultValue = (string)results["true"];
						}
						else
						{
							resultValue = (string)results["false"];
						}
						break;
					case "parameterchoice":
						foreach (System.Collections.DictionaryEntry result in results)
						{
							if (string.Compare((string)result.Key, option, true) == 0)
							{
								resultValue = (string)result.Value;
								break;
							}
						}
						break;
					default:
						break;
				}

				return resultValue;
			}
			finally
			{
				MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { resultValue });
			}
		}

		/// <summary>
		/// Produces text such as "Rule - type=fieldempty, value=x (true-&gt;A, false-&gt;B)"; the
		/// pairs appear in Hashtable enumeration order, not file order.
		/// </summary>
		public override string ToString()
		{
			string result = string.Format("Rule - type={0}, value={1}", type, value);

			if (results != null && results.Count > 0)
			{
				int index = 0;
				result += " (";
				foreach (DictionaryEntry resultEntry in results)
				{
					if (index == 0)
					{
						result += string.Format("{0}->{1}", resultEntry.Key, resultEntry.Value);
					}
					else
					{
						result += string.Format(", {0}->{1}", resultEntry.Key, resultEntry.Value);
					}

					index++;
				}
				result += ")";
			}

			return result;
		}

		private string type;
		private string value;
		private Hashtable results;
	}
}
