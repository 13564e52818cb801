using System;
using System.Xml.Serialization;

namespace Belrera.Common
{
	/// <summary>
	/// An enum value in a form XmlSerializer can write and read back: its type and member name.
	/// </summary>
	public class XmlEnumInfo
	{
		private string typeName;
		private string name;

		public XmlEnumInfo()
		{
		}

		public XmlEnumInfo(Enum value)
		{
			typeName = value.GetType().AssemblyQualifiedName;
			name = value.ToString();
		}

		/// <summary>
		/// Assembly-qualified name of the enum type.
		/// </summary>
		public string TypeName
		{
			get { return typeName; }
			set { typeName = value; }
		}

		/// <summary>
		/// Name of the enum member.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[XmlIgnore]
		public Enum Value
		{
			get { return (Enum)Enum.Parse(Type.GetType(typeName, true), name); }
		}
	}
}
