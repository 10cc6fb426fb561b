/// <summary>
/// Tag names used in the scene
/// </summary>
public static class Tags {
    /// <summary>
    /// Each value must match a tag defined in the project's tag list exactly, because CompareTag
    /// looks tags up by this string.
    /// </summary>
    public const string Player = "Player";
    public const string Item = "Item";
    public const string Moveable = "Moveable";
    public const string Door = "Door";
    public const string Button = "Button";
    public const string Drawer = "Drawer";
    public const string HomeOwner = "HomeOwner";
    public const string LightSwitch = "LightSwitch";
    /// <summary>
    /// ThiefInput tests FrontDoor before the plain Door tags, so front doors get their own escape
    /// text instead of Open or Close.
    /// </summary>
    public const string FrontDoor = "FrontDoor";
    public const string OfficeKey = "OfficeKey";
    public const string OfficeDoor = "OfficeDoor";
    public const string CabinetDoor = "CabinetDoor";
    public const string TorchLight = "TorchLight";
    public const string BreakerWire = "BreakerWire";
}
