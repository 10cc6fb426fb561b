/*
 * Base for melee attacks. Subclasses decide when a strike may start (canStrike) and how targets
 * are found (DoStrike), then report each hit through DoHit or DealStrike. Those methods pack the
 * point, normal, damage, this strike and the collider into a StrikeInfo and raise OnStrike. If
 * nothing is subscribed, the hit goes nowhere.
 */
using UnityEngine;

public abstract class MeleeStrike : MonoBehaviour
{
    private MeleeController _controller;

    [SerializeField]
    private float _damage = 10;
    public event StrikeHandler OnStrike;

    protected MeleeController controller
    {
        get { return _controller; }
    }

    public void SetController(MeleeController controller)
    {
        _controller = controller;
    }

    public float damage
    {
        get { return _damage; }
        set { _damage = value; }
    }

    public virtual bool isStriking
    {
        get { return !canStrike; }
    }

    public abstract bool canStrike
    {
        get;
    }

    [ContextMenu("Strike")]
    public abstract void DoStrike();

    protected void DoHit(RaycastHit hitInfo)
    {
        DoHit(hitInfo, 1.0f);
    }

    /// <summary>
    /// Example: damage 10 with a multiplier of 1.5 reports 15.
    /// </summary>
    protected void DoHit(RaycastHit hitInfo, float damageMultiplier)
    {
        StrikeInfo info = new StrikeInfo(hitInfo.point, hitInfo.normal, damage * damageMultiplier, this, hitInfo.collider);
        DealStrike(info);
    }

    protected void DealStrike(Vector3 point, Vector3 normal, Collider collider)
    {
        StrikeInfo info = new StrikeInfo(point, normal, damage, this, collider);
        DealStrike(info);
    }

    protected void DealStrike(StrikeInfo info)
    {
        if (OnStrike != null)
        {
            OnStrike(this, info);
        }
    }
}
