/*
 * Drives a resident NPC through six states: searching, looking around, turning on a light, taking
 * the stairs to another floor, chasing and attacking the player. Awake registers the state types
 * once for the HomeOwner type and binds this instance's own Data objects to them. The public Do*
 * methods fill the matching Data and call SetState, and each state's OnUpdate picks the next Do*
 * call, so control passes from state to state through these methods. Movement runs on one AIGraph
 * per floor, chosen by Hack_CheckFloor from the heights of the House singleton's two floor graphs.
 * Room entry, door handling in OnMovement and collider-hit pushes feed into the same state data.
 */
using UnityEngine;
using System;

[RequireComponent (typeof(AIGraphMovement), typeof(AIDetector))]
public class HomeOwner : AIController
{
    public enum Floor
    {
        GroundFloor,
        Floor1
    }
    
    /// <summary>
    /// Caches the animator and movement and subscribes to collider hits before any state runs,
    /// since every state reaches them through the controller.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _animator = GetComponentInChildren<Animator>();
        _movement = GetComponent<AIGraphMovement>();        
        _movement.HandleControllerColliderHit += Movement_HandleControllerColliderHit;
        
        // Registration is keyed by type, so only the first HomeOwner in a scene runs this block
        // and later instances reuse the registered states.
        if(!IsRegistered(typeof(HomeOwner)))
        {
            Type type = typeof(HomeOwner);

            RegisterState<LookAround>(type);
            RegisterState<Search>(type);
            RegisterState<ToggleLight>(type);
            RegisterState<FloorChange>(type);
            RegisterState<Chase>(type);
            RegisterState<Attack>(type);
        }

