using UnityEngine;

/// <summary>
/// Stands in for HouseScene.cs until the classes of the house level build: scene 1 is empty so far.
/// </summary>
public static class HouseScene
{
    public static void Register()
    {
        Host.RegisterScene(1, () => { });
    }
}
