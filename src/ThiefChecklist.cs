/*
 * Holds the list of items the thief must steal, each shown on a text mesh. Awake optionally
 * randomizes the list, then maps each identity to its first row and counts the distinct
 * identities. CanTake and DoStrikeOut check and mark rows. Striking a row places a random strike
 * prefab over its label and lowers the remaining count.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThiefChecklist : MonoBehaviour
{
    [System.Serializable]
    public class TargetItem
    {
        /// <summary>
        /// Set once when the row is struck; nothing here clears it.
        /// </summary>
        public bool strikedOut = false;
        public TextMesh textMesh = null;
        public Stealable.Identity itemIdentity = Stealable.Identity.Default;
    }

    [SerializeField]
    private bool _randomize = false;
    [SerializeField]
    private GameObject[] _strikePrefabs = null;
    [SerializeField]
    private TargetItem[] _targetItems = null;    
    [SerializeField]
    private float _strikeOffset = 0.02f;
    
    /// <summary>
    /// Maps each identity to the index of its first row; later duplicates are skipped.
    /// </summary>
    private Dictionary<Stealable.Identity, int> _identityTable = new Dictionary<Stealable.Identity, int>();
    private int _itemsRemaining = 0;

    #region Public Accessors
    public int itemsRemaining { get { return _itemsRemaining; } }
    #endregion

    #region Randomization
    public void GenerateRandomList()
    {   
        List<Stealable.Identity> list = Stealable.GetListOfStealables();
        // Fills every row except the last with a distinct random pick from the 20 item identities,
        // removing each pick from the pool; for example, 5 rows get 4 different items.
        for (var i = 0; i < _targetItems.Length-1; ++i) {
            Stealable.Identity val = list[Random.Range(0, list.Count)];

            _targetItems[i].itemIdentity = val;
            list.Remove(val);
        }
        // The last row is always the gold bar.
        _targetItems[_targetItems.Length-1].itemIdentity = Stealable.Identity.Goldbar;
    }

    private void Awake()
    {
        // Randomizing must come before building the table so that the labels and lookups use the
        // new identities.
        if (_randomize) { GenerateRandomList(); }
        GenerateTargetTable();
    }
    #endregion

    #region Internal Functions
    private void GenerateTargetTable()
    {
        _itemsRemaining = 0;
        _identityTable.Clear();
        for(int i = 0; i < _targetItems.Length; i++) {
            TargetItem item = _targetItems[i];
            // A duplicate identity is counted once, and its later row keeps its old label.
            if (_identityTable.ContainsKey(item.itemIdentity)) { continue; }

            if (item.textMesh) {
                item.textMesh.text = Stealable.GetNicename(item.itemIdentity);
            }

            _identityTable.Add(item.itemIdentity, i);
            _itemsRemaining++;
        }
    }

    [ContextMenu("Test Strikeout")]
    public void TestStrikeout()
    {
        // The integer Range excludes 12, so this picks identities 1 to 11; only those on the list
        // are struck.
        DoStrikeOut((Stealable.Identity)UnityEngine.Random.Range(1, 12));
    }
    #endregion

    #region Public Functions
    public bool CanTake(Stealable.Identity itemIdentity)
    {
        if (!_identityTable.ContainsKey(itemIdentity)) {
            return false;
        }

        // An unlisted identity returns false; a listed one returns true until its row is struck.
        return !_targetItems[_identityTable[itemIdentity]].strikedOut;
    }

    public bool DoStrikeOut(Stealable.Identity itemIdentity)
    {
        // An item already struck out is not struck or counted again.
        if (!CanTake(itemIdentity)) {
            return false;
        }

        Debug.Log("Striking out: " + itemIdentity.ToString());

        // Reached only after CanTake succeeds, so each distinct identity lowers the count once,
        // and it reaches zero exactly when all have been struck.
        _itemsRemaining--;
        HandleStrikeout(_targetItems[_identityTable[itemIdentity]]);
        return true;
    }
    #endregion

    private void HandleStrikeout(TargetItem targetItem)
    {
        if (targetItem.strikedOut) {
            return;
        }

        targetItem.strikedOut = true;
        // A row without a text mesh has no label to strike.
        if (!targetItem.textMesh) {
            return;
        }

        GameObject textMeshObject = targetItem.textMesh.gameObject;
        Transform textTransform = textMeshObject.transform;
        // Places a randomly chosen prefab at the label, parents it so it follows the label, then
        // moves it _strikeOffset along the label's local negative Z.
        GameObject strikeItem = Instantiate(
            _strikePrefabs[UnityEngine.Random.Range(0, _strikePrefabs.Length)],
            textTransform.position,
            textTransform.rotation
        ) as GameObject;
        
        strikeItem.transform.parent = textTransform;
        strikeItem.transform.localPosition = new Vector3(0f, 0f, -_strikeOffset);
    }
}
