namespace Belrera.Common.Communications
{
	/// <summary>
	/// Control the current state of communications.
	/// If waiting for the response leave incoming messages in the 
	/// read buffer 
	/// if not waiting for response, process the read buffer
	/// </summary>
	public enum ReadState
	{
		/// <summary>
		/// Set by SendMessageAndWait. The read thread then leaves complete messages in the buffer.
		/// </summary>
		WaitingResponse,
		/// <summary>
		/// The state after construction and after every SendMessageAndWait.
		/// </summary>
		Ready
	};
}
