/*
 * Counts the colliders inside a 10-unit trigger sphere on a child object. Create builds and
 * attaches that child, and the trigger callbacks add one on each entry and subtract one on each
 * exit.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class AIDetectorCache : MonoBehaviour {
	private int _detectedCount;


	public static AIDetectorCache Create(GameObject target, string layerName) {
		GameObject detectorCacheObject = new GameObject(target.name + "_detectorCache");
		Transform detectorCacheTransform = detectorCacheObject.transform;

		detectorCacheObject.layer = LayerMask.NameToLayer(layerName);
		// The child sits at the target's origin with no local rotation, so the sphere moves with
		// the target.
		detectorCacheTransform.parent = target.transform;
		detectorCacheTransform.localPosition = Vector3.zero;
		detectorCacheTransform.localRotation = Quaternion.identity;

		AIDetectorCache detectorCache = detectorCacheObject.AddComponent<AIDetectorCache>();
		// The collider is present because RequireComponent adds a SphereCollider when this
		// component is added.
		SphereCollider collider = detectorCache.collider as SphereCollider;
		collider.isTrigger = true;
		collider.radius = 10f;

		return detectorCache;
	}

	public int detectedCount {
		get {
			return _detectedCount;
		}
	}


	private void OnTriggerEnter(Collider other) {
		Debug.Log("Collided with: " + other.name);
		_detectedCount++;
	}

	private void OnTriggerExit(Collider other) {
		_detectedCount--;
	}
}
