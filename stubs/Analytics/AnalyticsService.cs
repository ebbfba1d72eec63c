// Stand-in for the analytics service (none can be had here): it records each event it is sent by
// printing it with Debug.Log instead of uploading it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AnalyticsStandIn {
	public class AnalyticsService {
		public static readonly AnalyticsService Instance = new AnalyticsService();

		private AnalyticsService() {
		}

		public void sendEvent(string name, Dictionary<string, object> parameters) {
			Debug.Log("analytics event: " + name + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
		}
	}
}
