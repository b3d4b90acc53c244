using UnityEngine;

/// <summary>
/// <c> Sits on the PromoPopup and AdHint popups; GameManager hands it its popup </c>
/// </summary>
public class PromoPopupController : MonoBehaviour {
	public GameObject popup;

	public void ClosePopup() {
		Destroy(popup);
	}
}
