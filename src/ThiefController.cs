/*
 * Drives the player-controlled thief: it looks at objects, carries and drops them, steals items
 * and runs the checklist and death effects on top of the FPSController base. DoInteract and DoHold
 * both cast a ray from the camera through TestInteract and then branch on the hit collider's tag.
 * Held bodies are parented to the head and steered each physics step by HandleHold until DoDrop
 * clears the holding flag. Stolen items fly to the pocket point through HandleTakeObject before
 * being destroyed. Health damage and death events are wired in Awake and lead to the blood flash
 * or DoSubdued.
 */
using UnityEngine;
using System.Collections;
using System;

public class ThiefController : FPSController {
	//*******************************************************************
	// forward classes
	//*******************************************************************
	[System.Serializable]
	public class Interaction {
		/// <summary>
		/// Layers the camera ray can hit when looking for something to use. A hit still counts only
		/// if the object is on the Interactive layer.
		/// </summary>
		public LayerMask pickMask;
		public float pickDistance = 1.0f;
		/// <summary>
		/// Distance in front of the head where a carried object is held. It shrinks when a
		/// House-layer surface is closer than this.
		/// </summary>
		public float holdDistance = 1.0f;
		public Torch torch;

		[System.NonSerialized]
		public Rigidbody holdingBody;
		[System.NonSerialized]
		public Interactive holdingInteractive;
		[System.NonSerialized]
		public GameObject holdingObject;
		[System.NonSerialized]
		public bool holding;
	}

	[System.Serializable]
	public class Checklist {
		public GameObject checklistPrefab;
		public Transform lookAtPoint;
		public Transform pocketPoint;
		public float speed = 10.0f;
		/// <summary>
		/// The distance from the pocket point at which a taken item is destroyed.
		/// </summary>
		public float pocketDespawnDistance = 0.3f;

		[System.NonSerialized]
		public float totalStolenCost = 0.0f;
		[System.NonSerialized]
		public float totalMoneyStolen = 0.0f;

		[System.NonSerialized]
		public GameObject checklistInst;
		[System.NonSerialized]
		public bool isShowing;
	}

	[System.Serializable]
	public class Death {
		public AudioSource hitSound;
		public Renderer modelRenderer;
		public Transform headJoint;
		public ScreenFader bloodEffect;
		public float hitFadeLength = 0.5f;
		public float deathFadeLength = 2.0f;
	}
	//*******************************************************************
	// variables
	//*******************************************************************
	public static readonly int SpeedID = Animator.StringToHash("Speed");

	[SerializeField]
	private float _walkSpeed  = 2.5f;
	[SerializeField]
	private float _runSpeed = 3.5f;

	[SerializeField]
	private float _pushPower = 100.0f;

	/// <summary>
	/// The one allowed instance. Awake throws if a second thief wakes while this is set.
	/// </summary>
	private static ThiefController g_instance;

	private HouseRoom _room;
	private bool _isClimbingStairs;

	[SerializeField]
	private Interaction _interaction = new Interaction();
	[SerializeField]
	private Checklist   _checklist = new Checklist();
	[SerializeField]
	private Death _death = new Death();

	private Health      _health;
	private Animator _animator;
	private bool _hasOfficeKey;
	private bool _isSubdued;

	//*******************************************************************
	// properties and events
	//*******************************************************************
	public event ThiefHandler OnDeath;
	public event ThiefHandler OnEscape;

	public static ThiefController Instance {
		get {
			return g_instance;
		}
	}

	/// <summary>
	/// Looks the thief up by the Player tag rather than through the static instance.
	/// </summary>
	public static ThiefController GetThief() {
		return GameObject.FindWithTag("Player").GetComponent<ThiefController>();
	}

	public HouseRoom room {
		get {
			return _room;
		}
	}

	public bool isClimbingStairs {
		get {
			return _isClimbingStairs;
		}
		set {
			_isClimbingStairs = value;
		}
	}

	public bool isTorchOn {
		get {
			// False when no torch is assigned as well as when it is switched off.
			return (_interaction.torch && _interaction.torch.enabled);
		}
	}

	public void DoEnterRoom(HouseRoom room) {
		_room = room;
		if (_room) {
		}
	}

	public void DoExitRoom(HouseRoom room) {
		// Clears the room only if the thief is leaving the room it is currently in. An exit from a
		// room that a later enter already replaced leaves the newer room set.
		if (_room == room) {
			Debug.Log ("Thief Exiting Room: " + room.gameObject.name);
			_room = null;
		}
	}

