// Stand-in for the Unity engine: the built-in components that the game's scripts use (GUI text and textures,
// animator, audio, camera). Nothing is drawn or heard; each keeps the state that the scripts read.
using System.Linq;

namespace UnityEngine
{
    public class GUIText : Component
    {
        public string text;
        public int fontSize = 40;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class GUITexture : Component
    {
        /// <summary>The texture's rectangle in screen pixels.</summary>
        public Rect pixelInset;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        public bool HitTest(Vector3 screenPosition)
        {
            return screenPosition.x >= pixelInset.x && screenPosition.x < pixelInset.x + pixelInset.width &&
                screenPosition.y >= pixelInset.y && screenPosition.y < pixelInset.y + pixelInset.height;
        }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>Loops played of the current clip.</summary>
        public float normalizedTime;
    }

    public class Animator : Component
    {
        /// <summary>Length in seconds of the clip the animator plays; set by the scene.</summary>
        public float clipLength = 1;
        private float startTime;

        private void Awake()
        {
            startTime = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { normalizedTime = (Time.time - startTime) / clipLength };
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        /// <summary>Plays its clip when created, as Unity's play on awake does.</summary>
        private void Awake()
        {
            Play();
        }

        public void Play()
        {
            isPlaying = clip;
        }
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.Active<Camera>().FirstOrDefault();

        /// <summary>Orthographic: the screen's height spans twice orthographicSize world units around the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2 * orthographicSize / Screen.height;
            return new Vector3(transform.position.x + (position.x - Screen.width / 2f) * unit,
                transform.position.y + (position.y - Screen.height / 2f) * unit, position.z);
        }
    }
}
