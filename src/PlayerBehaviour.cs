/*
 * Moves a Unity player object along a track and keeps its HUD up to date. Each frame, Update steps
 * a speed state machine and counts down the shield, flashing-light and control-lock timers. It
 * then calls UpdateController, which moves the object sideways and up or down through a second
 * state machine for ramps and jumps. Other components call the public methods, which mostly just
 * set flags, states or counters; the movement happens on the next Update. Batteries pay for jumps.
 * The first SetDead turns the player into a watermelon, the second ends the run, and after a
 * countdown the statistics go to GameManager.
 */
using UnityEngine;

public class PlayerBehaviour : MonoBehaviour
{
    /// <summary>
    /// Speed phases. Update tests them in separate if blocks in this order, so one frame can finish
    /// a phase and go on in the next one.
    /// </summary>
    private enum DrivingState
    {
        STARTUP_WAIT = 0,
        STARTUP_ACCELERATION,
        ACCELERATING,
        DRIVING_AT_FULL_SPEED,
        DECELERATING,
        DRIVING_AT_SLOW_SPEED,
        IN_BOOST
    }

    /// <summary>
    /// Bounds for currentPosition, which becomes the object's x. Moving up lowers currentPosition
    /// toward topEdge, and moving down raises it toward bottomEdge.
    /// </summary>
    public float topEdge = -1f;
    public float bottomEdge = 1f;
    public float sideMoveSpeed = 0.1f;
    /// <summary>
    /// Copied into currentSideMoveSpeed in Start. The move methods multiply it by Time.deltaTime,
    /// so it is units per second.
    /// </summary>
    public float sideMoveSpeedTouch = 0.1f;
    public float startPosition;

    public int numBatteriesAtStart;
    public float drivingSpeed;
    public float startupAcceleration;
    public float acceleration;
    public float deceleration;
    public float slowDrivingSpeed;
    /// <summary>
    /// Units per second. UpdateStatistics adds it up into travelDistance.
    /// </summary>
    private float currentSpeed;
    private float startupCounter;
    private float currentSideMoveSpeed;

    /// <summary>
    /// Target x set by TryMoveUp/TryMoveDown. UpdatePosition copies it to the transform and tilts
    /// the object when it differs from the current x.
    /// </summary>
    private float currentPosition;
    private DrivingState drivingState;

    /// <summary>
    /// isWatermelon is set by the first SetDead and isDead by the second. Once isDead is set,
    /// UpdateController stops moving the player.
    /// </summary>
    private bool isDead;
    private bool isWatermelon;
    private GameObject explosionObject;
    /// <summary>
    /// Seconds left before statistics are handed to GameManager: 2 after finishing the level, 4
    /// after the final death.
    /// </summary>
    private float restartCountdown;

    /// <summary>
    /// Vertical state machine used by UpdatePosition: on road, on ramp, or in one of the jump
    /// phases.
    /// </summary>
    private PlayerState playerState;
    public float heightChangeSpeed = 2f;
    public float maxHeight = 2f;
    public float peakLength = 1f;
    public float specialJumpPLFactor = 1f;
    private float jumpTime;
    /// <summary>
    /// Baseline y. The current height is startYcoordinate + heightOffset.
    /// </summary>
    private float startYcoordinate;
    private float heightOffset;
    private float targetHeight;
    private float targetPeakTime;

    public GameObject batteryGuiPanel;
    private int numberOfBatteries;

    public GameObject statisticsGuiPanel;

    public TrackControlSystem trackControlSystem;

    private double travelTime;
    private double travelDistance;
    /// <summary>
    /// Divisor for the distance bar. A negative value means an endless level, and the bar is then
    /// hidden.
    /// </summary>
    private double levelLength = 1000.0;

    private PlayerData.PlayerStatistics playerStatistics = new PlayerData.PlayerStatistics();
    private bool isLevelFinished;

    public GameObject flahingLightsScreen;
    private bool flashingLightsActive;
    private float flashingLightsTimer;

    /// <summary>
    /// Cached UI references filled by InitStatisticsPanel.
    /// </summary>
    private InfoPanel infoPanel = new InfoPanel();

    private bool controlsEnabled;
    private float startupCounterControls;

    private float shieldTimer;
    private bool isShieldActive;
    public float shieldDuration = 10;

