/*
 * Sets up the shop popup for ad availability and handles its video-ad button. SetAdStatus, called
 * by ShopButtonLogic before the popup opens, stores the flag and swaps the text, buttons and movie
 * icons between the ready and unready sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopLogic : MonoBehaviour
{

    public Text adInformationTxt;
    public GameObject playButton;
    public GameObject closeButton;
    public GameObject movieReady;
    public GameObject movieUnready;

    private bool bAdStatus;

    private int animID = 0;
    private Animator anim;

	void Awake () {
	}

    public void SetAdStatus(bool status)
    {
        bAdStatus = status;
        if (bAdStatus)
        {
            adInformationTxt.text = "Watch an ad and get a hint in return";
            playButton.SetActive(true);
            closeButton.SetActive(false);
            movieReady.SetActive(true);
            movieUnready.SetActive(false);
        }
        else
        {
            adInformationTxt.text = "There are no ads available at the moment";
            playButton.SetActive(false);
            closeButton.SetActive(true);
            movieReady.SetActive(false);
            movieUnready.SetActive(true);
        }
    }
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OnVideoAdPressed()
    {
        // close popup
        PopupLogic popupLogic = GetComponent<PopupLogic>();
        if (popupLogic != null)
        {
            popupLogic.HandleShopClose();
        }
        
        // The popup closes either way; the ad plays only if the stored flag was set and an ad is
        // still ready now, because readiness can change after the popup opened.
        if (bAdStatus)
        {
            if(GameManager.Instance.IsAdReady())
            {
                GameManager.Instance.ShowAd(true);
                AnalyticsLogic.NewDesignEvent("AdStart", -1);
            }
            else
            {
                GameManager.Instance.ShowNoAd();
                AnalyticsLogic.NewDesignEvent("AdNotAvailable", -1);
            }
        }
    }
}
