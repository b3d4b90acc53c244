using UnityEngine;

/// <summary>
/// The hint store. The balance is kept in PlayerPrefs so it lasts between runs; the file is
/// written once a frame when the balance has changed.
/// </summary>
public class ShopManager {

	const string PREF_HINT_COUNT = "HintCount";

	private int iHintCount = 0;
	private int iUsedHints = 0;			// <c> hints used in the current level </c>
	private bool bSavePending = false;
	private ShopButtonLogic shopListener;	// <c> the hint button that shows the count </c>

	public ShopManager() {
		UpdateVirtualItemData();
	}

	public int getHintCount() {
		return iHintCount;
	}

	public void onGiveHint(int amount) {
		SetHintCount(iHintCount + amount);
	}

	/// <summary>
	/// The balance never goes below zero.
	/// </summary>
	public void onUseHint(int amount) {
		SetHintCount(System.Math.Max(0, iHintCount - amount));
	}

	void SetHintCount(int count) {
		iHintCount = count;
		PlayerPrefs.SetInt(PREF_HINT_COUNT, iHintCount);
		bSavePending = true;
	}

	public void UpdateVirtualItemData() {
		iHintCount = PlayerPrefs.GetInt(PREF_HINT_COUNT, 0);
	}

	public void Update() {
		if (!bSavePending) {
			return;
		}
		bSavePending = false;
		PlayerPrefs.Save();
	}

	public void LogUsedHints(int amount) {
		iUsedHints += amount;
	}

	public int GetUsedHints() {
		return iUsedHints;
	}

	public void ResetItemUsage() {
		iUsedHints = 0;
	}

	public void SetShopListener(ShopButtonLogic listener) {
		shopListener = listener;
	}

	/// <summary>
	/// The store item that would unlock a world. There is no store, so nothing is bought with it.
	/// </summary>
	public string GetWorldUnlockItemID(int iWorldNumber) {
		return "world_unlock_" + iWorldNumber;
	}
}