    private float boostTimer;
    private bool isBoostActive;
    public float boostSpeed = 10;
    public float boostDuration = 5;
    /// <summary>
    /// Holds the driving state and speed to restore when a boost ends. BoostPickedUp overwrites
    /// both when a boost starts.
    /// </summary>
    private DrivingState preBoostState = DrivingState.IN_BOOST;
    private float preBoostSpeed;

    public GameObject watermelonObject;
    public GameObject jumpAnimationObject;

    /// <summary>
    /// Each lock blocks one input until its timer, counted down in UpdateControlLocks, reaches
    /// zero.
    /// </summary>
    private bool lockMoveUp;
    private bool lockMoveDown;
    private bool lockJump;
    private float lockMoveUpTimer;
    private float lockMoveDownTimer;
    private float lockJumpTimer;

    /// <summary>
    /// Ramp geometry used by the ON_RAMP height formula. rampStartPosition is only read when
    /// activeRamp is null.
    /// </summary>
    private float rampStartPosition;
    private float rampAngle;
    private DriveableRamp activeRamp;
    private float rampStartHeight;

    /// <summary>
    /// The START_* values are one-frame setup states: UpdatePosition sets targets and pitch there
    /// and then moves on to the running state.
    /// </summary>
    private enum PlayerState
    {
        ON_ROAD = 0,
        START_ON_RAMP,
        ON_RAMP,
        START_NORMAL_JUMP,
        START_SMALL_RAMP_JUMP,
        START_BIG_RAMP_JUMP,
        RAISING,
        PEAK,
        FALLING,
        JUMP_DONE,
        START_ANIMATED_JUMP,
        ANIMATED_JUMP
    };

    private PlayerCollider playerCollider;

    private AudioSource backgroundMusic;
    private AudioSource soundEffectNormalJump;
    private AudioSource soundEffectRampDriveOver;
    private AudioSource soundEffectBigJump;

    private GameObject[] batteryIcons;

    /// <summary>
    /// Frame time shared with UpdateController and UpdatePosition. Update may shrink it to the time
    /// left over after a phase change.
    /// </summary>
    private float deltaTime;

    /// <summary>
    /// References to the distance and time texts and the distance-bar parts, plus the bar width in
    /// local units.
    /// </summary>
    private class InfoPanel
    {
        public UnityEngine.UI.Text distanceTextUi;
        public UnityEngine.UI.Text timeTextUi;

        public bool distanceBarActive;
        public float distanceBarSize;
        public UnityEngine.RectTransform catIconRectTransform;
        public UnityEngine.RectTransform distanceBarFill;
    }

    /// <summary>
    /// Must run before the other methods, because it fetches the SoundSet and PlayerCollider
    /// components and the battery and statistics GUI children they use.
    /// </summary>
    void Start()
    {
        numberOfBatteries = numBatteriesAtStart;

        startupCounter = 0f;
        drivingState = DrivingState.STARTUP_WAIT;

        SoundSet soundSet = GetComponent<SoundSet>();
        backgroundMusic = soundSet.backroundMusicAudioSource;
        soundEffectNormalJump = soundSet.normalJumpAudioSource;
        soundEffectRampDriveOver = soundSet.rampDriveOverAudioSource;
        soundEffectBigJump = soundSet.rampBigJumpAudioSource;

        playerCollider = GetComponent<PlayerCollider>();
        startYcoordinate = transform.position.y;

        currentSideMoveSpeed = sideMoveSpeedTouch;

        InitBatteryPanel();
        InitStatisticsPanel();
        StartController();
    }

