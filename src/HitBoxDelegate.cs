/*
 * Handler signature taking the origin HitBox and the other Collider.
 */
using UnityEngine;

public delegate void HitBoxHandler(HitBox origin, Collider other);
