using UnityEngine;

/// <summary>
/// Base of the projectiles a firearm spawns (Bullet, Flame): the damage the firearm hands on and
/// the layers the projectile's casts hit.
/// </summary>
public abstract class Projectile : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private int _dealDamage;

    /// <summary>
    /// Every layer but Ignore Raycast, where the projectile itself belongs so its casts miss it.
    /// </summary>
    [SerializeField]
    private LayerMask _layerMask = Physics.DefaultRaycastLayers;

    #endregion Variables

    #region Public Properties

    /// <summary>
    /// Set by the firearm when it spawns the projectile.
    /// </summary>
    public int dealDamage
    {
        get { return _dealDamage; }
        set { _dealDamage = value; }
    }

    public LayerMask layerMask
    {
        get { return _layerMask; }
    }

    #endregion Public Properties
}
