using System;

namespace Belrera.DMSIntegration.Core
{
	public class OrderTransferConnection
	{
		public string GUID { get; set; }
		public string Name { get; set; }

		public OrderTransferConnection(string guid, string name)
		{
			GUID = guid;
			Name = name;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Equality and hashing use GUID alone, so two instances with the same GUID and different
		/// names are equal. GUID must not be null.
		/// </summary>
		public override bool Equals(object obj)
		{
			OrderTransferConnection other = obj as OrderTransferConnection;
			return other != null && this.GUID.Equals(other.GUID);
		}

		public override int GetHashCode()
		{
			return this.GUID.GetHashCode();
		}
	}
}
