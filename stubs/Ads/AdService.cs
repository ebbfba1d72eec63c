// Stand-in for the ad service (none can be had here): the service is up but has no ad to show, so
// every show ends at once as NOT_AVAILABLE and nothing is shown.
using System;
using UnityEngine;

namespace AdsStandIn {
	public enum AdKind {
		SKIPPABLE,
		REWARDED
	}

	public enum AdOutcome {
		COMPLETED,
		SKIPPED,
		NOT_AVAILABLE
	}

	public class AdService {
		public static readonly AdService Instance = new AdService();

		private AdService() {
		}

		/// <summary>
		/// Whether the service answers on this device (it does; whether it has an ad is known only
		/// from show's outcome).
		/// </summary>
		public bool isInitialized() {
			return true;
		}

		public void show(AdKind kind, Action<AdOutcome> onClosed) {
			Debug.Log("ad service: no " + kind + " ad to show");
			onClosed(AdOutcome.NOT_AVAILABLE);
		}
	}
}
