using UnityEngine;

/// <summary>
/// Starts and stops emission of a group of particle systems together. Without systems set in the
/// inspector it takes those on its object and children.
/// </summary>
[AddComponentMenu("Combat Kit/Effects/Particle Group")]
public class ParticleGrp : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private ParticleSystem[] _particleSystems;

    private bool _isEmitting;

    #endregion Variables

    #region Public Properties

    public bool isEmitting
    {
        get { return _isEmitting; }
    }

    #endregion Public Properties

    #region Monobehaviour Events

    private void Awake()
    {
        if (_particleSystems == null || _particleSystems.Length == 0) {
            _particleSystems = GetComponentsInChildren<ParticleSystem>();
        }
    }

    #endregion Monobehaviour Events

    #region Main Methods

    public void Emit()
    {
        foreach (ParticleSystem system in _particleSystems) {
            system.enableEmission = true;
            system.Play();
        }

        _isEmitting = true;
    }

    /// <summary>
    /// Stops new particles; those already out live on.
    /// </summary>
    public void StopEmitting()
    {
        foreach (ParticleSystem system in _particleSystems) {
            system.enableEmission = false;
        }

        _isEmitting = false;
    }

    #endregion Main Methods
}