        // Runs for every instance, so each owner's states read and write its own serialized Data
        // objects rather than shared ones.
        StoreData<LookAround>(_lookingAround);
        StoreData<Search>(_searching);
        StoreData<ToggleLight>(_toggleLight);
        StoreData<FloorChange>(_floor);
        StoreData<Chase>(_chasing);
        StoreData<Attack>(_attacking);
    }

    void Start()
    {
        // Start runs after Awake, so movement and state data are ready before the first Search
        // state begins.
        DoSearch();
    }

    /// <summary>
    /// Pushes rigidbodies tagged Moveable or Item that the owner walks into, applying _bumpForce
    /// (default 100) against the contact normal at the contact point. Colliders without an attached
    /// rigidbody are ignored.
    /// </summary>
    void Movement_HandleControllerColliderHit(AIGraphMovement movement, ControllerColliderHit hit)
    {
        if (hit.collider.CompareTag("Moveable") || hit.collider.CompareTag("Item"))
        {
            Rigidbody rb = hit.collider.attachedRigidbody;
            if (rb)
            {
                rb.AddForceAtPosition(-hit.normal * _bumpForce, hit.point);
            }
        }
    }

    /// <summary>
    /// Compares only the height of location with the heights of the two floor graphs. It returns
    /// true with the nearer floor's graph when that floor is not the active one, and false with
    /// graph left as the current graph when the nearer floor is already active or no House exists.
    /// Example: ground graph at y=0, floor1 at y=4, location at y=3 gives distances 3 and 1, so
    /// floor1 wins; the result is false if floor1 is already active.
    /// </summary>
    bool Hack_CheckFloor(Vector3 location, out AIGraph graph)
    {
        graph = movement.graph;

        if (!House.Instance)
        {
            return false;
        }

        // X and Z are zeroed so both distances measure vertical separation only.
        Vector3 groundF = new Vector3(0.0f, House.Instance.groundFloorGraph.transform.position.y, 0.0f);
        Vector3 floor1 = new Vector3(0.0f, House.Instance.floor1Graph.transform.position.y, 0.0f);

        Vector3 loc = new Vector3(0.0f, location.y, 0.0f);

        float distToGroundFloor = Vector3.Distance(groundF, loc);
        float distToFloor1 = Vector3.Distance(floor1, loc);

        // The comparison is strict, so a location exactly halfway between the floors counts as
        // floor1.
        if (distToGroundFloor < distToFloor1)
        {
            if (movement.graph == House.Instance.groundFloorGraph)
            {
                return false;
            }

            graph = House.Instance.groundFloorGraph;
            return true;
        }
        else if (movement.graph == House.Instance.floor1Graph)
        {
            return false;
        }

        Debug.Log("Go To Floor1!");
        graph = House.Instance.floor1Graph;

        return true;
    }
    
    [Serializable]
    public class Sounds
    {
        public AudioPlayer sourcePlayer;
    }
    
    #region Room
    
    HouseRoom _room;

    /// <summary>
    /// For a dark room whose lights can be switched on, hands the switch to Search and stores the
    /// current destination so that ToggleLight can resume searching there afterwards. If the owner
    /// is already searching, it reroutes straight to the switch. Any other room, or null, clears
    /// the switch so Search stops heading for it.
    /// </summary>
    public void DoEnterRoom(HouseRoom room)
    {
        _room = room;

        if (room && room.isDark && room.canTurnOnLights)
        {
            _searching.lightSwitch = room.lightSwitch;
            _toggleLight.previousDestination = movement.destination;
            _toggleLight.gotoPreviousDestination = true;

            if(CurrentState is Search)
            {
                movement.SetDestination(room.lightSwitch.position);
            }
        }
        else
        {
            _searching.lightSwitch = null;
        }
    }

    /// <summary>
    /// Clears the room only if the exited room is the recorded one, so an exit from an earlier room
    /// that arrives after entering a new one keeps the new room.
    /// </summary>
    public void DoExitRoom(HouseRoom room)
    {
        if (_room == room)
        {
            _room = null;
        }
    }

    public HouseRoom room
    {
        get
        {
            return _room;
        }
    }

    #endregion
    
    /// <summary>
    /// Assigned in the inspector rather than in Awake; every state uses it for its vision and
    /// distance checks.
    /// </summary>
    [SerializeField] AIDetector _detector;
    
    public AIDetector detector
    {
        get
        {
            return _detector;
        }
    }

    #region Animation
    
    Animator _animator;
    public Animator attachAnimator
    {
        get
        {
            return _animator;
        }
    }

    #endregion
    
    #region Movement
    
    AIGraphMovement _movement;
    public AIGraphMovement movement
    {
        get
        {
            return _movement;
        }
    }
    
    [SerializeField] float _bumpForce = 100.0f;
    
    #endregion

    #region Floor & Stairs
    
    
    Floor _floorLevel;
    public Floor floorLevel
    {
        get
        {
            return _floorLevel;
        }
    }

    /// <summary>
    /// Set from outside this class; DoSearch(Vector3) reads it to switch graphs directly while the
    /// owner is on the stairs.
    /// </summary>
    bool _isClimbingStairs;
    public bool isClimbingStairs
    {
        get
        {
            return _isClimbingStairs;
        }
        set
        {
            _isClimbingStairs = value;
        }
    }

    public AIGraph graph
    {
        get
        {
            return _movement.graph;
        }
    }
    
    /// <summary>
    /// Time at which OnDisable ran, used by OnEnable to carry the floor-change cooldown across the
    /// disabled period.
    /// </summary>
    float _pauseTime;

    /// <summary>
    /// True once more than changeLimit seconds (default 15) have passed since FloorChange last
    /// began or ended, or since OnEnable last reset the clock.
    /// </summary>
    public bool canChangeFloors
    {
        get
        {
            return (Time.time - _floor.lastChangeTime) > _floor.changeLimit;
        }
    }

    /// <summary>
    /// Shifts lastChangeTime forward by the disabled period so the cooldown does not run down while
    /// disabled. Example: last change at t=10, disabled at t=12, enabled at t=30 gives
    /// lastChangeTime 28, keeping the 2 s already elapsed. On the first enable both times are 0, so
    /// lastChangeTime becomes the current time and floor changes wait a full changeLimit.
    /// </summary>
    void OnEnable()
    {
        float timeSincePause = _pauseTime - _floor.lastChangeTime;

        _movement.Resume();
        _floor.lastChangeTime = Time.time - timeSincePause;
        _animator.enabled = true;
    }
    /// <summary>
    /// Freezes animation and movement and records the time OnEnable needs.
    /// </summary>
    void OnDisable()
    {
        _animator.enabled = false;
        _movement.Pause();
        _pauseTime = Time.time;
    }
    
    /// <summary>
    /// Looks up the current graph's "Stairs" goal. Without one it logs and leaves the current state
    /// running; otherwise FloorChange walks to the goal and then to its entry point.
    /// </summary>
    [ContextMenu ("Change Floors")]
    public void DoChangeFloor()
    {
        Debug.Log("Do floor change!");

        _floor.graphGoal = graph.GetGoal("Stairs") as AIGraphTransition;

        if(!_floor.graphGoal)
        {
            Debug.Log("Failed to find Stairs Graph Transition!");
            return;
        }

        SetState<FloorChange>();
    }

    /// <summary>
    /// Same lookup as the overload above, but it also flags FloorChange to call DoSearch(target) on
    /// arrival instead of DoLookAround; FloorChange.OnEnd clears the flag.
    /// </summary>
    public void DoChangeFloor(Vector3 target)
    {
        _floor.graphGoal = graph.GetGoal("Stairs") as AIGraphTransition;

        if (!_floor.graphGoal)
        {
            Debug.Log("Failed to find Stairs Graph Transition!");
            return;
        }

        Debug.Log("Do floor change to find target!");

        _floor.searchForTarget = true;
        _floor.searchTarget = target;

        SetState<FloorChange>();
    }

    #endregion
    
    #region Search
    
    /// <summary>
    /// Lets Chase read attackRadius to decide when to switch to Attack.
    /// </summary>
    protected Attack.Data attack
    {
        get
        {
            return _attacking;
        }
    }
    
    [ContextMenu ("Search")]
    public void DoSearch()
    {
        AIGraph graph;

        if (Hack_CheckFloor(position, out graph))
        {
            movement.SetGraph(graph);
        }

        _searching.moveTarget = _movement.graph.GetRandomNode();

        Debug.Log("Searching!");
        SetState<Search>();
    }

    /// <summary>
    /// Four cases, checked in order: while on the stairs the owner jumps straight to the target's
    /// graph and resets the floor cooldown; if owner and target share a floor that is not the
    /// active graph, that graph is taken up; if the target is on another floor, a floor change toward
    /// it is made (and the rest is skipped); otherwise the nearest node on the current graph is used.
    /// </summary>
    public void DoSearch(Vector3 target)
    {
        AIGraph myFloor, targetFloor;

        // Each out value is the current graph when that position's height already matches the
        // active floor or no House exists, and the other floor's graph otherwise.
        bool checkMyFloor = Hack_CheckFloor(position, out myFloor);
        bool checkTargetFloor = Hack_CheckFloor(target, out targetFloor);

        if( _isClimbingStairs && movement.graph != targetFloor)
        {
            Debug.Log("Searching for target on " + targetFloor.name);
            // Restarting the floor-change clock keeps canChangeFloors false for another
            // changeLimit seconds after this direct switch.
            _floor.lastChangeTime = Time.time;
            movement.SetGraph(targetFloor);
            _searching.moveTarget = targetFloor.GetNearest(target);

        }
        else if (myFloor == targetFloor && myFloor != movement.graph)
        {
            Debug.Log("Searching Same Floor!");
            movement.SetGraph(myFloor);
            _searching.moveTarget = targetFloor.GetNearest(target);
        }
        else if (targetFloor != movement.graph)
        {
            Debug.Log("Search different floor!");
            DoChangeFloor(target);
            return;
        }
        else
        {
            Debug.Log("Searching for target");
            _searching.moveTarget = movement.graph.GetNearest(target);
        }

        // A targeted search turns off Search's random floor changes; Search.OnEnd turns them back
        // on.
        _searching.allowChangeFloors = false;
        SetState<Search>();
    }
    
    /// <summary>
    /// Reach of the eye ray in OnMovement that opens doors and closes cabinets.
    /// </summary>
    [SerializeField] float _interactDistance = 2.0f;
    /// <summary>
    /// ToggleLight.OnBegin faces the switch immediately, so lightSwitch must be set before the
    /// state change.
    /// </summary>
    public void DoLightSwitch(LightSwitch lightSwitch)
    {
        Debug.Log("Toggling light switch!");

        _toggleLight.lightSwitch = lightSwitch;
        SetState<ToggleLight>();
    }

    public void DoLookAround()
    {
        Debug.Log("Looking Around!");
        SetState<LookAround>();
    }

    /// <summary>
    /// Chase.OnBegin reads target.transform, so target must be a live object.
    /// </summary>
    public void DoChase(GameObject target)
    {
        Debug.Log ("Chasing Target!");
        _chasing.target = target;
        SetState<Chase>();
    }
    
    public void DoAttack(GameObject target)
    {
        Debug.Log("Attacking Target!");

        _attacking.target = target;
        SetState<Attack>();
    }

    #endregion

    #region AIController
    
    #region Movement

    /// <summary>
    /// Resumes movement before setting the path so a paused movement component follows the new
    /// destination.
    /// </summary>
    public override bool SetDestination(Vector3 target)
    {
        _movement.Resume();
        return _movement.SetDestination(target);
    }

    public override void Face(Vector3 target)
    {
        _movement.Face(target);
    }

    /// <summary>
    /// Clears the graph path before steering straight at the target, as used by Chase, Attack and
    /// FloorChange each frame.
    /// </summary>
    public override void MoveTowards(Vector3 target)
    {
        _movement.ClearPath();

        _movement.MoveTowards(target);
    }

    public override void StopMoving()
    {
        _movement.Stop();
    }

    /// <summary>
    /// Moves the animator speed parameter toward the movement's normalized speed by at most one
    /// unit per second; for example 0 toward 1 with a 0.02 s frame gives 0.02. While searching or
    /// chasing it also casts a ray from the eyes up to _interactDistance: a closed door is unlocked
    /// if locked and then opened, and an open cabinet door is closed.
    /// </summary>
    protected override void OnMovement()
    {
        base.OnMovement();

        if (_animator)
        {
            float speed = _animator.GetFloat(ThiefController.SpeedID);
            _animator.SetFloat(ThiefController.SpeedID, Mathf.MoveTowards(speed, _movement.normalizedSpeed, Time.deltaTime));
        }
        
        if (CurrentState is Search || CurrentState is Chase)
        {
            RaycastHit hit;
            if (Physics.Raycast(detector.eyePosition, detector.eyeForwards, out hit, _interactDistance))
            {
                if (hit.collider.CompareTag("Door") || hit.collider.CompareTag("OfficeDoor"))
                {
                    // The Door component sits on the parent of the hit collider, not on the
                    // collider itself.
                    Door door = hit.collider.transform.parent.GetComponent<Door>();
                    if (door && !door.isOpen)
                    {
                        if (door.isLocked)
                        {
                            door.DoUnlock();
                        }

                        door.DoOpen();
                    }

                }
                else if (hit.collider.CompareTag("CabinetDoor"))
                {
                    Door cabinet = hit.collider.transform.parent.GetComponent<Door>();
                    if (cabinet && cabinet.isOpen)
                    {
                        cabinet.DoClose();
                    }
                }
            }
        }
        
    }
    
    #endregion
    
    #endregion
    
    #region State Data
    
    /// <summary>
    /// Serialized so the tuning values can be set in the inspector; fields marked NonSerialized
    /// inside each Data hold runtime state only.
    /// </summary>
    [SerializeField] LookAround.Data _lookingAround = new LookAround.Data();
    [SerializeField] ToggleLight.Data _toggleLight = new ToggleLight.Data();
    [SerializeField] Search.Data _searching = new Search.Data();
    [SerializeField] FloorChange.Data _floor = new FloorChange.Data();
    [SerializeField] Chase.Data _chasing = new Chase.Data();
    [SerializeField] Attack.Data _attacking = new Attack.Data();

    /// <summary>
    /// Turns the owner to the switch, plays the interact animation, switches the light on past half
    /// of the clip and returns to searching past 80%. Seeing the player at any point interrupts it
    /// with a chase.
    /// </summary>
    public class ToggleLight : AIDataState<HomeOwner, ToggleLight.Data>
    {
        [Serializable]
        public class Data : AIData
        {
            [NonSerialized] public LightSwitch lightSwitch;
            [NonSerialized] public bool gotoPreviousDestination;
            [NonSerialized] public Vector3 previousDestination;
        }

        protected override void OnBegin(HomeOwner controller, Data data)
        {
            controller.Face(data.lightSwitch.position);
            controller.StopMoving();
        }

        protected override void OnUpdate(HomeOwner controller, Data data)
        {
            AIDetectInfo detect;
            if (Search.ShouldChase(controller, "Player", controller.detector.nearRadius, out detect))
            {

                // The interacting flag is cleared before leaving so the animator does not stay in
                // the interact pose.
                controller.attachAnimator.SetBool(PersonAvatar.IsInteracting, false);
                controller.DoChase(detect.collider.gameObject);

                return;
            }

            // Interacting waits until the owner faces the switch within a tolerance of 0.1.
            if (!controller.IsFacing(data.lightSwitch.position, 0.1f))
            {
                controller.Face(data.lightSwitch.position);
                return;
            }


            controller.attachAnimator.SetBool(PersonAvatar.IsInteracting, true);

            AnimatorStateInfo stateInfo = controller.attachAnimator.GetCurrentAnimatorStateInfo(0);
            
            // Example: at normalizedTime 0.6 the light is turned on, once, because isTurnedOn
            // guards it; at 0.85 the state ends.
            if (stateInfo.tagHash == PersonAvatar.StateID_Interact )
            {
                if (stateInfo.normalizedTime > 0.8f)
                {
                    Debug.Log("Go to previous location!");

                    controller.attachAnimator.SetBool(PersonAvatar.IsInteracting, false);

                    // DoEnterRoom sets gotoPreviousDestination, so the search resumes toward the
                    // destination held when the dark room was entered; otherwise it becomes a
                    // random search.
                    if (data.gotoPreviousDestination)
                    {
                        controller.DoSearch(data.previousDestination);
                    }
                    else
                    {
                        controller.DoSearch();
                    }
                    return;
                }
                else if (stateInfo.normalizedTime > 0.5f && !data.lightSwitch.isTurnedOn)
                {
                    data.lightSwitch.DoTurnOn();
                }
            }
        }

        /// <summary>
        /// Reset so that a later DoLightSwitch not armed by DoEnterRoom ends in a random search.
        /// </summary>
        protected override void OnEnd(HomeOwner controller, Data data)
        {
            data.gotoPreviousDestination = false;
            data.lightSwitch = null;
        }
    }

    /// <summary>
    /// Walks between graph nodes at searchSpeed, checking each update in order for a visible
    /// player, arrival at the node, torch light, a nearby unlit switch and, rarely, a random trip
    /// to the other floor.
    /// </summary>
    public class Search : AIDataState<HomeOwner, Search.Data>
    {
        [Serializable]
        public class Data : AIData
        {
            [NonSerialized] public LightSwitch lightSwitch;
            [NonSerialized] public AINode moveTarget;
            [NonSerialized] public float transitionTime;
            [NonSerialized] public float lastLookTime;

            public float searchSpeed = 3.0f;
            public float stairsDistance = 3.0f;
            public float lightSwitchDistance = 1.0f;
            public float nearDistanceInDark = 2.0f;
            public float lookTimer = 10.0f;

            [NonSerialized] public bool allowChangeFloors = true;
        }

        protected override void OnBegin(HomeOwner controller, Data data)
        {
            controller.movement.speed = data.searchSpeed;
            controller.SetDestination(data.moveTarget.position);
        }
        
        /// <summary>
        /// True when the detector sees the tag both in scope and nearby. Otherwise, for a
        /// ThiefController, the thief counts as seen if its torch is on, it is in no room, its room
        /// is lit, or it shares the owner's dark room within nearDistanceInDark. A detected
        /// collider without a ThiefController always returns true. The torch check comes first, so
        /// a lit torch is spotted even in a dark room.
        /// </summary>
        public static bool ShouldChase(HomeOwner controller, string tag, float nearDistanceInDark, out AIDetectInfo detect)
        {
            if (controller.detector.CanDetect(tag, out detect ))
            {
                if(detect.isInScope && detect.isNearBy)
                {
                    Debug.Log("Target is completely in view!");
                    return true;
                }
                

                ThiefController thief = detect.collider.GetComponent<ThiefController>();
                if (thief)
                {
                    bool spottedThief = false;
                    if (thief.isTorchOn)
                    {
                        Debug.Log("Spotted with Torch On!");
                        spottedThief = true;
                    }
                    else if (!thief.room)
                    {
                        spottedThief = true;
                    }
                    else if (!thief.room.isDark)
                    {
                        Debug.Log("Spoting in a lite room!");
                        spottedThief = true;
                    }
                    else
                    {
                        // Rooms match by reference or by id, so two room objects with the same id
                        // count as one room.
                        if (controller.room && ( (thief.room == controller.room) || (thief.room.id == controller.room.id) ) )
                        {
                            if (thief.room.isDark && controller.detector.IsNear(detect.collider, nearDistanceInDark))
                            {
                                Debug.Log("Spotted being to near in a dark room!");
                                spottedThief = true;
                            }
                            else if(thief.room.isDark)
                            {
                                Debug.Log("Failed to spot the player in the dark room");
                            }
                        }
                        else
                        {
                            Debug.Log("Didn't detect the player!");
                        }
                    }

                    if (!spottedThief)
                    {
                        // The player is hidden, so look else where!
                        return false;
                    }

                }

                return true;
            }

            return false;
        }

        protected override void OnUpdate(HomeOwner controller, Data data)
        {
            AIDetectInfo detect;
            if(ShouldChase(controller, "Player", data.nearDistanceInDark, out detect))
            {
                controller.DoChase( detect.collider.gameObject );
                return;
            }

            // On arrival the owner looks around at most once per lookTimer seconds (default 10)
            // and otherwise heads for another random node. lastLookTime starts at 0, so the first
            // arrival after 10 s of play triggers a look-around.
            if (Vector3.Distance(controller.position, data.moveTarget.position) <= controller.movement.stoppingDistance)
            {
                if ((Time.time - data.lastLookTime) > data.lookTimer)
                {
                    data.lastLookTime = Time.time;
                    controller.DoLookAround();
                    return;
                }
                else
                {
                    data.moveTarget = controller.movement.graph.GetRandomNode();
                    controller.SetDestination(data.moveTarget.position);
                }
            }

            // Seeing torch light starts a targeted search at the torch, which may change floors or
            // pick the nearest node there.
            if (controller.detector.InScope("TorchLight", out detect))
            {
                Torch torch = detect.collider.transform.parent.GetComponent<Torch>();
                if (torch)
                {
                    Debug.Log("Searching for torch light!");
                    controller.DoSearch(torch.position);
                }
            }

            if (data.lightSwitch && !data.lightSwitch.isTurnedOn )
            {
                // Both positions pass through FlattenY before measuring, so the switch is used
                // once the owner stands within lightSwitchDistance (default 1) of it.
                if(Vector3.Distance(AIHelper.FlattenY(data.lightSwitch.position), AIHelper.FlattenY(controller.position)) < data.lightSwitchDistance)
                {
                    controller.DoLightSwitch(data.lightSwitch);
                    return;
                }
            }

            if(data.allowChangeFloors && controller.canChangeFloors)
            {
                // Random.Range with ints excludes the upper bound, so 0 and 1 pass: a 2 in 1000
                // chance per update once the floor-change cooldown has expired.
                if(UnityEngine.Random.Range(0,1000) <= 1)
                {
                    controller.DoChangeFloor();
                    return;
                }
            }
        }

        /// <summary>
        /// Restores allowChangeFloors so only a Search started by DoSearch(Vector3) runs without
        /// random floor changes.
        /// </summary>
        protected override void OnEnd(HomeOwner controller, Data data)
        {
            data.moveTarget = null;
            data.lightSwitch = null;
            data.allowChangeFloors = true;
        }
    }

    /// <summary>
    /// Stands still and turns by a random 40 to 90 degrees, again and again; after length seconds
    /// (default 4) it takes the stairs if close to them and allowed, or goes back to searching.
    /// </summary>
    public class LookAround : AIDataState<HomeOwner, LookAround.Data>
    {
        [Serializable]
        public class Data : AIData
        {
            public float length = 4.0f;
            [NonSerialized] public float lookTime = 0;

            [NonSerialized] public Vector3 lookTarget;
            public float lookPause = 1.0f;

            public float stairsDistance = 3.4f;
            public float minTurnAmount = 40f;
            public float maxTurnAmount = 90f;

            public float turnSpeed = 120.0f;
        }

        protected override void OnBegin(HomeOwner controller, Data data)
        {
            Look(controller, data);          
        }

        void Look(AIController controller, Data data)
        {
            float turnAmount = UnityEngine.Random.Range(data.minTurnAmount, data.maxTurnAmount);

            // A positive angle about up turns the flattened forward to the right in Unity; the
            // result is then scaled to a point 10 units ahead so Face has a position to aim at.
            Vector3 trueTarget = Quaternion.AngleAxis(turnAmount, Vector3.up) * AIHelper.FlattenY(controller.transform.forward);

            trueTarget *= 10.0f;
            trueTarget += controller.position;

            data.lookTarget = trueTarget;            
            data.lookTime = Time.time;
            controller.Face(trueTarget);
            controller.StopMoving();
        }

        protected override void OnUpdate(HomeOwner controller, Data data)
        {
            AIDetectInfo detect;
            if (Search.ShouldChase(controller, "Player", controller.detector.nearRadius, out detect))
            {
                controller.DoChase(detect.collider.gameObject);
                return;
            }

            // Once controller.stateTimer reaches length, the owner leaves the state, taking the
            // stairs only if the goal exists, the cooldown allows it and the goal is within
            // stairsDistance.
            if (controller.stateTimer >= data.length)
            {
                AIGraphTransition goal = controller.graph.GetGoal("Stairs") as AIGraphTransition;

                if (goal && controller.canChangeFloors && Vector3.Distance(controller.position, goal.position) <= data.stairsDistance)
                {
                    controller.DoChangeFloor();
                }
                else
                {
                    controller.DoSearch();
                }

                return;
            }
            else if(controller.IsFacing(data.lookTarget, 1.0f) && (Time.time - data.lookTime) > data.lookPause)
            {
                Look(controller, data);
            }
        }

        protected override void OnEnd(HomeOwner controller, Data data)
        {
            
        }
    }

    /// <summary>
    /// Takes the stairs in two phases: it follows a path to the "Stairs" transition goal, then
    /// steers straight to the goal's entry point and switches to that transition's target graph.
    /// </summary>
    public class FloorChange : AIDataState<HomeOwner, FloorChange.Data>
    {
        [Serializable]
        public class Data : AIData
        {
            [NonSerialized] public float lastChangeTime;
            [NonSerialized] public AIGraphTransition graphGoal;
            [NonSerialized] public InternalState state;
            [NonSerialized] public bool searchForTarget;
            public float changeLimit = 15.0f;
            [NonSerialized] public Vector3 searchTarget = Vector3.zero;
        }

        public enum InternalState
        {
            MoveToGoal,
            MoveToEntry,
        }

        protected override void OnBegin(HomeOwner controller, Data data)
        {
            data.state = InternalState.MoveToGoal;
            // The time is stamped here and in OnEnd, so canChangeFloors stays false during the
            // change and for changeLimit seconds after it.
            data.lastChangeTime = Time.time;

            controller.SetDestination(data.graphGoal.position);
        }

        protected override void OnUpdate(HomeOwner controller, Data data)
        {
            AIDetectInfo detect;
            if (Search.ShouldChase(controller, "Player", controller.detector.nearRadius, out detect))
            {
                controller.DoChase(detect.collider.gameObject);
                return;
            }

            switch (data.state)
            {
                case InternalState.MoveToGoal:
                    {
                        // On reaching the goal the owner turns toward the entry point and moves
                        // into the direct-steering phase.
                        if (Vector3.Distance(controller.position, data.graphGoal.position) <= controller.movement.stoppingDistance)
                        {
                            controller.Face(data.graphGoal.entryPoint.position);
                            data.state = InternalState.MoveToEntry;
                        }
                        else
                        {
                            controller.Face(data.graphGoal.position);
                        }
                    }
                    break;
                case InternalState.MoveToEntry:
                    {
                        controller.Face(data.graphGoal.entryPoint.position);
                        controller.MoveTowards(data.graphGoal.entryPoint.position);

                        if (Vector3.Distance(controller.position, data.graphGoal.entryPoint.position) <= controller.movement.stoppingDistance)
                        {
                            // The graph switches only at the entry point, so the next state works
                            // on the other floor's nodes.
                            controller.movement.SetGraph(data.graphGoal.targetGraph);
                            
                            if (data.searchForTarget)
                            {
                                controller.DoSearch(data.searchTarget);
                            }
                            else
                            {
                                controller.DoLookAround();
                            }
                        }
                    }
                    break;
            }
        }

        protected override void OnEnd(HomeOwner controller, Data data)
        {
            data.lastChangeTime = Time.time;
            data.searchForTarget = false;
            data.graphGoal = null;
        }
    }

    /// <summary>
    /// Steers straight at the target every update, attacks once within attackRadius and, when
    /// ShouldChase fails, searches from the last known position.
    /// </summary>
    public class Chase : AIDataState<HomeOwner, Chase.Data>
    {
        [Serializable]
        public class Data : AIData
        {
            [NonSerialized] public GameObject target;
            [NonSerialized] public Transform targetTransform;
            [NonSerialized] public float giveupTime;

            public Vector3 lastKnownPosition;

            public float moveSpeed = 4.0f;
            public float lostDistance = 4.0f;
            public float giveupTimer = 5.0f;
        }

        protected override void OnBegin(HomeOwner controller, Data data)
        {
            controller.movement.speed = data.moveSpeed;
            
            data.targetTransform = data.target.transform;
            controller.Face(data.targetTransform.position);
            controller.MoveTowards(data.targetTransform.position);
        }

        protected override void OnUpdate(HomeOwner controller, Data data)
        {
            if (controller.detector.IsNear(data.targetTransform.collider, controller.attack.attackRadius))
            {
                controller.DoAttack(data.target);
            }

            else
            {
                // Recorded before the visibility check so a lost target is searched for where it
                // last stood.
                data.lastKnownPosition = data.targetTransform.position;

                AIDetectInfo detect;
                if (Search.ShouldChase(controller, "Player", controller.detector.nearRadius, out detect))
                {
                    controller.Face(data.targetTransform.position);
                    controller.MoveTowards(data.targetTransform.position);
                }
                else
                {
                    controller.DoSearch(data.lastKnownPosition);
                }
            }

        }

        protected override void OnEnd(HomeOwner controller, Data data)
        {
            
        }
    }

    /// <summary>
    /// Lunges along a direction fixed when the state begins and returns to Chase when no new strike
    /// is possible.
    /// </summary>
    public class Attack : AIDataState<HomeOwner, Attack.Data>
    {
        [Serializable]
        public class Data : AIData
        {
            public float attackRadius;

            public MeleeController melee;

            [NonSerialized] public GameObject target;
            [NonSerialized] public float attackTime;
            [NonSerialized] public Vector3 attackDir;

            public float turnSpeed = 150.0f;
            public float moveSpeed = 0.5f;

            public float delayChaseLength = 1.0f;
        }

        protected override void OnBegin(HomeOwner controller, Data data)
        {
            controller.StopMoving();

            controller.movement.turnSpeed = data.turnSpeed;
            controller.movement.speed = data.moveSpeed;

            controller.Face(data.target.transform.position);
            // attackDir is computed only here, so the lunge keeps this heading even if the target
            // moves.
            data.attackDir = (data.target.transform.position - controller.position).normalized;
        }

        protected override void OnUpdate(HomeOwner controller, Data data)
        {
            // While striking, the owner keeps stepping one unit ahead along attackDir.
            if (data.melee.isStriking)
            {
                controller.MoveTowards(data.attackDir + controller.position);
            }
            else
            {
                AnimatorStateInfo stateInfo = controller.attachAnimator.GetCurrentAnimatorStateInfo(0);
                // The attacking flag is cleared past half of the attack clip so the animator can
                // leave the attack animation.
                if (stateInfo.tagHash == PersonAvatar.StateID_Attack && stateInfo.normalizedTime >= 0.5f)
                {
                    controller.attachAnimator.SetBool(PersonAvatar.IsAttackingID, false);
                }

                controller.Face(data.attackDir + controller.position);

                if (data.melee.canAttack && controller.detector.IsNear(data.target.collider, data.attackRadius))
                {
                    controller.MoveTowards(data.attackDir + controller.position);
                    data.melee.DoAttack();

                    controller.attachAnimator.SetBool(PersonAvatar.IsAttackingID, true);

                    data.attackTime = Time.time;
                }
                else if ((Time.time - data.attackTime) >= data.delayChaseLength)
                {
                    controller.StopMoving();
                    controller.DoChase(data.target);
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the attacking flag so leaving mid-swing does not keep the animation running.
        /// </summary>
        protected override void OnEnd(HomeOwner controller, Data data)
        {
            controller.attachAnimator.SetBool(PersonAvatar.IsAttackingID, false);
            data.target = null;
        }
    }

    #endregion
}
