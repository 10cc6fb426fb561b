/*
 * Animator parameter and state name hashes, computed once when the class is loaded so animator
 * calls can pass ints instead of strings.
 */
using UnityEngine;

public static class PersonAvatar
{
    public static readonly int SpeedID = Animator.StringToHash("Speed");
    public static readonly int IsAttackingID = Animator.StringToHash("IsAttacking");
    public static readonly int IsSubduedID = Animator.StringToHash("IsSubdued");
    public static readonly int IsInteracting = Animator.StringToHash("IsInteracting");
    
    public static readonly int StateID_Interact = Animator.StringToHash("Interact");
    public static readonly int StateID_Attack = Animator.StringToHash("Attack");
}
