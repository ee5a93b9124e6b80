// Stand-in for the Unity engine (UnityEngine.dll), which can't be had here. It holds only the members that the mod
// and the game stand-in call, doing their plain work on a scene of GameObjects kept in memory; nothing is drawn.
// Engine is the stand-in's own: Engine.RunFrame() runs one frame, Engine.NewScene() empties the scene.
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
        public virtual string name { get; set; }

        /// <summary>
        /// Only a null reference tests false in this stub; in Unity an object that has been
        /// destroyed tests false as well.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;

        // Copies a GameObject with its children and components, pointing references inside the copy at the copy.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copies = new Dictionary<object, object>();
            // Only a GameObject can be copied here, since a component original gives null at this
            // cast, while Unity copies from a component too; nor does Awake run on the copy's
            // behaviours, as Unity's does for an active copy.
            GameObject copy = (original as GameObject).CopyInto(parent, copies);
            foreach (var pair in copies.Where(p => p.Key is Component && p.Key is not Transform))
                for (Type type = pair.Key.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
            copy.name = original.name + "(Clone)";
            return copy as T;
        }

        static object Remap(object value, Dictionary<object, object> copies)
        {
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), copies), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, copies));
                return copy;
            }
            return value is Object o && copies.TryGetValue(o, out object mapped) ? mapped : value;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes in this stub; Unity also calls OnEnable or OnDisable on the
        /// behaviours when the object turns on or off.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        // By name, or by the end of a path such as "island/dock"; only active objects of the scene are found.
        public static GameObject Find(string name) => scene.FirstOrDefault(g => g.activeInHierarchy && ("/" + g.Path()).EndsWith("/" + name));
        string Path() => transform.parent ? transform.parent.gameObject.Path() + "/" + name : name;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// Awake runs at once here even on an inactive object; Unity holds Awake back until the
        /// object is active and then calls OnEnable too.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeSelf) return new T[0];
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        internal GameObject CopyInto(Transform parent, Dictionary<object, object> copies)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Skip(1))
            {
                var copied = (Component)Activator.CreateInstance(component.GetType());
                copied.gameObject = copy;
                copy.components.Add(copied);
                copies[component] = copied;
            }
            foreach (Transform child in transform.children) child.gameObject.CopyInto(copy.transform, copies);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public enum Space { World, Self }

    // A parent set here keeps the child's local position, rotation and scale.
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent { get => parentTransform; set => SetParent(value); }
        /// <summary>
        /// Unity's one-argument SetParent and its parent setter keep the world pose instead,
        /// changing the local values to match.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/')) found = found?.children.FirstOrDefault(c => c.name == part);
            return found;
        }

        // Both about the object's own axes (Space.Self), the only space that the mod uses.
        public void Rotate(Vector3 axis, float angle, Space relativeTo) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        public void Translate(Vector3 translation, Space relativeTo) => localPosition = localPosition + localRotation * translation;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        // Runs the routine to its first yield, then on once a frame.
        public void StartCoroutine(IEnumerator routine)
        {
            // Any yielded value, WaitForEndOfFrame too, resumes at the next RunFrame; Unity
            // honours yield instructions, with WaitForEndOfFrame resuming late in the same frame.
            if (routine.MoveNext()) coroutines.Add(routine);
        }

        /// <summary>
        /// Only active objects' behaviours get here, so a deactivated object's routines pause and
        /// resume later; Unity stops them on deactivation.
        /// </summary>
        internal void ResumeCoroutines()
        {
            foreach (IEnumerator routine in coroutines.ToArray())
                if (!routine.MoveNext()) coroutines.Remove(routine);
        }

        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public static class Engine
    {
        public static void NewScene() => GameObject.scene.Clear();

        // Start once for each behaviour of the active objects, then Update, then the coroutines resume.
        public static void RunFrame()
        {
            var behaviours = GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in behaviours) behaviour.Call("Update");
            foreach (MonoBehaviour behaviour in behaviours) behaviour.ResumeCoroutines();
        }
    }

    public class WaitForEndOfFrame { }

    public static class Time
    {
        /// <summary>
        /// Fixed here; Unity's deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public class Rigidbody : Component { }

    public class HingeJoint : Component
    {
        public Rigidbody connectedBody;
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> game = new Dictionary<string, Shader>();
        internal Shader(string name) => this.name = name;
        /// <summary>
        /// Any name gives a shader, made on first request and kept; Unity returns null for a name
        /// it does not find.
        /// </summary>
        public static Shader Find(string name) => game.TryGetValue(name, out Shader shader) ? shader : game[name] = new Shader(name);
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) => this.shader = shader;
        public Material(Material source) : this(source.shader) => name = source.name;
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials;
        Material[] instances;
        // The renderer's own copies of its materials, made on first use.
        public Material[] materials => instances ??= sharedMaterials.Select(m => new Material(m) { name = m.name + " (Instance)" }).ToArray();
    }

    // Reads the plain-text placeholder of a bundle: one line an object, its path from the bundle's top, then its
    // components, tab-separated: "Type", "Type:field=path" (a reference to another object) or "Renderer:material".
    public class AssetBundle : Object
    {
        readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
        static readonly HashSet<string> loaded = new HashSet<string>();
        string path;

        // A bundle that is loaded already can't be loaded again until it is unloaded: null is returned.
        public static AssetBundle LoadFromFile(string path)
        {
            if (!loaded.Add(path))
            {
                Debug.LogError("AssetBundle " + path + " is loaded already");
                return null;
            }
            var bundle = new AssetBundle { path = path };
            var shader = new Shader("Standard");
            var links = new List<Action>();
            foreach (string[] line in File.ReadAllLines(path).Where(l => l != "" && !l.StartsWith("#")).Select(l => l.Split('\t')))
            {
                int slash = line[0].LastIndexOf('/');
                var go = new GameObject(line[0].Substring(slash + 1));
                GameObject.scene.Remove(go);
                if (slash > 0) go.transform.SetParent(bundle.objects[line[0].Substring(0, slash)].transform);
                bundle.objects[line[0]] = go;
                foreach (string[] spec in line.Skip(1).Select(s => s.Split(':', '=')))
                {
                    // AddComponent runs Awake on each component of the bundle's objects; Unity
                    // runs no Awake on assets loaded from a bundle.
                    Component component = go.AddComponent(typeof(Object).Assembly.GetTypes().First(t => t.Name == spec[0]));
                    if (component is Renderer renderer)
                        renderer.sharedMaterials = new[] { new Material(shader) { name = spec[1] } };
                    else if (spec.Length > 1)
                        links.Add(() =>
                        {
                            FieldInfo field = component.GetType().GetField(spec[1]);
                            GameObject target = bundle.objects[spec[2]];
                            field.SetValue(component, field.FieldType == typeof(GameObject) ? target : target.components.First(field.FieldType.IsInstanceOfType));
                        });
                }
            }
            links.ForEach(link => link());
            return bundle;
        }

        // By asset path: "Assets/Exploration/BOAT X.prefab" is the bundle's top object "BOAT X".
        public Object LoadAsset(string name) => objects.GetValueOrDefault(System.IO.Path.GetFileNameWithoutExtension(name));

        // Assets loaded from the bundle stay usable.
        public void Unload(bool unloadAllLoadedObjects) => loaded.Remove(path);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * MathF.PI / 360f;
            float s = MathF.Sin(half) / MathF.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
        }

        // Degrees; about z, then x, then y, as Unity turns them.
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1f, 0f, 0f)) * AngleAxis(z, new Vector3(0f, 0f, 1f));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion turned = q * new Quaternion(v.x, v.y, v.z, 0f) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(turned.x, turned.y, turned.z);
        }
    }
}
