/// <summary>
/// Controller for views that have no logic of their own.
/// </summary>
public class EmptyController<TModel> : Controller<TModel>
{
}
