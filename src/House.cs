/*
 * Runs one level of the game. It tracks whether play is active, how long it has lasted, whether
 * the house has power, and a countdown to the owner's arrival. Awake registers this object as the
 * shared instance and subscribes to the breaker box wires. Start then looks up the thief and
 * subscribes to its escape and death, so the thief must be findable by then. Update advances the
 * play clock and the countdown, spawning the owner when it reaches zero, and toggles pause on
 * Escape. Escape or death pauses everything and waits for Space to reload the scene.
 */
using UnityEngine;
using System;
using System.Collections;

public class House : MonoBehaviour
{
    [SerializeField]
    private AIGraph _groundFloorGraph = null;
    [SerializeField]
    private AIGraph _floor1Graph = null;
    [SerializeField]
    private float _ownerArrivalTimer = 180f;
    [SerializeField]
    private BreakerBox _breakerBox = null;
    [SerializeField]
    private SilentAlarm _silentAlarm = null;
    [SerializeField]
    private HomeOwnerSpawner _ownerSpawner = null;
    [SerializeField]
    private bool _playOnStart = false;

    /// <summary>
    /// Stays false until DoPlay or DoUnpause runs; while false, Update advances neither the play
    /// time nor the countdown.
    /// </summary>
    private bool _isPlaying = false;
    private float _playLength = 0f;
    private bool _hasPower = true;
    /// <summary>
    /// Set by either spawn method and never cleared here; once true the countdown stops and the red
    /// wire no longer shortens it.
    /// </summary>
    private bool _ownerArrived = false;
    /// <summary>
    /// Once true, Update returns before reading the Escape key, so an escaped level cannot be
    /// unpaused.
    /// </summary>
    private bool _escaped = false;
    private float _ownerArrivalCountdown = 0f;
    private ThiefController _thief = null;
    /// <summary>
    /// Holds whichever House ran Awake last; Instance returns it.
    /// </summary>
    private static House g_instance = null;

    public static House Instance { get { return g_instance; } }
    public AIGraph groundFloorGraph { get { return _groundFloorGraph; } }
    public AIGraph floor1Graph { get { return _floor1Graph; } }
    public float playLength { get { return _playLength; } }
    public bool hasPower { get { return _hasPower; } }
    public float ownerArrivalCount { get { return _ownerArrivalCountdown; } }
    public ThiefController thief { get { return _thief; } }

    #region MonoBehaviour Functions
    private void Awake()
    {
        // Set in Awake so that other objects' Start methods can already read House.Instance.
        g_instance = this;
        // The countdown starts full here even if DoPlay is never called.
        _ownerArrivalCountdown = _ownerArrivalTimer;

        // The breaker box is optional; without it no wire handlers are attached.
        if (_breakerBox) {
            _breakerBox.OnDisconnectRed += BreakerBox_OnDisconnectRed;
            _breakerBox.OnDisconnectGreen += BreakerBox_OnDisconnectGreen;
            _breakerBox.OnDisconnectBlue += BreakerBox_OnDisconnectBlue;
        }
    }

    private void Start()
    {
        // Runs in Start, after every Awake, and the result is dereferenced at once, so GetThief
        // must return a thief here.
        _thief = ThiefController.GetThief();
        _thief.OnEscape += Thief_OnEscape;
        _thief.OnDeath += Thief_OnDeath;

        if (_playOnStart) {
            DoPlay();
        }
    }
    #endregion

    #region Thief Handlers
    /// <summary>
    /// Pauses and cancels any pending owner spawn first, then shows the escape screen with the time
    /// taken.
    /// </summary>
    private void Thief_OnEscape(ThiefController thief)
    {
        DoEscape();
        ThiefGUI.Instance.ShowEscape(_playLength, thief);
        StartCoroutine(HandleRetry());
    }

    private void Thief_OnDeath(ThiefController thief)
    {
        DoFail();
        ThiefGUI.Instance.ShowFailed("The owner caught you!");
        StartCoroutine(HandleRetry());
    }

    private IEnumerator HandleRetry()
    {
        // Waits a frame first, so the press that ended the level does not also retry it.
        do {
            yield return null;
        } while (!Input.GetKeyDown(KeyCode.Space));

        // Space plays the level again, as the retry text says.
        Application.LoadLevel(Application.loadedLevel);
    }
    #endregion

    #region Breaker Box Handlers
    /// <summary>
    /// The red wire sets off the silent alarm unless the blue wire has already disabled it, so
    /// cutting blue before red avoids both the alarm and the penalty below.
    /// </summary>
    private void BreakerBox_OnDisconnectRed(object sender, EventArgs e)
    {
        if (_silentAlarm && !_silentAlarm.isDisabled) {
            _silentAlarm.DoActivate();

            // Halves whatever time is left, for example 120 s remaining becomes 60 s; after
            // arrival the countdown is no longer used, so it is left alone.
            if (!isOwnerHome) {
                _ownerArrivalCountdown *= 0.5f;
            }
        }
    }

