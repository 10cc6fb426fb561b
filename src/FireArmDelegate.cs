/// <summary>
/// Handler signature taking a FireArm and a Projectile, returning nothing.
/// </summary>
public delegate void FireArmHandler(FireArm firearm, Projectile projectile);
