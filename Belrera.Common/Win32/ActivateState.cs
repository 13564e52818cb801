namespace Belrera.Common.Win32
{
	/// <summary>
	/// Tells whether the window is being activated or deactivated. 
    /// This can be one of the following values.
	/// </summary>
	public enum ActivateState 
	{
        /// <summary>
        /// Specifies that window is being deactivated.
        /// </summary>
        WA_INACTIVE = 0,

        /// <summary>
        /// Specifies that window is being activated.
        /// </summary>
        WA_ACTIVE = 1,

        /// <summary>
        /// Specifies that window is being activated by a mouse click.
        /// </summary>
        WA_CLICKACTIVE = 2

 	}
}
