using System;
using System.Resources;
using System.Reflection;
using System.Xml.Serialization;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// IntegrationResultTableAttribute is used to declare the data type and 
	/// maximum size of a targeted <see cref="IntegrationResult"/> enum value. 
	/// The data type and size is used to create an 
	/// <see cref="IntegrationResultTableDefinition"/> which is used to create the
	/// <see cref="DataTable"/> contained by <see cref="IntegrationResult.Data"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple=false)]
	public sealed class IntegrationResultTableAttribute : Attribute
	{
		private Type	_type;
		private int		_maxLength;
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">Type of data.</param>
		/// <param name="MaxLength">Max length of column</param>
		public IntegrationResultTableAttribute( Type type, int MaxLength)
		{
			_type		= type;
			_maxLength	= MaxLength;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">Type of data.</param>
		public IntegrationResultTableAttribute( Type type )
		{
			_type		= type;
			// -1 means no length was given.
			_maxLength	= -1;
		}

		/// <summary>
		/// Type to be declared as the column type.
		/// </summary>
		public Type Type
		{
			get { return _type; }
		}

		/// <summary>
		/// Max length to be declared as the column maximum length.
		/// </summary>
		public int MaxLength
		{
			get { return _maxLength; }
		}
		/// <summary>
		/// Returns null when the value has no attribute or is not a single named member. For
		/// example, an undefined value formats as a number, so no field is found for it.
		/// </summary>
		public static IntegrationResultTableAttribute GetIntegrationResultTableAttribute(Enum value)
		{
			IntegrationResultTableAttribute attr = null;
			// A null value throws here.
			Type enumType = value.GetType();
			string enumValue = value.ToString();

			//Get the FieldInfo for the desired enum value
			FieldInfo finfo = enumType.GetField(enumValue);

			if (finfo != null)
			{
				//Get the attributes of type IntegrationResultTableAttribute for the enum value
				IntegrationResultTableAttribute[] attributes = 
					(IntegrationResultTableAttribute[])finfo.GetCustomAttributes(typeof(IntegrationResultTableAttribute), false);

				//If the length of the array is greater than zero, then we 
				//have found the attribute so return first element
				if(attributes != null && attributes.Length > 0)
				{
					// AllowMultiple is false, so at most one attribute can be present.
					attr = attributes[0];
				}
			}
          
			return attr;
		}
	}
}
