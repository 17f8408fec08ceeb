using UnityEngine;

/// <summary>
/// Plays the music on /Music; one instance is kept across scene loads.
/// </summary>
public class MusicController : MonoBehaviour
{
    /// <summary>
    /// One clip for each Sound, in its order.
    /// </summary>
    public AudioClip[] clips;

    private static MusicController instance;

    void Awake()
    {
        if (instance)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Play(Sound sound)
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = clips[(int)sound];
        source.Play();
    }
}
