// Stand-in for the Unity engine (UnityEngine): only the members the game's scripts call, with the
// engine's message order, and Host, which does the player loop's part for a console host.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        internal virtual bool IsDead => destroyed;
        static bool IsNull(Object o) => o is null || o.IsDead;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || IsNull(a) && IsNull(b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Takes only a GameObject here, so passing a component throws an invalid cast; Unity's
        /// Destroy also accepts a component and removes just that component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f) => Host.Destroy((GameObject)obj, t);

        /// <summary>
        /// Does nothing here; Unity moves the object to a scene kept across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>Copies the object tree with its components and public fields; references into the
        /// original tree point at the copies.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, map);
            // Only public instance fields are copied; Unity also copies private fields marked
            // SerializeField.
            foreach (var pair in map.Where(p => p.Key is Component))
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(pair.Key);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    else if (value is Events.UnityEvent e) value = e.Copy(map);
                    field.SetValue(pair.Value, value);
                }
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent);
            if (copy.activeInHierarchy) Host.Activate(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType()) { activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Host.roots.Add(this);
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }

        public bool activeInHierarchy => activeSelf && !destroyed
            && (transform.parent is null ? !asset : transform.parent.gameObject.activeInHierarchy);

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type));
            if (activeInHierarchy && c is MonoBehaviour b) Host.Wake(b);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() =>
            Host.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();

        public void SetActive(bool value)
        {
            // Unity reports this case with a MissingReferenceException; here it is an
            // InvalidOperationException.
            if (destroyed) throw new InvalidOperationException("The GameObject " + name + " has been destroyed but is still being accessed.");
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Host.Activate(this);
            else if (was && !activeInHierarchy) Host.Deactivate(this);
        }

        public static GameObject Find(string name) => Host.Scene().FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool IsDead => destroyed || gameObject is not null && gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public void SendMessageUpwards(string methodName)
        {
            // A message without a receiver is skipped silently here; Unity's SendMessageUpwards by
            // default logs an error when no method takes it.
            for (Transform t = transform; t is not null; t = t.parent)
                foreach (MonoBehaviour b in t.gameObject.components.OfType<MonoBehaviour>().ToList()) Host.Send(b, methodName);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this field calls no OnEnable or OnDisable, whereas setting Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
    }

    public class Transform : Component
    {
        public Vector3 localPosition, localEulerAngles;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Adds the angles to the Euler angles; Unity's Rotate turns about the object's own axes,
        /// which gives other angles once more than one axis turns.
        /// </summary>
        public void Rotate(Vector3 eulers) => localEulerAngles += eulers;
        internal Vector3 worldPosition => (parent is null ? Vector3.zero : parent.worldPosition) + localPosition;

        public void SetParent(Transform newParent)
        {
            if (parent is null) Host.roots.Remove(gameObject); else parent.children.Remove(this);
            // The local position is kept as is; Unity's SetParent keeps the world position by
            // default and changes the local one to match.
            parent = newParent;
            if (parent is null) Host.roots.Add(gameObject); else parent.children.Add(this);
        }

        public void SetAsLastSibling()
        {
            // On a root this has no effect here; in Unity it moves the root last among the scene's
            // roots.
            List<Transform> siblings = parent?.children;
            siblings?.Remove(this);
            siblings?.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = value; }
        /// <summary>
        /// Width is always sizeDelta.x here; in Unity they match only when the anchors meet, as
        /// stretched anchors add the parent's size.
        /// </summary>
        public Rect rect => new Rect { width = sizeDelta.x };
    }

    public struct Rect
    {
        public float width;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first camera of the active scene; Unity's Camera.main is the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Host.Scene().Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is not null);
    }

    public class Sprite : Object { }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, float> values = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out float v) ? v : 0f;
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        Dictionary<string, float> properties = new Dictionary<string, float>();
        public void GetPropertyBlock(MaterialPropertyBlock block) => block.values = new Dictionary<string, float>(properties);
        public void SetPropertyBlock(MaterialPropertyBlock block) => properties = new Dictionary<string, float>(block.values);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);

        public static Color HSVToRGB(float h, float s, float v)
        {
            float Part(float n)
            {
                float k = (n + h * 6) % 6;
                return v - v * s * Math.Max(0, Math.Min(Math.Min(k, 4 - k), 1));
            }
            return new Color(Part(5), Part(3), Part(1), 1);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// The result is never max here, as NextDouble stays below 1; Unity's float Range includes
        /// max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) =>
            Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
    }

    public static class Time
    {
        public static float deltaTime, time;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        /// <summary>The touches of the current frame, set by the host.</summary>
        public static Touch[] touches = new Touch[0];
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Log("Warning: " + message);
        public static void LogError(object message) => Log("Error: " + message);
    }

    public static class Application
    {
        /// <summary>Says the address; nothing is opened.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen points are canvas points here: the local point is the offset from the rect's pivot.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.worldPosition;
            return true;
        }
    }

    /// <summary>Loads a blank placeholder sprite when a file of that path exists in the Resources folder.</summary>
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Sprite> loaded = new Dictionary<string, Sprite>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            // Other types always give null here; Unity's Load returns any asset type found at the
            // path.
            if (systemTypeInstance != typeof(Sprite)) return null;
            if (!loaded.ContainsKey(path) && File.Exists(Path.Combine(root, path + ".png")))
                loaded[path] = new Sprite { name = Path.GetFileName(path) };
            return loaded.TryGetValue(path, out Sprite sprite) ? sprite : null;
        }
    }

    /// <summary>Kept in a JSON file, written on every change.</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, string> values;
        static Dictionary<string, string> Values => values ??= File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

        /// <summary>
        /// A key saved with SetString reads here as an int if its text parses; Unity keeps types
        /// apart and returns 0 for it.
        /// </summary>
        public static int GetInt(string key) => int.TryParse(GetString(key), out int value) ? value : 0;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static string GetString(string key) => Values.TryGetValue(key, out string value) ? value : "";
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(path, JsonSerializer.Serialize(Values));
    }

    /// <summary>The player loop: the host builds the scene, then calls Step once a frame.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        static readonly List<(GameObject obj, float at)> doomed = new List<(GameObject, float)>();

        /// <summary>Queues work for the main thread; it runs at the start of the next frame.</summary>
        public static void Post(Action work) => mainThread.Enqueue(work);

        /// <summary>Main-thread work, Start before a behaviour's first Update, Update, then due destroys.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            while (mainThread.TryDequeue(out Action work)) Catch(work);
            List<MonoBehaviour> behaviours = Scene().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started && Live(b))) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in behaviours.Where(b => b.started && Live(b))) Send(b, "Update");
            foreach (var entry in doomed.Where(d => d.at <= Time.time).ToList()) { doomed.Remove(entry); Kill(entry.obj); }
            Input.touches = new Touch[0];
        }

        /// <summary>A prefab: an object kept out of the scene, which gets no messages.</summary>
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name, typeof(RectTransform)) { asset = true };
            roots.Remove(prefab);
            return prefab;
        }

        /// <summary>Destroys the whole scene, as closing the player does.</summary>
        public static void Clear()
        {
            doomed.Clear();
            mainThread.Clear();
            foreach (GameObject root in roots.ToList()) Kill(root);
        }

        /// <summary>The active objects of the scene, depth first.</summary>
        public static IEnumerable<GameObject> Scene() => roots.ToList().SelectMany(Tree).Where(g => g.activeInHierarchy);

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        static bool Live(MonoBehaviour b) => b.enabled && b.gameObject.activeInHierarchy;

        internal static MethodInfo Method(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
                if (m != null) return m;
            }
            return null;
        }

        internal static void Send(MonoBehaviour b, string message)
        {
            MethodInfo m = Method(b.GetType(), message);
            if (m != null && m.GetParameters().Length == 0) Catch(() => m.Invoke(b, null));
        }

        static void Catch(Action work)
        {
            try { work(); }
            catch (Exception e) { Debug.LogError((e as TargetInvocationException)?.InnerException ?? e); }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void Activate(GameObject g)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
            {
                Wake(b);
                if (!g.activeInHierarchy) return;
            }
            foreach (Transform child in g.transform.children.ToList())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken && b.enabled).ToList()) Send(b, "OnDisable");
            foreach (Transform child in g.transform.children.ToList())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void Destroy(GameObject g, float delay) => doomed.Add((g, Time.time + delay));

        static void Kill(GameObject g)
        {
            if (g.destroyed) return;
            if (g.activeInHierarchy) Deactivate(g);
            foreach (GameObject o in Tree(g).ToList())
            {
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().Where(b => b.awoken)) Send(b, "OnDestroy");
                o.destroyed = true;
            }
            g.transform.SetParent(null);
            roots.Remove(g);
        }
    }
}
