using System;

namespace Belrera.Common.Languages
{
	/// <summary>
	/// Holds an enum value for a list control, which shows its translated description.
	/// </summary>
	public class LexiconEnumBinder
	{
		private Enum value;

		public LexiconEnumBinder(Enum item)
		{
			value = item;
		}

		public Enum Value
		{
			get { return value; }
		}

		public string Description
		{
			get { return LexiconDescriptionAttribute.GetLexiconizedDescription(value); }
		}

		public override string ToString()
		{
			return Description;
		}
	}
}
