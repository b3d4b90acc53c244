using UnityEngine;

/// <summary>
/// Opens the shop popup and closes full popups, putting the stage preview or the game popup back
/// to its little state.
/// </summary>
public class ButtonHandler : MonoBehaviour {

	public PopupLogic previewLogic;		// <c> the stage preview on the world map </c>
	public PopupLogic settingsLogic;	// <c> the full popup that this handler closes </c>
	public PopupLogic gameLogic;		// <c> the game's stats popup </c>

	public void OnMenuShopPressed() {
		ShowShop();
	}

	public void OnWorldMapShopPressed() {
		if (previewLogic != null && previewLogic.EState == TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW) {
			previewLogic.CloseStagePopup();
		}
		ShowShop();
	}

	public void OnGameShopPressed() {
		ShowShop();
	}

	void ShowShop() {
		PopupLogic shop = GetComponent<PopupLogic>();
		shop.EType = TypeDefine.ePOPUPTYPE.ePOPUPTYPE_SHOP;
		shop.ShowPopup();
	}

	public void OnWorldMapSettingsClosed() {
		settingsLogic.HidePopup();
		previewLogic.ShowLittlePopup();
	}

	public void OnGameSettingsClosed() {
		settingsLogic.HidePopup();
		gameLogic.ShowLittlePopup();
	}
}
