using UnityEngine;

/// <summary>The pieces that the Game scene instantiates.</summary>
[System.Serializable]
public class CharacterPrefabs
{
    public GameObject sunKing;
    public GameObject sunKnight;
    public GameObject moonKnight;
}
