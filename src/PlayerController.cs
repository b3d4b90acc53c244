/*
 * Moves a player piece across a grid one step at a time by interpolating from a start point to a
 * destination over MoveTime, scaled by the grid's acceleration, while spinning it about the
 * movement axis. Move sets the direction and asks MovementLogic for a destination; if one is
 * reachable the state becomes moving, and Update calls UpdateMovement each frame until the ratio
 * reaches 1, then ReachedDestination tells the grid. An Animator with "open" and "close" states
 * drives the mouth: it closes on movement or input and reopens after a delay queued by
 * RequestOpenAnimation and counted down in Update. Setting BTeleporting to true plays the source
 * teleport animation; during the move the exit animation fires at 30% and the position jumps to
 * the teleport target at 50%.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour {
    public Grid grid;
    public CoordinateObject playerObject;

    public Camera mainCam;

    private Animator animator;

    enum PLAYER_ANIMATION {
        PLAYER_ANIMATION_NONE,
        PLAYER_ANIMATION_OPEN,
        PLAYER_ANIMATION_CLOSE
    }

    /// <summary>
    /// Move accepts input only while this is default, and Update calls UpdateMovement only while it
    /// is not.
    /// </summary>
    private TypeDefine.eMOVESTATE eMoving;

    // movement
    private TypeDefine.eDIRECTION direction;
    private Vector3 vDestination;
    private Vector3 vStart;
    public float MoveTimeNormal = 0.15f;
    public float MoveTimeOvercharged = 0.075f;

    /// <summary>
    /// UpdateMovement reads this value; while a shop manager exists, UpdateOverCharge resets it to
    /// MoveTimeNormal every frame.
    /// </summary>
    public float MoveTime = 0.15f; // time spend on a single tile
    private bool bTeleporting;
    private Vector3 vTeleportDestination;
    private bool bDestinationAnimationDone;
    /// <summary>
    /// Starts true so no mid-move teleport jump happens until BTeleporting is set to true.
    /// </summary>
    private bool bTeleportTransitionDone = true;

    public GameObject overcharge;

#region GETTER_AND_SETTER

    public GameObject TeleportBallObject {
        get { return teleportBallObject; }
        set { teleportBallObject = value; }
    }

    public Vector3 VTeleportDestination {
        get { return vTeleportDestination; }
        set { vTeleportDestination = value; }
    }

    public bool BTeleporting {
        get { return bTeleporting; }
        // Setting true clears the transition flag and starts the source animation; setting false,
        // as UpdateMovement does when a move ends, only clears the flag.
        set {
            bTeleporting = value;
            if (bTeleporting) {
                bTeleportTransitionDone = false;
                StartPlayerTeleportAnimation();
            }
        }
    }

    public TypeDefine.eDIRECTION Direction {
        get { return direction; }
        set { direction = value; }
    }

    public Vector3 VDestination {
        get { return vDestination; }
        set { vDestination = value; }
    }

    public TypeDefine.eMOVESTATE EMoving {
        get { return eMoving; }
    }

#endregion

    void Start () {
        mainCam = Camera.main;

        // Start and destination both equal the current position, so the piece begins at rest.
        vDestination = gameObject.transform.position;
        vStart = gameObject.transform.position;

        animator = GetComponent<Animator>();

        // find overcharge child
        Transform[] children = GetComponentsInChildren<Transform>();
        // GetComponentsInChildren also returns this transform itself; if several children are
        // named "Overcharge", the last one found wins.
        foreach (Transform child in children) {
            if (child.name.Equals("Overcharge")) {
                overcharge = child.gameObject;
            }
        }

        // Without a delay flag the open animation gets a random delay of 0 to 0.5 seconds.
        RequestOpenAnimation(false, 0.0f);
    }
        
    void StartPlayerTeleportAnimation() {
        TeleportObject teleportObject = grid.GetSourceTeleport(playerObject.posX, playerObject.posY, direction);
        // bDestinationAnimationDone is cleared only when a source teleport is found, so the exit
        // animation at 30% is armed only in that case.
        if (teleportObject != null) {
            teleportObject.PlayEnterAnimation();
            bDestinationAnimationDone = false;
        }
    }

    void EndPlayerTeleportAnimation() {
        TeleportObject teleportObject = grid.GetTargetTeleport(playerObject.posX, playerObject.posY, direction);
        if (teleportObject != null) {
            teleportObject.PlayExitAnimation();
            bDestinationAnimationDone = true;
        }
    }

    bool UpdateDestination() {
        return MovementLogic.GetDestinationPosition(this, grid);
    }

    public void Move(TypeDefine.eDIRECTION dir) {
        if (dir != TypeDefine.eDIRECTION.eDIRECTION_UNDEFINED) {
            if (eMoving == TypeDefine.eMOVESTATE.eMOVESTATE_DEFAULT) {
                // The old direction is kept because UpdateDestination works from the new one;
                // restoring it keeps the facing unchanged when the step is unreachable.
                TypeDefine.eDIRECTION prev = direction;
                direction = dir;
                bool bReachable = UpdateDestination();

                if (bReachable) {
                    // when the player starts moving, close the mouth
                    if (grid.ELastDirection == TypeDefine.eDIRECTION.eDIRECTION_UNDEFINED) {
                        PlayAnimation(PLAYER_ANIMATION.PLAYER_ANIMATION_CLOSE);
                    }

                    // The state is set before destinations are recalculated for the tiles and the
                    // player.
                    eMoving = TypeDefine.eMOVESTATE.eMOVESTATE_MOVING; // are we moving?

                    // recalculate "destinations" for tiles and players
                    MovementLogic.RecalculateDestinations(direction, grid);
                }
                else {
                    direction = prev;
                }
            }
        }
    }

    void Update() {
        UpdateTouchAnimation();
        if (eMoving != TypeDefine.eMOVESTATE.eMOVESTATE_DEFAULT) {
            UpdateMovement(); // updated the position and moves towards the destination
        }

        // Open animation delay
        if (bOpenAnimationRequested) {
            // The countdown runs every frame, even while moving, so a delayed open can fire during
            // a move.
            fOpenAnimationDelay -= Time.deltaTime;
            if (fOpenAnimationDelay <= 0.0f) {
                bOpenAnimationRequested = false;
                fOpenAnimationDelay = 0.0f;
                PlayAnimation(PLAYER_ANIMATION.PLAYER_ANIMATION_OPEN);
            }
        }

        // Update char
        UpdateOverCharge();
    }

    void UpdateOverCharge() {
        GameManager gameManager = GameManager.Instance;

        ShopManager shopManager = gameManager.GetShopManager();
        // With no shop manager it returns early and leaves MoveTime and the overcharge child
        // untouched.
        if (shopManager == null) {
            return;
        }

        MoveTime = MoveTimeNormal;
        overcharge.SetActive(false);
    }

    void UpdateTouchAnimation() {
        // idle, so check if we need touch interaction
        if (eMoving == TypeDefine.eMOVESTATE.eMOVESTATE_DEFAULT) {
            // TOUCH
            if (Input.touchCount > 0 || Input.anyKey) {
                bOpenAnimationRequested = false; // don't open while we touch the screen

                if (animator != null) {
                    AnimatorStateInfo currentStateInfo = animator.GetCurrentAnimatorStateInfo(0);
                    if (currentStateInfo.IsName("open")) {
                        // only do something is open animation is finished, open animation doesn't look at touch because of delay
                        if (currentStateInfo.normalizedTime >= 1.0f) {
                            PlayAnimation(PLAYER_ANIMATION.PLAYER_ANIMATION_CLOSE);
                        }
                    }
                }
            }
            else {
                // no touch... if we wait with close mouth for a while request the opening animation
                if (animator != null) {
                    AnimatorStateInfo currentStateInfo = animator.GetCurrentAnimatorStateInfo(0);
                    if (currentStateInfo.IsName("close")) { // if close animation, open after it finished
                        if (currentStateInfo.normalizedTime >= 1.0f) {
                            if (!bOpenAnimationRequested) {
                                // do not play the animation if the last direction was touch related
                                if (grid.ELastDirection == TypeDefine.eDIRECTION.eDIRECTION_UNDEFINED) {
                                    RequestOpenAnimation(false, 0.0f);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    void ReachedDestination() {
        grid.PlayerAtDestination(playerObject);
        eMoving = TypeDefine.eMOVESTATE.eMOVESTATE_DEFAULT; // destination reached, so we stop
    }

    /// <summary>
    /// Unlike the natural end of a move, this resets MoveCounter to zero instead of carrying the
    /// leftover time forward.
    /// </summary>
    public void StopMovement(bool bUseDelay, float fDelay) {
        eMoving = TypeDefine.eMOVESTATE.eMOVESTATE_DEFAULT; // are we moving?

        // request open... delay it a bit so we don't do both things at the same time
        RequestOpenAnimation(bUseDelay, fDelay);
        MoveCounter = 0.0f;
    }

    void RequestOpenAnimation(bool bUseDelay, float fDelay) {
        // The random delay is always drawn and then overwritten when bUseDelay is set; for
        // example, (true, 1.0f) opens after one second.
        fOpenAnimationDelay = UnityEngine.Random.Range(0.0f, 0.5f);
        if (bUseDelay) {
            fOpenAnimationDelay = fDelay;
        }
        bOpenAnimationRequested = true;
    }

    void UpdateMovement() {
        Vector3 objPos = gameObject.transform.position;

        // Example: with MoveTime 0.15 and acceleration 1, 0.075 seconds gives ratio 0.5, so the
        // piece sits halfway between vStart and vDestination.
        MoveCounter += Time.deltaTime*grid.GetAcceleration();
        float fRatio = MoveCounter / MoveTime;
        Mathf.Clamp(fRatio, 0.0f, 1.0f);

        // Ratio lerp
        Vector3 dist = vDestination - vStart;
        objPos = vStart + (dist * fRatio);

        // Degrees to turn this frame, chosen so that one full MoveTime adds up to 360; deltaTime
        // 0.015 with MoveTime 0.15 gives 36 degrees per frame.
        float fStepRotate = ((Time.deltaTime/MoveTime)*grid.GetAcceleration())*360;

        // Player rotate
        switch (direction) {
            case TypeDefine.eDIRECTION.eDIRECTION_LEFT:
                playerObject.gameObject.transform.Rotate(new Vector3(0, fStepRotate, 0));
                break;
            case TypeDefine.eDIRECTION.eDIRECTION_RIGHT:
                playerObject.gameObject.transform.Rotate(new Vector3(0, -fStepRotate, 0));
                break;
            case TypeDefine.eDIRECTION.eDIRECTION_UP:
                playerObject.gameObject.transform.Rotate(new Vector3(fStepRotate, 0, 0));
                break;
            case TypeDefine.eDIRECTION.eDIRECTION_DOWN:
                playerObject.gameObject.transform.Rotate(new Vector3(-fStepRotate, 0, 0));
                break;
        }

        // Player scale
        if (fBaseScale == -1.0f) {
            fBaseScale = playerObject.gameObject.transform.localScale.x;
        }
        float fPlayerScale = fBaseScale;
        if (bTeleporting) {
            // The factor is 1 at ratios 0 and 1 and 0.5 at ratio 0.5, so the piece shrinks to half
            // size mid-move and grows back.
            fPlayerScale *= 1.0f-(Mathf.Sin(Mathf.PI*fRatio)*0.5f); // shrink for teleporting, on half the scale when moving
        }

        // Teleportator activation
        if (fRatio >= 0.3f && bTeleporting && !bDestinationAnimationDone) {
            EndPlayerTeleportAnimation();
        }

        // Teleportation middle transition
        if (fRatio >= 0.5f && bTeleporting && !bTeleportTransitionDone) {
            // The remaining half-distance is reapplied behind the teleport target, so the lerp now
            // runs from the target minus midPos to the target and ends exactly on it at ratio 1.
            Vector3 midPos = (vDestination - vStart) * 0.5f; // get the mid position
            vDestination = vTeleportDestination;
            vStart = vDestination - midPos; // half the distance the other way to ensure the same time on movement
            bTeleportTransitionDone = true;
        }

        if (fRatio >= 1.0f) {
            eMoving = TypeDefine.eMOVESTATE.eMOVESTATE_DEFAULT; // destination reached, so we stop

            // Clears the spin built up by the per-frame rotations.
            playerObject.gameObject.transform.eulerAngles = new Vector3(90, 0, 0); // reset rotation

            // Only x and z snap to the destination; y is fixed at 0.45 below.
            objPos.x = vDestination.x;
            objPos.z = vDestination.z;
            vStart = vDestination; // final start

            // end teleportation
            BTeleporting = false;

            fPlayerScale = fBaseScale;

            // Leftover time carries into the next step; a counter of 0.17 with MoveTime 0.15
            // becomes 0.02.
            while (MoveCounter > MoveTime){
                MoveCounter -= MoveTime;
            }

            ReachedDestination();
        }
        // Keeps the scale between half and the full base scale, whatever the ratio.
        fPlayerScale = Mathf.Clamp(fPlayerScale, fBaseScale*0.5f, fBaseScale);
        gameObject.transform.localScale = new Vector3(fPlayerScale, fPlayerScale, fPlayerScale);

        objPos.y = 0.45f;
        // The grid-space position is rotated by the grid's rotation about the world origin, so the
        // piece follows a tilted grid.
        objPos = Quaternion.Euler(grid.transform.eulerAngles) * objPos; // rotates in 3d world around the player
        gameObject.transform.position = objPos;
    }

    void PlayAnimation(PLAYER_ANIMATION eAnimation) {
        if (animator!=null) {
            switch (eAnimation) {
            case PLAYER_ANIMATION.PLAYER_ANIMATION_CLOSE:
                AnimatorStateInfo currentStateInfo = animator.GetCurrentAnimatorStateInfo(0);

                // don't play if already closing
                if (!(currentStateInfo.IsName("close") && currentStateInfo.normalizedTime >= 1.0f)) {
                    animator.Play("close", -1, 0.0f);
                }
                // Closing always cancels any open that is still waiting on its delay.
                bOpenAnimationRequested = false; // remove any requests to open
                break;
            case PLAYER_ANIMATION.PLAYER_ANIMATION_OPEN:
                // don't play if in the middle of open already
                AnimatorStateInfo currentStateInfo2 = animator.GetCurrentAnimatorStateInfo(0);
                // Open starts only from the close state; in any other state nothing is played.
                if (currentStateInfo2.IsName("close")) {
                    animator.Play("open", -1, 0.0f);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Scaled time elapsed in the current step; UpdateMovement divides it by MoveTime to get the
    /// lerp ratio.
    /// </summary>
    float MoveCounter;
    GameObject teleportBallObject;
    float fOpenAnimationDelay;
    bool bOpenAnimationRequested;
    private float fBaseScale = -1.0f;
}
