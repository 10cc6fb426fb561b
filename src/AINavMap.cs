/*
 * Base for path sources that fill an AIPath between two points.
 */
using UnityEngine;

public abstract class AINavMap : MonoBehaviour {

  public abstract bool GetPath(ref AIPath path,
                               Vector3 start,
                               Vector3 end);
}
