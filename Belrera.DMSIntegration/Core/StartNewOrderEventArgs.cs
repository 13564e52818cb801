/*
 * Event arguments carrying a customer and order-action data for starting a new order. They also
 * carry a UserAccepted flag that starts false, which handlers can set and the raiser can read back
 * afterwards.
 */
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Common;
using Belrera.DMSIntegration.Data;
using System;

namespace Belrera.DMSIntegration.Core
{
	[Serializable]
	public class StartNewOrderEventArgs : MessageHandledEventArgs
	{

		Customer _customer;
		OrderActionData _orderActionData;
		bool _userAccepted;

		public StartNewOrderEventArgs(Customer customer, OrderActionData orderActionData)
		{
			_customer = customer;
			_orderActionData = orderActionData;
			_userAccepted = false;
		}

		public Customer Customer
		{
			get
			{
				return _customer;
			}
		}

		public OrderActionData OrderActionData
		{
			get
			{
				return _orderActionData;
			}
		}

		public bool UserAccepted
		{
			get
			{
				return _userAccepted;
			}
			set
			{
				_userAccepted = value;
			}
		}
	}
}
