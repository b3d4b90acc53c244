/*
 * Picks random gift results from fixed weights held in CryptedInt values.
 */
using UnityEngine;

public class GiftLogic {

	public GiftLogic () {
	
	}

	public static int GetPrizeItem() {

		CryptedInt skipRate = new CryptedInt (50);
		CryptedInt boostRate = new CryptedInt (40);
		CryptedInt elephantRate = new CryptedInt (10);

		// The int upper bound of Random.Range is exclusive, so pick runs from 1 to 99: 1–50 gives
		// item 0, 51–90 gives item 1 and 91–99 gives item 2.
		int pick = UnityEngine.Random.Range (1, 100);

		int itemPrize = 0;
		if (pick <= skipRate.Get ()) {
			itemPrize = 0;

		} else if (pick <= (skipRate.Get () + boostRate.Get ())) {
			itemPrize = 1;

		} else {
			itemPrize = 2;

		}

		return itemPrize;

	}

	public static CryptedInt GetEnergyAmount() {
		CryptedInt skipRate = new CryptedInt (80);

		int pick = UnityEngine.Random.Range (1, 100);
		// Picks 1–80 give 3 and 81–99 give 2.
		if (pick <= skipRate.Get ()) {
			return new CryptedInt (3);
		}
		return new CryptedInt (2);

	}

	public static CryptedInt GetItemAmount() {
		CryptedInt Rate = new CryptedInt (80);

		int pick = UnityEngine.Random.Range (1, 100);
		// Picks 1–80 give 2 and 81–99 give 1.
		if (pick <= Rate.Get ()) {
			return new CryptedInt (2);
		}
		return new CryptedInt (1);

	}
}
