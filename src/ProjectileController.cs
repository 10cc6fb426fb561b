/*
 * Abstract base for launchers that report whether they are ready and fire toward a world-space
 * target point.
 */
using UnityEngine;

public abstract class ProjectileController : MonoBehaviour {
	public abstract bool canFire { get; }

	// Target point
	public abstract void Fire(Vector3 target);
}
