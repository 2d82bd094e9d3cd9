/// <summary>
/// Opening a new table only shows the play view.
/// </summary>
public class MultitablingPreviewController<TModel> : Controller<TModel> where TModel : Model
{
	public void OpenNewTable()
	{
		Singleton<ViewsManager>.Instance.ShowPlayView();
	}
}
