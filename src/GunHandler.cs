/// <summary>
/// Handler signature taking one GunController argument and returning nothing.
/// </summary>
public delegate void GunHandler(GunController gun);
