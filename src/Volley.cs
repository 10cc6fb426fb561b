using UnityEngine;

/// <summary>
/// A group of projectiles launched together: Fire aims each projectile it holds at the target and
/// lets it go on its own, then the empty volley object is removed.
/// </summary>
[AddComponentMenu("DalviTra/Weapons/Volley")]
public class Volley : MonoBehaviour
{
    #region Main Methods

    public void Fire(Vector3 origin, Vector3 target)
    {
        transform.position = origin;

        foreach (Projectile projectile in GetComponentsInChildren<Projectile>()) {
            Transform projectileTransform = projectile.transform;
            projectileTransform.rotation = Quaternion.LookRotation(target - projectileTransform.position);
            projectileTransform.parent = null;
        }

        // A volley whose own object is the projectile keeps flying; otherwise the empty carrier goes.
        if (!GetComponent<Projectile>()) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Fires at the point distance ahead along origin's forward.
    /// </summary>
    public void Fire(float distance, Transform origin)
    {
        Fire(origin.position, origin.position + origin.forward * distance);
    }

    #endregion Main Methods
}