	public float totalStolenCost {
		get {
			return _checklist.totalStolenCost;
		}
	}

	public float totalMoneyStolen {
		get {
			return _checklist.totalMoneyStolen;
		}
	}

	public float walkSpeed {
		get {
			return _walkSpeed;
		}
	}

	public float runSpeed {
		get {
			return _runSpeed;
		}
	}

	public ThiefChecklist checklist {
		get {
			return _checklist.checklistInst.GetComponent<ThiefChecklist>();
		}
	}

	/// <summary>
	/// Returns false when the checklist object or its ThiefChecklist component is missing.
	/// Otherwise the checklist decides.
	/// </summary>
	public bool CanTake(Stealable.Identity item) {
		if (!_checklist.checklistInst) {
			return false;
		}
		ThiefChecklist cl = _checklist.checklistInst.GetComponent<ThiefChecklist>();
		if (!cl) {
			return false;
		}
		return cl.CanTake(item);
	}
	//*******************************************************************
	// functions
	//*******************************************************************
	protected override void Awake() {
		base.Awake();

		// Throws rather than replacing the instance, so exactly one thief may exist per scene.
		if (g_instance) {
			throw new System.ArgumentException("Thief already exists!");
		}
		g_instance = this;

		// The checklist is spawned at the pocket point and parented to the thief so it moves with
		// the player. All three references are required, or Awake throws.
		if (_checklist.checklistPrefab && _checklist.lookAtPoint && _checklist.pocketPoint) {
			_checklist.checklistInst = Instantiate(_checklist.checklistPrefab,
			                                       _checklist.pocketPoint.position, _checklist.pocketPoint.rotation) as GameObject;
			_checklist.checklistInst.transform.parent = this.transform;
		} else {
			throw new MissingComponentException("Cannot create a checklist!");
		}

		_health = GetComponent<Health>();
		_health.OnDamage += Health_OnDamage;
		_health.OnDeath  += Health_OnDeath;

		// The thief's own model stays hidden until DoSubdued shows it.
		_death.modelRenderer.enabled = false;

		_animator = this.GetComponentInChildren<Animator>();
	}

	/// <summary>
	/// Runs the blood effect's FadeOut until it reports done, then FadeIn until done. Both use
	/// whatever length the caller set just before.
	/// </summary>
	IEnumerator HandleFlash() {
		_death.bloodEffect.FadeOut();
		while (!_death.bloodEffect.isFadedOut) {
			yield return new WaitForEndOfFrame();
		}

		// A death meanwhile leaves the blood faded out.
		if (_isSubdued) { yield break; }
		_death.bloodEffect.FadeIn();
		while (!_death.bloodEffect.isFadedIn) {
			yield return new WaitForEndOfFrame();
		}

		yield return null;
	}

	private void Health_OnDamage(Health health, DamageInfo damage) {
		if (_death.hitSound) {
			_death.hitSound.Play();
		}
		_death.bloodEffect.length = _death.hitFadeLength;
		StartCoroutine(HandleFlash());
	}

	private void Health_OnDeath(Health health, DamageInfo damage) {
		if (_death.hitSound) {
			_death.hitSound.Play();
		}
		// Setting the longer death length here means the FadeOut started in DoSubdued uses it.
		_death.bloodEffect.length = _death.deathFadeLength;

		if (isHolding) {
			DoDrop();
		}

		DoSubdued();
	}

	protected override void Start() {
		base.Start();

		// The checklist was created active in Awake. It stays hidden until ShowChecklist brings it
		// out.
		if (_checklist.checklistInst) {
			_checklist.checklistInst.SetActive(false);
		}
	}

	public bool canInteract {
		get {
			return ! _interaction.holdingObject;
		}
	}

	public bool isHolding {
		get {
			// Holding is judged by holdingObject, not the holding flag. After DoDrop this stays
			// true until HandleHold releases the object on its next physics step.
			return _interaction.holdingObject;
		}
	}

	public GameObject holdingObject {
		get {
			return _interaction.holdingObject;
		}
	}

	public bool TestInteract(out RaycastHit hit) {
		// NameToLayer returns a layer index, which the hit object's layer must equal.
		int interactiveLayer = LayerMask.NameToLayer("Interactive");

		Transform ct = attachedCamera.transform;
		Vector3 dir  = ct.forward;
		// Only the first hit within pickDistance is tested. A closer object on another layer in
		// the mask blocks an Interactive one behind it.
		if (Physics.Raycast(ct.position, dir, out hit, _interaction.pickDistance, _interaction.pickMask.value)) {
			if (hit.collider.gameObject.layer == interactiveLayer) {
				return true;
			}
		}

		return false;
	}