    void Update()
    {
        // Collider checks and lock timers use the full frame time, before any phase change below
        // shortens deltaTime.
        deltaTime = Time.deltaTime;
        playerCollider.ProcessColliders();
        UpdateControlLocks(deltaTime);

        if (drivingState == DrivingState.STARTUP_WAIT)
        {
            // After one second of waiting, only the time past that second is passed on. For
            // example, a counter of 1.02 leaves 0.02 s for startup acceleration this frame.
            startupCounter += deltaTime;
            if (startupCounter > 1f)
            {
                drivingState = DrivingState.STARTUP_ACCELERATION;
                deltaTime = startupCounter - 1f;
            }
        }

        if (drivingState == DrivingState.STARTUP_ACCELERATION)
        {
            currentSpeed += startupAcceleration * deltaTime;
            if (currentSpeed > slowDrivingSpeed)
            {
                if (GameManager.instance == null || GameManager.instance.IsMusicEnabled())
                {
                    backgroundMusic.Play();
                }
                drivingState = DrivingState.ACCELERATING;
                // Works out how long ago the speed crossed slowDrivingSpeed. Example:
                // startupAcceleration 4 and slow speed 10; the speed reaches 10.2, so 0.2/4 = 0.05
                // s goes on to ACCELERATING, starting from exactly slowDrivingSpeed.
                deltaTime = (currentSpeed - slowDrivingSpeed) / startupAcceleration;
                currentSpeed = slowDrivingSpeed;
            }
        }

        // Speeds up toward drivingSpeed and clamps there, so the speed never overshoots.
        if (drivingState == DrivingState.ACCELERATING)
        {
            currentSpeed += acceleration * deltaTime;
            if (currentSpeed > drivingSpeed)
            {
                currentSpeed = drivingSpeed;
                drivingState = DrivingState.DRIVING_AT_FULL_SPEED;
            }
        }

        // Slows down to slowDrivingSpeed and clamps there. LimitSpeed starts this phase.
        if (drivingState == DrivingState.DECELERATING)
        {
            currentSpeed -= deceleration * deltaTime;
            if (currentSpeed < slowDrivingSpeed)
            {
                currentSpeed = slowDrivingSpeed;
                drivingState = DrivingState.DRIVING_AT_SLOW_SPEED;
            }
        }

        // The speed is forced to boostSpeed every frame. When the timer runs out, the stored speed
        // and state come back; the state may have been changed through SetDrivingState during the
        // boost.
        if (drivingState == DrivingState.IN_BOOST)
        {
            currentSpeed = boostSpeed;
            boostTimer -= deltaTime;

            if (boostTimer < 0f)
            {
                currentSpeed = preBoostSpeed;
                drivingState = preBoostState;
                isBoostActive = false;
                // The music is unmuted only while it is playing, matching the muting in
                // BoostPickedUp.
                if (backgroundMusic.isPlaying)
                {
                    backgroundMusic.mute = false;
                }
            }
        }

        if (isShieldActive)
        {
            shieldTimer -= deltaTime;
            if (shieldTimer <= 0f)
            {
                isShieldActive = false;
            }
        }

        // Hides the screen turned on by TriggerFlashingLights once its duration has run out.
        if (flashingLightsActive)
        {
            flashingLightsTimer -= deltaTime;
            if (flashingLightsTimer <= 0f)
            {
                flahingLightsScreen.SetActive(false);
                flashingLightsActive = false;
            }
        }

        UpdateController();
    }

    public float GetDrivingSpeed()
    {
        return drivingSpeed;
    }

    public float GetCurrentSpeed()
    {
        return currentSpeed;
    }

    /// <summary>
    /// Both go through SetDrivingState, so during a boost they only change the state restored when
    /// the boost ends.
    /// </summary>
    public void LimitSpeed()
    {
        SetDrivingState(DrivingState.DECELERATING);
    }

    public void FreeSpeed()
    {
        SetDrivingState(DrivingState.ACCELERATING);
    }

    // A boost keeps its state until it ends and then goes on in the state set meanwhile.
    private void SetDrivingState(DrivingState state)
    {
        if (isBoostActive)
        {
            preBoostState = state;
        }
        else
        {
            drivingState = state;
        }
    }

    /// <summary>
    /// Puts the object at startPosition on x and draws the starting battery and statistics values.
    /// </summary>
    private void StartController()
    {
        Vector3 pos = transform.position;
        currentPosition = startPosition;
        pos.x = currentPosition;
        transform.position = pos;

        UpdateBatteryPanel();
        UpdateStatisticsPanel();
    }

    private void UpdateController()
    {
        // Movement input is ignored for the first 2 s, counted with the possibly shortened
        // deltaTime.
        if (!controlsEnabled)
        {
            startupCounterControls += deltaTime;
            if (startupCounterControls >= 2f)
            {
                controlsEnabled = true;
            }
        }

        // After death or finish, the early return freezes statistics and position. The hand-over
        // to GameManager happens only once the countdown is below zero and a GameManager exists.
        if (isDead || isLevelFinished)
        {
            restartCountdown -= deltaTime;
            if (restartCountdown < 0.0f && GameManager.instance != null)
            {
                playerStatistics.distanceTravelled = (int)travelDistance;
                playerStatistics.numberOfLevelCompletes = isLevelFinished ? 1 : 0;

                GameManager.instance.ProcessLevelData(playerStatistics, isLevelFinished);
            }

            return;
        }

        UpdateStatistics();
        UpdatePosition();
    }

