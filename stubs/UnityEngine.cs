// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): the
// members this game's scripts call, with GameObjects, activation, messages, coroutines, Instantiate
// and input. The frame loop that Unity runs is UnityEngine.SceneManagement.Engine, driven by the host.
// Nothing is rendered; rotation is not modelled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color Lerp(Color from, Color to, float t) => new Color(from.r + (to.r - from.r) * t,
            from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
    }

    /// <summary>Translation only, as rotation and scale are not modelled.</summary>
    public struct Matrix4x4
    {
        public Vector3 translation;
        public Vector3 MultiplyPoint(Vector3 point) => point + translation;
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
    }

    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        public static float time => (float)Engine.time;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static string dataPath = "Assets";
        /// <summary>
        /// A fixed folder under the local application data, where Unity builds the path from
        /// company and product names.
        /// </summary>
        public static string persistentDataPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MazeTrail");
        public static int targetFrameRate;
    }

    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        public static ScreenOrientation orientation;
    }

    /// <summary>Mouse button 0 and its position, set by the host before each frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool held, wasHeld;
        /// <summary>
        /// Only button 0 is modelled. Any other button reads false here, where Unity reports its
        /// real state.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
        public static void SetPointer(bool down, Vector3 position) { held = down; mousePosition = position; }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also writes public properties, where Unity's JsonUtility writes only public
        /// and [SerializeField] fields.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite);
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Destroys at once, not at the end of the frame as Unity does, and never sends OnDestroy.
        /// A component passed in becomes null here and nothing happens, where Unity removes that
        /// component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj as GameObject);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        public Transform transform { get; private set; }
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>A RectTransform among the types becomes the transform, as in Unity.</summary>
        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            _Attach(transform);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = _Attach((Component)Activator.CreateInstance(type, true));
            Engine.Awaken(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Includes components on inactive children, where Unity's default call skips them.
        /// GetComponentInChildren takes the first of this list, so it too can return an inactive
        /// component.
        /// </summary>
        public List<T> GetComponentsInChildren<T>()
        {
            var result = components.OfType<T>().ToList();
            foreach (var child in transform.children)
                result.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return result;
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            Engine.Refresh(this, was);
        }

        internal Component _Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                Engine.behaviours.Add(behaviour);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public Vector3 position
        {
            // The parent's scale is ignored, where Unity scales the local position by it.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Matrix4x4 localToWorldMatrix => new Matrix4x4 { translation = position };

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            bool was = gameObject.activeInHierarchy;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
                position = world;
            Engine.Refresh(gameObject, was);
        }
    }

    /// <summary>The anchored position moves with the local position.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, enabledSent, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal double wakeTime;
        internal int wakeFrame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A blank mesh holds no vertices; combining moves each part's vertices by its matrix.</summary>
    public class Mesh : Object
    {
        public List<Vector3> vertices = new List<Vector3>();

        public void CombineMeshes(CombineInstance[] combine)
        {
            vertices = combine.SelectMany(c => c.mesh.vertices.Select(c.transform.MultiplyPoint)).ToList();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself, where Unity's mesh getter hands the filter its own copy.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
    }

    public class AudioClip : Object { }

    /// <summary>Prints the clip it plays.</summary>
    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log($"Sound: {clip?.name}");
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    /// <summary>onClick stands for the listeners the scene wires; a click on an inactive button does nothing.</summary>
    public class Button : Component
    {
        /// <summary>
        /// A plain C# event, where Unity's Button exposes a UnityEvent filled through AddListener.
        /// Click also ignores interactable, which Unity checks before invoking.
        /// </summary>
        public event Action onClick;

        public void Click()
        {
            if (gameObject.activeInHierarchy)
                onClick?.Invoke();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Unity's player loop: messages sent by name, Start before the first Update, coroutines and
    /// tweens stepped each frame. While loading is set, no Awake or OnEnable is sent.
    /// </summary>
    public static class Engine
    {
        public static bool loading;
        public static int frameCount;
        internal static double time;
        internal static float deltaTime;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Clears every stand-in's state for a new run of the scene.</summary>
        public static void Reset()
        {
            loading = false;
            frameCount = 0;
            time = 0;
            behaviours.Clear();
            _coroutines.Clear();
            Input.held = Input.wasHeld = false;
            DG.Tweening.DOTween.tweens.Clear();
            RemoteSettings.Reset();
            Facebook.Unity.FB.IsInitialized = false;
            UnityEngine.Purchasing.Billing.answerPaid = false;
        }

        /// <summary>
        /// Sends no LateUpdate or FixedUpdate, which Unity's player loop does.
        /// </summary>
        public static void Frame(float dt)
        {
            frameCount++;
            time += dt;
            deltaTime = dt;
            var live = behaviours.ToList();
            foreach (var behaviour in live.Where(b => !b.started && b.gameObject.activeInHierarchy))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in live.Where(b => b.started && b.gameObject.activeInHierarchy))
                Send(behaviour, "Update");
            // A small tolerance keeps a wait of n frames from slipping a frame on float rounding.
            foreach (var coroutine in _coroutines.ToList())
                if (!coroutine.done && frameCount >= coroutine.wakeFrame && time + 1e-5 >= coroutine.wakeTime)
                    _Step(coroutine);
            _coroutines.RemoveAll(c => c.done);
            DG.Tweening.DOTween.Step(dt);
            Input.wasHeld = Input.held;
        }

        public static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var key = (behaviour.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
                _messages[key] = method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(behaviour, args);
        }

        public static void Broadcast(string message, params object[] args)
        {
            foreach (var behaviour in behaviours.Where(b => b.gameObject.activeInHierarchy).ToList())
                Send(behaviour, message, args);
        }

        /// <summary>Sends Awake (once) and OnEnable to each behaviour of the tree that is now active.</summary>
        public static void Awaken(GameObject root)
        {
            if (loading || !root.activeInHierarchy)
                return;
            foreach (var behaviour in root.components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
                if (!behaviour.enabledSent && root.activeInHierarchy)
                {
                    behaviour.enabledSent = true;
                    Send(behaviour, "OnEnable");
                }
            }
            foreach (var child in root.transform.children.ToList())
                Awaken(child.gameObject);
        }

        /// <summary>Sends the messages for a change of activeInHierarchy from what it was.</summary>
        internal static void Refresh(GameObject root, bool wasActive)
        {
            if (wasActive && !root.activeInHierarchy)
                Disable(root);
            else if (!wasActive && root.activeInHierarchy)
                Awaken(root);
        }

        internal static void Disable(GameObject root)
        {
            foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>().Where(b => b.enabledSent && !b.gameObject.activeInHierarchy))
            {
                behaviour.enabledSent = false;
                _coroutines.Where(c => c.owner == behaviour).ToList().ForEach(c => c.done = true);
                Send(behaviour, "OnDisable");
            }
        }

        internal static void Destroy(GameObject root)
        {
            if (root == null || root.destroyed)
                return;
            root.destroyed = true;
            Disable(root);
            foreach (var obj in root.GetComponentsInChildren<Transform>())
                obj.gameObject.destroyed = true;
            root.transform.SetParent(null);
            behaviours.RemoveAll(b => b.gameObject.destroyed);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            _coroutines.Add(coroutine);
            _Step(coroutine);
            return coroutine;
        }

        private static void _Step(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                coroutine.done = true;
                return;
            }
            coroutine.wakeFrame = frameCount + 1;
            coroutine.wakeTime = coroutine.routine.Current is WaitForSeconds wait ? time + wait.seconds : 0;
        }

        /// <summary>
        /// Copies the tree and each component's serialized fields (public or [SerializeField]);
        /// references to parts of the original point at the clone's own parts. Sends no message.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            var clone = _CloneTree(original, null, map);
            loading = wasLoading;
            // Unlike Unity's Instantiate, a serializable value that is neither an Object nor a
            // generic list, arrays included, is shared with the original rather than copied.
            foreach (var pair in map.Where(p => p.Key is Component))
                for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                            field.SetValue(pair.Value, _CopyValue(field.GetValue(pair.Key), map));
            return clone;
        }

        private static GameObject _CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            // Keeps the original name, where Unity's Instantiate appends (Clone).
            var clone = new GameObject(original.name, original.transform.GetType());
            clone.SetActive(original.activeSelf);
            map[original] = clone;
            map[original.transform] = clone.transform;
            clone.transform.SetParent(parent, false);
            foreach (var component in original.components.Where(c => !(c is Transform)))
                map[component] = clone._Attach((Component)Activator.CreateInstance(component.GetType(), true));
            foreach (var child in original.transform.children)
                _CloneTree(child.gameObject, clone.transform, map);
            return clone;
        }

        private static object _CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
                return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    copy.Add(_CopyValue(item, map));
                return copy;
            }
            return value;
        }
    }
}
