/*
 * Marks an object with the impact sound and particle prefab to use when a projectile hits it, and
 * exposes both read-only.
 */
using UnityEngine;

[AddComponentMenu("Combat Kit/Environment/Projectile Surface")]
public class ProjectileSurface : MonoBehaviour {
    [SerializeField] private AudioClip _impactSound;
    [SerializeField] private GameObject _impactParticles;

    public AudioClip impactSound {
        get { return _impactSound; }
    }

    public GameObject impactParticles {
        get { return _impactParticles; }
    }
}
