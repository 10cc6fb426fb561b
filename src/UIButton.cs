/*
 * Adds nothing to UIElement, so it serves as a concrete component that raises the inherited mouse
 * events.
 */
using UnityEngine;

public class UIButton : UIElement
{

}
