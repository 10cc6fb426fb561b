/// <summary>
/// Handler type CharacterMoterHandler, taking one CharacterMotorSharp and returning nothing.
/// </summary>
public delegate void CharacterMoterHandler(CharacterMotorSharp cm);
