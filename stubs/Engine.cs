// Stand-in for the Unity engine core (UnityEngine): the objects, components and values that the game's
// scripts call, run as the engine runs them (Awake, Start, Update, OnDestroy, coroutines). Every object is
// a UI object here, so each one has a RectTransform. The Host at the end plays the engine's own part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Copies the whole object tree of original under parent: public fields and transform values are
        /// copied, references inside the tree point at the copies, then Awake runs on the copies.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<object, object>();
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            GameObject copy = Clone(source, map);
            foreach(var pair in map)
            {
                // Only public instance fields are copied, whatever their type; Unity copies
                // serialized fields, including private ones marked SerializeField, and skips types
                // it cannot serialize.
                foreach(var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), map));
                }
            }
            copy.transform.SetParent(parent);
            Host.Awaken(copy);
            return (T)map[original];
        }

        private static GameObject Clone(GameObject source, Dictionary<object, object> map)
        {
            // The copy keeps the source's name; Unity adds a (Clone) suffix.
            var copy = new GameObject(source.name);
            copy.m_bActive = source.m_bActive;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach(var component in source.m_components.Skip(1))
            {
                map[component] = copy.Attach(component.GetType());
            }
            foreach(var child in source.transform.m_children)
            {
                Clone(child.gameObject, map).transform.SetParent(copy.transform);
            }
            return copy;
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if(value is Array array)
            {
                var copy = (Array)array.Clone();
                for(int i = 0; i < copy.Length; i ++)
                {
                    copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if(value != null && map.TryGetValue(value, out var mapped))
            {
                return mapped;
            }
            // Serializable classes are held by value, as the engine serializes them.
            if(value != null && !(value is Object) && !(value is string) && !value.GetType().IsValueType && (value.GetType().Attributes & TypeAttributes.Serializable) != 0)
            {
                // This copy is one level deep, so lists and classes inside it stay shared and
                // their references are not remapped; Unity copies serialized data at every depth
                // and remaps references within the copied tree.
                return typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(value, null);
            }
            return value;
        }

        public static void Destroy(Object obj)
        {
            // Passing a component fails this cast, where Unity destroys just that component.
            // Destruction here is immediate, while Unity completes it after the current Update
            // loop.
            var gameObject = (GameObject)obj;
            foreach(var child in gameObject.transform.m_children.ToArray())
            {
                Destroy(child.gameObject);
            }
            foreach(var behaviour in gameObject.m_components.OfType<MonoBehaviour>().Where(b => b.m_bAwoken))
            {
                Host.Call(behaviour, "OnDestroy");
            }
            gameObject.m_bDestroyed = true;
            gameObject.transform.SetParent(null);
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> s_roots = new List<GameObject>();
        internal List<Component> m_components = new List<Component>();
        internal bool m_bActive = true;
        internal bool m_bDestroyed;

        public GameObject(string name)
        {
            this.name = name;
            s_roots.Add(this);
            Attach(typeof(RectTransform));
        }

        public Transform transform => (Transform)m_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_bActive;
        public bool activeInHierarchy => m_bActive && !m_bDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Constructs a component here. As in the engine, a constructor or field initializer may not read
        /// Screen.height.
        /// </summary>
        internal Component Attach(Type type)
        {
            Screen.s_bConstructing = true;
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(type);
            }
            finally
            {
                Screen.s_bConstructing = false;
            }
            component.m_gameObject = this;
            m_components.Add(component);
            return component;
        }

        public void SetActive(bool bActive)
        {
            m_bActive = bActive;
            Host.Awaken(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Attach(typeof(T));
            Host.Awaken(this);
            return component;
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            // Inactive children are searched too, while Unity's GetComponentInChildren by default
            // returns only components on active objects.
            return new[] { GetComponent<T>() }.Concat(transform.m_children.Select(c => c.gameObject.GetComponentInChildren<T>())).FirstOrDefault(c => c != null);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool m_bAwoken;
        internal bool m_bStarted;

        public void StartCoroutine(IEnumerator routine)
        {
            Host.s_coroutines.Add(new Host.Routine { m_owner = this, m_routine = routine });
            Host.Resume(Host.s_coroutines[^1]);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        public Transform parent => m_parent;
        /// <summary>
        /// World position is the plain sum of local positions; Unity also applies each parent's
        /// rotation and scale.
        /// </summary>
        public Vector3 position => m_parent == null ? localPosition : m_parent.position + localPosition;

        /// <summary>
        /// The local position stays as it is, while Unity's SetParent by default keeps the world
        /// position and changes the local one.
        /// </summary>
        public void SetParent(Transform parent)
        {
            m_parent?.m_children.Remove(this);
            GameObject.s_roots.Remove(gameObject);
            m_parent = parent;
            if(parent != null)
            {
                parent.m_children.Add(this);
            }
            else if(!gameObject.m_bDestroyed)
            {
                GameObject.s_roots.Add(gameObject);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// rect is always sizeDelta centred on the pivot; in Unity it also depends on the anchors
        /// and the pivot.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 size => new Vector2(width, height);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        /// <summary>
        /// Gives hex such as #FFFFFF and drops alpha, while Unity's Color.ToString prints RGBA
        /// values.
        /// </summary>
        public override string ToString() => "#" + string.Concat(new[] { r, g, b }.Select(c => ((int)Math.Round(c * 255)).ToString("X2")));
    }

    /// <summary>
    /// A blank placeholder image of a given size.
    /// </summary>
    public class Sprite : Object
    {
        public Rect rect;
        public Sprite(string name, float width, float height) { this.name = name; rect = new Rect(0, 0, width, height); }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Resources/PATH.txt beside the program, or gives null.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only text files are read, and any T other than TextAsset gives null; Unity's
            // Resources.Load loads any asset type from Resources folders.
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } as T : null;
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

        /// <summary>
        /// Moves current toward target as a critically damped spring that takes about smoothTime.
        /// </summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            float fOmega = 2 / Math.Max(0.0001f, smoothTime);
            float x = fOmega * Time.deltaTime;
            float fDecay = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
            float fChange = current - target;
            float fTemp = (currentVelocity + fOmega * fChange) * Time.deltaTime;
            currentVelocity = (currentVelocity - fOmega * fTemp) * fDecay;
            return target + (fChange + fTemp) * fDecay;
        }
    }

    public static class Screen
    {
        internal static bool s_bConstructing;
        private static int s_nHeight = 1920;
        public static int width = 1080;

        public static int height
        {
            get => s_bConstructing ? throw new InvalidOperationException("get_height is not allowed to be called from a MonoBehaviour constructor (or instance field initializer), call it in Awake or Start instead.") : s_nHeight;
            set => s_nHeight = value;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1 / 60f;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal float m_fSeconds;
        public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
    }

    public class HideInInspector : Attribute
    {
    }

    /// <summary>
    /// The host's side of the engine: frames, touches and a dump of what the screen shows.
    /// </summary>
    public static class Host
    {
        internal class Routine
        {
            public MonoBehaviour m_owner;
            public IEnumerator m_routine;
            public float m_fWait;
        }

        internal static List<Routine> s_coroutines = new List<Routine>();
        private static GameObject s_pressed;
        private static bool s_bDragged;

        public static void Reset()
        {
            foreach(var root in GameObject.s_roots.ToArray())
            {
                Object.Destroy(root);
            }
            s_coroutines.Clear();
            DG.Tweening.DOTween.s_tweens.Clear();
            Purchasing.CodelessIAPStoreListener.Instance = new Purchasing.CodelessIAPStoreListener();
            Screen.width = 1080;
            Screen.height = 1920;
        }

        internal static void Call(MonoBehaviour behaviour, string method)
        {
            for(var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if(info != null)
                {
                    info.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }

        internal static void Awaken(GameObject gameObject)
        {
            if(!gameObject.activeInHierarchy)
            {
                return;
            }
            foreach(var behaviour in gameObject.m_components.OfType<MonoBehaviour>().Where(b => !b.m_bAwoken).ToArray())
            {
                behaviour.m_bAwoken = true;
                Call(behaviour, "Awake");
            }
            foreach(var child in gameObject.transform.m_children.ToArray())
            {
                Awaken(child.gameObject);
            }
        }

        internal static void Resume(Routine routine)
        {
            // A routine stops only when its object is destroyed; Unity also stops coroutines when
            // the object is deactivated.
            if(routine.m_owner.gameObject.m_bDestroyed || !routine.m_routine.MoveNext())
            {
                s_coroutines.Remove(routine);
                return;
            }
            routine.m_fWait = (routine.m_routine.Current as WaitForSeconds)?.m_fSeconds ?? 0;
        }

        private static IEnumerable<GameObject> Active() => GameObject.s_roots.ToArray().SelectMany(Active);

        private static IEnumerable<GameObject> Active(GameObject gameObject)
        {
            return gameObject.activeInHierarchy ? new[] { gameObject }.Concat(gameObject.transform.m_children.ToArray().SelectMany(c => Active(c.gameObject))) : new GameObject[0];
        }

        /// <summary>
        /// One frame: Start and Update on active behaviours, then coroutines, then tweens.
        /// </summary>
        public static void Step(float fDeltaTime = 1 / 60f)
        {
            Time.deltaTime = fDeltaTime;
            foreach(var behaviour in Active().SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToArray())
            {
                if(behaviour.gameObject.activeInHierarchy)
                {
                    if(!behaviour.m_bStarted)
                    {
                        behaviour.m_bStarted = true;
                        Call(behaviour, "Start");
                    }
                    Call(behaviour, "Update");
                }
            }
            foreach(var routine in s_coroutines.ToArray())
            {
                routine.m_fWait -= fDeltaTime;
                if(routine.m_fWait <= 0)
                {
                    Resume(routine);
                }
            }
            DG.Tweening.DOTween.Step(fDeltaTime);
        }

        public static void Wait(float fSeconds)
        {
            for(float t = 1 / 60f; t <= fSeconds + 0.001f; t += 1 / 60f)
            {
                Step();
            }
        }

        private static void Send<T>(GameObject target, Action<T, EventSystems.PointerEventData> handle)
        {
            for(var t = target.transform; t != null; t = t.parent)
            {
                var handler = t.gameObject.GetComponent<T>();
                if(handler != null)
                {
                    if(t.gameObject.activeInHierarchy)
                    {
                        handle(handler, new EventSystems.PointerEventData { position = Input.mousePosition });
                    }
                    return;
                }
            }
        }

        public static void Press(GameObject target)
        {
            s_pressed = target;
            s_bDragged = false;
            Input.mousePosition = target.transform.position + new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Send<EventSystems.IPointerDownHandler>(target, (h, e) => h.OnPointerDown(e));
        }

        /// <summary>
        /// Moves the pressed finger by fDY: a drag event (after a begin drag on the first move), then one frame.
        /// </summary>
        public static void Move(float fDY)
        {
            Input.mousePosition += new Vector3(0, fDY, 0);
            if(!s_bDragged)
            {
                s_bDragged = true;
                Send<EventSystems.IBeginDragHandler>(s_pressed, (h, e) => h.OnBeginDrag(e));
            }
            Send<EventSystems.IDragHandler>(s_pressed, (h, e) => h.OnDrag(e));
            Step();
        }

        /// <summary>
        /// Lifts the finger after a last move of fDY: up, click on the pressed object, then end drag.
        /// </summary>
        public static void Release(float fDY = 0)
        {
            Input.mousePosition += new Vector3(0, fDY, 0);
            Send<EventSystems.IPointerUpHandler>(s_pressed, (h, e) => h.OnPointerUp(e));
            Send<EventSystems.IPointerClickHandler>(s_pressed, (h, e) => h.OnPointerClick(e));
            if(s_bDragged)
            {
                Send<EventSystems.IEndDragHandler>(s_pressed, (h, e) => h.OnEndDrag(e));
            }
        }

        public static void Tap(GameObject target)
        {
            Press(target);
            Release();
        }

        /// <summary>
        /// Lists the active objects, numbered, with their screen position and their text or colour.
        /// </summary>
        public static string Dump(List<GameObject> shown)
        {
            shown.Clear();
            shown.AddRange(Active());
            return string.Concat(shown.Select((g, i) =>
            {
                var position = g.transform.position;
                string line = $"{i,3} {new string(' ', Depth(g.transform) * 2)}{g.name} ({position.x:0}, {position.y:0})";
                var text = g.GetComponent<UI.Text>();
                var image = g.GetComponent<UI.Image>();
                line += text != null ? $" \"{text.text}\"" : image != null ? $" {image.color} {image.sprite?.name}".TrimEnd() : "";
                var scale = g.transform.localScale;
                return line + (scale.x != 1 ? $" scale {scale.x:0.00}" : "") + "\n";
            }));
        }

        private static int Depth(Transform transform) => transform.parent == null ? 0 : Depth(transform.parent) + 1;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent<T0>
    {
        private UnityAction<T0> m_calls;
        public void AddListener(UnityAction<T0> call) => m_calls += call;
        public void Invoke(T0 arg0) => m_calls?.Invoke(arg0);
    }
}
