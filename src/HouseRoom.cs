/*
 * Marks one room with a trigger box: tells the owner or the thief when they enter or leave it, and
 * answers through its light switch whether the room is dark and can be lit.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class HouseRoom : MonoBehaviour
{
    [SerializeField]
    private int _id = 0;
    [SerializeField]
    private LightSwitch _lightSwitch = null;
    [SerializeField]
    private AudioClip _floorSoundClip = null;

    #region Public Accessors
    public int id { get { return _id; } }
    public LightSwitch lightSwitch { get { return _lightSwitch; } set { _lightSwitch = value; } }
    /// <summary>
    /// A room without a switch counts as lit; with one, it is dark whenever the switch is not On,
    /// which includes Off and Broken.
    /// </summary>
    public bool isDark { get { 
            if (!_lightSwitch) { return false; }
            return _lightSwitch && !_lightSwitch.isTurnedOn; 
        } 
    }
    /// <summary>
    /// False when there is no switch, when its power has been cut, or when it is broken.
    /// </summary>
    public bool canTurnOnLights { get { 
            if (!_lightSwitch) { return false; }
            return !_lightSwitch.isUnusable; 
        } 
    }
    #endregion

    #region Collider Handling
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("HomeOwner")) {
            HomeOwner owner = collider.GetComponent<HomeOwner>();
            owner.DoEnterRoom(this);
        }
        else if (collider.CompareTag("Player")) {
            ThiefController thief = collider.GetComponent<ThiefController>();
            thief.DoEnterRoom(this);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag("HomeOwner")) {
            HomeOwner owner = collider.GetComponent<HomeOwner>();
            // The owner is told to leave only if this is still its current room, so leaving an old
            // overlapping room after entering a new one does not clear the new one; the thief gets
            // every exit.
            if (owner.room == this) {
                owner.DoExitRoom(this);
            }
        }
        else if (collider.CompareTag("Player")) {
            ThiefController thief = collider.GetComponent<ThiefController>();
            thief.DoExitRoom(this);
        }
    }
    #endregion
}
