// Unity 引擎的替身（stand-in），不是 Unity：只有本项目调用的成员，让脚本在引擎外运行。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // 深拷贝物体及其子物体、组件；指向原物体层级内部的字段改指副本
        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = copyTree(original, map);
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        if (v is Object o && map.ContainsKey(o)) f.SetValue(c, map[o]);
                        else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                        {
                            Array b = (Array)a.Clone();
                            for (int i = 0; i < b.Length; i++)
                            {
                                if (b.GetValue(i) is Object e && map.ContainsKey(e)) b.SetValue(map[e], i);
                            }
                            f.SetValue(c, b);
                        }
                    }
                }
            }
            if (parent != null) copy.transform.parent = parent;
            return copy;
        }

        static GameObject copyTree(GameObject o, Dictionary<Object, Object> map)
        {
            var g = new GameObject(o.name);
            g.SetActive(o.activeSelf);
            map[o] = g;
            map[o.transform] = g.transform;
            g.transform.localPosition = o.transform.localPosition;
            g.transform.localScale = o.transform.localScale;
            foreach (Component c in o.components.Skip(1).ToList())
            {
                var k = (Component)c.MemberwiseClone();
                map[c] = k;
                g.attach(k);
            }
            foreach (Transform ch in o.transform.children.ToList()) copyTree(ch.gameObject, map).transform.parent = g.transform;
            return g;
        }

        /// <summary>
        /// Includes components on inactive GameObjects, which Unity's FindObjectsOfType skips by
        /// default.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object => PlayerLoop.objects.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.step(routine);

        public static void print(object message) => Console.WriteLine(message);

        internal void call(string method)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            // A missing method is skipped silently, whereas Unity's SendMessage logs an error when
            // there is no receiver.
            if (m != null) m.Invoke(this, null);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            attach(c);
            return c;
        }

        internal void attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            PlayerLoop.objects.Add(c);
            if (c is MonoBehaviour b)
            {
                b.started = false;
                // Awake runs even on an inactive GameObject; Unity defers it until the object is
                // activated.
                b.call("Awake");
            }
        }

        // 宿主用它送达 OnMouseDown、OnMouseEnter 和按钮点击
        public void SendMessage(string method)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.call(method);
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent != null) _parent.children.Remove(this);
                _parent = value;
                if (value != null) value.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Only parent positions are added; Unity also applies parent scale and rotation.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 p = _parent == null ? new Vector3(1, 1, 1) : _parent.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }
    }

    // 宿主的帧循环：自己的时钟，Start、Update 和协程
    public static class PlayerLoop
    {
        internal static List<Component> objects = new List<Component>();
        static List<KeyValuePair<float, IEnumerator>> routines = new List<KeyValuePair<float, IEnumerator>>();
        static float time;

        public static bool waiting => routines.Count > 0;

        public static void newScene()
        {
            objects.Clear();
            routines.Clear();
            time = 0;
        }

        internal static void step(IEnumerator routine)
        {
            if (!routine.MoveNext()) return;
            // Only WaitForSeconds delays the routine; any other yielded value resumes it next
            // frame, whereas Unity waits on a yielded nested coroutine.
            WaitForSeconds w = routine.Current as WaitForSeconds;
            routines.Add(new KeyValuePair<float, IEnumerator>(time + (w == null ? 0 : w.seconds), routine));
        }

        public static void frame(float seconds)
        {
            time += seconds;
            List<MonoBehaviour> bs = objects.OfType<MonoBehaviour>().ToList();
            // Start and Update reach behaviours on inactive GameObjects too; Unity calls neither
            // there.
            foreach (MonoBehaviour b in bs.Where(b => !b.started))
            {
                b.started = true;
                b.call("Start");
            }
            foreach (MonoBehaviour b in bs) b.call("Update");
            foreach (var r in routines.Where(r => r.Key <= time + 0.001f).ToList())
            {
                routines.Remove(r);
                step(r.Value);
            }
            Input.endFrame();
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public static Vector3 zero => new Vector3(0, 0);
        public static Vector3 down => new Vector3(0, -1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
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

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Random
    {
        static System.Random r = new System.Random();
        /// <summary>
        /// Uses System.Random, so a given seed yields a different sequence than Unity's generator
        /// does.
        /// </summary>
        public static void InitState(int seed) => r = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : r.Next(min, max);
        public static float Range(float min, float max) => min + (float)r.NextDouble() * (max - min);
    }

    public static class Input
    {
        static bool down, held;
        static float scroll;
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta => new Vector2(0, scroll);
        /// <summary>
        /// The button argument is ignored, whereas Unity tracks each button separately.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => down;
        public static bool GetMouseButton(int button) => held;

        // 宿主按下、松开鼠标，滚动滚轮
        public static void press() => down = held = true;
        public static void release() => held = false;
        public static void scrollBy(float y) => scroll = y;
        internal static void endFrame()
        {
            down = false;
            scroll = 0;
        }
    }

    public class TextMesh : Component { public string text; }
    public class Renderer : Component { public Bounds bounds; }
    public class Sprite : Object { }
    public class SpriteRenderer : Renderer { public Sprite sprite; }
    public class Collider2D : Component { public bool enabled = true; }
    public class BoxCollider2D : Collider2D { public Vector2 size, offset; }
    public class SerializeField : Attribute { }

    public class LineRenderer : Renderer
    {
        public int positionCount = 2;
        public Vector3[] positions;
        public void SetPositions(Vector3[] points) => positions = points;
    }

    public class Animator : Component
    {
        public string state;
        public void Play(string stateName) => state = stateName;
    }

    public class AudioSource : Component
    {
        public bool isPlaying;
        /// <summary>
        /// isPlaying stays true until Stop, whereas Unity's becomes false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;
        /// <summary>
        /// Takes the first Camera found, whereas Unity returns the enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();
        /// <summary>
        /// Returns the input unchanged, whereas Unity projects the point through the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }
    public class Slider : Component { public float value; }
}

namespace UnityEngine.SceneManagement
{
    public class SceneManager { }
}
