/// <summary>
/// Callback that receives the UI element raising the event.
/// </summary>
public delegate void UIElementHandler(UIElement element);
