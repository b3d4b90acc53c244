using UnityEngine;

/// <summary>
/// Opens the shop popup and closes full popups, putting the stage preview or the game popup back
/// to its little state; the settings buttons: music and sound mute, Facebook connect.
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

	public void OnMusicPressed() {
		AudioManager audio = AudioManager.Instance;
		audio.BMusicMuted = !audio.BMusicMuted;
		PlayerPrefs.SetInt("MusicOn", audio.BMusicMuted ? 1 : 0);	// <c> 1 is muted, as SplashScreen reads it </c>
		PlayerPrefs.Save();
	}

	public void OnSoundPressed() {
		AudioManager audio = AudioManager.Instance;
		audio.BSoundMuted = !audio.BSoundMuted;
		PlayerPrefs.SetInt("SoundOn", audio.BSoundMuted ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void OnConnectPressed() {
		if (FacebookLogic.IsFBLoggedIn()) {
			FacebookLogic.CallFBLogout();
		} else {
			GameManager.Instance.FbLogic.CallFBLogin();
		}
	}
}
