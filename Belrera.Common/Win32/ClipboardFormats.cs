using System;


namespace Belrera.Common.Win32
{
	/// <summary>
    /// A value that can be passed as  the uFormat value of these functions (SetClipboardData, GetClipboardData).
	/// </summary>
	public enum ClipboardFormats : int
	{
		/// <summary>
		/// Text format. Each line ends with a carriage return/linefeed (CR-LF) combination. 
        /// A null character signals the end of the data. Use this format for ANSI text.
		/// </summary>
		CF_TEXT				= 1,

		/// <summary>
        /// A handle to a bitmap (HBITMAP).
		/// </summary>
		CF_BITMAP			= 2,

		/// <summary>
        /// Handle to a metafile picture format as defined by the METAFILEPICT structure.
        /// When passing a CF_METAFILEPICT handle by means of DDE, the application responsible
        /// for deleting hMem should also free the metafile referred to by the CF_METAFILEPICT
        /// handle. 
		/// </summary>
		CF_METAFILEPICT		= 3,

		/// <summary>
        /// Microsoft Symbolic Link (SYLK) format.
		/// </summary>
		CF_SYLK				= 4,

		/// <summary>
        /// Software Arts' Data Interchange Format.
		/// </summary>
		CF_DIF				= 5,

		/// <summary>
        /// Tagged-image file format.
		/// </summary>
		CF_TIFF				= 6,

		/// <summary>
        /// Text format containing characters in the OEM character set. Each line ends with a 
        /// carriage return/linefeed (CR-LF) combination. A null character signals the end 
        /// of the data.
		/// </summary>
		CF_OEMTEXT			= 7,

		/// <summary>
        /// A memory object containing a BITMAPINFO structure followed by the bitmap bits.
		/// </summary>
		CF_DIB				= 8,

		/// <summary>
        /// Handle to a color palette. Whenever an application places data in the clipboard that 
        /// depends on or assumes a color palette, it should place the palette on the clipboard 
        /// as well.
        ///
        /// If the clipboard contains data in the CF_PALETTE (logical color palette) format, the 
        /// application should use the SelectPalette and RealizePalette functions to realize (use) 
        /// the palette before using or displaying the clipboard data.
		/// </summary>
		CF_PALETTE			= 9,

		/// <summary>
        /// Memory for the Pen extensions to the Windows for Pen Computing.
		/// </summary>
		CF_PENDATA			= 10,

		/// <summary>
        /// Resource Interchange File Format (RIFF) audio.
		/// </summary>
		CF_RIFF				= 11,

		/// <summary>
        /// Resource Interchange File Format (RIFF) audio with a WAVEFORMATEX structure.
		/// </summary>
		CF_WAVE				= 12,

		/// <summary>
        /// Unicode text format. Each line ends with a carriage return/linefeed (CR-LF) combination. 
        /// A null character signals the end of the data.
		/// </summary>
		CF_UNICODETEXT		= 13,

		/// <summary>
        /// A handle to an enhanced metafile (HENHMETAFILE).
		/// </summary>
		CF_ENHMETAFILE		= 14,

		/// <summary>
        /// A handle to type HDROP that identifies a list of files. An application can retrieve 
        /// information about the files by passing the handle to the DragQueryFile function.
		/// </summary>
		CF_HDROP			= 15,

		/// <summary>
        /// The data is a handle (HGLOBAL) to the locale &lt;identifer&gt; (LCID) associated with 
        /// text in the clipboard. When you close the clipboard, if it contains CF_TEXT data but 
        /// no CF_LOCALE data, the system automatically sets the CF_LOCALE format to the current 
        /// input language. You can use the CF_LOCALE format to associate a different locale with 
        /// the clipboard text. An application that pastes text from the clipboard can retrieve this
        /// format to determine which character set was used to generate the text. Note that the 
        /// clipboard does not support plain text in multiple character sets. To achieve this, use
        /// a formatted text data type such as RTF instead. The system uses the code page associated 
        /// with CF_LOCALE to implicitly convert from CF_TEXT to CF_UNICODETEXT. Therefore, the 
        /// correct code page table is used for the conversion.
		/// </summary>
		CF_LOCALE			= 16,

		/// <summary>
		/// CF_MAX is 17, one more than CF_LOCALE (16), the highest of the contiguous standard
		/// formats declared here starting at CF_TEXT (1). A test such as value &gt;= CF_TEXT
		/// &amp;&amp; value &lt; CF_MAX accepts exactly those sixteen values.
		/// </summary>
		CF_MAX				= 17,

		/// <summary>
        /// Owner-display format. The clipboard owner must display and update the clipboard viewer 
        /// window, and receive the WM_ASKCBFORMATNAME, WM_HSCROLLCLIPBOARD, WM_PAINTCLIPBOARD, 
        /// WM_SIZECLIPBOARD, and WM_VSCROLLCLIPBOARD messages. The hMem parameter must be NULL.
		/// </summary>
		CF_OWNERDISPLAY		= 0x0080,

		/// <summary>
        /// Text display format associated with a private format. The hMem parameter must be a 
        /// handle to data that can be displayed in text format in lieu of the privately formatted 
        /// data.
		/// </summary>
		CF_DSPTEXT			= 0x0081,

		/// <summary>
        /// Bitmap display format associated with a private format. The hMem parameter must be a 
        /// handle to data that can be displayed in bitmap format in lieu of the privately formatted 
        /// data.
		/// </summary>
		CF_DSPBITMAP		= 0x0082,

		/// <summary>
        /// Metafile-picture display format associated with a private format. The hMem parameter 
        /// must be a handle to data that can be displayed in metafile-picture format in lieu of 
        /// the privately formatted data.
		/// </summary>
		CF_DSPMETAFILEPICT	= 0x0083,

		/// <summary>
        /// Enhanced metafile display format associated with a private format. The hMem parameter 
        /// must be a handle to data that can be displayed in enhanced metafile format in lieu of 
        /// the privately formatted data.
		/// </summary>
		CF_DSPENHMETAFILE	= 0x008E,

		/// <summary>
        /// Start of a range of integer values for private clipboard formats. The range 
        /// CF_PRIVATEFIRST through CF_PRIVATELAST is reserved for private clipboard 
        /// formats and isn't subject to registration retrictions.
		/// </summary>
		CF_PRIVATEFIRST		= 0x0200,

		/// <summary>
        /// End of a range of integer values for private clipboard formats.
		/// </summary>
		CF_PRIVATELAST		= 0x02FF,

		/// <summary>
        /// Start of a range of integer values for application-defined GDI object clipboard 
        /// formats. The range CF_GDIOBJFIRST through CF_GDIOBJLAST is reserved for 
        /// application-defined GDI object clipboard formats. The GDI client application is 
        /// responsible for managing the memory associated with a CF_GDIOBJ clipboard format 
        /// by using the DeleteObject function to delete the GDI object. This frees the memory 
        /// associated with the object.
		/// </summary>
		CF_GDIOBJFIRST		= 0x0300,

		/// <summary>
        /// End of a range of integer values for application-defined GDI object clipboard formats.
		/// </summary>
		CF_GDIOBJLAST		= 0x03FF
	}
}
