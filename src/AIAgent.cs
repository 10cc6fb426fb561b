/// <summary>
/// The agent a behaviour tree runs for
/// </summary>
public class AIAgent
{
}
