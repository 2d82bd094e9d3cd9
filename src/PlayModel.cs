using System;
using System.Collections.Generic;

public class PlayModel : Model
{
    /// <summary>
    /// The List of Arenas in the left to right arrange to fill the scroll view.
    /// "placeholder#" means a placeholder.
    /// </summary>
    public List<string> ArenaOrder;

    /// <summary>
    /// Connects the arena names to a button model
    /// </summary>
    public Dictionary<string, PlayArenaButtonModel> ArenaButtons;


    public Action OnArenaInfoUpdated;
    public Action OnArenaBonusUpdated;
    public Action OnTicketsCountUpdate;


    public PlayModel()
    {
        // Create data collections
        ArenaOrder = new List<string>();
        ArenaButtons = new Dictionary<string, PlayArenaButtonModel>();
    }

    /// <summary>
    /// Missing arena names are created and stored on first access, so this never returns null and
    /// never throws for an unknown name.
    /// </summary>
    public PlayArenaButtonModel GetArenaButtonModel(string arenaName)
    {
        if (!ArenaButtons.TryGetValue(arenaName, out PlayArenaButtonModel playArenaButtonModel))
        {
            playArenaButtonModel = new PlayArenaButtonModel();
            ArenaButtons.Add(arenaName, playArenaButtonModel);
        }

        return playArenaButtonModel;
    }
}
