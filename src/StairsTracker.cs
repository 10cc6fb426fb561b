/*
 * A trigger volume that flags the owner or the thief as climbing stairs while they are inside it,
 * setting the flag on entry and clearing it on exit.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class StairsTracker : MonoBehaviour
{
    #region Collider Handling
    private void OnTriggerEnter(Collider other)
    {
        // The tag decides which component is fetched, so a tagged collider must carry that
        // component.
        if (other.CompareTag("HomeOwner")) {
            other.GetComponent<HomeOwner>().isClimbingStairs = true;
        } else if (other.CompareTag("Player")) {
            other.GetComponent<ThiefController>().isClimbingStairs = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("HomeOwner")) {
            other.GetComponent<HomeOwner>().isClimbingStairs = false;
        } else if (other.CompareTag("Player")) {
            other.GetComponent<ThiefController>().isClimbingStairs = false;
        }
    }
    #endregion
}
