namespace Belrera.Common.Win32
{
	/// <summary>
	/// Provides information about the type formatting, be it alpha blending by pixel or source.
	/// </summary>
	public enum AlphaFlags : byte
	{
        /// <summary>
        /// No alpha, use source (?).
        /// </summary>
        AC_SRC_OVER = 0x00,

        /// <summary>
        /// The source bitmap has an alpha channel; that is, the bitmap is a 32bpp bitmap. 
        /// Set this flag only if the source bitmap has been pre-multiplied by the alpha 
        /// value. If it is set, AlphaFormat has to be AC_SRC_ALPHA.
        /// 
        /// Each pixel of the bitmap will be alpha blended by any pixel already in that area.
        /// </summary>
        AC_SRC_ALPHA = 0x01
 	}
}
