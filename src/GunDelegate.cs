/// <summary>
/// Handler signature taking one GunComponent argument and returning nothing.
/// </summary>
public delegate void GunComponentHandler(GunComponent gunComponent);
