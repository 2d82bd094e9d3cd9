/// <summary>
/// Holds the current table GID and the mini tables shown in the strip.
/// </summary>
public class MultitablingPreviewModel : Model
{
	public ObservableField<string> CurrentTableGID = new ObservableField<string>();

	public ObservableList<MiniGameTableModel> MiniTables = new ObservableList<MiniGameTableModel>();
}
