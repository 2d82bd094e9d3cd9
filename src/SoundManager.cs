using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's music and sound effects by context: "CONTEXT_DASHBOARD", a table's GID, or
/// "CONTEXT_GLOBAL", which is heard everywhere. Only the current context and the global one are
/// heard; each context keeps its own music, which comes back when its context does. Music follows
/// the music mute setting of ClientSettingsService. There is no audio device here: what would be
/// heard is written to the log (music changes only; effects are dropped).
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
    public const string GLOBAL_CONTEXT = "CONTEXT_GLOBAL";

    private readonly Dictionary<string, SoundName> _musicByContext = new Dictionary<string, SoundName>();
    private string _currentContext = GLOBAL_CONTEXT;
    private bool _musicMuted;
    private bool _initialized;
    private string _audibleMusic;

    /// <summary>
    /// Follows the music mute setting from now on.
    /// </summary>
    public void Init()
    {
        if (_initialized)
        {
            return;
        }
        _initialized = true;

        Singleton<ClientSettingsService>.Instance.MuteMusic.AddListener(OnMuteMusicChange, true);
    }

    public void PlaySound(SoundName soundName, SoundType soundType, string context)
    {
        if (soundType == SoundType.MUSIC)
        {
            _musicByContext[context ?? GLOBAL_CONTEXT] = soundName;
            UpdateMusic();
        }
        // A sound effect is heard once, when its context is current or global; with no audio
        // device there is nothing to keep for it.
    }

    /// <summary>
    /// Stops the given sound in the context; for music, the context falls silent.
    /// </summary>
    public void FadeOutToStopSound(SoundName soundName, string context)
    {
        SoundName music;
        if (_musicByContext.TryGetValue(context ?? GLOBAL_CONTEXT, out music) && music == soundName)
        {
            _musicByContext.Remove(context ?? GLOBAL_CONTEXT);
            UpdateMusic();
        }
    }

    public void SwitchContext(string context)
    {
        _currentContext = context ?? GLOBAL_CONTEXT;
        UpdateMusic();
    }

    public override void OnDestroy()
    {
        if (_initialized && Singleton<ClientSettingsService>.Instance != null)
        {
            Singleton<ClientSettingsService>.Instance.MuteMusic.RemoveListener(OnMuteMusicChange);
        }

        base.OnDestroy();
    }

    private void OnMuteMusicChange(bool muted)
    {
        _musicMuted = muted;
        UpdateMusic();
    }

    /// <summary>
    /// The current context's music wins over the global one.
    /// </summary>
    private void UpdateMusic()
    {
        SoundName music;
        string audible = null;
        if (!_musicMuted && (_musicByContext.TryGetValue(_currentContext, out music) || _musicByContext.TryGetValue(GLOBAL_CONTEXT, out music)))
        {
            audible = music.ToString();
        }

        if (audible != _audibleMusic)
        {
            _audibleMusic = audible;
            Debug.Log("SoundManager: music " + (audible ?? "off") + " (context " + _currentContext + ")");
        }
    }
}
