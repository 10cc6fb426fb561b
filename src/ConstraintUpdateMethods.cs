/// <summary>
/// Constraint update methods
/// </summary>
public enum ConstraintUpdateMethods
{
    /// <summary>
    /// Depends on the target, Update for transform,
    /// FixedUpdate for rigidbody
    /// </summary>
    Default, 

    /// <summary>
    /// In FixedUpdate
    /// </summary>
    Fixed,

    /// <summary>
    /// In LateUpdate
    /// </summary>
    Late, 

    /// <summary>
    /// Called by SetActive(true)
    /// </summary>
    User
}
