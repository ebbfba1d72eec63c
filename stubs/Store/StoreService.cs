// Stand-in for the platform's store (none can be had here): every purchase is answered at once,
// unpaid; only a test's own call to payPurchases (visible to the tests alone) makes it pay.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

namespace StoreStandIn {
	public enum Product {
		SMALL_WIFI_PACK,
		FULL_UNLOCK
	}

	public class StoreService {
		public static readonly StoreService Instance = new StoreService();

		private bool pays_;

		private StoreService() {
		}

		internal void payPurchases() {
			pays_ = true;
		}

		/// <summary>Buys the product and answers whether it was paid.</summary>
		public void buy(Product product, Action<bool> onDone) {
			Debug.Log("store: " + product + (pays_ ? " paid" : " not paid"));
			onDone(pays_);
		}
	}
}
