/// <summary>Stored as an int: 1 is Sun, 2 is Moon.</summary>
public enum Faction
{
    None,
    Sun,
    Moon
}
