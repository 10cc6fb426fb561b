/*
 * Hooks the mouse events of all UIElements under this object and tracks the most recently
 * highlighted and selected ones, re-raising them as OnHighlighted and OnSelected.
 */
using UnityEngine;

public class UIViewController : MonoBehaviour 
{
    public event UIElementHandler OnHighlighted;
    public event UIElementHandler OnSelected;

    private UIElement _highlighted;
    public UIElement highlighted { get { return _highlighted; } }

    private UIElement _selected;
    public UIElement selected { get { return _selected; } }

    void Start()
    {
        // Only elements that exist at Start are subscribed; elements added later raise events that
        // no one handles here.
        UIElement[] elements = base.GetComponentsInChildren<UIElement>();

        if (elements != null && elements.Length > 0)
        {
            foreach (UIElement elem in elements)
            {
                elem.MouseOver += UIElement_MouseOver;
                elem.MouseClick += UIElement_MouseClick;
            }
        }
    }

    /// <summary>
    /// Selects the first child whose id matches and raises OnSelected once. If no id matches, the
    /// selection stays as it was and nothing is raised.
    /// </summary>
    public void Select( int id )
    {
        UIElement[] elements = base.GetComponentsInChildren<UIElement>();

        if ( elements != null && elements.Length > 0 )
        {
            foreach ( UIElement elem in elements )
            {
                if ( elem.id != id )
                {
                    continue;
                }

                _selected = elem;

                if (OnSelected != null){ OnSelected(_selected); }
                break;
            }
        }
    }

    private void UIElement_MouseClick( UIElement element )
    {
        _selected = element;

        if ( OnSelected != null ) { OnSelected(_selected); }
    }

    /// <summary>
    /// MouseOver repeats every frame while the pointer hovers, so OnHighlighted does too, even for
    /// the same element.
    /// </summary>
    private void UIElement_MouseOver( UIElement element )
    {
        _highlighted = element;

        if ( OnHighlighted != null ) { OnHighlighted(_highlighted); }
    }
}