    /// <summary>
    /// Tilts by comparing the target x with the current x. A target above the current x gives -8
    /// degrees on z, one below gives 8, and an equal one gives 0. The x is then snapped to the
    /// target.
    /// </summary>
    private void UpdatePosition()
    {
        Vector3 pos = transform.position;
        Vector3 rot = transform.eulerAngles;

        if (currentPosition > pos.x)
        {
            rot.z = -8f;
        }
        else if (currentPosition < pos.x)
        {
            rot.z = 8f;
        }
        else
        {
            rot.z = 0f;
        }

        transform.eulerAngles = rot;

        pos.x = currentPosition;
        transform.position = pos;

        switch (playerState)
        {
            case PlayerState.START_ON_RAMP:
                playerState = PlayerState.ON_RAMP;
                // Setting transform.rotation replaces the tilt set just above. The START_* cases
                // and the landing in FALLING do the same.
                transform.rotation = Quaternion.Euler(-rampAngle, 0.0f, 0.0f);
                break;
            case PlayerState.ON_RAMP:
                if (activeRamp != null)
                {
                    // Height = start height + distance travelled along z times tan(angle).
                    // Example: start height 1, angle 37.5 degrees (tan about 0.767), 2 units past
                    // the ramp's z gives about 2.53. Negative results are clamped to 0.
                    heightOffset = rampStartHeight +
                                   (transform.position.z - activeRamp.transform.position.z) *
                                   Mathf.Tan(rampAngle * Mathf.Deg2Rad);
                }
                else
                {
                    heightOffset = rampStartHeight +
                                   (transform.position.z - rampStartPosition) * Mathf.Tan(rampAngle * Mathf.Deg2Rad);
                }

                if (heightOffset < 0f)
                {
                    heightOffset = 0f;
                }

                pos.y = startYcoordinate + heightOffset;
                break;
            // Big ramp jump: rises to twice maxHeight and holds the peak for 1.5 ×
            // specialJumpPLFactor. With the defaults that is height 4 held for 1.5 s. It keeps the
            // current baseline, so it starts from the ramp height already in heightOffset.
            case PlayerState.START_BIG_RAMP_JUMP:
                playerState = PlayerState.RAISING;
                transform.rotation = Quaternion.Euler(-30.0f, 0.0f, 0.0f);
                targetHeight = maxHeight * 2.0f;
                targetPeakTime = specialJumpPLFactor * 1.5f;
                break;
            // Small ramp jump: 1.5 × maxHeight, with a peak hold of a quarter of
            // specialJumpPLFactor.
            case PlayerState.START_SMALL_RAMP_JUMP:
                playerState = PlayerState.RAISING;
                transform.rotation = Quaternion.Euler(-30.0f, 0.0f, 0.0f);
                targetHeight = maxHeight * 1.5f;
                targetPeakTime = specialJumpPLFactor * 0.25f;
                break;
            // Normal jump: resets the baseline to the current y, then rises to maxHeight and holds
            // for peakLength.
            case PlayerState.START_NORMAL_JUMP:
                startYcoordinate = transform.position.y;
                playerState = PlayerState.RAISING;
                transform.rotation = Quaternion.Euler(-30.0f, 0.0f, 0.0f);
                targetHeight = maxHeight;
                targetPeakTime = peakLength;
                break;
            case PlayerState.RAISING:
                // Rises linearly. With heightChangeSpeed 2 and a target of 2, the peak is reached
                // after 1 s; jumpTime is reset there for the hold.
                heightOffset += heightChangeSpeed * deltaTime;
                if (heightOffset >= targetHeight)
                {
                    heightOffset = targetHeight;
                    jumpTime = 0.0f;
                    playerState = PlayerState.PEAK;
                }

                pos.y = startYcoordinate + heightOffset;
                break;
            case PlayerState.PEAK:
                jumpTime += deltaTime;
                if (jumpTime >= targetPeakTime)
                {
                    playerState = PlayerState.FALLING;
                }

                break;
            case PlayerState.FALLING:
                // Falls at the same rate as the rise. On reaching 0 it lands, goes back to ON_ROAD
                // and levels the pitch.
                heightOffset -= heightChangeSpeed * deltaTime;
                if (heightOffset <= 0.0f)
                {
                    heightOffset = 0.0f;
                    playerState = PlayerState.ON_ROAD;
                    transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                }

                pos.y = startYcoordinate + heightOffset;
                break;
            // Hands the height over to jumpAnimationObject's animation for the next frames,
            // measured from the current y.
            case PlayerState.START_ANIMATED_JUMP:
                startYcoordinate = transform.position.y;
                jumpAnimationObject.SetActive(true);
                playerState = PlayerState.ANIMATED_JUMP;
                break;
            case PlayerState.ANIMATED_JUMP:
                // The height follows the animated object's y minus a fixed offset, clamped at 0.
                // The jump ends once layer 0's normalized time passes 1, that is, when the clip
                // has played through once.
                heightOffset = jumpAnimationObject.transform.position.y - 0.503f;

                Animator anim = jumpAnimationObject.GetComponent<Animator>();
                if (anim != null)
                {
                    if ((anim.GetCurrentAnimatorStateInfo(0).normalizedTime) > 1)
                    {
                        jumpAnimationObject.SetActive(false);
                        playerState = PlayerState.ON_ROAD;
                    }
                }

                if (heightOffset <= 0)
                {
                    heightOffset = 0f;
                }

                pos.y = startYcoordinate + heightOffset;
                transform.rotation = anim.transform.rotation;
                break;
        }

        transform.position = pos;
    }

