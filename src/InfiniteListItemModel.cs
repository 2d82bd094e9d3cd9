/// <summary>
/// Base model type for list items that adds nothing to Model.
/// </summary>
public class InfiniteListItemModel : Model
{
}
