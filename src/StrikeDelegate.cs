/// <summary>
/// Handler signature taking a MeleeStrike and a StrikeInfo, returning nothing.
/// </summary>
public delegate void StrikeHandler(MeleeStrike strike, StrikeInfo info);
