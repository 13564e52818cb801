using System;
using System.Windows.Forms;
using Belrera.Common.Languages;

namespace Belrera.Common
{
	/// <summary>
	/// Summary description for FileManager.
	/// </summary> 
	public class FileManager
	{
		#region LexiconText Enum

		/// <summary>
		/// These are dialog captions and filter names, each resolved through
		/// GetLexiconizedDescription.
		/// </summary>
		public enum LexiconText
		{
			[LexiconDescription(2730, "All Files")]
			AllFiles,

			[LexiconDescription(6494, "XML Files")]
			XmlFiles,

			[LexiconDescription(2219, "Program Files")]
			ProgramFiles,

			[LexiconDescription(6564, "Select the directory that you want to use.")]
			ChooseFolderDescription,
			
			[LexiconDescription(6563, "Select the computer that you want to use.")]
			ChooseComputerTitle
		}

		#endregion

		public FileManager()
		{
		}
		#region ChooseFolder
		/// <summary>
		/// Choose a folder interactively.
		/// </summary>
		/// <param name="owner">The window that own the dialog.</param>
		/// <param name="rootFolder">The folder the browsing starts from.</param>
		/// <param name="folderPath">The directory selected.</param>
		/// <returns>true if selected, else false.</returns>
		public bool ChooseFolder(IWin32Window owner, Environment.SpecialFolder rootFolder, out string folderPath)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.Description = LexiconText.ChooseFolderDescription.GetLexiconizedDescription();
			dialog.ShowNewFolderButton = true;
			// Browsing is limited to rootFolder and the folders below it.
			dialog.RootFolder = rootFolder;
			if (dialog.ShowDialog(owner) == DialogResult.OK)
			{
				folderPath = dialog.SelectedPath;
				return true;
			}
			// On cancel the out value is an empty string, never null; the other pickers follow the
			// same rule.
			folderPath = string.Empty;
			return false;
		}

		/// <summary>
		/// Choose a network folder interactively.
		/// </summary>
		/// <param name="owner">The window that own the dialog.</param>
		/// <param name="folderPath">The directory selected.</param>
		/// <returns>true if selected, else false.</returns>
		public bool ChooseNetworkFolder(IWin32Window owner, out string folderPath)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.Description = LexiconText.ChooseFolderDescription.GetLexiconizedDescription();
			dialog.ShowNewFolderButton = true;
			// RootFolder accepts only an Environment.SpecialFolder, so the network location is set
			// through FolderBrowserDialogEx instead.
			FolderBrowserDialogEx.SetRootFolder(dialog, FolderBrowserDialogEx.CsIdl.Network);
			if (dialog.ShowDialog(owner) == DialogResult.OK)
			{
				folderPath = dialog.SelectedPath;
				return true;
			}
			folderPath = string.Empty;
			return false;
		}

		#endregion
		#region SaveXmlFileAs
		/// <summary>
		/// Save the file as an xml.
		/// </summary>
		/// <param name="owner">The window that own the dialog.</param>
		/// <param name="defaultName">The default filename to save as.</param>
		/// <param name="filename">The file name and path.</param>
		/// <returns>true if file selected, else false.</returns>
		public bool SaveXmlFileAs(IWin32Window owner, string defaultName, out string filename)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			// The filter is made of "label|pattern" pairs. The XML pair comes first, so it is the
			// selected filter by default.
			dialog.Filter = string.Format("{0} (*.xml)|*.xml|{1} (*.*)|*.*",
				LexiconText.XmlFiles.GetLexiconizedDescription(), LexiconText.AllFiles.GetLexiconizedDescription());
			// The process's current directory is restored after the dialog closes, so relative
			// paths used elsewhere keep working.
			dialog.RestoreDirectory = true;
			// When the user types a name without an extension, the selected filter's extension is
			// appended, e.g. "parts" becomes "parts.xml".
			dialog.AddExtension = true;
			dialog.FileName = defaultName;
			dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (dialog.ShowDialog(owner) == DialogResult.OK)
			{
				filename = dialog.FileName;
				return true;
			}
			filename = string.Empty;
			return false;
		}
		#endregion

		#region OpenXmlFile
		/// <summary>
		/// Open an xml file.
		/// </summary>
		/// <param name="owner">The window that own the dialog.</param>
		/// <param name="defaultName">The default filename to open.</param>
		/// <param name="filename">The file name and path.</param>
		/// <returns>true if file selected, else false.</returns>
		public bool OpenXmlFile(IWin32Window owner, string defaultName, out string filename)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = string.Format("{0} (*.xml)|*.xml|{1} (*.*)|*.*",
				LexiconText.XmlFiles.GetLexiconizedDescription(), LexiconText.AllFiles.GetLexiconizedDescription());
			dialog.RestoreDirectory = true;
			dialog.AddExtension = true;
			dialog.FileName = defaultName;
			dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (dialog.ShowDialog(owner) == DialogResult.OK)
			{
				filename = dialog.FileName;
				return true;
			}
			filename = string.Empty;
			return false;
		}
		#endregion

		#region OpenProgramFile
		/// <summary>
		/// Opens a dialog through which you can select a program file.
		/// </summary>
		/// <param name="owner">The window that own the dialog.</param>
		/// <param name="defaultName">The default filename to open.</param>
		/// <param name="filename">The file name and path.</param>
		/// <returns>true if file selected, else false.</returns>
		public bool OpenProgramFile(IWin32Window owner, string defaultName, out string filename)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			// Within one filter entry, multiple patterns are separated by ';'.
			dialog.Filter = string.Format("{0} (*.exe;*.com;*.cmd;*.bat)|*.exe;*.com;*.cmd;*.bat|{1} (*.*)|*.*",
				LexiconText.ProgramFiles.GetLexiconizedDescription(), LexiconText.AllFiles.GetLexiconizedDescription());
			dialog.RestoreDirectory = true;
			dialog.AddExtension = true;
			dialog.FileName = defaultName;
			dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			if (dialog.ShowDialog(owner) == DialogResult.OK)
			{
				filename = dialog.FileName;
				return true;
			}
			filename = string.Empty;
			return false;
		}
		#endregion

		#region ChooseComputer
		/// <summary>
		/// Choose a computer interactively.
		/// </summary>
		/// <param name="owner">The window that own the dialog.</param>
		/// <param name="computerName">The name of the computer selected.</param>
		/// <returns>true if selected, else false.</returns>
		public bool ChooseComputer(IWin32Window owner, out string computerName)
		{
			bool result = false;
			try
			{
				string title = LexiconText.ChooseComputerTitle.GetLexiconizedDescription();
				// owner.Handle is dereferenced here, so a null owner throws; the exception is
				// caught below and the method returns false.
				ComputerBrowser cb = new ComputerBrowser(owner.Handle, title);
				computerName = cb.BrowseForComputers();
				// An empty name is treated as no selection.
				if (computerName.Length > 0)
				{
					result = true;
				}
			}
			catch (Exception e)
			{
				// Any failure is logged and reported as no selection, with an empty name.
				Log.Error.Exception(e);
				computerName = string.Empty;
			}
			return result;
		}

		#endregion
	}
}
