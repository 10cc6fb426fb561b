/// <summary>
/// What a hit carries to the Health it strikes: the damage dealt and the points left after it.
/// </summary>
public class DamageInfo
{
    public readonly float damage;
    public readonly float pointsLeft;

    public DamageInfo(float damage, float pointsLeft)
    {
        this.damage = damage;
        this.pointsLeft = pointsLeft;
    }
}
