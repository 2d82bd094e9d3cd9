/// <summary>
/// List item controller base that adds nothing to Controller.
/// </summary>
public class InfiniteListItemController<TModel> : Controller<TModel> where TModel : Model
{
}
