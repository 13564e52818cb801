// Stand-in for the Belrera.Analytics library, which reports program views and events to Google
// Analytics. That service cannot be reached here, so this replacement sends nothing: it only writes
// each call to the debug log. Compiled into the Belrera.DMSIntegration library by path.
using Belrera.Common;

namespace Belrera.Analytics
{
	public static class GoogleAnalyticsTracker
	{
		public static void TrackAppView(string application, string version, string screen)
		{
			Log.Debug.Write("Analytics view (not sent): {0} {1} {2}", application, version, screen);
		}

		public static void TrackAppEvent(string application, DMSiApplication.EventCategory category, string action, string label)
		{
			Log.Debug.Write("Analytics event (not sent): {0} {1} {2} {3}", application, category, action, label);
		}
	}

	/// <summary>
	/// The event names the DMSi programs report.
	/// </summary>
	public static class DMSiApplication
	{
		public enum EventCategory
		{
			Click,
			Connect,
			DMSiMenu,
		}

		public enum EventAction
		{
			LoadSpec,
		}
	}
}