    /// <summary>
    /// Cuts power to every LightSwitch under this object in the hierarchy; those lights go dark and
    /// their rooms can no longer be relit.
    /// </summary>
    private void BreakerBox_OnDisconnectGreen(object sender, EventArgs e)
    {
        LightSwitch[] switches = GetComponentsInChildren<LightSwitch>();
        foreach(LightSwitch lswitch in switches) {
            lswitch.DoNoPower();
        }

        _hasPower = false;
    }

    private void BreakerBox_OnDisconnectBlue(object sender, EventArgs e)
    {
        if (_silentAlarm) {
            _silentAlarm.DoDisable();
        }
    }
    #endregion

    #region Level Handling
    /// <summary>
    /// Resets the play time and countdown but not _ownerArrived or _escaped.
    /// </summary>
    public void DoPlay()
    {
        _isPlaying = true;
        _playLength = 0f;
        _ownerArrivalCountdown = _ownerArrivalTimer;
    }

    public void DoFail()
    {
        DoPause();
    }

    /// <summary>
    /// DoPause runs first; _escaped then locks out the Escape-key toggle for the rest of the level.
    /// </summary>
    public void DoEscape()
    {
        DoPause();

        _ownerSpawner.CancelSpawn();
        _escaped = true;
    }

    public void DoPause()
    {
        // Looks the thief up again rather than using _thief.
        ThiefController thief = ThiefController.GetThief();
        thief.GetComponent<ThiefInput>().enabled = false;
        thief.movement.StopMovement();
        thief.turner.inputTurn = 0.0f;
        
        // Sleeping the held object's body keeps it from falling while paused; DoUnpause wakes it
        // again.
        if (thief.isHolding) {
            thief.holdingObject.rigidbody.Sleep();
        }
        
        _ownerSpawner.Pause();
        
        // Owners are found by tag and clocks by type; only the enabled flag changes, so their
        // state survives the pause.
        SetEnableState<HomeOwner>("HomeOwner", false);
        SetEnableState<Clock>(false);

        _isPlaying = false;
    }
    
    /// <summary>
    /// Switches every object of type T that FindObjectsOfType returns.
    /// </summary>
    private void SetEnableState<T>(bool state) where T : MonoBehaviour
    {
        T[] actors = (T[])FindObjectsOfType(typeof(T));
        
        foreach(T actor in actors) {
            actor.enabled = state;
        }        
    }    

    /// <summary>
    /// Only objects carrying the tag are visited; any that lack a T component are skipped.
    /// </summary>
    private void SetEnableState<T>(string tag, bool state) where T : MonoBehaviour
    {
        GameObject[] actors = GameObject.FindGameObjectsWithTag(tag);

        foreach(GameObject actor in actors) {
            T behaviour = actor.GetComponent<T>();

            if (behaviour) {
                behaviour.enabled = state;                
            }
        }        
    }

    public void DoUnpause()
    {
        ThiefController thief = ThiefController.GetThief();
        thief.GetComponent<ThiefInput>().enabled = true;
        
        if (thief.isHolding) {
            thief.holdingObject.rigidbody.WakeUp();
        }
        
        SetEnableState<HomeOwner>("HomeOwner", true);
        SetEnableState<Clock>(true);
        
        _ownerSpawner.Continue();

        _isPlaying = true;
    }
    #endregion

    #region HomeOwnerFunctions
    /// <summary>
    /// Creates the owner through CreateOwner, while DoSpawnOwner uses DoSpawn; both mark the owner
    /// as arrived.
    /// </summary>
    [ContextMenu("Instant Owner Spawn")]
    public void DoInstantSpawn()
    {
        _ownerSpawner.CreateOwner();
        _ownerArrived = true;
    }

    /// <summary>
    /// True only once the owner has arrived and the spawner also reports it spawned; isOwnerHome
    /// needs only the arrival flag.
    /// </summary>
    public bool isOwnerInside {
        get { return _ownerArrived && _ownerSpawner.isSpawned; }
    }

    [ContextMenu("Owner Arrive")]
    public void DoSpawnOwner()
    {
        _ownerSpawner.DoSpawn();
        _ownerArrived = true;
    }

    public bool isOwnerHome {
        get { return _ownerArrived; }
    }
    #endregion

    #region MonoBehaviour Functions
    private void Update()
    {
        // A subdued thief or a finished escape freezes the whole loop, including the pause key and
        // both timers.
        if (_thief.isSubdued) { return; }
        if (_escaped) { return; }
        // Escape, the key that frees the cursor, pauses and unpauses.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (_isPlaying) {
                DoPause();
                ThiefGUI.Instance.ShowPaused();
            } else {
                DoUnpause();
                ThiefGUI.Instance.HidePaused();
            }
        }
        // While paused, neither the play time nor the owner countdown moves.
        if (!_isPlaying) { return; }

        _playLength += Time.deltaTime;

        if (!_ownerArrived) {
            _ownerArrivalCountdown -= Time.deltaTime;
            // With a 180 s timer, the countdown loses one frame's time per frame. On the frame it
            // crosses zero the owner spawns once; it is clamped to 0 so ownerArrivalCount never
            // reads negative, and _ownerArrived stops any repeat.
            if (_ownerArrivalCountdown <= 0f) {
                DoSpawnOwner();
                _ownerArrivalCountdown = 0f;
            }
        }
    }
    #endregion
}
