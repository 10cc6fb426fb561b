/*
 * A stealable item identified by an enum and given a value. Start may move it to one of its
 * alternate locations. Static helpers list the pickable item identities, build display names from
 * enum names, and give a steal count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Stealable : Interactive
{
    /// <summary>
    /// The items run from 0 to 20, and the icons start at 100, leaving a gap between the two
    /// groups.
    /// </summary>
    public enum Identity
    {
        #region Ascending
        // Items
        Default,
        Vase,
        JewellaryBox,
        TV,
        Tablet,
        Statue,
        StampAlbum,
        Radio,
        RareWine,
        Painting,
        Guitar,
        ComputerCase,
        Toaster,
        Kettle,
        GameConsole,
        Microwave,
        DVDPlayer,
        MobilePhone,
        PortraitOfALady,
        Laptop,
        DigitalCamera,

        // Icons
        MoneyStack = 100,
        Coins,
        OfficeKey,
        Goldbar
        #endregion                
    }

    [SerializeField]
    private Identity _identity = Identity.Default;
    [SerializeField]
    private float _monataryValue = 100f;
    [SerializeField]
    private bool _useAlternateLocation = false;
    [SerializeField]
    private Transform[] _alternateLocations = null;

    /// <summary>
    /// Recorded in Start before any relocation.
    /// </summary>
    private Vector3 _originLocation;

    public static List<Identity> GetListOfStealables()
    {
        List<Identity> identities = new List<Identity>();

        // Runs from Vase to DigitalCamera, so items added after it are never picked unless this
        // bound changes.
        for(int i = (int)Identity.Vase; i <= (int)Identity.DigitalCamera; i++) {
            identities.Add((Identity)i);
        }

        return identities;
    }

    #region Public Accessors
    public Identity identity { get { return _identity; } }
    public float monataryValue { get { return _monataryValue; } }
    public bool useAlternateLocation { get { return _useAlternateLocation; } }
    public Transform[] alternateLocations { get { return _alternateLocations; } }
    #endregion

    #region MonoBehaviour Functions
    private void Start()
    {
        // _transform is set by the base Awake, which runs before Start.
        _originLocation = _transform.position;
        
        if (_useAlternateLocation && _alternateLocations != null && _alternateLocations.Length > 0) {
            // The upper bound is exclusive and one past the last index, so with 3 locations the
            // roll is 0 to 3, and 3 leaves the item where it was placed, making the four outcomes
            // equally likely.
            int randIndex = UnityEngine.Random.Range(0, _alternateLocations.Length + 1);
            
            if (randIndex != _alternateLocations.Length) {
                _transform.position = _alternateLocations[randIndex].position;
                _transform.rotation = _alternateLocations[randIndex].rotation;
            }
        }
    }
    #endregion

    /// <summary>
    /// Counts the capitals, returns a name with only one unchanged, and otherwise inserts a space
    /// before each capital after the first.
    /// </summary>
    public static string GetNicename(Identity identity)
    {
        string identityStr = identity.ToString();
        int cnt = 0;
        int i;
        for(i = 0; i < identityStr.Length; i++) {
            if (Char.IsUpper(identityStr[i])) { cnt++; }
        }

        if (cnt == 1) {
            return identityStr;
        }

        string name = string.Empty;
        int index = 0;
        // For PortraitOfALady, breaks fall at O, A and L, building "Portrait Of A " with the last
        // break at L.
        for (i = 0; i < identityStr.Length; i++) {
            if (Char.IsUpper(identityStr[i]) && (i != 0)) {
                name = name + identityStr.Substring(index, (i - index)) + " ";
                index = i;
            }
        }

        // Appends the last word, from the last capital to the end, for example "Lady".
        name += identityStr.Substring(index, (i - index));
        return name;
    }

    /// <summary>
    /// Returns 1 for every identity.
    /// </summary>
    public static int GetStealCount(Identity identity)
    {
        return 1;
    }
}
