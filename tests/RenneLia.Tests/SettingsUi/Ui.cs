using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.SettingsUi
{
	/// <summary>
	/// One window thread for every settings test, holding the hidden main window that
	/// IntegrationViewManager gets as its owner (MicrocatLIVEIntegration MainForm). MessageBoxTranslated.BaseInstance
	/// stays on the thread that first shows it, so all dialogs run on this one thread.
	/// </summary>
	static class Ui
	{
		static readonly Lazy<Form> host = new Lazy<Form>(() =>
		{
			Form form = null;
			var ready = new ManualResetEventSlim();
			var thread = new Thread(() =>
			{
				form = new Form { ShowInTaskbar = false, Text = "RenneLia" };
				var handle = form.Handle;
				ready.Set();
				Application.Run();
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			ready.Wait();
			return form;
		});

		/// <summary>
		/// The program's main window (hidden, as the tray program's).
		/// </summary>
		public static Form Host => host.Value;

		/// <summary>
		/// Runs body on the window thread and waits for it (at most a minute).
		/// </summary>
		public static void Run(Action body)
		{
			Exception error = null;
			var done = new ManualResetEventSlim();
			Host.BeginInvoke(new Action(() =>
			{
				try
				{
					body();
				}
				catch (Exception ex)
				{
					error = ex;
				}
				finally
				{
					done.Set();
				}
			}));
			if (!done.Wait(60000))
			{
				Host.BeginInvoke(new Action(closeAll));
				throw new TimeoutException("the settings windows did not finish");
			}
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		static void closeAll()
		{
			foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f != Host && f.Visible).Reverse().ToList())
				Close(form);
		}

		/// <summary>
		/// As WithDialog, for a dialog of a type the test cannot name (Mono's file dialogs).
		/// </summary>
		public static void WithForm(Func<Form, bool> which, Action open, Action<Form> act)
		{
			WithDialog<Form>(open, f =>
			{
				Assert.True(which(f), "another window opened: " + f.GetType().FullName + " " + f.Text);
				act(f);
			});
		}

		/// <summary>
		/// Posts to the window thread. Mono's WindowsFormsSynchronizationContext posts every
		/// continuation to one control made by the first thread that used the class, which may be
		/// another test's thread; the program has one window thread, so it is this one here.
		/// </summary>
		sealed class HostSynchronizationContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state)
			{
				Host.BeginInvoke(d, state);
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				Host.Invoke(d, state);
			}
		}

		/// <summary>
		/// Runs action (which starts an async handler) with awaits resuming on the window thread.
		/// </summary>
		public static void OnWindowThread(Action action)
		{
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(new HostSynchronizationContext());
			try
			{
				action();
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}

		public static IEnumerable<Control> All(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control grandChild in All(child))
					yield return grandChild;
			}
		}

		/// <summary>
		/// The visible button showing text (the wizard's and the unnamed detail page buttons).
		/// </summary>
		public static Button Button(Control parent, string text)
		{
			return All(parent).OfType<Button>().Single(b => b.Text == text && b.Visible);
		}

		public static void Click(Control parent, string name)
		{
			var button = Find<Button>(parent, name);
			Assert.True(button.Enabled, name + " is disabled");
			button.PerformClick();
		}
	}
}
