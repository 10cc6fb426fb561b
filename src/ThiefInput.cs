/*
 * Turns the thief player's keyboard and mouse input into ThiefController actions, on top of
 * FPSInput, and keeps the on-screen hints and action text in step. Update handles key presses:
 * locking the cursor, switching between walk and run speed, the torch, the checklist, and
 * interacting or dropping, and it hides each hint once its key is used. FixedUpdate asks the
 * controller what lies in front of the thief, picks the action text from the hit collider's tag
 * and stores whether anything is targeted in _isHighlighting. OnGUI reads that flag to draw the
 * crosshair at its larger size.
 */
using UnityEngine;

public class ThiefInput : FPSInput {
    [SerializeField]
    private Texture2D _crosshair;
    [SerializeField]
    private float _crosshairSize = 32f;
    [SerializeField]
    private float _crosshairHighlightSize = 40f;
 
    private bool _isHighlighting;

    protected override void Awake() {
        base.Awake();
    }

	// Update is called once per frame
	protected override void Update () {
        if (!Screen.lockCursor) {
            if (Input.GetMouseButtonDown(0)) {
                Screen.lockCursor = true;
            }
        }

        // Fetched every frame; the code below uses it directly, so this input must sit with a
        // ThiefController.
        ThiefController controller = GetController<ThiefController>();

        if (Input.GetKeyDown(KeyCode.LeftShift)) {
            // Only the press and release edges are handled: key down writes runSpeed into
            // maxForwardSpeed, and key up writes walkSpeed back.
            controller.movement.movement.maxForwardSpeed = controller.runSpeed;
        } else if (Input.GetKeyUp(KeyCode.LeftShift)) {
            controller.movement.movement.maxForwardSpeed = controller.walkSpeed;
        }

        // Runs after the speed change and before the hint and action keys below are read.
        base.Update();

        // handle hint hides

        if (Input.GetKeyDown(KeyCode.W) ||
            Input.GetKeyDown(KeyCode.A) ||
            Input.GetKeyDown(KeyCode.S) ||
            Input.GetKeyDown(KeyCode.D)) {

            // The first press of W, A, S or D hides the move hint; no other key hides it here.
            if (ThiefGUI.Instance.showingMoveHint) {
                ThiefGUI.Instance.HideMoveHint();
            }

        }

        if (Input.GetKeyDown(KeyCode.E)) {
            
            // toggle torch
            controller.DoToggleTorch();

            if (ThiefGUI.Instance.showingTorchHint) {
                ThiefGUI.Instance.HideTorchHint();
            }
        }

        // Open checklist
        if (Input.GetKeyDown(KeyCode.Q)) {

            // The checklist shows only while Q is held: key down shows it and key up hides it.
            controller.ShowChecklist();

            if (ThiefGUI.Instance.showingChecklistHint) {
                ThiefGUI.Instance.HideChecklistHint();
            }
        }else
        if (Input.GetKeyUp(KeyCode.Q)) {
            controller.HideChecklist();
        } else if (Input.GetKeyDown(KeyCode.Space) || Input.GetButtonDown("Fire1")) {
            
            // Space and Fire1 belong to the same else-if chain as the Q checks, so an interact
            // press in the same frame as a Q press or release is not handled. Holding an object
            // always drops it first; interaction is only tried with empty hands.
            if (controller.isHolding) {
                controller.DoDrop();
            } else if (controller.canInteract) {
                controller.DoInteract();
            }

        } else if (Input.GetKeyUp(KeyCode.Space) || Input.GetButtonUp("Fire1")) {

            // hide hints
            if (ThiefGUI.Instance.showingInteractHint) {
                // The interact hint hides on release of the button, not on the press that used it.
                ThiefGUI.Instance.HideInteractHint();
            }
        }
	}

