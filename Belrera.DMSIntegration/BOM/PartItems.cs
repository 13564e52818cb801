namespace Belrera.DMSIntegration.BOM
{
	using System.Collections.Generic;
	using System.Xml.Serialization;

	/// <summary>
	/// The parts of a part inquiry.
	/// </summary>
	[XmlRoot(ElementName = "parts")]
	public class PartItems
	{
		[XmlElement(ElementName = "part")]
		public List<PartItem> Items { get; set; } = new List<PartItem>();
	}
}
