/*
 * Runs a world-selection screen whose world panels sit in megaContainer, which slides sideways
 * 1250 units per world change. Each frame Update consumes next and previous change flags set on
 * the world manager, shows or hides the arrows and the lock from the current world ID and star
 * totals, and reads touches so that a horizontal swipe changes world. The animated moves first
 * change the current world in GameManager, then run the MoveAnimate coroutine, and bAnimating
 * blocks overlapping moves until it ends. MoveToPrevious and MoveToNext shift the container at
 * once instead. The lock shows when the current world's StarLimitAmount is above the total stars
 * earned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldMapController : MonoBehaviour {
    public GameObject megaContainer;
    public GameObject worldLock;
    public GameObject nextArrow;
    public GameObject previousArrow;

    Vector2 fp;
    Vector2 lp;
    /// <summary>
    /// Swipe threshold in pixels, also applied to vertical movement.
    /// </summary>
    float dragDistance;

    bool bAnimating;

    void Start() {
        // For example, a 1080-pixel-wide screen gives a threshold of 108 pixels.
        dragDistance = Screen.width * 0.1f; // 10% of the screen; 
    }

    void FixedUpdate() {
    }

    /// <summary>
    /// Pulses the lock's x and y scale by 1 + 0.25·sin(π·t), with t rising 3 per second: the scale
    /// peaks at 1.25 at t 0.5 and returns to about 1 after roughly a third of a second.
    /// </summary>
    IEnumerator AnimateLock() {
        float fAnimation = 0.0f;
        float fDestinationScale = 0.25f;
        while (fAnimation < 1.0f) {
            fAnimation += Time.deltaTime*3;
            if (fAnimation > 1.0f) {
                // Clamping t to 1 makes the last frame use sin(π), restoring the scale to about 1.
                fAnimation = 1.0f;
            }
            float fRation = Mathf.Sin(Mathf.PI*fAnimation);

            Vector3 vScale = new Vector3(1.0f+fDestinationScale*fRation, 1.0f+fDestinationScale*fRation, 1.0f);
            worldLock.transform.localScale = vScale; // set it directly...

            Debug.Log("vscalex:"+vScale.x+" ration:"+fRation);

            yield return null;
        }
    }
	
	void Update() {
        // Check pending world change from GameWin UI
        if (GameManager.Instance.Wmanager.WorldChangePending && !bAnimating) {
            // The flag is cleared before the index check, so a request made while already on the
            // last world is dropped; while an animation runs the flag waits.
            GameManager.Instance.Wmanager.WorldChangePending = false;

            int iWorldIndex = GameManager.Instance.Wmanager.GetWorldIndex(GameManager.Instance.CurrentWorldID);
            if (iWorldIndex < GameManager.Instance.Wmanager.ArrWorlds.Count-1) { // did we already was the last one?
                MoveToNextAnimate(); // if yes it's locked now
            }
        }
        else if (GameManager.Instance.Wmanager.PrevWorldChangePending && !bAnimating) {
            GameManager.Instance.Wmanager.PrevWorldChangePending = false;

            int iWorldIndex = GameManager.Instance.Wmanager.GetWorldIndex(GameManager.Instance.CurrentWorldID);
            if (iWorldIndex > 0) {
                MoveToPreviousAnimate();
                StartCoroutine(AnimateLock());
            }
        }

        // Update previous arrow visibility
        int iWorldID = GameManager.Instance.CurrentWorldID;
        // World ID 1 is treated as the first world, which has no previous arrow.
        if (iWorldID == 1) {
            if (previousArrow.activeSelf) {
                previousArrow.SetActive(false);
            }
        }
        else if (iWorldID != 1) {
            if (!previousArrow.activeSelf) {
                previousArrow.SetActive(true);
            }
        }

        // Update Next Arrow
        if (GameManager.Instance.Wmanager.GetWorldIndex(iWorldID) == GameManager.Instance.Wmanager.ArrWorlds.Count-1) {
            if (nextArrow.activeSelf) {
                nextArrow.SetActive(false);
            }
            if (worldLock.activeSelf) {
                worldLock.SetActive(false);
            }
        }
        else {
            UpdateWorldNavLock(false);
        }

        // Touch input
        foreach (Touch touch in Input.touches){
            
            if (touch.phase == TouchPhase.Began){
                fp = touch.position;
                lp = touch.position;
            }
            
            // disable if showing tutorial
            ButtonHandler handler = (ButtonHandler)GetComponent(typeof(ButtonHandler));
            PopupLogic preview = handler.previewLogic;
            // A swipe is judged only when the touch ends, no move is animating and the preview
            // popup is in its small state.
            if (touch.phase==TouchPhase.Ended && !bAnimating && preview.EState == TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE) {
                lp = touch.position;

                //Check if drag distance is greater than 10% height or width of the screen
                if (Mathf.Abs(lp.x - fp.x) > dragDistance || Mathf.Abs(lp.y - fp.y) > dragDistance){
                    //It's a drag
                    //check if the drag is vertical or horizontal
                    if (Mathf.Abs(lp.x - fp.x) > Mathf.Abs(lp.y - fp.y)){
                        if (lp.x > fp.x) {
                            MoveToPreviousAnimate();
                        }
                        else {
                            MoveToNextAnimate();
                        }
                    }
                }
            }
        }
	}

    public void MoveContainer(float fAmount) {
        if (megaContainer != null) {
            Vector3 anchoredPos3D = megaContainer.GetComponent<RectTransform>().anchoredPosition3D;
            anchoredPos3D.x += fAmount;
            megaContainer.GetComponent<RectTransform>().anchoredPosition3D = anchoredPos3D;
        }
    }

    /// <summary>
    /// Slides at 5000 units per second; at 60 frames per second that is about 83 per frame, so 1250
    /// takes roughly 15 frames, and bAnimating is cleared only at the end.
    /// </summary>
    IEnumerator MoveAnimate(float fAmount) {
        bool bChange = false;

        float fMovedAmount = 0.0f;
        while (fMovedAmount < Mathf.Abs(fAmount)) {
            float fMoveAmount = Time.deltaTime * 5000;
            if (fMovedAmount+fMoveAmount > Mathf.Abs(fAmount)) {
                // The last step is trimmed so the total equals exactly |fAmount|; having moved
                // 1200, a step of 83.3 is cut to 50.
                fMoveAmount -= (fMoveAmount+fMovedAmount) - Mathf.Abs(fAmount);
            }
            fMovedAmount += fMoveAmount;

            if (fAmount < 0) {
                MoveContainer(fMoveAmount*-1);
            }
            else {
                MoveContainer(fMoveAmount);
            }

            // The colorizer runs once, when half the distance has been covered.
            if (!bChange && fMovedAmount >= Mathf.Abs(fAmount)*0.5f) { // argh, also shrink the rect trough colorizer lol :S
                bChange = true;
                UIColorizer colorizer = (UIColorizer)FindObjectOfType(typeof(UIColorizer));
                if (colorizer != null) {
                    colorizer.Colorize();
                }
            }

            yield return null;
        }

        bAnimating = false;
    }

    public void MoveToPreviousAnimate() {
        if (bAnimating) {
            return;
        }

        int iStart = GameManager.Instance.CurrentWorldID;

        GameManager.Instance.SetPreviousWorld();
        // If SetPreviousWorld left the ID unchanged, nothing animates; a positive amount shifts
        // the container right.
        if (iStart != GameManager.Instance.CurrentWorldID) {
            UpdateWorldNavLock(false);

            bAnimating = true;
            StartCoroutine(MoveAnimate(1250));
            UpdateData();

            AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_SWIPE);
        }
    }

    public void MoveToNextAnimate() {
        if (bAnimating) {
            return;
        }

        int iStart = GameManager.Instance.CurrentWorldID;
        int iStarAmount = GameManager.Instance.Wmanager.ITotalStarAmount;
        bool bPreLocked = false;

        // The lock state of the starting world is taken before switching, since it decides the
        // pending flag below.
        if (GameManager.Instance.Wmanager.GetWorld(iStart).StarLimitAmount > iStarAmount) { // next world locked
            bPreLocked = true;
        }

        GameManager.Instance.SetNextWorld(false);
        if (iStart != GameManager.Instance.CurrentWorldID) {
            bAnimating = true;
            StartCoroutine(MoveAnimate(-1250));
            UpdateData();

            AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_SWIPE);

            // If the new world is locked and the old one was too, PrevWorldChangePending is set;
            // once MoveAnimate ends, Update consumes it, moves back and pulses the lock.
            UpdateWorldNavLock(bPreLocked);
        }
    }

    void UpdateWorldNavLock(bool bPrevLocked) {
        // Update world nav lock by world star limit
        int iStarAmount = GameManager.Instance.Wmanager.ITotalStarAmount; // stars unlocked
        int iCurrentWorldStarLimitAmount = GameManager.Instance.Wmanager.GetWorld(GameManager.Instance.CurrentWorldID).StarLimitAmount;

        // update arrow lock
        if (iCurrentWorldStarLimitAmount > iStarAmount) {
            // The activeSelf checks mean the objects are toggled only when their state actually
            // has to change, not every frame.
            if (nextArrow != null && worldLock != null && !worldLock.activeSelf) {
                nextArrow.SetActive(false);
                worldLock.SetActive(true);
            }
            if (bPrevLocked) {
                GameManager.Instance.Wmanager.PrevWorldChangePending = true; // show the win UI pending
            }
        }
        else {
            if (nextArrow != null && worldLock != null && !nextArrow.activeSelf) { // is the world lock still being shown (when animating)
                nextArrow.SetActive(true);
                worldLock.SetActive(false);
            }
        }
    }

    void UpdateData(bool bWorldChanged=true) {
        ButtonGrid buttonGrid = (ButtonGrid)GetComponent(typeof(ButtonGrid));
        // Only the animated moves notify ButtonGrid; MoveToPrevious and MoveToNext pass false.
        if (buttonGrid != null && bWorldChanged) {
            buttonGrid.OnWorldChanged();
        }
    }

    /// <summary>
    /// Unlike the animated version, this ignores bAnimating, plays no sound and moves the container
    /// in one jump.
    /// </summary>
    public void MoveToPrevious() {
        int iStart = GameManager.Instance.CurrentWorldID;

        GameManager.Instance.SetPreviousWorld();
        if (iStart != GameManager.Instance.CurrentWorldID)
            MoveContainer(1250);
        UpdateData(false);
    }

    public void MoveToNext() {
        int iStart = GameManager.Instance.CurrentWorldID;

        GameManager.Instance.SetNextWorld(false);
        if (iStart != GameManager.Instance.CurrentWorldID)
            MoveContainer(-1250);
        UpdateData(false);
    }
}
