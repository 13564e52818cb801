// Stand-in for the third-party DevComponents.DotNetBar library, written for this project from its
// callers (UI NewDmsConfigurationWizard, TransferListForm). Only what they use.
using System;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	/// <summary>
	/// Member names match ApplicationStyle (UI), which is converted to this enum by name.
	/// </summary>
	public enum eDotNetBarStyle
	{
		Office2000,
		OfficeXP,
		Office2003,
		VS2005,
		Office2007
	}

	public enum eShortcut
	{
		None,
		F1,
		CtrlA,
		CtrlC,
		CtrlV,
		CtrlX,
		CtrlY,
		CtrlZ,
		Del,
		Ins
	}

	public enum eDockSide
	{
		None,
		Top,
		Bottom,
		Left,
		Right
	}

	public enum eButtonStyle
	{
		Default,
		ImageAndText
	}

	public enum eStyleBorderType
	{
		None,
		Etched
	}

	public enum eStyleTextAlignment
	{
		Near,
		Center
	}

	public enum eColorSchemePart
	{
		None,
		PanelText
	}

	public enum eStyleBackgroundImage
	{
		Stretch,
		TopLeft
	}

	internal static class ShortcutKeys
	{
		/// <summary>
		/// The WinForms keys of a shortcut, e.g. CtrlC = Control+C, Del = Delete, Ins = Insert.
		/// </summary>
		internal static Keys ToKeys(eShortcut shortcut)
		{
			string name = shortcut.ToString();
			if (shortcut == eShortcut.None)
				return Keys.None;
			if (shortcut == eShortcut.Del)
				return Keys.Delete;
			if (shortcut == eShortcut.Ins)
				return Keys.Insert;
			if (name.StartsWith("Ctrl"))
				return Keys.Control | (Keys)Enum.Parse(typeof(Keys), name.Substring(4));
			return (Keys)Enum.Parse(typeof(Keys), name);
		}
	}
}