	public void DoToggleTorch() {
		if (!_interaction.torch) {
			return;
		}

		_interaction.torch.enabled = ! _interaction.torch.enabled;
	}

	public void DoDrop() {
		if (! _interaction.holdingObject) {
			return;
		}

		_interaction.holding = false;
	}

	/// <summary>
	/// The body is already parented to the head by Pickup, so positions here are in head-local
	/// space. Each physics step it smooth-damps toward a point along the local forward axis, pulled
	/// in when the camera ray meets a House-layer surface sooner.
	/// </summary>
	IEnumerator HandleHold(Transform target, Vector3 offset) {
		_interaction.holdingBody.isKinematic = false;
		int layerMask = 1 << LayerMask.NameToLayer("House");
		Transform ct  = attachedCamera.transform;

		bool faceCamera = _interaction.holdingInteractive && _interaction.holdingInteractive.faceCamera;
		if (faceCamera) {
			_interaction.holdingBody.freezeRotation = true;
		}

		var velocity = Vector3.zero;
		while (_interaction.holding) {
			yield return new WaitForFixedUpdate();

			float minDistance = _interaction.holdDistance;
			RaycastHit hit;
			if (Physics.Raycast(ct.position, ct.forward, out hit, minDistance, layerMask)) {
				// Example: with holdDistance 1.0 and a wall hit at 0.6, the object's offset point
				// is aimed 0.6 ahead instead of 1.0.
				minDistance = hit.distance;
			}

			// Subtracting the offset puts the object's chosen centre, not its pivot, on the
			// forward axis. With offset (0, 0.1, 0) and distance 0.6, the target is (0, -0.1,
			// 0.6).
			Vector3 targetPos = Vector3.forward * minDistance - offset;
			// The smooth time scales with the frame time. At 0.02 seconds per step it is 0.16
			// seconds.
			Vector3 pos = Vector3.SmoothDamp(target.localPosition, targetPos, ref velocity, 8.0f * Time.deltaTime);
			target.localPosition = pos;

			if (faceCamera) {
				target.localRotation = Quaternion.identity;
				// Objects marked to face the camera have their rotation pinned each step. The
				// second assignment is the one that takes effect.
				target.localRotation = Quaternion.AngleAxis(90, Vector3.left);
			}
		} 
		// Release happens only after the loop sees holding cleared: unparent, restore gravity and
		// rotation, then wake the body so it falls at once.
		Transform t = _interaction.holdingObject.transform;

		t.parent = null;

		_interaction.holdingBody.useGravity = true;

		if (faceCamera) {
			_interaction.holdingBody.freezeRotation = false;
		}
		_interaction.holdingBody.WakeUp();

		_interaction.holdingBody = null;
		// Clearing holdingObject is what makes isHolding false and canInteract true again.
		_interaction.holdingObject   = null;

		yield return null;
	}
 
	public void DoHold() {
		RaycastHit hit;
		if (!TestInteract(out hit)) {
			return;
		}

		// Only Item or Moveable colliders with a rigidbody can be carried. Anything else under the
		// crosshair is ignored.
		if (hit.collider.CompareTag("Item") || hit.collider.CompareTag("Moveable")) {
			if (hit.collider.attachedRigidbody) {
				Pickup(hit.collider);
			}
		}
	}

	public bool hasOfficeKey {
		get {
			return _hasOfficeKey;
		}
	}

	public bool isSubdued {
		get {
			return _isSubdued;
		}
	}

	[ContextMenu("Subdue")]
	public void DoSubdued() {
		_isSubdued = true;
		// Moving the camera onto the head joint makes the view follow the model's subdued
		// animation.
		attachedCamera.transform.parent = _death.headJoint;

		_death.modelRenderer.enabled = true;
		_death.bloodEffect.FadeOut();

		if (_animator) {
			_animator.SetBool(PersonAvatar.IsSubduedID, true);
		}

		// OnDeath fires for any call to DoSubdued, including the context menu, not only from a
		// health death.
		if (OnDeath != null) {
			OnDeath(this);
		}
	}

