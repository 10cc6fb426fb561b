/*
 * Creates a HomeOwner from a prefab at this transform and assigns it the room graph, either at
 * once or after an arrival audio sequence finishes. DoSpawn picks the path; HandleSpawn waits
 * while the sequence plays or is paused, Pause and Continue control the sequence, and CancelSpawn
 * makes the wait end without creating the owner.
 */
using UnityEngine;
using System.Collections;

public class HomeOwnerSpawner : MonoBehaviour
{
    [SerializeField] AIGraph _roomGraph;

    [SerializeField] GameObject _ownerPrefab;

    [SerializeField] AudioSequencer _arrivalSequence;

    bool _isSpawned;
    public bool isSpawned
    {
        get
        {
            return _isSpawned;
        }
    }

    #region Spawning
    

    [ContextMenu ("Spawn")]
    public void DoSpawn()
    {
        if (_arrivalSequence)
        {
            StartCoroutine(HandleSpawn());
        }
        else
        {
            CreateOwner();
        }
    }
    
    /// <summary>
    /// Awake on the new owner has run by the time Instantiate returns, so movement exists here;
    /// Start has not, so the owner's first search uses _roomGraph.
    /// </summary>
    public void CreateOwner()
    {
        Transform t = transform;
        GameObject o = Instantiate(_ownerPrefab, t.position, t.rotation) as GameObject;
        HomeOwner ownerController = o.GetComponent<HomeOwner>();
        ownerController.movement.SetGraph(_roomGraph);

        _isSpawned = true;
    }
    
    bool _cancelSpawn;
    bool _isSpawning;
    public bool isSpawning
    {
        get
        {
            return _isSpawning;
        }
    }

    public void Pause()
    {
        if (_arrivalSequence.isPlaying)
        {
            _arrivalSequence.Pause();
        }
    }

    public void Continue()
    {
        if (_arrivalSequence.isPaused)
        {
            _arrivalSequence.Play();
        }
    }

    public void CancelSpawn()
    {
        _cancelSpawn = true;
        _arrivalSequence.enabled = false;
    }

    /// <summary>
    /// isSpawning stays true for the whole wait, including any pause.
    /// </summary>
    IEnumerator HandleSpawn()
    {
        _isSpawning = true;
        _arrivalSequence.Play();

        // A paused sequence keeps the coroutine waiting, so Continue can still lead to the spawn.
        while (_arrivalSequence.isPlaying || _arrivalSequence.isPaused)
        {
            if (_cancelSpawn)
            {
                _arrivalSequence.enabled = false;
                yield return null;
            }

            yield return new WaitForEndOfFrame();
        }

        if(!_cancelSpawn)
        {
            CreateOwner();
        }

        _isSpawning = false;
        yield return null;
    }

    void OnDrawGizmos()
    {
        Color color = Gizmos.color;
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, 0.5f);
        Gizmos.color = color;
    }

    #endregion
}
