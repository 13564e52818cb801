using System;
using System.Reflection;
using System.Windows.Forms;

namespace Belrera.Common
{
	/// <summary>
	/// Roots a FolderBrowserDialog at a shell folder that Environment.SpecialFolder does not name,
	/// such as the network. The dialog's RootFolder property accepts only SpecialFolder members,
	/// so the value is written to its private field, which the Windows shell takes as a CSIDL.
	/// Elsewhere the dialog keeps its own root.
	/// </summary>
	public static class FolderBrowserDialogEx
	{
		/// <summary>
		/// Shell folder ids (CSIDL values).
		/// </summary>
		public enum CsIdl
		{
			Network = 0x0012
		}

		public static void SetRootFolder(FolderBrowserDialog dialog, CsIdl folder)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT || Type.GetType("Mono.Runtime") != null)
			{
				return;
			}
			FieldInfo rootFolder = typeof(FolderBrowserDialog).GetField("rootFolder", BindingFlags.Instance | BindingFlags.NonPublic);
			if (rootFolder != null)
			{
				rootFolder.SetValue(dialog, (Environment.SpecialFolder)folder);
			}
		}
	}
}
