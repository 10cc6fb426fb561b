/// <summary>
/// Handler signature taking a Health and a DamageInfo, returning nothing.
/// </summary>
public delegate void HealthHandler(Health health, DamageInfo damage);