	void Pickup(Collider collider) {
		Rigidbody rigidBody = collider.attachedRigidbody;
		Transform bodyTransform = rigidBody.transform;

		_interaction.holding            = true;
		_interaction.holdingInteractive = rigidBody.GetComponent<Interactive>();
		_interaction.holdingBody        = rigidBody;
		_interaction.holdingObject        = bodyTransform.gameObject;

		// Gravity stays off while carried. HandleHold turns it back on at release.
		rigidBody.useGravity = false;
		rigidBody.isKinematic = false;

		Vector3 offset;
		if (_interaction.holdingInteractive) {
			if (_interaction.holdingInteractive.pickupSound) {
				_interaction.holdingInteractive.pickupSound.Play();
			}
			// An Interactive component supplies its own hold centre. Without one, the rigidbody's
			// local centre of mass is used.
			offset = _interaction.holdingInteractive.centerOffset;
		}
		else {
			offset = rigidBody.centerOfMass;
		}

		bodyTransform.parent = headTransform;

		StartCoroutine(HandleHold(bodyTransform, offset));
	}

	public void DoInteract() {
		RaycastHit hit;
		if (! TestInteract(out hit)) {
			return;
		}

		if (hit.collider.CompareTag("FrontDoor")) {
			// The front door lets the thief escape only once every checklist item is taken, or
			// while the owner is inside the house.
			if ((checklist.itemsRemaining == 0) || House.Instance.isOwnerInside) {
				if (OnEscape != null) {
					OnEscape(this);
				}
			}
		}
		else if (hit.collider.CompareTag("Door") 
		         || hit.collider.CompareTag("OfficeDoor") 
		         || hit.collider.CompareTag("CabinetDoor")) 
		{
			Door door = hit.collider.transform.parent.GetComponent<Door>();
			// Unlocked doors toggle. A locked office door is unlocked instead when the key is
			// held.
			if (door && !door.isLocked) {
				door.DoToggle();
			}
			else if (_hasOfficeKey && hit.collider.CompareTag("OfficeDoor")) {
				door.DoUnlock();
			}
		}
		else if (hit.collider.CompareTag("Drawer")) {
			SlideDrawer drawer = hit.collider.transform.parent.GetComponent<SlideDrawer>();
			if (drawer) {
				drawer.DoToggle();
			}
		}
		else if ((hit.collider.CompareTag("Item") && _checklist.checklistInst) || hit.collider.CompareTag("OfficeKey")) {
			Rigidbody rigidBody = hit.collider.attachedRigidbody;
			GameObject obj      = rigidBody.gameObject;

			Stealable stealable = obj.GetComponent<Stealable>();
			if (stealable) {
				ThiefChecklist itemList = _checklist.checklistInst.GetComponent<ThiefChecklist>();

				bool shouldTake = true;
				if (stealable.identity == Stealable.Identity.OfficeKey) {
					_hasOfficeKey = true;
				}
				else if (stealable.identity == Stealable.Identity.MoneyStack) {
					_checklist.totalMoneyStolen += stealable.monataryValue;
				}
				else if (itemList.DoStrikeOut(stealable.identity)) {
					_checklist.totalStolenCost += stealable.monataryValue;
				}
				else {
					shouldTake = false;
				}

				if (shouldTake) {
					if (stealable.pickupSound) {
						AudioPlayer.PlayAtPoint(stealable.pickupSound, stealable.pickupSound.clip);
					}

					StartCoroutine(HandleTakeObject(obj));
				}
				else {
					// This is not one of the retrieval items, treat it like
					// a normal object
					Pickup(hit.collider);
				}
			}
		}
		else if (hit.collider.CompareTag("Button")) {
			SafeButton button = hit.collider.GetComponent<SafeButton>();
			if (button) {
				button.DoPress();
			}
		}
		else if (hit.collider.CompareTag("Moveable")) {
			Pickup(hit.collider);
		}
		else if (hit.collider.CompareTag("LightSwitch")) {
			LightSwitch lightSwitch = hit.collider.GetComponent<LightSwitch>();
			if (lightSwitch) {
				lightSwitch.DoToggle();
			}
		}
		else if (hit.collider.CompareTag("BreakerWire")) {
			// Break the wire connection
			BreakerWire wire = hit.collider.GetComponent<BreakerWire>();
			wire.Disconnect();
		}
	}

