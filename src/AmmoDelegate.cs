/// <summary>
/// Handler signature named AmmoHandler, taking one FireArm and returning nothing.
/// </summary>
public delegate void AmmoHandler(FireArm fireArm);
