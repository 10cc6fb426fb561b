using UnityEngine;

/// <summary>
/// A spot that reports the damage it takes. Damage arrives in fractions (a Flame deals its rate
/// times the step), so it is summed and reported in whole points through OnHit.
/// </summary>
[AddComponentMenu("Combat Kit/Weak Point")]
public class WeakPoint : MonoBehaviour
{
    #region Variables

    public event WeakPointDelegate OnHit;

    private float _damageTaken;

    #endregion Variables

    #region Main Methods

    public void Hit(float damage)
    {
        _damageTaken += damage;
        int points = Mathf.FloorToInt(_damageTaken);

        if (points <= 0) {
            return;
        }

        _damageTaken -= points;

        if (OnHit != null) {
            OnHit(this, points);
        }
    }

    #endregion Main Methods
}
