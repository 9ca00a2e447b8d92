// Stand-in for the Unity engine (namespaces UnityEngine, UnityEngine.UI, UnityEngine.Networking, AOT):
// a plain, small engine with only the members the game's scripts call, plus Engine, the player loop
// that host/ drives. It draws nothing; host/ prints the screen.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// As in Unity, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a, b) || (a is null && b.destroyed) || (b is null && a.destroyed);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Copies the whole hierarchy of original under parent and points every reference the copy
        /// holds into the original hierarchy at the copy's own part.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            GameObject copy = source.Copy(map, parent);
            foreach (Component component in map.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out Object own))
                        {
                            field.SetValue(component, own);
                        }
                    }
                }
            }
            Engine.Wake(copy);
            return (T)map[original];
        }

        /// <summary>
        /// Unity destroys at the end of the frame; nothing the scripts do tells the two apart here.
        /// </summary>
        public static void Destroy(Object obj)
        {
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            obj.destroyed = true;
            // A component passed here is only marked destroyed and stays in its object's list, and
            // no OnDisable or OnDestroy is called, unlike Unity, which removes the component and
            // sends those messages.
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null);
                Engine.all.Remove(gameObject);
                foreach (Component component in gameObject.components)
                {
                    component.destroyed = true;
                }
                foreach (Transform child in gameObject.transform.children.ToList())
                {
                    DestroyImmediate(child.gameObject);
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;

        public GameObject()
        {
            // Every object gets a RectTransform as its first component, which is what transform
            // casts, whereas a new GameObject in Unity gets a plain Transform.
            AddComponent<RectTransform>();
            Engine.all.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Awake and OnEnable run at once when the object is active in the hierarchy, else on its
        /// activation.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                Engine.Enable(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            // Deactivating calls no OnDisable here, unlike Unity; activating wakes the object's
            // tree only if it was inactive in the hierarchy before.
            if (!wasActive)
            {
                Engine.Wake(this);
            }
        }

        /// <summary>
        /// Only objects active in the hierarchy are found, as in Unity.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.all.FirstOrDefault(item => item.name == name && item.activeInHierarchy);
        }

        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToList())
            {
                // A message that no component has is silently dropped; Unity by default logs an
                // error when nothing receives it.
                Engine.Call(component, methodName);
            }
        }

        internal GameObject Copy(Dictionary<Object, Object> map, Transform parent)
        {
            GameObject copy = new GameObject();
            copy.name = name;
            copy.activeSelf = activeSelf;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component component in components.Skip(1))
            {
                // MemberwiseClone copies every field, including private and unserialized ones, and
                // lists are shared with the original rather than duplicated; Unity's Instantiate
                // clones serialized fields only, into new lists.
                Component own = component.Copy();
                copy.components.Add(own);
                map[component] = own;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(map, copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount => children.Count;

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        /// <summary>
        /// Keeps the world position, as Unity's SetParent does by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                sizeDelta.x = size;
            }
            else
            {
                sizeDelta.y = size;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield at once; Engine.Frame resumes it later.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            // The routine runs even when the object is inactive, unlike Unity, which refuses to
            // start a coroutine on an inactive object.
            if (coroutine.Step())
            {
                Engine.coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            Engine.coroutines.Remove(coroutine);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal float resumeTime;

        /// <summary>
        /// False once the routine has ended. WaitForSeconds waits in game time, anything else yielded
        /// until the next frame.
        /// </summary>
        internal bool Step()
        {
            if (!routine.MoveNext())
            {
                return false;
            }
            resumeFrame = Engine.frameCount + 1;
            // WaitForEndOfFrame and any yielded IEnumerator or Coroutine are not waited for: each
            // simply resumes on the next frame. Unity resumes WaitForEndOfFrame later in the same
            // frame and waits for nested routines to finish.
            resumeTime = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            return true;
        }
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// Not Unity's: the scene's objects and the player loop that host/ drives.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frameCount;

        /// <summary>
        /// Unloads the scene and starts the clock and the saved data afresh, as a new start of the
        /// game does.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in all.ToList())
            {
                Object.DestroyImmediate(gameObject);
            }
            coroutines.Clear();
            frameCount = 0;
            Time.time = 0;
            Time.timeScale = 1;
            PlayerPrefs.loadedPath = null;
        }

        /// <summary>
        /// One frame: Start once before a behaviour's first Update, Update, then the coroutines that
        /// are due. Coroutines of inactive or destroyed objects stop.
        /// </summary>
        public static void Frame(float seconds)
        {
            frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour behaviour in all.ToList().SelectMany(item => item.components.OfType<MonoBehaviour>()).ToList())
            {
                if (!behaviour.destroyed && behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    if (!behaviour.started)
                    {
                        behaviour.started = true;
                        Call(behaviour, "Start");
                    }
                    Call(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!coroutines.Contains(coroutine))
                {
                    continue;
                }
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(coroutine);
                }
                else if (frameCount >= coroutine.resumeFrame && Time.time >= coroutine.resumeTime && !coroutine.Step())
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        /// <summary>
        /// Awake once, then OnEnable, for every behaviour under gameObject that is now active.
        /// </summary>
        internal static void Wake(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (gameObject.activeInHierarchy)
                {
                    Enable(behaviour);
                }
            }
            foreach (Transform child in gameObject.transform.children.ToList())
            {
                Wake(child.gameObject);
            }
        }

        internal static void Enable(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            Call(behaviour, "OnEnable");
        }

        internal static void Call(object target, string methodName)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        /// <summary>
        /// Approximate, as Unity's: closer than 1e-5.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude < 1e-5f;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 delta = target - current;
            float distance = delta.magnitude;
            if (distance <= maxDistanceDelta || distance == 0)
            {
                return target;
            }
            float part = maxDistanceDelta / distance;
            return new Vector3(current.x + delta.x * part, current.y + delta.y * part, current.z + delta.z * part);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color black => new Color(0, 0, 0);
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float timeScale = 1;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed here, while Unity reports the actual display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum SystemLanguage
    {
        Chinese,
        ChineseSimplified,
        ChineseTraditional,
        English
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
        /// From the locale: LANG starting with zh gives Chinese, anything else English.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("zh") ? SystemLanguage.ChineseSimplified : SystemLanguage.English;

        /// <summary>
        /// Unity's Assets folder: the project's src/, found above the running program.
        /// </summary>
        public static string dataPath = FindSrc();

        static string FindSrc()
        {
            for (DirectoryInfo directory = new DirectoryInfo(AppContext.BaseDirectory); directory != null; directory = directory.Parent)
            {
                if (Directory.Exists(Path.Combine(directory.FullName, "src")))
                {
                    return Path.Combine(directory.FullName, "src");
                }
            }
            return "src";
        }

        public static void OpenURL(string url)
        {
            // Only prints the address; Unity hands it to the system to open.
            Console.WriteLine("OpenURL " + url);
        }
    }

    /// <summary>
    /// Kept as "key=value" lines in a file (beside src/ unless path is set), so progress survives a
    /// restart. As in Unity, what is not saved is lost at the next start.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(Application.dataPath, "..", "PlayerPrefs.txt");
        internal static string loadedPath;
        static Dictionary<string, string> data;

        static Dictionary<string, string> Data
        {
            get
            {
                if (loadedPath != path)
                {
                    loadedPath = path;
                    data = File.Exists(path) ? File.ReadAllLines(path).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1]) : new Dictionary<string, string>();
                }
                return data;
            }
        }

        public static bool HasKey(string key)
        {
            return Data.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Data.Remove(key);
        }

        public static string GetString(string key)
        {
            return Data.TryGetValue(key, out string value) ? value : "";
        }

        public static int GetInt(string key)
        {
            return HasKey(key) ? int.Parse(GetString(key)) : 0;
        }

        public static void SetString(string key, string value)
        {
            Data[key] = value;
        }

        public static void SetInt(string key, int value)
        {
            Data[key] = value.ToString();
        }

        public static void Save()
        {
            File.WriteAllLines(path, Data.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>
        /// Reads dataPath/Resources/path.txt into a TextAsset; null when there is none.
        /// </summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } : null;
        }
    }

    public class Texture2D : Object
    {
        public int width;
        public int height;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is ignored here, while Unity stores it on the sprite.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    /// <summary>
    /// A real HTTP GET, made when it is created, so yielding it has nothing left to wait for.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        byte[] bytes;
        public string error;

        public WWW(string url)
        {
            try
            {
                HttpResponseMessage response = client.GetAsync(url).Result;
                if (response.IsSuccessStatusCode)
                {
                    bytes = response.Content.ReadAsByteArrayAsync().Result;
                }
                else
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception exception)
            {
                error = exception.GetBaseException().Message;
            }
        }

        public string text => Encoding.UTF8.GetString(bytes);

        /// <summary>
        /// The size comes from the PNG header; nothing is drawn here.
        /// </summary>
        public Texture2D texture => new Texture2D
        {
            width = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16)),
            height = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20))
        };

        public void Dispose()
        {
            bytes = null;
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Nothing is heard here: a clip played with the volume up is printed.
    /// </summary>
    public class AudioSource : Component
    {
        public float volume = 1;

        public void PlayOneShot(AudioClip clip)
        {
            if (volume > 0)
            {
                Console.WriteLine("♪ " + clip.name);
            }
        }
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.black;
    }

    public class Image : Component
    {
        public Color color = new Color(1, 1, 1);
        public Sprite sprite;
    }

    /// <summary>
    /// Holds settings only: its children are never placed into cells, unlike Unity's, which lays
    /// them out.
    /// </summary>
    public class GridLayoutGroup : Component
    {
        public Vector2 cellSize;
        public Vector2 spacing;
        public int constraintCount;
    }

    public class CanvasScaler : Component
    {
        public float matchWidthOrHeight;
    }
}

namespace UnityEngine.Networking
{
}

namespace AOT
{
}
