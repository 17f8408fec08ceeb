// Stand-in for the Unity engine: objects, components and scripts, with the members that the game's scripts call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        public string name;

        internal virtual bool alive => true;

        /// <summary>A destroyed or null object is false, as in Unity.</summary>
        public static implicit operator bool(Object obj)
        {
            return (object)obj != null && obj.alive;
        }

        /// <summary>
        /// Keeps the original's name, whereas Unity names the clone with a "(Clone)" suffix;
        /// because of this, Find paths reach a clone by the original's name.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject clone = original.Clone(null);
            clone.Awake();
            return clone;
        }

        /// <summary>
        /// Marks the object and its whole subtree destroyed and detaches it at once, so it tests
        /// false straight away; Unity defers destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.Remove();
        }

        public static void DontDestroyOnLoad(GameObject obj)
        {
            obj.persistent = true;
        }

        public static T[] FindObjectsOfType<T>()
        {
            return Engine.Active<T>().ToArray();
        }
    }

    public class Transform
    {
        public Vector3 position;
    }

    public class GameObject : Object
    {
        internal GameObject parent;
        internal readonly List<GameObject> children = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        private bool destroyed;

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (parent == null || parent.activeInHierarchy);
        public Transform transform { get; } = new Transform();

        internal override bool alive => !destroyed;

        /// <summary>Stand-in only: the object is made in the current scene, under the parent when one is given.</summary>
        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            this.parent = parent;
            (parent == null ? Engine.roots : parent.children).Add(this);
        }

        /// <summary>
        /// Only sets the flag, whereas Unity's SetActive also calls OnEnable or OnDisable on the
        /// object's scripts.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToArray())
            {
                received |= Engine.Call(script, methodName, value);
            }

            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>The active object at a path from a root, such as "/Board/Blink11", else null.</summary>
        public static GameObject Find(string path)
        {
            List<GameObject> level = Engine.roots;
            GameObject found = null;
            foreach (string part in path.Split('/', System.StringSplitOptions.RemoveEmptyEntries))
            {
                found = level.FirstOrDefault(obj => obj.name == part && obj.activeSelf);
                if (found == null)
                {
                    return null;
                }

                level = found.children;
            }

            return found;
        }

        internal IEnumerable<GameObject> Tree(bool activeOnly)
        {
            if (activeOnly && !activeSelf)
            {
                return Enumerable.Empty<GameObject>();
            }

            return new[] { this }.Concat(children.ToArray().SelectMany(child => child.Tree(activeOnly)));
        }

        internal GameObject Clone(GameObject parent)
        {
            GameObject clone = new GameObject(name, parent) { activeSelf = activeSelf };
            clone.transform.position = transform.position;
            foreach (Component component in components)
            {
                Component copy = component.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }

            foreach (GameObject child in children)
            {
                child.Clone(clone);
            }

            return clone;
        }

        internal void Awake()
        {
            foreach (GameObject obj in Tree(false).ToArray())
            {
                foreach (Component component in obj.components.ToArray())
                {
                    if (obj)
                    {
                        Engine.Call(component, "Awake");
                    }
                }
            }
        }

        internal void Remove()
        {
            foreach (GameObject obj in Tree(false))
            {
                obj.destroyed = true;
            }

            (parent == null ? Engine.roots : parent.children).Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal override bool alive => gameObject;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessage(methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            gameObject.SendMessage(methodName, null, options);
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs to the first yield at once; the engine resumes it on later frames while the object lives.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Returns nothing, unlike Unity's StartCoroutine, which returns a Coroutine that
            // StopCoroutine can take.
            Engine.Resume(new Engine.Routine { owner = this, body = routine });
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
