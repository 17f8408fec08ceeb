using UnityEngine;

[System.Serializable]
public class TurnSettings
{
    /// <summary>Seconds a side has for its move.</summary>
    public int duration;
    /// <summary>The banners played when the turn passes.</summary>
    public GameObject sunAnimation;
    public GameObject moonAnimation;
}
