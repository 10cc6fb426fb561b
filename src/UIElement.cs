/*
 * Turns Unity's mouse callbacks on an object with a collider into C# events that pass the element
 * itself, so listeners can tell elements apart by id.
 */
using UnityEngine;

public delegate void UIElementHandler(UIElement element);

public abstract class UIElement : MonoBehaviour 
{
    public event UIElementHandler MouseOver;
    public event UIElementHandler MouseDown;
    public event UIElementHandler MouseUp;
    public event UIElementHandler MouseClick;
    public event UIElementHandler MouseExit;

    [SerializeField]
    private int _id;
    public int id
    {
        get { return _id; }
        set { _id = value; }
    }

    /// <summary>
    /// Unity calls this only when the button is released over the same collider it was pressed on,
    /// so this is the only callback that raises MouseClick.
    /// </summary>
    protected void OnMouseUpAsButton()
    {
        if ( MouseClick != null ) { MouseClick(this); }
    }

    protected void OnMouseEnter()
    {
    }

    /// <summary>
    /// Unity calls this every frame the pointer stays over the collider, so MouseOver repeats;
    /// OnMouseEnter raises nothing.
    /// </summary>
    protected void OnMouseOver()
    {
        if ( MouseOver != null ) { MouseOver(this); }
    }

    protected void OnMouseExit()
    {
        if ( MouseExit != null ) { MouseExit(this); }
    }

    protected void OnMouseDown()
    {
        if ( MouseDown != null ) { MouseDown(this); }
    }

    protected void OnMouseUp()
    {
        if ( MouseUp != null ) { MouseUp(this); }
    }
}
