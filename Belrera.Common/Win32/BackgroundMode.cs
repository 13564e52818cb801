namespace Belrera.Common.Win32
{
    /// <summary>
    /// Describes the back ground mode of type.
    /// </summary>
	public enum BackgroundMode
	{
        /// <summary>
        /// Specifies that a clipped copy of the existing background color is used as
        /// the background for the displayed text, and the background color does not
        /// have an effect on the text.
        /// </summary>
        TRANSPARENT = 1,

        /// <summary>
        /// Specifies that the current background color is used to fill the area between 
        /// the control character's type and a highlighted portion of Hebrew and Arabic 
        /// text as the text is drawn.
        /// </summary>
        OPAQUE
	}
}
