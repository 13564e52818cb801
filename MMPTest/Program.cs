namespace MMPTest
{
	using System;
	using System.Windows.Forms;
	using Belrera.Common;

	/// <summary>
	/// Starts the MMP DMS emulator. Its settings and DMS data are kept in the MMPTest folder of the
	/// user's Belrera application data.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm(Paths.BuildPath(Paths.BelreraUserApplicationData, "MMPTest")));
		}
	}
}
