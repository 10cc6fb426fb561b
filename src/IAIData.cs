/// <summary>
/// Per-state data of one AI object, stored in AISystem and handed to the state by AIDataState
/// </summary>
public interface IAIData
{
}
