using UnityEngine;

/// <summary>
/// Hit points of a character or object. Each hit raises OnDamage; the hit that runs the points out
/// raises OnDeath instead, once, and later hits are ignored.
/// </summary>
[AddComponentMenu("Combat Kit/Health")]
public class Health : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private float _points = 100;

    [SerializeField]
    private bool _recieveProjectileDamage = true;

    public event HealthHandler OnDamage;
    public event HealthHandler OnDeath;

    #endregion Variables

    #region Public Properties

    /// <summary>
    /// Whether projectiles (Bullet, Flame) may damage this health; melee damage is always dealt.
    /// </summary>
    public bool recieveProjectileDamage
    {
        get { return _recieveProjectileDamage; }
    }

    #endregion Public Properties

    #region Main Methods

    public void DealDamage(float damage)
    {
        if (_points <= 0) {
            return;
        }

        _points = Mathf.Max(0, _points - damage);
        DamageInfo info = new DamageInfo(damage, _points);

        if (_points <= 0) {
            if (OnDeath != null) {
                OnDeath(this, info);
            }
        } else if (OnDamage != null) {
            OnDamage(this, info);
        }
    }

    #endregion Main Methods
}
