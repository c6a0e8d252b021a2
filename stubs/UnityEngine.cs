// Plain stand-in for the Unity engine (UnityEngine), its renderer and its speaker, with only the
// members that the game's scripts call. Nothing is drawn and no audio is decoded: the speaker writes
// to the console the clip that it plays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>A new object in the current scene with a copy of each of the original's components.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            // Each copy is a shallow MemberwiseClone, so a copied MonoBehaviour keeps the
            // original's awoken and started flags and gets no Awake or Start if the original
            // already ran them, unlike Unity, which calls Awake on the new instance.
            foreach (Component component in original.components)
                copy.Attach(component.Copy());
            return copy;
        }

        /// <summary>
        /// The rotation is ignored in this stub; Unity applies it to the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original);
            copy.transform.position = position;
            return copy;
        }
    }

    public class GameObject : Object
    {
        public Transform transform = new Transform();
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return Attach(new T());
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Matches any object with exactly that name, since this stub has no active state; Unity's
        /// Find skips inactive objects.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.objects.Find(o => o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>Runs the coroutine to its end at once, each yielded IEnumerator first.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
                if (routine.Current is IEnumerator inner)
                    StartCoroutine(inner);
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y) : this(x, y, 0) { }

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward => new Vector3(0, 0, 1);

        public float this[int index] => index == 0 ? x : index == 1 ? y : z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Camera : Component
    {
        public float orthographicSize;
    }

    /// <summary>A fixed window.</summary>
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds => new Bounds();
    }

    /// <summary>A blank sprite: its bounds are its size times the object's scale.</summary>
    public class SpriteRenderer : Renderer
    {
        public Vector2 size = new Vector2(1, 1);
        public override Bounds bounds => new Bounds { size = new Vector3(size.x * transform.localScale.x, size.y * transform.localScale.y) };
    }

    /// <summary>
    /// Bounds stay zero-sized in this stub whatever the mesh, unlike Unity, which takes them from
    /// the mesh.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector3[] normals;
        public Vector2[] uv;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return down.Contains(key);
        }

        /// <summary>Holds the key down for the next frame.</summary>
        public static void Press(KeyCode key)
        {
            down.Add(key);
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// The executable's folder in this stub, not the Assets or Data folder that Unity gives.
        /// </summary>
        public static string dataPath => Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);

        public static void Quit()
        {
            Engine.running = false;
        }
    }

    public enum AudioType
    {
        OGGVORBIS
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine(clip == null ? gameObject.name + " has no clip to play" : gameObject.name + " plays " + clip.name);
        }
    }

    public class AsyncOperation
    {
        public bool isDone;
        public float progress;
    }
}
