/// <summary>
/// Holdable items are only carried; throwable ones play the throw animation when put.
/// </summary>
public enum ItemType
{
    Holdable,
    Throwable
}
