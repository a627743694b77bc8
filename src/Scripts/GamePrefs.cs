namespace MelteVan
{
    /// <summary>
    /// PlayerPrefs entries of the game; each name is the PlayerPrefs key.
    /// </summary>
    public enum GamePrefs
    {
        CourageCount,
        CourageTimer,
        SocialConnected,
        SaveString,
        RewardedVideoLocked,
        IntroShowed,
        Timers,
        SoundMute,
        MusicMute
    }
}
