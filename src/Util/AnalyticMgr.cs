// Sends the game's custom events to the analytics service.
using System.Collections.Generic;
using AnalyticsStandIn;

namespace Util {
	public class AnalyticMgr {
		public static readonly AnalyticMgr Instance = new AnalyticMgr();

		private AnalyticMgr() {
		}

		public void sendCustomEvent(string name, Dictionary<string, object> data) {
			AnalyticsService.Instance.sendEvent(name, data);
		}
	}
}
