/// <summary>Stored as an int: 0 is the solo game against the AI.</summary>
public enum GameMode
{
    SINGLEPLAYER,
    MULTIPLAYER
}