    protected override void FixedUpdate() {
        base.FixedUpdate();

        ThiefController controller = GetController<ThiefController>();

        // Everything below needs ThiefGUI.Instance; without it neither the action text nor
        // _isHighlighting changes, so the crosshair keeps its last size.
        if(ThiefGUI.Instance) {
            if (!controller.isHolding) {
                RaycastHit hit;
                // The assignment records whether TestInteract found a target. Each path inside
                // this branch returns early, so _isHighlighting stays true. A hit whose tag
                // matches none of the cases keeps the previous action text, since nothing clears
                // it.
                if (_isHighlighting = controller.TestInteract(out hit)) {
                    
                    // show interact hint...the hint is only shown once
                    if (ThiefGUI.WillShowHints && ThiefGUI.InteractHints == 0) {
                        ThiefGUI.Instance.ShowInteractHint();
                    }

                    // The front door reads "Escape!" when DoInteract lets the thief out: once the
                    // checklist is empty or while the owner is inside.
                    if (hit.collider.CompareTag(Tags.FrontDoor)) {
                        // Worked cases: with items left and the owner home but outside, the text
                        // is 'Owner is Outside!'; with items left and the owner away, 'Keep
                        // Searching!'; with no items left, always 'Escape!'.
                        if(controller.checklist.itemsRemaining == 0 || House.Instance.isOwnerHome) {
                            if (controller.checklist.itemsRemaining == 0 || House.Instance.isOwnerInside) {
                                ThiefGUI.Instance.SetActionText("Escape!");
                            } else {
                                ThiefGUI.Instance.SetActionText("Owner is Outside!");
                            }
                        } else {
                            ThiefGUI.Instance.SetActionText("Keep Searching!");
                        }
                    } else if (hit.collider.CompareTag(Tags.Door) ||
                        hit.collider.CompareTag(Tags.OfficeDoor) || 
                        hit.collider.CompareTag(Tags.CabinetDoor)) {

                        // Door tags sit on a child collider, so the Door component is looked up on
                        // the collider's parent, which must exist; a parent without a Door reads
                        // 'Locked'.
                        Door door = hit.collider.transform.parent.GetComponent<Door>();
                        if (!door) {
                            ThiefGUI.Instance.SetActionText("Locked");
                            return;
                        }

                        if (door.isLocked) {
                            
                            // Only the office door can read 'Unlock', and only once the thief has
                            // the office key; any other locked door reads 'Locked'.
                            if (hit.collider.CompareTag(Tags.OfficeDoor) && controller.hasOfficeKey) {
                                ThiefGUI.Instance.SetActionText("Unlock");
                            } else {
                                ThiefGUI.Instance.SetActionText("Locked");
                            }

                        } else if (door.isOpen) {
                            ThiefGUI.Instance.SetActionText("Close");
                        }else {
                            ThiefGUI.Instance.SetActionText("Open");
                        }

                    } else if (hit.collider.CompareTag(Tags.Drawer)) {
                        // Drawers also keep their component on the parent. Without one the method
                        // returns, and the previous action text stays.
                        SlideDrawer drawer = hit.collider.transform.parent.GetComponent<SlideDrawer>();
                        if (!drawer) return;
                        
                        if (drawer.isOpen) {
                            ThiefGUI.Instance.SetActionText("Close");
                        } else {
                            ThiefGUI.Instance.SetActionText("Open");
                        }
                    } else if (hit.collider.CompareTag(Tags.Item) || hit.collider.CompareTag(Tags.OfficeKey)) {

                        // The lookup goes through attachedRigidbody, so item colliders must belong
                        // to a rigidbody. Money stacks and the office key always read 'Take';
                        // other stealables do only when CanTake allows, and anything else reads
                        // 'Pick Up'.
                        if (hit.collider.attachedRigidbody.GetComponent<Stealable>()) {
                            Stealable stealable = hit.collider.attachedRigidbody.GetComponent<Stealable>();
                            if (stealable) {
                                if (controller.CanTake(stealable.identity) ||
                                    stealable.identity == Stealable.Identity.MoneyStack ||
                                    stealable.identity == Stealable.Identity.OfficeKey) {

                                    string niceName = Stealable.GetNicename(stealable.identity);
                                    ThiefGUI.Instance.SetActionText(string.Format("Take '{0}'", niceName));

                                } else {
                                    ThiefGUI.Instance.SetActionText("Pick Up");
                                }
                            } else {
                                ThiefGUI.Instance.SetActionText("Pick Up");
                            }
                        } else {
                            ThiefGUI.Instance.SetActionText("Pick Up");
                        }
                    } else if (hit.collider.CompareTag(Tags.Moveable)) {
                        ThiefGUI.Instance.SetActionText("Pick Up");
                    } else if (hit.collider.CompareTag(Tags.Button)) {

                        // The label comes from the SafeButton on the collider itself: a
                        // buttonString of "7" shows Press '7'. A button without a SafeButton reads
                        // just 'Press'.
                        SafeButton btn = hit.collider.GetComponent<SafeButton>();
                        if (btn) {
                            ThiefGUI.Instance.SetActionText(string.Format("Press '{0}'", btn.buttonString));
                        } else {
                            ThiefGUI.Instance.SetActionText("Press");
                        }
           
                    } else if (hit.collider.CompareTag(Tags.LightSwitch)) {
                        // Without house power every switch reads 'No Power' whatever its state.
                        // With power, the LightSwitch must be on the collider itself, since it is
                        // used without a check.
                        if (House.Instance.hasPower) {
                            LightSwitch lightSwitch = hit.collider.GetComponent<LightSwitch>();
                               
                            if (lightSwitch.isTurnedOn) {
                                ThiefGUI.Instance.SetActionText("Turn Off");
                            } else {
                                ThiefGUI.Instance.SetActionText("Turn On");
                            }
                        } else {
                            ThiefGUI.Instance.SetActionText("No Power");
                        }
                    }else if (hit.collider.CompareTag(Tags.BreakerWire)) {
                        ThiefGUI.Instance.SetActionText("Disconnect");
                    }

                    return;
                }
            }

            // Nothing targeted, or an object held: the crosshair goes back to its normal size.
            _isHighlighting = false;
            ThiefGUI.Instance.ClearActionText();
        }
        
    }

    private void OnGUI() {
        if(_crosshair) { 
        
            // Only reads _isHighlighting, which FixedUpdate sets, so the size follows the latest
            // physics step even though OnGUI can run several times per frame.
            float crosshairSize = _isHighlighting ? _crosshairHighlightSize : _crosshairSize;
            float halfSize = crosshairSize * 0.5f;
            // Centres the texture: on a 1920x1080 screen the default 32 pixel size gives a rect at
            // (944, 524), and the 40 pixel highlight size gives (940, 520).
            float cx = Screen.width * 0.5f - halfSize;
            float cy = Screen.height * 0.5f - halfSize;

            Rect rect = new Rect(cx, cy, crosshairSize, crosshairSize);
            GUI.DrawTexture(rect, _crosshair);
        }
    }
}
