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
            // A hit of a strike in the combo is reported as a hit of the combo.
            _strikes[i].meleeStrike.OnStrike += Strike_OnStrike;
        }
    }

    void Strike_OnStrike(MeleeStrike strike, StrikeInfo info)
    {
        DealStrike(info);
    }

    public override bool canStrike
    {
        get { return true; }
    }

    /// <summary>
    /// Runs the next strike of the list, back to the first after the last.
    /// </summary>
    public override void DoStrike()
    {
        DoStrike((_strikeIndex + 1) % _strikes.Length);
    }

    public void DoStrike(int index)
    {
        _strikeIndex = index;
        _strikes[index].meleeStrike.DoStrike();
    }
}
