/*
 * Base for weapon parts driven by a GunController: each reports whether it can fire, can reload or
 * should reload, and implements DoFire and DoReload, which can also be run from the inspector's
 * context menu.
 */
using UnityEngine;

public abstract class GunComponent : MonoBehaviour
{
    [SerializeField]
    private GunController _mainController;

    public GunController mainController
    {
        get
        {
            return _mainController;
        }
    }

    public void SetController(GunController controller)
    {
        _mainController = controller;
    }

    public abstract bool canFire
    {
        get;
    }

    public abstract bool canReload
    {
        get;
    }

    public abstract bool shouldReload
    {
        get;
    }

    [ContextMenu("Fire")]
    public abstract bool DoFire();

    [ContextMenu("Reload")]
    public abstract bool DoReload();
}
