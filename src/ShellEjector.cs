/*
 * Spawns a shell at the ejection point, pushes it forward with a random spin about z if it has a
 * rigidbody, and destroys it after _despawnTimer seconds; without a prefab or an ejection point
 * nothing happens.
 */
using UnityEngine;

[AddComponentMenu("Combat Kit/Effects/Shell Ejector")]
public class ShellEjector : MonoBehaviour {
    [SerializeField] private float _ejectSpeed = 10.0f;
    [SerializeField] private float _despawnTimer = 6.0f;

    [SerializeField] private GameObject _shellPrefab;
    [SerializeField] private Transform _ejectionPoint;
    
    [ContextMenu("Eject")]
    public void DoEject()
    {
        if (!_shellPrefab || !_ejectionPoint)
            return;

        GameObject shellObj = Instantiate(_shellPrefab, _ejectionPoint.position, _ejectionPoint.rotation) as GameObject;
        
        Rigidbody shellRigidbody = shellObj.rigidbody;
        if (shellRigidbody)
        {
            shellRigidbody.AddForce(_ejectionPoint.forward * _ejectSpeed);
            // The torque is chosen afresh for each shell, between -180 and 180.
            shellRigidbody.AddTorque(0, 0, Random.Range(-180f, 180f));
        }

        Destroy(shellObj, _despawnTimer);
    }
}
