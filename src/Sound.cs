/// <summary>The music that MusicController plays; its clips are listed in this order.</summary>
public enum Sound
{
    INTRO,
    BATTLE,
    GAME,
    VICTORY,
    DEFEAT
}
