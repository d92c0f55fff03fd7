/*
 * Draws the in-race HUD and turns touches or mouse presses into player commands. Start caches the
 * button rects in the scaled GUI space and also as unscaled screen rects, because OnGUI draws
 * under a scaling matrix while GetInput tests raw pointer positions. Update polls input, refreshes
 * the display strings and starts a blink coroutine when fuel runs low. OnGUI draws the stats, the
 * buttons, and during Repaint the overlay fills, the fuel bar and a sliding banner.
 * ShowBannerMessage tweens the banner's x position by field name through HOTween.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class HUDGUIController : MonoBehaviour
{
    public bool disableArrows = false;
    public bool disableJump = false;
    public bool disableShoot = false;
    public bool disableFuel = false;

    public GUIStyle rightButtonStyle;
    public GUIStyle leftButtonStyle;
    public GUIStyle upButtonStyle;
    public GUIStyle shootButtonStyle;
    public GUIStyle lifeIconStyle;
    public GUIStyle lifeBGIconStyle;
    public GUIStyle livesBoxStyle;
    public GUIStyle pauseButtonStyle;
    public GUIStyle checkpointMsgStyle;

    public GUIStyle statsBGStyle;
    public GUIStyle distTextStyle;
    public GUIStyle coinsTextStyle;
    public GUIStyle coinIconStyle;
    public GUIStyle speedStyle;
    public GUIStyle mphStyle;
    public GUIStyle hiscoreLabelStyle;
    public GUIStyle hiscoreStyle;
    public GUIStyle fuelBarStyle;
    public GUIStyle fuelBarBgStyle;
    public GUIStyle fuelProgStyle;

    /// <summary>
    /// Banner centre x in GUI space; HOTween animates it by the name "checkpointMsgX", so renaming
    /// this public field breaks ShowBannerMessage.
    /// </summary>
    public float checkpointMsgX;
    /// <summary>
    /// Clearing this stops GetInput entirely, so the player receives no commands at all, not even
    /// the InputClear reset.
    /// </summary>
    public bool enableInput = true;
    public float checkpointMsgDuration = 2f;
    public float fuelBarBlinkFreq = .1f;
    public float lowFuelAmount = .1f;

    private GameController gc;
    private CheckpointManager checkpointMgr;
    private PlayerCarController player;
    private Weapon weapon;

    // Button sizes scaled with screen width
    private Rect leftButtonRect;
    private Rect rightButtonRect;
    private Rect shootButtonRect;
    private Rect jumpButtonRect;
    /// <summary>
    /// Layout rects are anchored to the virtual screen corners. The shoot button sits above the
    /// left button, and the jump button sits above the right button.
    /// </summary>
    private Rect pauseButtonRect;

    // Button Rects for input, in screen coordinates
    private Rect leftInputRect;
    private Rect rightInputRect;
    private Rect shootInputRect;
    private Rect jumpInputRect;
    private Rect pauseInputRect;

    private string distString;
    private string coinsString;
    private string speedString;
    private string hiscoreString;
    private string bannerMsg;
    private Sequence bannerSequence;

    private bool fuelBarVisible = true;
    /// <summary>
    /// Guards against starting a second BlinkFuelBarCoroutine while one is running.
    /// </summary>
    private bool blinkFuelBar = false;

    // Screen size
    private float sw;
    private float sh;
    private Matrix4x4 guiMatrix;

    void Start()
    {
        gc = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        checkpointMgr = gc.GetComponent<CheckpointManager>();
        player = GameObject.FindWithTag("Player").GetComponent<PlayerCarController>();
        weapon = GameObject.FindWithTag("Player").GetComponent<Weapon>();

        GUIUtils.GetAutoResizeVariables(ref sw, ref sh, ref guiMatrix);

        // cache button dimensions
        leftButtonRect = new Rect(0f, sh - leftButtonStyle.fixedHeight, leftButtonStyle.fixedWidth, 
            leftButtonStyle.fixedHeight);
        rightButtonRect = new Rect(sw - rightButtonStyle.fixedWidth, sh - rightButtonStyle.fixedHeight, 
            rightButtonStyle.fixedWidth, rightButtonStyle.fixedHeight);
        shootButtonRect = new Rect(0f, sh - leftButtonStyle.fixedHeight - shootButtonStyle.fixedHeight, 
            shootButtonStyle.fixedWidth, shootButtonStyle.fixedHeight);
        jumpButtonRect = new Rect(sw - upButtonStyle.fixedWidth, sh - rightButtonStyle.fixedHeight - upButtonStyle.fixedHeight, 
            upButtonStyle.fixedWidth, upButtonStyle.fixedHeight);
        pauseButtonRect = new Rect(sw - pauseButtonStyle.fixedWidth, 0, pauseButtonStyle.fixedWidth, 
            pauseButtonStyle.fixedHeight);

        // GUI.matrix does not change Input.mousePosition, so each draw rect is multiplied by the
        // same scale to get the screen-pixel rect that GetInput tests.
        float autoScale = GUIUtils.GetAutoResizeScale();
        leftInputRect = new Rect(leftButtonRect.x * autoScale, leftButtonRect.y * autoScale, leftButtonRect.width * autoScale, 
            leftButtonRect.height * autoScale);
        rightInputRect = new Rect(rightButtonRect.x * autoScale, rightButtonRect.y * autoScale, rightButtonRect.width * autoScale, 
            rightButtonRect.height * autoScale);
        shootInputRect = new Rect(shootButtonRect.x * autoScale, shootButtonRect.y * autoScale, shootButtonRect.width * autoScale, 
            shootButtonRect.height * autoScale);
        jumpInputRect = new Rect(jumpButtonRect.x * autoScale, jumpButtonRect.y * autoScale, jumpButtonRect.width * autoScale, 
            jumpButtonRect.height * autoScale);
        pauseInputRect = new Rect(pauseButtonRect.x * autoScale, pauseButtonRect.y * autoScale, pauseButtonRect.width * autoScale, 
            pauseButtonRect.height * autoScale);

        // Parks the banner one screen width left of the origin, off screen, until a message is
        // shown.
        checkpointMsgX = -sw;
    }

    void Update()
    {
        if (enableInput)
        {
            GetInput();
        }

        // Distances of zero or less show as a bare "0", and others get grouping and a unit, so
        // 12345.6 becomes "12,346 m".
        distString = player.DistanceTraveled > 0f ? player.DistanceTraveled.ToString("#,###,##0") + " m" : "0";
        coinsString = player.CoinsCollected.ToString("#,##0");
        // The displayed speed is CurrentSpeed times 10, rounded to a whole number, so 4.27 shows
        // as 43.
        speedString = player.Car.CurrentSpeed > 0f ? (player.Car.CurrentSpeed * 10f).ToString("0") : "0";
        // The best shown is the larger of this run's distance and the stored best, so it climbs
        // live once the record is passed.
        hiscoreString = player.DistanceTraveled > PlayerProfile.Instance.BestDistance ? player.DistanceTraveled.ToString("#,###,##0") : 
            PlayerProfile.Instance.BestDistance.ToString("#,###,##0");

        // Blinking starts only when fuel is below the threshold and the player is not refueling.
        if (!blinkFuelBar && !player.IsRefueling && player.Fuel < lowFuelAmount)
        {
            blinkFuelBar = true;
            StartCoroutine(BlinkFuelBarCoroutine());
        }
    }

    private void OnGUI()
    {
        GUI.matrix = guiMatrix;

        // score area
        GUILayout.BeginArea(new Rect(0, 0, statsBGStyle.fixedWidth, statsBGStyle.fixedHeight), statsBGStyle);
        GUILayout.BeginVertical();
        GUILayout.Label(distString, distTextStyle);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(coinsString, coinsTextStyle);
        GUILayout.Label(string.Empty, coinIconStyle);
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndArea();

        // highscore area
        GUILayout.BeginArea(new Rect(sw / 2f, 0f, sw / 2f, hiscoreStyle.fixedHeight));
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("BEST", hiscoreLabelStyle);
        GUILayout.Label(hiscoreString, hiscoreStyle);
        GUILayout.EndHorizontal();
        GUILayout.EndArea();

        // player info area (speed)
        if (!disableFuel)
        {
            // draw MPH first so number won't overlap it
            GUI.Label(new Rect(sw / 2 - mphStyle.fixedWidth - mphStyle.margin.right, sh - mphStyle.fixedHeight + mphStyle.margin.bottom, 
                mphStyle.fixedWidth, mphStyle.fixedHeight), "MPH", mphStyle);
            GUI.Label(new Rect(sw / 2 - speedStyle.fixedWidth - speedStyle.margin.right - mphStyle.fixedWidth - mphStyle.margin.right, 
                sh - speedStyle.fixedHeight + speedStyle.margin.bottom, speedStyle.fixedWidth, speedStyle.fixedHeight), speedString, speedStyle);
        }

        // buttons
        if (!disableArrows)
        {
            // The Button return values are ignored here. These calls only draw the buttons, and
            // presses are read in GetInput through the input rects.
            GUI.Button(leftButtonRect, string.Empty, leftButtonStyle);
            GUI.Button(rightButtonRect, string.Empty, rightButtonStyle);
        }
        if (!disableJump)
        {
            GUI.Button(jumpButtonRect, string.Empty, upButtonStyle);
        }
        if (!disableShoot)
        {
            GUI.Button(shootButtonRect, string.Empty, shootButtonStyle);
        }
        GUI.Button(pauseButtonRect, string.Empty, pauseButtonStyle);

        // update on repaint to update current button visuals
        if (Event.current.type.Equals(EventType.Repaint))
        {
            // fill shoot button from the bottom by active timer, or by cooldown timer when inactive
            if (!disableShoot)
            {
                // The fill tracks the remaining active time while the weapon is active, and
                // otherwise the cooldown progress, so a full button means it is ready again.
                float amt = weapon.IsActive ? weapon.ActiveTimer / weapon.activeDuration : 
                    1f - (weapon.CooldownTimer / weapon.cooldownDuration);
                Rect r = shootButtonRect;
                // Moving the top down by the unfilled part makes the fill grow from the bottom.
                // For example, a 100-high rect with amt 0.3 starts 70 lower and is 30 high.
                r.y += r.height * (1f - amt);
                r.height *= amt;
                // Unity texture coordinates start at the bottom-left, so this samples the bottom
                // amt fraction of the texture to match the cropped rect.
                Rect rsrc = new Rect(0f, 0f, 1f, amt);
                GUI.DrawTextureWithTexCoords(r, shootButtonStyle.focused.background, rsrc);
            }

            // draw fuel bar
            if (!disableFuel && fuelBarVisible)
            {
                Rect r = new Rect((sw - fuelBarBgStyle.fixedWidth) / 2f, sh - fuelBarBgStyle.fixedHeight - fuelBarBgStyle.margin.bottom, 
                    fuelBarBgStyle.fixedWidth, fuelBarBgStyle.fixedHeight);
                if (player.IsRefueling)
                {
                    // Changes the shared style's background in place, so it shows the onActive
                    // texture while refueling and the onNormal texture otherwise.
                    fuelBarBgStyle.normal.background = fuelBarBgStyle.onActive.background;
                }
                else
                {
                    fuelBarBgStyle.normal.background = fuelBarBgStyle.onNormal.background;
                }
                GUI.Box(r, string.Empty, fuelBarBgStyle);

                r.x += fuelBarStyle.margin.left;
                r.y += fuelBarStyle.margin.top;
                // Fuel is used as a 0..1 fraction for both the width and the texture crop.
                r.width = fuelBarStyle.fixedWidth * player.Fuel;
                r.height = fuelBarStyle.fixedHeight;
                GUI.DrawTextureWithTexCoords(r, fuelBarStyle.normal.background, new Rect(0f, 0f, player.Fuel, 1f));

                // fuel prog bar
                float progress = checkpointMgr.Progress;
                // The marker's offset is the progress times the bar width minus the margins and
                // the marker's own width, so at progress 1 the marker ends at the inner right
                // edge.
                GUIUtils.DrawTexture(fuelProgStyle, 
                    new Rect((sw - fuelBarBgStyle.fixedWidth) / 2f, sh - fuelBarBgStyle.fixedHeight - fuelBarBgStyle.margin.bottom,
                        fuelBarBgStyle.fixedWidth, fuelBarBgStyle.fixedHeight),
                    progress * (fuelBarStyle.fixedWidth - fuelProgStyle.margin.left - fuelProgStyle.margin.right - fuelProgStyle.fixedWidth), 0f);
            }

            // banner message
            GUI.Label(new Rect(checkpointMsgX - checkpointMsgStyle.fixedWidth / 2f, sh / 2f - checkpointMsgStyle.fixedHeight / 2f, 
                checkpointMsgStyle.fixedWidth, checkpointMsgStyle.fixedHeight), bannerMsg,
                checkpointMsgStyle);
        }
    }

    private void GetInput()
    {
        // Commands are cleared every frame before testing, so a command lasts only while the
        // pointer is held on its button.
        player.InputClear();

        if (Input.GetMouseButton(0))
        {
            Vector3 pos = Input.mousePosition;
            // Input.mousePosition counts y from the bottom, but the rects count it from the top,
            // so y is flipped before Contains.
            pos.y = Screen.height - pos.y;

            // Only one command is issued per frame, with priority jump, shoot, pause, then right
            // before left, so overlapping rects resolve in that order.
            if (!disableJump && jumpInputRect.Contains(pos))
            {
                player.InputJump();
            }
            else if (!disableShoot && shootInputRect.Contains(pos))
            {
                player.InputFire();
            }
            else if (pauseInputRect.Contains(pos))
            {
                gc.Pause();
            }
            else if (!disableArrows)
            {
                if (rightInputRect.Contains(pos))
                {
                    player.InputRight();
                }
                else if (leftInputRect.Contains(pos))
                {
                    player.InputLeft();
                }
            }
        }
    }

    /// <summary>
    /// Resets the banner to the off-screen left and kills any running sequence, so a new message
    /// restarts cleanly instead of two tweens fighting over checkpointMsgX.
    /// </summary>
    public void ShowBannerMessage(string msg)
    {
        bannerMsg = msg;
        checkpointMsgX = -sw;
        if (bannerSequence != null) bannerSequence.Kill();

        Sequence sequence = new Sequence();
        // The first half eases into the screen centre (sw / 2), and the second half accelerates
        // out to 2 * sw, past the right edge.
        sequence.Append(HOTween.To(this, checkpointMsgDuration / 2f, 
            new TweenParms().Prop("checkpointMsgX", sw / 2).Ease(EaseType.EaseOutQuint)));
        sequence.Append(HOTween.To(this, checkpointMsgDuration / 2f, 
            new TweenParms().Prop("checkpointMsgX", sw * 2).Ease(EaseType.EaseInQuint)));
        sequence.Play();
        bannerSequence = sequence;
    }

    /// <summary>
    /// Toggles visibility every fuelBarBlinkFreq seconds, so one full blink lasts twice that. Once
    /// fuel is back at or above the threshold, it leaves the bar visible and allows a new blink to
    /// start.
    /// </summary>
    IEnumerator BlinkFuelBarCoroutine()
    {
        while (player.Fuel < lowFuelAmount)
        {
            fuelBarVisible = false;
            yield return new WaitForSeconds(fuelBarBlinkFreq);
            fuelBarVisible = true;
            yield return new WaitForSeconds(fuelBarBlinkFreq);
        }

        fuelBarVisible = true;
        blinkFuelBar = false;
    }

    /// <summary>
    /// Sets the flags directly without stopping a running BlinkFuelBarCoroutine, which keeps
    /// toggling until its own fuel check ends it.
    /// </summary>
    public void ResetBlinkFuelBar()
    {
        fuelBarVisible = true;
        blinkFuelBar = false;
    }

    /// <summary>
    /// Changes the passed style in place, so every place drawing with that style shows the change
    /// until it is called again.
    /// </summary>
    public void ForceHighlightButton(GUIStyle guiStyle, bool on)
    {
        if (on)
        {
            guiStyle.normal.background = guiStyle.onActive.background;
        }
        else
        {
            guiStyle.normal.background = guiStyle.onNormal.background;
        }
    }
}
