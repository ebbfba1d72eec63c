// Stand-in for the analytics service (none can be had here): it records the events it is sent and
// prints each one with Debug.Log instead of uploading it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AnalyticsStandIn {
	public class AnalyticsService {
		public static readonly AnalyticsService Instance = new AnalyticsService();

		private readonly List<KeyValuePair<string, Dictionary<string, object>>> events_ =
				new List<KeyValuePair<string, Dictionary<string, object>>>();

		private AnalyticsService() {
		}

		/// <summary>
		/// The parameters are copied, so later changes by the sender do not alter the record.
		/// </summary>
		public void sendEvent(string name, Dictionary<string, object> parameters) {
			events_.Add(new KeyValuePair<string, Dictionary<string, object>>(name, new Dictionary<string, object>(parameters)));
			Debug.Log("analytics event: " + name + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
		}

		/// <summary>
		/// Every event received since the start, oldest first.
		/// </summary>
		public IList<KeyValuePair<string, Dictionary<string, object>>> getEvents() {
			return events_.AsReadOnly();
		}
	}
}
