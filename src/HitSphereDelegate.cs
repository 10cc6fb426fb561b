/*
 * Handler signature taking the origin HitSphere and the other Collider.
 */
using UnityEngine;

public delegate void HitSphereHandler(HitSphere origin, Collider other);
