using UnityEngine;

/// <summary>
/// Holds an ordered list of strikes; each index is assigned once in Awake and is not serialized.
/// </summary>
[AddComponentMenu("Combat Kit/Melee Strikes/Combo")]
public class ComboStrike : MeleeStrike
{
    [System.Serializable]
    public class Strike
    {
        [System.NonSerialized]
        public int index;
        public MeleeStrike meleeStrike;
    }

    [SerializeField]
    private Strike[] _strikes;

    private int _strikeIndex = -1;

    public Strike[] strikes
    {
        get
        {
            return _strikes;
        }
    }

    public int strikeIndex
    {
        get
        {
            return _strikeIndex;
        }
    }

    public int strikeCount
    {
        get
        {
            return _strikes.Length;
        }
    }

    void Awake()
    {
        // Throws if the strikes array is null.
        for (int i = 0; i < _strikes.Length; i++)
        {
            _strikes[i].index = i;
        }
    }

    public override bool canStrike
    {
        get { return true; }
    }

    public override void DoStrike()
    {
    }

    public void DoStrike(int index)
    {
    }
}