	/// <summary>
	/// Stolen objects stop colliding and turn kinematic, then smooth-damp toward the pocket until
	/// within pocketDespawnDistance, and are destroyed. With speed 10 at 0.016 seconds per frame,
	/// the smooth time is 0.16 seconds.
	/// </summary>
	IEnumerator HandleTakeObject(GameObject obj) {
		Rigidbody rigidBody = obj.rigidbody;

		if (rigidBody) {
			rigidBody.detectCollisions = false;
			rigidBody.isKinematic = true;
			Vector3 velocity      = Vector3.zero;

			while (Vector3.Distance(rigidBody.position, _checklist.pocketPoint.position) > _checklist.pocketDespawnDistance) {
				rigidBody.position = Vector3.SmoothDamp(rigidBody.position, _checklist.pocketPoint.position, ref velocity, _checklist.speed * Time.deltaTime);
				yield return new WaitForEndOfFrame();
			}
		}
		else {
			Transform t = obj.transform;
			var velocity = Vector3.zero;
			while (Vector3.Distance(t.position, _checklist.pocketPoint.position) > _checklist.pocketDespawnDistance) {
				t.position = Vector3.SmoothDamp(t.position, _checklist.pocketPoint.position, ref velocity, _checklist.speed * Time.deltaTime);
				yield return new WaitForEndOfFrame();
			}
		}
		Destroy(obj);
		yield return null;
	}

	/// <summary>
	/// The counter grows by speed × deltaTime each frame until it reaches speed, so speed cancels
	/// and the move lasts about one second. At speed 10 and 0.02 seconds per frame it is 0.2 per
	/// frame, for 50 frames.
	/// </summary>
	public IEnumerator HandleChecklist(Transform target, bool showing) {
		Transform clt = _checklist.checklistInst.transform;

		Vector3    startPos = clt.position;
		Quaternion startRot = clt.rotation;
		float      current  = _checklist.speed * Time.deltaTime;

		// The loop also stops if isShowing flips, so a newer Show or Hide coroutine takes over
		// from wherever the checklist is.
		while (_checklist.isShowing == showing && current < _checklist.speed) {
			float t  = AnimUtil.RangeConvert(0.0f, _checklist.speed, 0.0f, 1.0f, current);

			clt.position = Vector3.Slerp(startPos, target.position, t);
			clt.rotation = Quaternion.Slerp(startRot, target.rotation, t);

			current += _checklist.speed * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		// The checklist is deactivated only if it is still meant to be hidden, so a Show started
		// meanwhile is not undone.
		if (!showing && !_checklist.isShowing) {
			Debug.Log("Hiding!");
			_checklist.checklistInst.SetActive(false);
		}
		yield return null;
	}

	public void ShowChecklist() {
		if (_checklist.isShowing) {
			return;
		}  
		_checklist.isShowing = true;
		// A hidden checklist is reset to the pocket before it slides out, so it never appears from
		// where it was last left.
		if (!_checklist.checklistInst.activeSelf) {
			_checklist.checklistInst.transform.position = _checklist.pocketPoint.position;
			_checklist.checklistInst.SetActive(true);
		}

		StartCoroutine(HandleChecklist(_checklist.lookAtPoint, true));
	}

	public void HideChecklist() {
		if (! _checklist.isShowing) {
			return;
		}

		_checklist.isShowing = false;    
		StartCoroutine(HandleChecklist(_checklist.pocketPoint, false));
	}

	protected override void Update() {
		base.Update();

		if (_animator) {
			_animator.SetFloat(SpeedID, movement.normalizedSpeed);
		}

		// A second way to hide the checklist: once it has settled within 0.01 of the pocket while
		// hidden, it is deactivated.
		if (_checklist.checklistInst && ! _checklist.isShowing && _checklist.checklistInst.activeSelf) {
			if (Vector3.Distance(_checklist.checklistInst.transform.position, _checklist.pocketPoint.position) < 0.01f) {
				_checklist.checklistInst.SetActive(false);
			}
		}
	}

	protected override void OnControllerColliderHit(ControllerColliderHit hit) {
		base.OnControllerColliderHit(hit);

		Rigidbody rigidBody = hit.collider.attachedRigidbody;
		// Kinematic bodies and the body being carried are never pushed.
		if (!rigidBody || rigidBody.isKinematic || rigidBody == _interaction.holdingBody) {
			return;
		}

		// Contacts while moving downward, such as standing on a body, apply no push.
		if (hit.moveDirection.y < 0.0f) {
			return;
		}

		if (!rigidBody.useGravity) {
			// Bodies left weightless, such as ones carried earlier, get gravity back when bumped.
			rigidBody.useGravity = true;
		}

		// The push is horizontal only, scaled by pushPower and applied at the contact point. A
		// move direction of (1, 0.5, 0) gives a force of (100, 0, 0) at the default power.
		Vector3 dir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);
		rigidBody.AddForceAtPosition(dir * _pushPower, hit.point, ForceMode.Force);
	}
}
