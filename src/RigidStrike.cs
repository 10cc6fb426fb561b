using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports hits from the physics contacts of a rigid body for length seconds after DoStrike.
/// </summary>
[AddComponentMenu("Combat Kit/Melee Strikes/Rigid")]
public class RigidStrike : MeleeStrike 
{
    #region Variables

    /// <summary>
    /// Rigid body used for hit detection
    /// </summary>
    [SerializeField]
    private Rigidbody _rigidbody;

    private float _lastStrikeTime;

    [SerializeField]
    /// <summary>
    /// Amount of time the collider is active
    /// </summary>
    private float _length = 1.0f;

    /// <summary>
    /// Table of instance ids colliders that have been hit
    /// </summary>
    private HashSet<int> _strikeTable = new HashSet<int>();
    #endregion Variables

    #region Public Properties
    #endregion Public Properties

    #region Monobehaviour Events

    private void Awake()
    {
        // Backdated so canStrike is true right after Awake.
        _lastStrikeTime = Time.time - _length;

        // Falls back to the rigid body on this GameObject and throws if there is none.
        if (!_rigidbody)
        {
            _rigidbody = rigidbody;
            if (!_rigidbody)
            {
                throw new MissingComponentException("No rigid body object is attached to RigidStrike behaviour!");
            }
        }

        // disable the behaviour
        this.enabled = false;
    }

    #endregion Monobehaviour Events

    #region Main Methods

    public override bool canStrike
    {
        get
        {
            return _rigidbody != null && (Time.time - _lastStrikeTime) > _length;
        }
    }

    public override void DoStrike()
    {
        _strikeTable.Clear();
        // Enabling starts the Update timer. WakeUp lets a sleeping body generate contacts.
        this.enabled = true;
        _rigidbody.WakeUp();
        _lastStrikeTime = Time.time;
    }

    void Update()
    {
        // Switches the behaviour off once length seconds have passed since DoStrike.
        if (Time.time - _lastStrikeTime >= _length)
        {
            // Disable strike
            this.enabled = false;
            return;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Collision messages reach a disabled behaviour too; only a running strike reports hits.
        if (!this.enabled)
        {
            return;
        }

        foreach (var contact in collision.contacts)
        {
            // One report per collider per strike, even when a collision carries several contacts.
            // This strike has no strike-once option.
            if (_strikeTable.Contains(contact.otherCollider.GetInstanceID()))
            {
                continue;
            }

            _strikeTable.Add(contact.otherCollider.GetInstanceID());
            DealStrike(contact.point, contact.normal, contact.otherCollider);
        }
    }
    #endregion Main Methods

    #region Accessors
    #endregion Accessors

    #region Editor
    #endregion Editor
}
