/*
 * A 2D camera that follows the local player inside rectangular bounds. Awake makes it a singleton
 * and snaps it to the player. Each FixedUpdate sets bounds from the boss-arena settings or the
 * generated map size, picks a look-at point from the mouse, locked target, boss or stick, clamps
 * it and eases toward it. Zoom is a clamped modifier that the scroll wheel changes and
 * SetOrthographicSize or LerpOrthographicSize add on. ShowPoint and Shake run as coroutines that
 * clear `controled` so the follow logic stops until they finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;



public class CameraController : MonoBehaviour {

    private GenerationManager GM { get { return GenerationManager.Instance; } }
    private GameManager gameManager { get { return GameManager.Instance; } }
    /// <summary>
    /// While true, FixedUpdate moves the camera; the pan and shake coroutines set it false while
    /// they hold the camera.
    /// </summary>
    public bool controled = true;
    public float camOffset_Z = -10;
    public float smooth = 0.25f;

    private Transform target;
    /// <summary>
    /// Extra orthographic size added to every size request, kept within -0.35 to 0.65 by ScrollAdd
    /// and ScrollSet.
    /// </summary>
    [HideInInspector] public float zoomMod;

    public bool smartCamera = true;
    public bool clampCamera = false;
    public bool shake = false;

    public bool dialogueOffset = false;
    public bool inventoryOffset = false;

    public Vector2 minPosition;

    [SerializeField]
    private Vector2 maxPosition;
    private Vector2 targetPosition;

    private bool clampFounded = false;
    public bool useBossArenaOffset = true;

    public Camera cam;
    private Transform bossTransform;

    [SerializeField]
    private float PPC_coef = 35;

    /// <summary>
    /// Parking spot for the target-marker cursor, away from the playable map, so it is hidden
    /// unless moved in the same step.
    /// </summary>
    private Vector3 defaultCursorPosition = new Vector3(-999, -999, 1);

    private PlayerController PC;

    /// <summary>
    /// Per-location bounds that replace the generator's bounds in boss arenas; a later matching
    /// entry overrides an earlier one.
    /// </summary>
    public List<CameraCustomSettings> cameraDefaults;
    const string adUnitIdStatic = "YOUR_AD_UNIT_ID_STATIC"; //Static
    const string adUnitIdRewarded = "YOUR_AD_UNIT_ID_REWARDED"; //Rewarded

    public static CameraController Instance;

    public VignetteAndChromaticAberration blur;
    public ScreenOverlay brigtness;

    public GameObject cursorPrefab;
    private Transform cursor;

    void Awake ()
    {

        // Singleton: a second camera destroys itself and leaves the first as Instance.
        if (Instance != null && Instance != this) {
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
        cam = GetComponent<Camera>();
        if (GameObject.FindGameObjectWithTag("Player")) transform.position = GameObject.FindGameObjectWithTag("Player").transform.position;
        
    }

    void Start() { }

    private bool inited = false;

    private Vector2 lastPosition;
    private Vector2 stickOffset;

    void OnLevelWasLoaded (int level)
    {
        // Offsets are cleared on a new level so a dialogue shift does not carry over.
        dialogueOffset = false;
        inventoryOffset = false;
        if (FindObjectOfType<PlayerController>()) transform.position = FindObjectOfType<PlayerController>().transform.position;
    }

    void Update()
    {
        // Scrolling up gives a positive axis, which is negated, so it reduces zoomMod and the view
        // size, zooming in.
        if (Input.GetAxis ("Mouse ScrollWheel") != 0)
            ScrollAdd(-Input.GetAxis ("Mouse ScrollWheel"));
    }

    public void SetOrthographicSize(float value) { cam.orthographicSize = value + zoomMod; }

    public void LerpOrthographicSize(float value, float time)
    {
        // Changes nothing within 0.1 of the goal. For example, size 5 with goal 5 and zoomMod 0.5
        // gives a target of 5.5, and with time 0.2 it steps to 5.1.
        if (Mathf.Abs(cam.orthographicSize - (value + zoomMod)) > 0.1f) cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, value + zoomMod, time);
    }

    public void ScrollAdd(float value)
    {
        zoomMod += value;
        zoomMod = Mathf.Clamp(zoomMod, -0.35f, 0.65f);
    }

    public void ScrollSet(float value)
    {
        zoomMod = Mathf.Clamp(value, -0.35f, 0.65f);
    }

    public float ScrollGet()
    {
        return zoomMod;
    }

    void FixedUpdate()
    {
        
        // Nothing happens until the local player exists.
        if (!gameManager || !gameManager.Player_Mine()) return;
        else if (!inited && GM)
        {
            if (gameManager.BossArena)
            {
                minPosition = GM.minPosition;
                maxPosition = GM.maxPosition;

                foreach (var cameraDefault in cameraDefaults)
                {
                    if (cameraDefault.location == gameManager.location)
                    {
                        minPosition = cameraDefault.minPosition;
                        maxPosition = cameraDefault.maxPosition;
                    }
                }

                if (bossTransform == null)
                {
                    if (!GameObject.FindGameObjectWithTag("Boss"))
                        bossTransform = target;
                    else
                    {
                        bossTransform = GameObject.FindGameObjectWithTag("Boss").transform;
                        transform.position = bossTransform.position - Vector3.up;
                    }
                }
            }

            if (cursor == null)
                cursor = Instantiate(cursorPrefab, defaultCursorPosition, Quaternion.identity).transform;

            if (!gameManager.BossArena)
            {
                // Bounds keep the view inside the map, with a horizontal margin of 1.5 times the
                // orthographic size. For example, size 5 and sizeX 100 give x from 8.5 to 90.5;
                // with sizeY 60, y runs from 6 to 53.
                minPosition.x = cam.orthographicSize * 1.5f + 1f;
                minPosition.y = cam.orthographicSize + 1f;
                maxPosition.x = GM.GEN.sizeX - 1 - cam.orthographicSize * 1.5f - 1f;
                maxPosition.y = GM.GEN.sizeY - 1 - cam.orthographicSize - 1f;
            }
        }

        // On the death screen the camera stays where it is.
        if (gameManager.screenState == GameManager.ScreenStates.DEATHSCREEN) return;


        if (target == null)
        {
            if (gameManager.Player_Mine())
            {
                target = gameManager.Player_Mine().transform;
                PC = target.GetComponent<PlayerController>();
                // In a boss arena with the offset on, the camera keeps the position set near the
                // boss and is not snapped to the player.
                if (gameManager.BossArena && useBossArenaOffset) { }
                else transform.position = target.position;

            }
            else return;
        }

        // The marker is parked each step and moved back below only while a target is selected.
        if (cursor) cursor.position = defaultCursorPosition;

        if (controled)
        {
            if (gameManager.inputType == GameManager.InputTypes.PC && smartCamera)
            {

                if (PC.playerTarget && PC.lockTarget && Time.timeScale > 0)
                {
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;
                    
                    // With a locked target, the camera centres on the midpoint between player and
                    // target and hides the OS cursor.
                    targetPosition = (target.position + PC.playerTarget.transform.position) / 2;
                    if (SettingsManager.Instance.main_targetSelection.isOn) cursor.position = PC.playerTarget.transform.position;
                } 
                else
                {
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;
                    // Leads toward the mouse by half the clamped offset. For example, player
                    // (10,10) and mouse (15,9) clamp to (12,9), giving (11, 9.5).
                    targetPosition = (Vector2)(target.position) + MouseOffset();
                    targetPosition /= 2;
                }
            }

            else if (PC.playerTarget != null && smartCamera)
            {
                targetPosition = (target.position + PC.playerTarget.transform.position) / 2;
                if (SettingsManager.Instance.main_targetSelection.isOn) cursor.position = PC.playerTarget.transform.position;
            }
            else if (gameManager.BossArena && useBossArenaOffset)
            {
                // Finds the boss again if it vanished; with no boss the player is used, so the
                // midpoint is just the player.
                if (bossTransform == null || bossTransform.gameObject.activeInHierarchy == false)
                {
                    if (!GameObject.FindGameObjectWithTag("Boss"))
                        bossTransform = target;
                    else
                    {
                        bossTransform = GameObject.FindGameObjectWithTag("Boss").transform;
                        transform.position = bossTransform.position - Vector3.up;
                    }
                }

                targetPosition = (target.position + bossTransform.position) / 2;
            }

            else
            {
                targetPosition = target.position;
            }

            stickOffset = KeyBinding.Instance.playerActions.ActiveDevice.RightStick;
            // Stick input is capped at length 1, so it shifts the view by at most one unit.
            if (stickOffset.magnitude > 1) stickOffset.Normalize();

            targetPosition += stickOffset;

            targetPosition.x = Mathf.Clamp(targetPosition.x, minPosition.x, maxPosition.x);
            targetPosition.y = Mathf.Clamp(targetPosition.y, minPosition.y, maxPosition.y);

            // Added after clamping, so the dialogue shift can push past maxPosition.x.
            if (dialogueOffset) targetPosition.x += 3;

            // In FixedUpdate, Time.deltaTime is the fixed step, so smooth 0.25 at 0.02 s moves 15%
            // of the gap per step. Vector2.Lerp drops z, which the next lines restore.
            transform.position = Vector2.Lerp(transform.position, targetPosition, smooth * 30 * Time.deltaTime);
        }

        if (transform.position.z != camOffset_Z)
            transform.position = new Vector3(transform.position.x, transform.position.y, camOffset_Z);
    }

    /// <summary>
    /// Needs `target`, which FixedUpdate assigns, so it must not be called before the player is
    /// found. Dialogue takes priority over all other modes here, there is no stick offset, and the
    /// dialogue shift is clamped.
    /// </summary>
    public void HardUpdatePosition() // Обновить позицию камеры без плавностей
    {
        targetPosition = target.position;

        if (dialogueOffset == true) targetPosition.x += 3;
        else if (gameManager.inputType == GameManager.InputTypes.PC && smartCamera)
        {
            targetPosition = ((Vector2)target.position + MouseOffset()) / 2;
        }

        else if (PC.playerTarget != null && smartCamera)
        {
            targetPosition = (target.position + PC.playerTarget.transform.position) / 2;
        }
        else if (gameManager.BossArena && useBossArenaOffset)
        {
            if (bossTransform == null || bossTransform.gameObject.activeInHierarchy == false)
            {
                if (!GameObject.FindGameObjectWithTag("Boss"))
                    bossTransform = target;
                else
                {
                    bossTransform = GameObject.FindGameObjectWithTag("Boss").transform;
                    transform.position = bossTransform.position - Vector3.up;
                }
            }

            targetPosition = (target.position + bossTransform.position) / 2;
        }

        targetPosition.x = Mathf.Clamp(targetPosition.x, minPosition.x, maxPosition.x);
        targetPosition.y = Mathf.Clamp(targetPosition.y, minPosition.y, maxPosition.y);

        transform.position = targetPosition;

        if (transform.position.z != camOffset_Z)
            transform.position = new Vector3(transform.position.x, transform.position.y, camOffset_Z);
    }

    /// <summary>
    /// Returns a world point, not a delta: the mouse position kept within a 4×4 box around the
    /// target. Without a camera the origin is clamped into that box.
    /// </summary>
    public Vector2 MouseOffset()
    {
        Vector2 pos = cam != null ? cam.ScreenToWorldPoint(Input.mousePosition) : Vector3.zero;

        float maxOffset = 2;

        pos.x = Mathf.Clamp(pos.x, target.position.x - maxOffset, target.position.x + maxOffset);
        pos.y = Mathf.Clamp(pos.y, target.position.y - maxOffset, target.position.y + maxOffset);

        return pos;
    }

    IEnumerator tempCoroutinePoint;

    /// <summary>
    /// A new pan cancels any pan still running; control comes back only after the pan and the hold
    /// time have passed.
    /// </summary>
    public void ShowPoint(Vector2 point, float timeToMove, float timeToShow)
    {
        controled = false;
        if (tempCoroutinePoint != null) StopCoroutine(tempCoroutinePoint);

        tempCoroutinePoint = CoroutinePoint(point, timeToMove, timeToShow);
        StartCoroutine(tempCoroutinePoint);
    }

    IEnumerator CoroutinePoint(Vector3 point, float timeToMove, float timeToShow)
    {
        point = new Vector3(point.x, point.y, camOffset_Z);

        // timeToMove is a per-frame lerp fraction, not a duration, and must be above zero for the
        // pan to reach within 0.1 and end.
        while (Mathf.Abs(transform.position.x - point.x) > 0.1f ||
            Mathf.Abs(transform.position.y - point.y) > 0.1f)
        {
            // Set again every frame so a shake that ends mid-pan cannot hand control back to the
            // follow code.
            controled = false;
            transform.position = Vector3.Lerp(transform.position, point, timeToMove);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(timeToShow);

        controled = true;
    }

    public void Stop()
    {
        // Stops both pan and shake; the shake handle is cleared so the next Shake does not try to
        // stop a dead coroutine.
        StopAllCoroutines();
        tempCoroutineShake = null;
        controled = true;
    }

    IEnumerator tempCoroutineShake;

    public void Shake(float time, float str, bool ignoreControlled = false)
    {
        if (shake)
        {
            // A stopped coroutine never reaches its own `controled = true`, so control is restored
            // here before restarting.
            if (tempCoroutineShake != null)
            {
                StopCoroutine(tempCoroutineShake);
                controled = true;
            }
            // Duration is scaled by 0.7 and strength by 0.45 before the shake starts.
            tempCoroutineShake = ShakeCoroutine(time * 0.7f, str * 0.45f, ignoreControlled);
            StartCoroutine(tempCoroutineShake);
        }
    }

    IEnumerator ShakeCoroutine(float time, float str, bool ignoreControlled = false)
    {
        // Skips the shake while a pan holds the camera, unless the caller forces it.
        if (controled | ignoreControlled)
        {
            controled = false;
            float next = Time.time + time;
            Vector2 defPos = transform.position;

            // Stronger when zoomed out. For example, orthographic size 9 gives 1.5 times the
            // strength.
            str *= 1 + cam.orthographicSize / 18;

            while (next > Time.time)
            {
                targetPosition = defPos;

                // Each frame draws a new offset from the resting point, using separate random
                // samples for x and y, and keeps it inside the bounds.
                targetPosition.x = Mathf.Clamp(targetPosition.x + (UnityEngine.Random.insideUnitCircle * str).x, minPosition.x, maxPosition.x);
                targetPosition.y = Mathf.Clamp(targetPosition.y + (UnityEngine.Random.insideUnitCircle * str).y, minPosition.y, maxPosition.y);

                transform.position = Vector2.Lerp(transform.position, targetPosition, 1f);

                if (transform.position.z != camOffset_Z)
                    transform.position = new Vector3(transform.position.x, transform.position.y, camOffset_Z);

                // Ends early when the game is paused.
                if (Time.timeScale == 0) break;

                yield return new WaitForEndOfFrame();
            }
            controled = true;
        }
        // Cleared even when the shake was skipped, so Shake sees no running coroutine.
        tempCoroutineShake = null;
    }

}

/// <summary>
/// Boss-arena camera bounds for one location, read by FixedUpdate from cameraDefaults.
/// </summary>
[Serializable]
public class CameraCustomSettings
{
    public Locations location;
    public Vector2 minPosition;
    public Vector2 maxPosition;
}
