/// <summary>
/// A UIListItem subtype that adds no members of its own.
/// </summary>
public class ShopUIListItem : UIListItem
{
}