    /// <summary>
    /// UpdateController starts the 2 s countdown to the statistics hand-over.
    /// </summary>
    public void SetLevelComplete()
    {
        isLevelFinished = true;
        restartCountdown = 2;
    }

    /// <summary>
    /// Two-stage hit. The first call turns the player into a watermelon, spawns the normal
    /// explosion and makes the collider invincible for 2 s. The second call sets isDead with a 4 s
    /// countdown and uses the watermelon explosion. Either way every MeshRenderer in the children
    /// is switched off.
    /// </summary>
    public void SetDead(GameObject normalExplosion, GameObject watermelonExplosion)
    {
        GameObject explosion = null;
        if (isWatermelon)
        {
            isDead = true;
            restartCountdown = 4;
            explosion = watermelonExplosion;
        }
        else
        {
            isWatermelon = true;
            explosion = normalExplosion;
            playerCollider.SetInvincible(2f);
        }

        if (explosion != null)
        {
            explosionObject =
                (GameObject)Instantiate(explosion, transform.position, Quaternion.identity);
            if (explosionObject != null)
            {
                // The spawned explosion is handed to the track system with the argument 4.
                trackControlSystem.RegisterTrackObject(explosionObject, 4);
            }
        }

        Component[] comps = GetComponentsInChildren(typeof(MeshRenderer));
        foreach (Component comp in comps)
        {
            MeshRenderer r = (MeshRenderer)comp;
            r.enabled = false;
        }

        if (watermelonObject != null && isWatermelon)
        {
            watermelonObject.SetActive(true);
        }

        // On the final death the watermelon shown after the first hit is hidden again.
        if (isDead)
        {
            if (watermelonObject != null)
            {
                watermelonObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only works on the road once controls are enabled and unlocked. It uses Time.deltaTime
    /// directly. Example: speed 0.1 and dt 0.02 move currentPosition by 0.002 toward topEdge,
    /// stopping at topEdge.
    /// </summary>
    public void TryMoveUp()
    {
        if (!controlsEnabled)
        {
            return;
        }

        if (lockMoveUp)
        {
            return;
        }

        if (playerState != PlayerState.ON_ROAD)
        {
            return;
        }

        if (currentPosition > topEdge)
        {
            currentPosition -= currentSideMoveSpeed * Time.deltaTime;
            if (currentPosition < topEdge)
            {
                currentPosition = topEdge;
            }
        }
    }

    /// <summary>
    /// Mirror of TryMoveUp toward bottomEdge, with its own lock.
    /// </summary>
    public void TryMoveDown()
    {
        if (!controlsEnabled)
        {
            return;
        }

        if (lockMoveDown)
        {
            return;
        }

        if (playerState != PlayerState.ON_ROAD)
        {
            return;
        }

        if (currentPosition < bottomEdge)
        {
            currentPosition += currentSideMoveSpeed * Time.deltaTime;
            if (currentPosition > bottomEdge)
            {
                currentPosition = bottomEdge;
            }
        }
    }

    public bool IsOnRampOrInJump()
    {
        return (playerState != PlayerState.ON_ROAD);
    }

    /// <summary>
    /// Needs an unlocked jump, a non-watermelon player and at least one battery. It does not check
    /// controlsEnabled. On the road it starts the animated jump; on a ramp it starts the big ramp
    /// jump. A battery is used only when one of these starts.
    /// </summary>
    public void TryJump()
    {
        if (lockJump)
        {
            return;
        }

        if (isWatermelon)
        {
            return;
        }

        if (numberOfBatteries > 0)
        {
            if ((playerState == PlayerState.ON_ROAD) || (playerState == PlayerState.ON_RAMP))
            {
                if (playerState == PlayerState.ON_ROAD)
                {
                    playerState = PlayerState.START_ANIMATED_JUMP;
                    playerStatistics.numberOfJumps++;
                    if (GameManager.instance == null || GameManager.instance.IsSoundEnabled())
                    {
                        soundEffectNormalJump.Play();
                    }
                }
                else if (playerState == PlayerState.ON_RAMP)
                {
                    playerState = PlayerState.START_BIG_RAMP_JUMP;
                    playerStatistics.numberOfBigRampJumps++;
                    if (GameManager.instance == null || GameManager.instance.IsSoundEnabled())
                    {
                        soundEffectBigJump.Play();
                    }
                }

                UseBattery();
            }
        }
    }

    /// <summary>
    /// Enters a ramp with a fixed start height of 1 and angle of 37.5 degrees, measured from the z
    /// of the touched object. Only happens from the road.
    /// </summary>
    public void OnRamp(GameObject collisionObject)
    {
        if (playerState == PlayerState.ON_ROAD)
        {
            playerState = PlayerState.START_ON_RAMP;
            rampStartPosition = collisionObject.transform.position.z;
            rampStartHeight = 1.0f;
            rampAngle = 37.5f;
        }
    }

    /// <summary>
    /// Needs no battery. It also works in START_ON_RAMP, before the first ramp frame has run.
    /// </summary>
    public void TryExecuteSmallRampJump()
    {
        if (playerState == PlayerState.ON_RAMP || playerState == PlayerState.START_ON_RAMP)
        {
            playerState = PlayerState.START_SMALL_RAMP_JUMP;
            playerStatistics.numberOfRampJumps++;
            if (GameManager.instance == null || GameManager.instance.IsSoundEnabled())
            {
                soundEffectRampDriveOver.Play();
            }
        }
    }

    /// <summary>
    /// An end segment while on the ramp drops the player into FALLING from the current height. A
    /// start segment from the road, or a middle segment while already on the ramp, takes that
    /// segment's angle and local y as the new base and goes back through START_ON_RAMP to reset the
    /// pitch. Other cases, such as segments hit mid-jump, are ignored.
    /// </summary>
    public void TriggerRampEvent(DriveableRamp ramp)
    {
        float angle = ramp.GetRampAngle();
        bool start = ramp.IsStartOfRamp();
        bool end = ramp.IsEndOfRamp();

        if (end && playerState == PlayerState.ON_RAMP)
        {
            activeRamp = null;
            playerState = PlayerState.FALLING;
        }
        else if (!end)
        {
            if ((start && playerState == PlayerState.ON_ROAD) ||
                (!start && playerState == PlayerState.ON_RAMP))
            {
                rampAngle = angle;
                activeRamp = ramp;
                rampStartHeight = ramp.transform.localPosition.y;
                playerState = PlayerState.START_ON_RAMP;
            }
        }
    }

    /// <summary>
    /// The count stops at 4, the number of icons, but the pick-up is counted in the statistics even
    /// when full.
    /// </summary>
    public void BatteryPickedUp()
    {
        playerStatistics.numberOfBatteriesPicked++;

        if (numberOfBatteries < 4)
        {
            numberOfBatteries++;
        }

        UpdateBatteryPanel();
    }

    /// <summary>
    /// Only called from TryJump after checking numberOfBatteries &gt; 0, so the count stays at or
    /// above 0.
    /// </summary>
    private void UseBattery()
    {
        numberOfBatteries--;
        UpdateBatteryPanel();
    }

    /// <summary>
    /// Pick-ups while active add up. Example: 3 s left plus shieldDuration 10 gives 13 s.
    /// </summary>
    public void ShieldPickedUp()
    {
        if (isShieldActive)
        {
            shieldTimer += shieldDuration;
        }
        else
        {
            isShieldActive = true;
            shieldTimer = shieldDuration;
        }

        playerStatistics.numberOfShieldsPickedUp++;
    }

    public bool IsShieldActive()
    {
        return isShieldActive;
    }

    /// <summary>
    /// Drops the speed to slowDrivingSpeed and accelerates again. During a boost, Update overwrites
    /// the speed and only the restored state changes.
    /// </summary>
    public void RemoveShield()
    {
        SetDrivingState(DrivingState.ACCELERATING);
        currentSpeed = slowDrivingSpeed;
        isShieldActive = false;

        playerStatistics.numberOfShieldsUsed++;
    }

    public float GetRemainingShieldTime()
    {
        return shieldTimer;
    }

    /// <summary>
    /// A second pick-up only extends the timer, so the state and speed saved by the first one
    /// survive.
    /// </summary>
    public void BoostPickedUp()
    {
        if (isBoostActive)
        {
            boostTimer += boostDuration;
        }
        else
        {
            preBoostState = drivingState;
            preBoostSpeed = currentSpeed;
            isBoostActive = true;
            boostTimer = boostDuration;
            drivingState = DrivingState.IN_BOOST;
            if (backgroundMusic.isPlaying)
            {
                backgroundMusic.mute = true;
            }
        }

        playerStatistics.numberOfBoostsPickedUp++;
    }

    public bool IsBoostActive()
    {
        return isBoostActive;
    }

    public void ObjectKnocked(GameObject knockedObject)
    {
        playerStatistics.numberOfKnocks++;

        // Counts every knock, and counts vehicles separately when the object has
        // TrackObjectProperties with isVehicle set.
        TrackObjectProperties tob = knockedObject.GetComponent<TrackObjectProperties>();
        if (tob != null)
        {
            if (tob.isVehicle)
            {
                playerStatistics.numberOfKnockedVehicles++;
            }
        }
    }

    public void ObjectDestroyed(GameObject destroyedObject)
    {
        playerStatistics.numberOfDestroyedObjects++;

        TrackObjectProperties tob = destroyedObject.GetComponent<TrackObjectProperties>();
        if (tob != null)
        {
            // Counts only objects whose Name is exactly "Snowman", with case taken into account.
            if (tob.Name.Equals("Snowman"))
            {
                playerStatistics.numberOfDestroyedSnowman++;
            }
        }
    }


    /// <summary>
    /// Distance adds up speed × frame time. Example: 20 units/s over 0.05 s adds 1.
    /// </summary>
    private void UpdateStatistics()
    {
        travelTime += deltaTime;
        travelDistance += currentSpeed * deltaTime;
        UpdateStatisticsPanel();
    }

    private void InitBatteryPanel()
    {
        // UpdateBatteryPanel loops over this array, so its size of 4 matches the battery cap in
        // BatteryPickedUp.
        batteryIcons = new GameObject[4];
        batteryIcons[0] = batteryGuiPanel.transform.FindChild("battery_icon_01").gameObject;
        batteryIcons[1] = batteryGuiPanel.transform.FindChild("battery_icon_02").gameObject;
        batteryIcons[2] = batteryGuiPanel.transform.FindChild("battery_icon_03").gameObject;
        batteryIcons[3] = batteryGuiPanel.transform.FindChild("battery_icon_04").gameObject;
    }

    private void UpdateBatteryPanel()
    {
        for (int i = 0; i < batteryIcons.Length; i++)
        {
            // Icon i is shown when the count is above i. For example, 2 batteries show icons 0 and
            // 1.
            batteryIcons[i].SetActive(numberOfBatteries > i);
        }
    }

    /// <summary>
    /// Runs at Start with the default length and again from SetLevelLength. The bar parts are found
    /// under the statistics panel's parent.
    /// </summary>
    private void InitStatisticsPanel()
    {
        infoPanel.distanceTextUi = statisticsGuiPanel.transform.FindChild("distance_text").gameObject
            .GetComponent<UnityEngine.UI.Text>();
        infoPanel.timeTextUi = statisticsGuiPanel.transform.FindChild("time_text").gameObject
            .GetComponent<UnityEngine.UI.Text>();
        if (levelLength < 0)
        {
            // no distance bar and end flag for endless levels
            infoPanel.distanceBarActive = false;
            statisticsGuiPanel.transform.parent.FindChild("distance_Bar").gameObject.SetActive(false);
            statisticsGuiPanel.transform.parent.FindChild("end_flag_image").gameObject.SetActive(false);
        }
        else
        {
            infoPanel.distanceBarActive = true;
            infoPanel.catIconRectTransform = statisticsGuiPanel.transform.parent.FindChild("distance_Bar")
                .FindChild("cat_icon").GetComponent<RectTransform>();
            infoPanel.distanceBarFill = statisticsGuiPanel.transform.parent.FindChild("distance_Bar")
                .FindChild("distance_bar_fill").GetComponent<RectTransform>();

            Vector3[] corners = new Vector3[4];
            infoPanel.distanceBarFill.GetLocalCorners(corners);

            // Width of the fill rectangle, taken as the x distance between its second and third
            // local corners.
            infoPanel.distanceBarSize = corners[2].x - corners[1].x;
        }
    }

    private void UpdateStatisticsPanel()
    {
        // "F0" gives whole metres, and "F" gives the default two decimals for the time.
        string distText = travelDistance.ToString("F0") + "M";
        string timeText = travelTime.ToString("F");

        infoPanel.distanceTextUi.text = distText;
        infoPanel.timeTextUi.text = timeText;

        if (infoPanel.distanceBarActive)
        {
            // Example: 250 of 1000 with a bar width of 400 gives an offset of 100. The cat icon
            // moves to x = 34.2 + 100, and the fill is resized to 100 wide.
            double distProportion = travelDistance / levelLength;
            double barOffset = infoPanel.distanceBarSize * distProportion;

            Vector3 pos = infoPanel.catIconRectTransform.anchoredPosition3D;
            pos.x = 34.2f + (float)barOffset;
            infoPanel.catIconRectTransform.anchoredPosition3D = pos;

            pos.x = (float)barOffset;
            infoPanel.distanceBarFill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pos.x);
        }
    }

    /// <summary>
    /// A negative length hides the bar and the end flag for endless levels.
    /// </summary>
    public void SetLevelLength(int length)
    {
        levelLength = length;
        InitStatisticsPanel();
    }

    public TrackControlSystem GetTrackControlSystem()
    {
        return trackControlSystem;
    }

    public bool IsPlayerDead()
    {
        return isDead;
    }

    public bool IsPlayerWatermelon()
    {
        return isWatermelon;
    }

    public PlayerData.PlayerStatistics GetPlayerStatistics()
    {
        return playerStatistics;
    }

    public bool ControlsEnabled()
    {
        return controlsEnabled;
    }

    /// <summary>
    /// Each selected lock restarts at lockTime instead of adding to the time left. Locks that are
    /// not selected keep their current timers.
    /// </summary>
    public void LockControls(float lockTime, bool _lockMoveUp, bool _lockMoveDown, bool _lockJump)
    {
        if (_lockMoveUp)
        {
            lockMoveUp = true;
            lockMoveUpTimer = lockTime;
        }

        if (_lockMoveDown)
        {
            lockMoveDown = true;
            lockMoveDownTimer = lockTime;
        }

        if (_lockJump)
        {
            lockJump = true;
            lockJumpTimer = lockTime;
        }
    }

    /// <summary>
    /// Called from Update with the full frame time, before any phase change shortens deltaTime.
    /// </summary>
    private void UpdateControlLocks(float deltaTime)
    {
        if (lockMoveUp)
        {
            lockMoveUpTimer -= deltaTime;
            if (lockMoveUpTimer <= 0f)
            {
                lockMoveUp = false;
            }
        }

        if (lockMoveDown)
        {
            lockMoveDownTimer -= deltaTime;
            if (lockMoveDownTimer <= 0f)
            {
                lockMoveDown = false;
            }
        }

        if (lockJump)
        {
            lockJumpTimer -= deltaTime;
            if (lockJumpTimer <= 0f)
            {
                lockJump = false;
            }
        }
    }

    /// <summary>
    /// A new call restarts the timer with the new duration. Update hides the screen once it runs
    /// out.
    /// </summary>
    public void TriggerFlashingLights(float duration)
    {
        flahingLightsScreen.SetActive(true);
        flashingLightsActive = true;
        flashingLightsTimer = duration;
    }
}
