using System;

namespace Belrera.DMSIntegration.Common
{
	/// <summary>
	/// Event data for a received message that is offered to several handlers in turn. A handler
	/// sets Handled once it has dealt with the message, so the ones after it leave it alone.
	/// </summary>
	[Serializable]
	public class MessageHandledEventArgs : EventArgs
	{
		private bool handled;

		public MessageHandledEventArgs()
		{
			handled = false;
		}

		/// <summary>
		/// Whether a handler has dealt with the message.
		/// </summary>
		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
