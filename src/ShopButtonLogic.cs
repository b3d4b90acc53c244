/*
 * Runs the in-game hint and shop button. Start finds the object named "Grid" and registers this
 * component as the ShopManager's listener. A press either spends a hint and plays a direction
 * arrow from the Grid, or opens the scene's shop popup through the handler that matches the
 * current state. Each frame Update polls whether an ad is ready and swaps the ad icons, and that
 * flag goes to the popup when the shop opens. Count changes run a coroutine that fades a plus,
 * minus or zero badge and refreshes the number.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ShopButtonLogic : MonoBehaviour
{
    public GameObject hintGreen;
    public Text hintAmount;
    public GameObject amountAdd;
    public GameObject amountSub;
    public GameObject amountZero;
    private Grid currentGrid;
    public GameObject adAvailable;
    public GameObject adNotAvailable;
    bool bAdAvailable = false;

    void Start()
    {
		hintGreen.SetActive(false);
        currentGrid = GetCurrentGrid();
        
        GameManager.Instance.GetShopManager().SetShopListener(this);

        UpdateHint();
    }

    Grid GetCurrentGrid()
    {
        // Scans every GameObject in the scene and returns the first one named "Grid", or null;
        // with null, OnHintPressed does nothing in game and UpdateHint never hides the arrow.
        GameObject[] objs = FindObjectsOfType<GameObject>();
        for(int i = 0; i < objs.Length; i++)
        {
            if(objs[i].name.Equals("Grid"))
            {
                return objs[i].GetComponent<Grid>();
            }
        }
        return null;
    }
    public void OnHintPressed()
    {
        ShopManager shopManager = GameManager.Instance.GetShopManager();
        int hintCount = shopManager.getHintCount();
		// Three branches: with hints left and in game, try to use one; with none left in game,
		// flash the zero badge; otherwise (outside the game, or a negative count) open the shop.
		if (hintCount > 0 && GameManager.Instance.GetCurrentState () == TypeDefine.eCURRENTSTATE.eCURRENTSTATE_GAME) {
			if (currentGrid != null) {
				// No hint is given while one is already showing, while the grid is not ready for a
				// move, or after a win or loss.
				if (currentGrid.IsHintActivated () || !currentGrid.BMovementReady || currentGrid.BWin || currentGrid.BLose)
					return;
				TypeDefine.eDIRECTION eHint = currentGrid.ActivateHint ();
				
				// A direction of none means the grid found no hint, so no hint is spent and the
				// stuck error is shown instead.
				if (eHint != TypeDefine.eDIRECTION.eDIRECTION_NONE) {
					GameManager.Instance.GetShopManager ().onUseHint (1);
					hintGreen.SetActive (true);
					AnimateAddHint(-1);
					if(GameManager.Instance.GetShopManager() != null) {
                        GameManager.Instance.GetShopManager().LogUsedHints(1);
                    }

					Animator ani = hintGreen.GetComponent<Animator> ();
					if (ani != null) {
						string s = string.Empty;
						// Each of the four directions maps to its own arrow animator state.
						switch (eHint) {
						case TypeDefine.eDIRECTION.eDIRECTION_UP:
							s = "ArrowAnimUp";
							break;
						case TypeDefine.eDIRECTION.eDIRECTION_LEFT:
							s = "ArrowAnimLeft";
							break;
						case TypeDefine.eDIRECTION.eDIRECTION_DOWN:
							s = "ArrowAnimDown";
							break;
						case TypeDefine.eDIRECTION.eDIRECTION_RIGHT:
							s = "ArrowAnimRight";
							break;
						}
						ani.Play (s);
					}
                    AnalyticsLogic.NewDesignEvent("HintUsed", -1);
				} else {
					GameManager.Instance.ShowStuckError();
                    AnalyticsLogic.NewDesignEvent("HintUnsolvable", -1);
				}
			}
		} else if (hintCount == 0 && GameManager.Instance.GetCurrentState () == TypeDefine.eCURRENTSTATE.eCURRENTSTATE_GAME) {
			AnimateAddHint (0);
		} else {
			OpenShop ();
		}
    }

	public void StopHintAnimation()
	{
		hintGreen.SetActive (false);
		Animator ani = hintGreen.GetComponent<Animator> ();
		if (ani != null)
			ani.Stop ();
	}

    public void AnimateAddEnergy(int amount)
    {
    }
    /// <summary>
    /// The badge follows the sign: negative shows the minus badge at once, positive shows the plus
    /// badge after 0.5 s, and zero shows the zero badge at once.
    /// </summary>
    public void AnimateAddHint(int amount)
    {
        GameObject physAmountAdj = amountZero;
        float fDelay = 0;
        if (amount < 0)
        {
            physAmountAdj = amountSub;
        }
        if (amount > 0)
        {
            physAmountAdj = amountAdd;
            fDelay = 0.5f;
        }

        StartCoroutine(AnimateNumberChange(physAmountAdj, amount, fDelay));
    }
    public void AnimateAddOvercharge(int amount)
    {
    }
    /// <summary>
    /// Waits out the delay, then refreshes the count and fades the badge alpha along sin(π/2 · t)
    /// while t drops from 1 by 2 per second, so the fade lasts about half a second.
    /// </summary>
    IEnumerator AnimateNumberChange(GameObject background, int amount, float delay)
    {
        float delayCounter = delay;
        while (delayCounter > 0)
        {
            delayCounter -= Time.deltaTime;
            yield return null;
        }
        background.SetActive(true);
        Image img = background.GetComponent<Image>();
        float fCounter = 1;
        float fFade = 1;
        UpdateHint();
        while (fCounter > 0)
        {
            fCounter -= Time.deltaTime * 2;
            fFade = Mathf.Sin(Mathf.PI / 2 * fCounter);
            if (fFade <= 0)
                fFade = 0;
            Color newAlpha = Color.white;
            newAlpha.a = fFade;
            img.color = newAlpha;
            yield return null;
        }
        background.SetActive(false);
    }
    GameObject GetCurrentShopPopup()
    {
        GameObject[] objs = FindObjectsOfType<GameObject>();
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i].name.Equals("ShopPopup"))
            {
                return objs[i];
            }
        }
        return null;
    }
    public void OnShopPressed()
    {
        OpenShop();
    }
    public void OpenShop()
    {
        // The game is paused before the popup opens; states other than main, world or game pick no
        // handler but still log ShopOpen.
        GameManager.Instance.GamePaused = true;
        GameObject popupObj = GetCurrentShopPopup();
        if (popupObj != null)
        {
            ShopLogic popupLogic = popupObj.GetComponent<ShopLogic>();
            if (popupLogic != null)
            {
                popupLogic.SetAdStatus(bAdAvailable);
            }
            ButtonHandler buttonHandler = popupObj.GetComponent<ButtonHandler>();
            if(buttonHandler != null)
            {
                switch(GameManager.Instance.GetCurrentState())
                {
                    case TypeDefine.eCURRENTSTATE.eCURRENTSTATE_MAIN:
                        buttonHandler.OnMenuShopPressed();
                        break;
                    case TypeDefine.eCURRENTSTATE.eCURRENTSTATE_WORLD:
                        buttonHandler.OnWorldMapShopPressed();
                        break;
                    case TypeDefine.eCURRENTSTATE.eCURRENTSTATE_GAME:
                        buttonHandler.OnGameShopPressed();
                        break;
                }
            }
        }
        AnalyticsLogic.NewDesignEvent("ShopOpen", -1);
    }
    void Update()
    {
        bAdAvailable = GameManager.Instance.IsAdReady();
        UpdateAdButton();
    }

    void UpdateAdButton()
    {
        if (bAdAvailable)
        {
            adAvailable.SetActive(true);
            adNotAvailable.SetActive(false);
        }
        else
        {
            adAvailable.SetActive(false);
            adNotAvailable.SetActive(true);
        }
    }

    void UpdateOvercharge()
    {
    }
    void UpdateEnergy()
    {
    }
    void UpdateHint()
    {
        ShopManager shopManager = GameManager.Instance.GetShopManager();
        hintAmount.text = shopManager.getHintCount().ToString();
        // The green arrow is hidden only when the grid has no active hint, so refreshing the count
        // does not cut off a hint that is being shown.
        if(currentGrid  != null && !currentGrid.IsHintActivated())
            hintGreen.SetActive(false);
    }
}
