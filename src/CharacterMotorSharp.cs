/// <summary>
/// Character motor named by CharacterMoterHandler; it adds nothing to the shared base.
/// </summary>
public class CharacterMotorSharp : BaseCharacterMotor
{
}
