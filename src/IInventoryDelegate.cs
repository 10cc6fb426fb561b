/// <summary>
/// Interface for inventory delegate
/// </summary>
public interface IInventoryDelegate
{
    /// <summary>
    /// Callback when adding an item
    /// </summary>
    /// <param name="item"></param>
    void OnAddItem(Item item);


    /// <summary>
    /// Callback when removing an item
    /// </summary>
    /// <param name="item"></param>
    void OnRemoveItem(Item item);
}
