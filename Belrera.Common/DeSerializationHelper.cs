using System;
using System.Runtime.Serialization;
using System.Drawing;
using System.Collections;

namespace Belrera.Common
{
	/// <summary>
	/// A helper to retrieve the data from serialization info.
	/// </summary>
	public class DeSerializationHelper
	{
		/// <summary>
		/// Every getter returns the supplied default when the field is absent and logs a warning,
		/// so a missing field never aborts deserialization.
		/// </summary>
		SerializationInfo _serializationInfo;

		/// <summary>
		/// Initialise with serialisation info.
		/// </summary>
		public DeSerializationHelper(SerializationInfo serializationInfo)
		{
			_serializationInfo = serializationInfo;
		}

		/// <summary>
		/// Gets a value with the default value return as an Object.
		/// If the value type is a value type then you will get no default
		/// value. i.e. email.GetValue("ALongTest", typeof(long)).
		/// </summary>
		public Object GetValue(string name, Type type)
		{
			// The default is null here, so for a value type a missing field comes back as null and
			// an unboxing cast by the caller throws.
			return GetValue(name, type, null);
		}
	
		/// <summary>
		/// Gets a value as an object.
		/// </summary>
		/// <param name="name">The name to lookup.</param>
		/// <param name="type">The type of the value.</param>
		/// <param name="def">The default to return.</param>
		/// <returns>The value.</returns>
		public Object GetValue(string name, Type type, object def)
		{
			// The default is kept whenever the lookup fails. Only these two exception types are
			// caught; any other exception propagates to the caller.
			object result = def;
			try
			{
				result = _serializationInfo.GetValue(name, type);
			}
			catch(SerializationException e)
			{
				// The warning is logged so that fields dropped or renamed after a class change
				// show up in the log.
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			catch(System.InvalidCastException e)
			{
				// This is raised when the stored value cannot be converted to the requested type.
				Log.Warn.Write("Invalid cast - The type of the serialized field has been changed. " + e.Message);
			}
			return result;
		}

		/// <summary>
		/// Gets a string from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else an empty string.</returns>
		public string GetString(string name)
		{
			return GetString(name, string.Empty);
		}

		/// <summary>
		/// Gets a string from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public string GetString(string name, string def)
		{
			string result = def;
			try
			{
				// Unlike GetValue, the typed getters catch only SerializationException; a
				// conversion failure from a changed field type propagates.
				result = _serializationInfo.GetString(name);
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
		}
	
		/// <summary>
		/// Gets a short from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else a 0.</returns>
		public short GetShort(string name)
		{
			// A stored 0 cannot be told apart from a missing field.
			return GetShort(name, 0);
		}

		/// <summary>
		/// Gets a short from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public short GetShort(string name, short def)
		{
			short result = def;
			try
			{
				result = _serializationInfo.GetInt16(name);
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
		}
	
		/// <summary>
		/// Gets an int from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else a 0.</returns>
		public int GetInt(string name)
		{
			// GetInt forwards to GetInt32, so both spellings share one default and one logging
			// path.
			return GetInt32(name, 0);
		}

		/// <summary>
		/// Gets an int from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public int GetInt(string name, int def)
		{
			return GetInt32(name, def);
		}

		/// <summary>
		/// Gets an int32 from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else a 0.</returns>
		public int GetInt32(string name)
		{
			return GetInt32(name, 0);
		}
	
		/// <summary>
		/// Gets an Int32 from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public int GetInt32(string name, int def)
		{
			int result = def;
			try
			{
				result = _serializationInfo.GetInt32(name);
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
		}
	
		/// <summary>
		/// Gets a double from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else a 0.</returns>
		public double GetDouble(string name)
		{
			return GetDouble(name, 0);
		}

		/// <summary>
		/// Gets a double from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public double GetDouble(string name, double def)
		{
			double result = def;
			try
			{
				result = _serializationInfo.GetDouble(name);
				string testString = _serializationInfo.GetString(name);
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
		}
	
		/// <summary>
		/// Gets a Guid from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else a Guid.Empty.</returns>
		public Guid GetGuid(string name)
		{
			return GetGuid(name, Guid.Empty);
		}

		/// <summary>
		/// Gets a Guid from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public Guid GetGuid(string name, Guid def)
		{
			Guid result = def;
			try
			{
				result = (Guid)_serializationInfo.GetValue(name, typeof(Guid));
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
		}

		/// <summary>
		/// Gets a boolean from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else a false.</returns>
		public bool GetBool(string name)
		{
			return GetBool(name, false);
		}

		/// <summary>
		/// Gets a boolean from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public bool GetBool(string name, bool def)
		{
			bool result = def;
			try
			{
				result = _serializationInfo.GetBoolean(name);
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
			
		}

		/// <summary>
		/// Gets a string array from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The values if found else a null.</returns>
		public string[] GetStringArray(string name)
		{
			// Callers must check for null, not for an empty array, when the field is missing.
			return GetStringArray(name, null);
		}
	
		/// <summary>
		/// Gets a string array from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public string[] GetStringArray(string name, string[] def)
		{
			string[] result = def;
			try
			{
				// The default is used only when the field is absent; a field stored as null comes
				// back as null, not as def.
				result = (string[])_serializationInfo.GetValue(name, typeof(string[]));
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
		}

		/// <summary>
		/// Gets an array list from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else a null.</returns>
		public ArrayList GetArrayList(string name)
		{
			return GetArrayList(name, null);
		}

		/// <summary>
		/// Gets an array list from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public ArrayList GetArrayList(string name, ArrayList def)
		{
			ArrayList result = def;
			try
			{
				result = (ArrayList)_serializationInfo.GetValue(name, typeof(ArrayList));
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
		}

		/// <summary>
		/// Gets a byte array from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else a null.</returns>
		public byte[] GetByteArray(string name)
		{
			return GetByteArray(name, null);
		}
	
		/// <summary>
		/// Gets a byte array from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public byte[] GetByteArray(string name, byte[] def)
		{
			byte[] result = def;
			try
			{
				result = (byte[])_serializationInfo.GetValue(name, typeof(byte[]));
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
		}

		/// <summary>
		/// Gets an image from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else a null.</returns>
		public Image GetImage(string name)
		{
			return GetImage(name, null);
		}

		/// <summary>
		/// Gets an image from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public Image GetImage(string name, Image def)
		{
			Image result = def;
			try
			{
				result = (Image)_serializationInfo.GetValue(name, typeof(Image));
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
		}

		/// <summary>
		/// Gets a datetime from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else a DateTime.MinValue.</returns>
		public DateTime GetDateTime(string name)
		{
			// A stored DateTime.MinValue cannot be told apart from a missing field.
			return GetDateTime(name, DateTime.MinValue);
		}
	
		/// <summary>
		/// Gets a DateTime from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public DateTime GetDateTime(string name, DateTime def)
		{
			DateTime result = def;
			try
			{
				result = _serializationInfo.GetDateTime(name);
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
		}

		/// <summary>
		/// Gets a decimal from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <returns>The value if found else a 0.</returns>
		public decimal GetDecimal(string name)
		{
			return GetDecimal(name, 0M);
		}
	
		/// <summary>
		/// Gets a decimal from the db.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="def">The default value if the value is not found.</param>
		/// <returns>The value if found else the default.</returns>
		public decimal GetDecimal(string name, decimal def)
		{
			decimal result = def;
			try
			{
				result = _serializationInfo.GetDecimal(name);
			}
			catch(SerializationException e)
			{
				Log.Warn.Write("Missing Deserialisation Field. " + e.Message);
			}
			return result;
		}
	}
}
