/*
 * Runs eight scripted tutorials, each a list of steps that either swing a pointer arrow out to a
 * rotation and length with a caption, or pull it back to its base. InitTutorial picks a list and
 * runs step 0; NextTutorialStep and PreviousTutorialStep move the index, and HandleStep starts the
 * matching coroutine. Move callbacks from the game advance or rewind the step. Opening rotates and
 * grows the arrow, then bobs it while bOpen holds; closing shrinks it to zero and undoes the
 * rotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TutorialLogic : MonoBehaviour {

	public GameObject Arrow;
    public GameObject ArrowHead;
    public GameObject ArrowBase;
	public GameObject TitleData;
	public GameObject TutorialData;
	public Text TutorialTitleText;

    List<TutorialObject> arrFirstTutorial;
    List<TutorialObject> arrSecondTutorial;
    List<TutorialObject> arrThirdTutorial;
    List<TutorialObject> arrFourthTutorial;
    List<TutorialObject> arrFifthTutorial;
    List<TutorialObject> arrSixthTutorial;
    List<TutorialObject> arrSeventhTutorial;
    List<TutorialObject> arrEighthTutorial;

    /// <summary>
    /// The active step list and its index; the index is -1 before the first step and is clamped
    /// into the list after each step.
    /// </summary>
    List<TutorialObject> arrToUse = null;
    int activeTutorial = 0;
    int actionIndex = -1;
    bool movementGoing = false;

    void Awake()
    {
        arrFirstTutorial = new List<TutorialObject>();
        // In the first tutorial even indices show an arrow and odd ones close it; indices 1 and 3
        // are the closed steps that NextTutorialStep and OnMoveFinished test for.
        arrFirstTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_SHOWARROW, 345.0f, 300.0f, 
            "Reach the goal", TypeDefine.eDIRECTION.eDIRECTION_NONE));
        arrFirstTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_BASE));
        arrFirstTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_SHOWARROW, 270.0f, 100.0f,
            "Swipe right", TypeDefine.eDIRECTION.eDIRECTION_RIGHT));
        arrFirstTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_BASE));
        arrFirstTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_SHOWARROW, 0.0f, 100.0f,
            "Swipe up", TypeDefine.eDIRECTION.eDIRECTION_UP));
        arrFirstTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_BASE));

        arrSecondTutorial = new List<TutorialObject>();
        arrSecondTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_SHOWARROW, 352.0f, 300.0f,
            "Each player to the matching goal!", TypeDefine.eDIRECTION.eDIRECTION_NONE));
        arrSecondTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_BASE, "Each player to the matching goal!"));

        arrThirdTutorial = new List<TutorialObject>();
        arrThirdTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_SHOWARROW, 15.0f, 300.0f,
            "Keep the enemy away from the goal!", TypeDefine.eDIRECTION.eDIRECTION_NONE));
        arrThirdTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_BASE, "Keep the enemy away from the goal!"));

        arrFourthTutorial = new List<TutorialObject>();
        arrFourthTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_SHOWARROW, 333.0f, 330.0f,
            "Go through the teleport!", TypeDefine.eDIRECTION.eDIRECTION_RIGHT));
        arrFourthTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_BASE, "Go through the teleport!"));

        arrFifthTutorial = new List<TutorialObject>();
        arrFifthTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_SHOWARROW, 20.0f, 310.0f,
           "Button controls the wall!", TypeDefine.eDIRECTION.eDIRECTION_LEFT));
        arrFifthTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_BASE, "Button controls the wall!"));
        
        arrSixthTutorial = new List<TutorialObject>();
        arrSixthTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_SHOWARROW, 345.0f, 300.0f,
            "These are blockers to stop the move.", TypeDefine.eDIRECTION.eDIRECTION_NONE));
        arrSixthTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_BASE));

        arrSeventhTutorial = new List<TutorialObject>();
        arrSeventhTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_SHOWARROW, 0.0f, 250.0f,
            "Walls will challenge you in World 4!", TypeDefine.eDIRECTION.eDIRECTION_NONE));
        arrSeventhTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_BASE));

        arrEighthTutorial = new List<TutorialObject>();
        arrEighthTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_SHOWARROW, 330.0f, 250.0f,
            "Teleports appear in World 3!", TypeDefine.eDIRECTION.eDIRECTION_NONE));
        arrEighthTutorial.Add(new TutorialObject(TypeDefine.eTUTORIALACTION.eTUTORIALACTION_BASE));
    }
	
    /// <summary>
    /// True while the arrow grows or shrinks, but not while it bobs.
    /// </summary>
    public bool MovementGoing
    {
        get { return movementGoing; }
    }
    public int ActiveTutorial
    {
        get { return activeTutorial; }
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// True while an arrow step is shown; TutorialArrowMove bobs only while it stays true, and a
    /// base step clears it.
    /// </summary>
    bool bOpen = false;

    public void BaseTutorialPos()
    {
        StartCoroutine(TutorialArrowToBase());
    }
    
    /// <summary>
    /// Tutorials 1, 4 and 5 wait for a specific swipe direction. A wrong swipe steps back, and
    /// tutorial 1 then shows "Swipe right" again once the move ends. The others advance on any first
    /// move.
    /// </summary>
    public void OnMoveStarted(TypeDefine.eDIRECTION eDir)
    {
        switch (activeTutorial)
        {
            case 1:
            case 4:
            case 5:
                if (eDir == arrToUse[actionIndex].wantedDirection)
                {
                    NextTutorialStep();
                }
                else if(arrToUse[actionIndex].wantedDirection != TypeDefine.eDIRECTION.eDIRECTION_NONE)
                {
					// In tutorials 4 and 5 the arrow is step 0, so stepping back clamps the index
					// to 0 without calling HandleStep and the arrow stays up.
					PreviousTutorialStep();
					goPrevOnFinish =true;
                }
                break;
            case 2:
            case 3:
            case 6:
            case 7:
            case 8:
                // Only the first move after the arrow appears advances to the base step that
                // closes it; later moves change nothing.
                if (actionIndex == 0)
                    NextTutorialStep();
                break;

        }
    }
	bool goPrevOnFinish = false;
    public void OnMoveFinished()
    {
        // Only tutorial 1 reacts to finished moves.
        switch (activeTutorial)
        {
            case 1:
			// A wrong swipe at "Swipe right" leaves base step 1: show "Swipe right" again.
			if (actionIndex == 1 && goPrevOnFinish) {
				goPrevOnFinish = false;
				NextTutorialStep ();
			}
			// At index 3, the pause after "Swipe right", a finished move normally advances to
			// "Swipe up"; with the flag set it steps back one step instead and clears the flag.
			if (actionIndex == 3) {
				if (goPrevOnFinish) {
						PreviousTutorialStep ();
						goPrevOnFinish = false;
					} else {
						NextTutorialStep ();
					}
			}
                break;
        }
    }
	public int ActionIndex
	{
			get { return actionIndex; }
	}
    /// <summary>
    /// A number outside 1 to 8 keeps the previous arrToUse; if that is null, no step runs.
    /// </summary>
    public void InitTutorial(int tutorialNo)
    {
        activeTutorial = tutorialNo;
		TitleData.SetActive (false);
		TutorialData.SetActive (true);
        switch (tutorialNo)
        {
            case 1:
                arrToUse = arrFirstTutorial;
                break;
            case 2:
                arrToUse = arrSecondTutorial;
                break;
            case 3:
                arrToUse = arrThirdTutorial;
                break;
            case 4:
                arrToUse = arrFourthTutorial;
                break;
            case 5:
                arrToUse = arrFifthTutorial;
                break;
            case 6:
                arrToUse = arrSixthTutorial;
                break;
            case 7:
                arrToUse = arrSeventhTutorial;
                break;
            case 8:
                arrToUse = arrEighthTutorial;
                break;
        }
        // Starting at -1 lets NextTutorialStep land on step 0 and run it.
        actionIndex = -1;
        NextTutorialStep();
    }

    public void FinishTutorial()
    {
		TitleData.SetActive (true);
		TutorialData.SetActive (false);
        arrToUse = null;
        actionIndex = -1;
    }

    /// <summary>
    /// Increments, runs the step if it exists, then clamps the index, so a call past the last step
    /// leaves the index on the last step without running it again.
    /// </summary>
    public void NextTutorialStep()
    {
        if (arrToUse != null)
        {
            actionIndex++;
            if(arrToUse.Count > actionIndex)
            {
                HandleStep();
				if (activeTutorial == 1) {
					if (actionIndex == 0 || actionIndex == 1) {
						// In tutorial 1 the first two steps advance by themselves: step 0
						// schedules the next step after 2.5 s and step 1 after 0.5 s (2.5 − 1 ×
						// 2), so "Reach the goal" shows, closes, and "Swipe right" appears without
						// input. Invoke finds the method by its name string, so renaming
						// NextTutorialStep breaks this. If FinishTutorial runs before the call
						// fires, the null list makes it do nothing.
						float fDelayInvoke = 2.5f - (actionIndex * 2);
						Invoke ("NextTutorialStep", fDelayInvoke);	
					}
				}
            }	
            actionIndex = Mathf.Clamp(actionIndex, 0, arrToUse.Count - 1);
        }
    }

    /// <summary>
    /// Stepping back from index 0 runs nothing and leaves the index at 0.
    /// </summary>
    public void PreviousTutorialStep()
    {
        if (arrToUse != null)
        {
            actionIndex--;
            if (arrToUse.Count > actionIndex && actionIndex >= 0)
            {
                HandleStep();
            }
            if (actionIndex < 0)
            {
                actionIndex = 0;
            }
        }
    }

    public void SetTitleText(string txt)
    {
        TutorialTitleText.text = txt;
    }

    /// <summary>
    /// A base step clears bOpen, which ends the bobbing loop, then shrinks the arrow. An arrow step
    /// sets bOpen, plays the tutorial sound and grows the arrow; the bobbing starts once the arrow
    /// reaches its length.
    /// </summary>
    void HandleStep()
    {
        TutorialObject to = arrToUse[actionIndex];
        if (to.action == TypeDefine.eTUTORIALACTION.eTUTORIALACTION_BASE)
        {
            bOpen = false;
            StartCoroutine(TutorialArrowToBase());
        }
        else if (to.action == TypeDefine.eTUTORIALACTION.eTUTORIALACTION_SHOWARROW)
        {
			AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_TUTORIAL);
			bOpen = true;
            StartCoroutine(TutorialArrowToPosition(to.targetRotation, to.targetLength));
        }

        TutorialTitleText.text = to.tutorialText;
    }

    void ResetArrowPos()
    {
        RectTransform rt = ArrowBase.GetComponent<RectTransform>();
        RectTransform rthead = ArrowHead.GetComponent<RectTransform>();

        Vector3 vTemp = new Vector3(0.0f, 0.0f, 0.0f);
        rt.sizeDelta = vTemp;
        rthead.anchoredPosition3D = vTemp;
        rt.anchoredPosition3D = vTemp;
    }

    /// <summary>
    /// Rotates by minus the current z angle to bring the arrow back to zero, so the next relative
    /// rotation in TutorialArrowToPosition starts from zero instead of adding to the old one.
    /// </summary>
    void ResetArrowRotate()
    {
        RectTransform rt = Arrow.GetComponent<RectTransform>();
        float fCurrent = rt.localEulerAngles.z;
        fCurrent *= -1;
        Arrow.transform.Rotate(new Vector3(0.0f, 0.0f, fCurrent));
    }
    float fArrowTransition = 0;
    /// <summary>
    /// While bOpen stays true, it offsets the base width, base y and head y by 10 · sin(t), with t
    /// rising by 5 per second and reduced by 100 whenever it passes 100. When bOpen clears, it
    /// restores the three values it captured when it started.
    /// </summary>
    IEnumerator TutorialArrowMove()
    {
        float fTargetSize = 10.0f;
        Vector3 vOriginalSize = ArrowBase.GetComponent<RectTransform>().sizeDelta;
        Vector3 vOriginalPosition = ArrowBase.GetComponent<RectTransform>().anchoredPosition3D;
        Vector3 vOriginalArrowPos = ArrowHead.GetComponent<RectTransform>().anchoredPosition3D;

        while(bOpen)
        {
            fArrowTransition += Time.deltaTime * 5;
            while (fArrowTransition > 100.0f)
            {
                fArrowTransition -= 100.0f;
            }
            Vector3 vNewSize = vOriginalSize;
            vNewSize.x = vOriginalSize.x + (fTargetSize * Mathf.Sin(fArrowTransition));
            ArrowBase.GetComponent<RectTransform>().sizeDelta = vNewSize;

            Vector3 vNewPos = vOriginalPosition;
            vNewPos.y = vOriginalPosition.y + (fTargetSize * Mathf.Sin(fArrowTransition));
            ArrowBase.GetComponent<RectTransform>().anchoredPosition3D = vNewPos;

            vNewPos = vOriginalArrowPos;
            vNewPos.y = vOriginalArrowPos.y + (fTargetSize * Mathf.Sin(fArrowTransition));
            ArrowHead.GetComponent<RectTransform>().anchoredPosition3D = vNewPos;
            yield return null;
        }
        ArrowBase.GetComponent<RectTransform>().sizeDelta = vOriginalSize;
        ArrowBase.GetComponent<RectTransform>().anchoredPosition3D = vOriginalPosition;
        ArrowHead.GetComponent<RectTransform>().anchoredPosition3D = vOriginalArrowPos;
    }

    /// <summary>
    /// Shrinks the base width and lowers the base and head y at 1000 units per second, each floored
    /// at 0 (head y also capped at 1000), and sets the base pivot to (1, 0.5). When the width
    /// reaches 0 it undoes the rotation; if the width is already 0, the loop is skipped and only
    /// the rotation is reset.
    /// </summary>
    IEnumerator TutorialArrowToBase()
    {
        movementGoing = true;
        RectTransform rt = ArrowBase.GetComponent<RectTransform>();
        RectTransform rthead = ArrowHead.GetComponent<RectTransform>();

        while (rt.sizeDelta.x > 0)
        {
            Vector3 vPos = rt.anchoredPosition3D;
            vPos.y -= Time.deltaTime * 1000;
            if (vPos.y < 0)
                vPos.y = 0;
            rt.anchoredPosition3D = vPos;

            Vector2 vSize = rt.sizeDelta;
            vSize.x -= Time.deltaTime * 1000;
            if (vSize.x < 0)
                vSize.x = 0;
            rt.sizeDelta = vSize;

			vPos = rthead.anchoredPosition3D;
			vPos.y -= Time.deltaTime * 1000;
			vPos.y = Mathf.Clamp (vPos.y, 0f, 1000f);
			rthead.anchoredPosition3D = vPos;
            
            if(rt.pivot.x < 1.0f)
            {
                Vector2 pivot = new Vector2(1.0f, 0.5f);
                rt.pivot = pivot;
            }

            yield return null;
        } 

        ResetArrowRotate();
        movementGoing = false;
        OnArrowClosed();
    }
    /// <summary>
    /// Rotates by fRotation relative to the current angle, then grows the width and raises both y
    /// values at 1000 units per second until the width reaches length. The last frame can
    /// overshoot: length 300 at 16 ms frames takes 19 frames and ends near 304. A length of 0 or
    /// less skips the growth and starts the bobbing at once.
    /// </summary>
    IEnumerator TutorialArrowToPosition(float fRotation, float length)
    {
        movementGoing = true;
        Arrow.transform.Rotate(new Vector3(0.0f, 0.0f, fRotation));
        RectTransform rt = ArrowBase.GetComponent<RectTransform>();
        RectTransform rthead = ArrowHead.GetComponent<RectTransform>();

        while (rt.sizeDelta.x < length)
        {
            Vector3 vPos = rt.anchoredPosition3D;
            vPos.y += Time.deltaTime * 1000;
            rt.anchoredPosition3D = vPos;

            Vector2 vSize = rt.sizeDelta;
            vSize.x += Time.deltaTime * 1000;
            rt.sizeDelta = vSize;
            ArrowBase.GetComponent<RectTransform>().sizeDelta = vSize;

			vPos = rthead.anchoredPosition3D;
			vPos.y += Time.deltaTime * 1000;
			rthead.anchoredPosition3D = vPos;
            yield return null;
        }
        movementGoing = false;
        OnArrowOpened();
    }

    void OnArrowOpened()
    {
        StartCoroutine(TutorialArrowMove());
    }

    void OnArrowClosed()
    {
    }
}
