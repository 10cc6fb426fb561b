/// <summary>
/// Handler signature taking a WeakPoint and an integer damage amount.
/// </summary>
public delegate void WeakPointDelegate(WeakPoint point, int damage);
