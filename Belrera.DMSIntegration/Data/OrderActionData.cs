/*
 * Read-only holder for one order action: the reference number, DMS number, order type, action code
 * and text are set once in the constructor and exposed only through getters.
 */
using System.Xml.Serialization;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Arguments for StartNewOrderEventArgs
	/// </summary>
	public class OrderActionData
	{
		private string _dmsReferenceNumber;
		private string _dmsNumber;
		private DmsOrderType _dmsOrderType;
		private StartNewOrderActionCode _actionCode;
		private string _actionText;

		/// <summary>
		/// Stores each argument as given with no checks, so the strings and the order type may come
		/// back null.
		/// </summary>
		public OrderActionData(string dmsReferenceNumber, string dmsNumber, 
			DmsOrderType dmsOrderType, StartNewOrderActionCode actionCode, string actionText)
		{
			_dmsReferenceNumber = dmsReferenceNumber;
			_dmsNumber = dmsNumber;
			_dmsOrderType = dmsOrderType;
			_actionCode = actionCode;
			_actionText = actionText;
		}

		public string DmsReferenceNumber
		{
			get { return _dmsReferenceNumber;	}
		}

		public string DmsNumber
		{
			get	{ return _dmsNumber; }
		}

		public DmsOrderType DmsOrderType
		{
			get { return _dmsOrderType; }
		}

		public StartNewOrderActionCode ActionCode
		{
			get { return _actionCode; }
		}

		public string ActionText
		{
			get { return _actionText; }
		}
	}
}
