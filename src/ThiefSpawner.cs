/*
 * Replaces the thief on each DoSpawn: the previous instance is destroyed and the prefab is
 * instantiated at this object's position and rotation.
 */
using UnityEngine;

public class ThiefSpawner : MonoBehaviour {
    [SerializeField]
    private GameObject _thiefPrefab;

    private GameObject _thiefInstance;

    public void DoSpawn() {
        if(_thiefInstance) {
            Destroy(_thiefInstance);
            _thiefInstance = null;
        }

        Transform xform = transform;
        _thiefInstance = Instantiate(_thiefPrefab, xform.position, xform.rotation) as GameObject;
    }
}
