// Stand-in for Unity's analytics service (UnityEngine.Analytics): custom events are recorded in
// Analytics.events instead of being sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static List<string> events = new List<string>();

		public static void CustomEvent(string customEventName) { events.Add(customEventName); }
	}
}
