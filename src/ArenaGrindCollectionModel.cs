using UnityEngine;

/// <summary>
/// This is model for grind collection panel.
/// </summary>
public class ArenaGrindCollectionModel : Model
{
	/// <summary>
	/// Level index for grind collection which will be shown.
	/// </summary>
	public ObservableField<int> Level = new ObservableField<int>();
}
