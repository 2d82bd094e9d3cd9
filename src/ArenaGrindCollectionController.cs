using UnityEngine;

/// <summary>
/// This class contains listeners for user's actions on grind collection.
/// </summary>
public class ArenaGrindCollectionController : Controller<ArenaGrindCollectionModel>
{
	/// <summary>
	/// Play the current collection game.
	/// </summary>
	public void PlayMore()
	{
		// Collection play always starts the "grind_collection" arena.
		int startGameType = Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.GetStartArenaType();
		PlayArenaUtilities.PlayArena("grind_collection");
	}

	/// <summary>
	/// Claim grind collection reward for current collection.
	/// </summary>
	public void ClaimMilestone()
	{
		Singleton<GrindManager>.Instance.ClaimJackpotArenaMilestone();
	}

	/// <summary>
	/// Go to next grind collection.
	/// </summary>
	public void GoToNextLevel()
	{
		// No upper bound is applied here; the view indexes its id and icon arrays with this level.
		this.Model.Level.Value++;
	}
}
