using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Fades the screen to black with a full-screen texture, then loads the next scene.
/// </summary>
public class SceneFadeInOut : MonoBehaviour
{
    public float fadeTime = 1;

    private GUITexture fade;
    private bool sceneLoading = false;

    void Awake()
    {
        fade = GetComponent<GUITexture>();
        fade.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
        fade.color = new Color(0, 0, 0, 0);
    }

    /// <summary>
    /// Called every frame: each call darkens the screen a step; once it is dark, loads the scene and plays the sound,
    /// once.
    /// </summary>
    public void EndScene(string scene, Sound sound)
    {
        fade.color = new Color(0, 0, 0, fade.color.a + Time.deltaTime / fadeTime);

        if (fade.color.a >= 1 && !sceneLoading)
        {
            sceneLoading = true;
            SceneManager.LoadScene(scene);
            GameObject.Find("/Music").GetComponent<MusicController>().Play(sound);
        }
    }
}
