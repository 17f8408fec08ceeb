/// <summary>
/// A king may enter the throne and corners; a knight may not.
/// </summary>
public enum KnightType
{
    Knight,
    King
}
