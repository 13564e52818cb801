using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Xunit;

namespace RenneLia.Tests
{
	/// <summary>
	/// The host side of DmsManager, as UI IntegrationView gives it, without the windows.
	/// </summary>
	class TestView : IIntegrationView
	{
		public string FranchiseCode { get; set; } = "FOA";
		public int ServerPort { get; set; }
		public string Username { get; set; }
		/// <summary>
		/// The answer to every yes/no question.
		/// </summary>
		public bool Yes;
		public Control ThreadSynchronizationControl => null;
		public void ShowTransferWindow(DmsConnection dmsConnection, Order order, ITransferElement header, List<ITransferItemElement> items, ITransferElement footer) { }
		public void ShowOkDialog(string message) { }
		public bool ShowYesNoDialog(string message) { return Yes; }
	}

	/// <summary>
	/// Helpers of every test group (using static).
	/// </summary>
	static class TestSupport
	{
		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Waits until the condition holds, at most milliseconds; with pump, this thread's window messages are
		/// handled meanwhile (the Invoke calls of its forms land here).
		/// </summary>
		public static bool WaitFor(Func<bool> condition, int milliseconds = 10000, bool pump = false)
		{
			var watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.ElapsedMilliseconds >= milliseconds)
					return false;
				if (pump)
					Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}

		public static PartItems Parts(params string[] numbers)
		{
			var items = new PartItems();
			foreach (string number in numbers)
				items.Items.Add(new PartItem { Number = number });
			return items;
		}

		/// <summary>
		/// Ends a modal dialog (Mono's Close does not end ShowDialog's loop), or closes a window.
		/// </summary>
		public static void Close(Form form)
		{
			if (form.Modal)
				form.DialogResult = DialogResult.Cancel;
			else
				form.Close();
		}

		/// <summary>
		/// Calls open (which shows a TDialog, modal or not) and, once a new visible TDialog is shown, lets act
		/// work in it, from a timer of this thread. A dialog act leaves open (no DialogResult) is closed; when no
		/// TDialog shows within 10 s, the windows opened meanwhile are closed and the test fails.
		/// </summary>
		public static void WithDialog<TDialog>(Action open, Action<TDialog> act) where TDialog : Form
		{
			var before = new HashSet<Form>(Application.OpenForms.Cast<Form>().Where(f => f.Visible));
			Exception error = null;
			bool found = false;
			var watch = Stopwatch.StartNew();
			using (var timer = new System.Windows.Forms.Timer { Interval = 30 })
			{
				timer.Tick += (s, e) =>
				{
					var dialog = Application.OpenForms.OfType<TDialog>().FirstOrDefault(f => f.Visible && !before.Contains(f));
					if (dialog != null)
					{
						timer.Stop();
						found = true;
						try
						{
							act(dialog);
						}
						catch (Exception ex)
						{
							error = ex;
						}
						if (!dialog.IsDisposed && dialog.Visible && dialog.DialogResult == DialogResult.None)
							Close(dialog);
					}
					else if (watch.ElapsedMilliseconds > 10000)
					{
						timer.Stop();
						foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !before.Contains(f)).Reverse().ToList())
							Close(form);
					}
				};
				timer.Start();
				open();
				WaitFor(() => !timer.Enabled, 11000, pump: true);
			}
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
			Assert.True(found, typeof(TDialog).Name + " did not open");
		}
	}
}
