// Stand-in for the Unity engine, not the engine: plain objects, hierarchy copies and a frame loop,
// with only what src/ and the game's part (example/, tests/) call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of what the engine tracks; a destroyed one compares equal to null.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = (object)a == null || a.destroyed;
            bool bGone = (object)b == null || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Copy(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Instantiate(original, parent, false);
        }

        /// <summary>
        /// True keeps the original's world pose; false puts its local pose under the parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
        {
            var copy = Copy(original);
            if (worldPositionStays)
            {
                copy.transform.position = original.transform.position;
                copy.transform.rotation = original.transform.rotation;
            }
            copy.transform.SetParent(parent, worldPositionStays);
            return copy;
        }

        public static void Destroy(GameObject obj)
        {
            // Destruction takes effect at once here: the objects drop out of searches and are
            // unparented immediately. Unity delays this to the end of the current frame and calls
            // OnDestroy.
            foreach (var part in obj.Tree().ToList())
            {
                part.destroyed = true;
                part.components.ForEach(c => c.destroyed = true);
                GameObject.all.Remove(part);
            }
            obj.transform.SetParent(null, true);
        }

        public static T[] FindObjectsOfType<T>()
        {
            // Results here follow creation order; Unity does not promise any order.
            return GameObject.all.Where(g => g.live).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        /// <summary>
        /// Copies the hierarchy with the public fields of its components; references to objects
        /// inside it, in lists too, point at the copies.
        /// </summary>
        static GameObject Copy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (!field.IsInitOnly)
                    {
                        // Values other than objects inside the copied hierarchy and generic lists
                        // are assigned by reference, so a plain class or array in a field is
                        // shared with the original; Unity makes a separate copy of serializable
                        // ones.
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
                    }
                }
            }
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.SetParent(parent, false);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            }
            foreach (var child in original.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj && map.TryGetValue(obj, out var copy))
            {
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copies = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copies.Add(Remap(item, map));
                }
                return copies;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        public string name;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            all.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Active and in the scene rather than in an asset.
        /// </summary>
        internal bool live
        {
            get { return activeInHierarchy && !transform.root.gameObject.asset; }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here; Unity also calls OnEnable or OnDisable.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake runs here, on AddComponent or later, unlike Unity, which calls Awake at
            // once on an active object.
            return (T)Attach(new T());
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        }

        /// <summary>
        /// Calls the named method on every behaviour of this object, as a collision does.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            // A method name that no behaviour has is silently ignored here, whereas Unity's
            // default SendMessage logs an error for a missing receiver.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                EngineLoop.Call(behaviour, methodName, value);
            }
        }

        internal IEnumerable<GameObject> Tree()
        {
            return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get; private set; }

        public Transform root
        {
            get { return parent == null ? this : parent.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 position
        {
            // Positions here ignore scale, which this Transform lacks; Unity's positions include
            // the parents' scale.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            EngineLoop.Run(this, routine, null);
        }

        public void StartCoroutine(string methodName)
        {
            EngineLoop.Run(this, (IEnumerator)EngineLoop.Call(this, methodName, null), methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.routines.RemoveAll(r => r.owner == this && r.body == routine);
        }

        /// <summary>
        /// Stops only the coroutines started by this name.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            EngineLoop.routines.RemoveAll(r => r.owner == this && r.name == methodName);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    /// <summary>
    /// The engine's player loop, stepped by the game's part: one Step is one frame.
    /// </summary>
    public static class EngineLoop
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public string name;
            public int frame;
            public float until;
        }

        internal static readonly List<Routine> routines = new List<Routine>();
        static int frame;

        /// <summary>
        /// Pending Starts, Updates, the game's FVRUpdate on its interactive objects, then the
        /// coroutines that are due.
        /// </summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            // Only Start and Update are called, not Awake, OnEnable, FixedUpdate or LateUpdate as
            // in Unity's loop.
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            for (var pending = Live().Where(b => !b.started).ToList(); pending.Count > 0; pending = Live().Where(b => !b.started).ToList())
            {
                foreach (var behaviour in pending.Where(b => b != null))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start", null);
                }
            }
            foreach (var behaviour in Live().Where(b => b.started).ToList().Where(b => b != null))
            {
                Call(behaviour, "Update", null);
            }
            foreach (var interactive in Live().OfType<FistVR.FVRInteractiveObject>().ToList().Where(b => b != null))
            {
                if (interactive.m_hand != null)
                {
                    interactive.UpdateInteraction(interactive.m_hand);
                }
                interactive.FVRUpdate();
            }
            foreach (var routine in routines.ToList())
            {
                if (routines.Contains(routine) && routine.frame < frame && Time.time >= routine.until)
                {
                    Advance(routine);
                }
            }
        }

        /// <summary>
        /// Takes a prefab out of the scene, as an asset: it runs nothing until instantiated.
        /// </summary>
        public static void Asset(GameObject prefab)
        {
            prefab.asset = true;
        }

        /// <summary>
        /// Unloads the scene and its coroutines, as loading a new scene would.
        /// </summary>
        public static void Reset()
        {
            GameObject.all.ToList().ForEach(Object.Destroy);
            routines.Clear();
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            return GameObject.all.Where(g => g.live).SelectMany(g => g.components).OfType<MonoBehaviour>();
        }

        /// <summary>
        /// Finds a method by name from the most derived type down, private ones too, as the
        /// engine does for Start, Update and messages.
        /// </summary>
        internal static object Call(MonoBehaviour target, string name, object argument)
        {
            var arguments = argument == null ? new object[0] : new[] { argument };
            for (var type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arguments.Length);
                if (method != null)
                {
                    // An exception thrown by Start, Update or a message reaches the caller of Step
                    // here, whereas Unity logs it and goes on with the other behaviours.
                    return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the first step at once, as StartCoroutine does; later steps run in later frames.
        /// </summary>
        internal static void Run(MonoBehaviour owner, IEnumerator body, string name)
        {
            var routine = new Routine { owner = owner, body = body, name = name };
            routines.Add(routine);
            Advance(routine);
        }

        static void Advance(Routine routine)
        {
            // A coroutine stops here only when its owner is destroyed; Unity also stops it when
            // the owner's GameObject is deactivated.
            if (routine.owner == null || !routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            routine.frame = frame;
            // Only WaitForSeconds is recognised; any other yielded value, including a yielded
            // IEnumerator, resumes on the next frame, whereas Unity runs a yielded IEnumerator to
            // its end first.
            routine.until = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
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

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        /// <summary>
        /// Upper bound exclusive.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return minInclusive < maxExclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;
        }

        /// <summary>
        /// Upper bound inclusive.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Environment" };
        int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
        }
    }

    public static class Physics
    {
        /// <summary>
        /// True when the segment crosses an active BoxCollider on one of the mask's layers.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            // Only BoxColliders count, their boxes ignore rotation and scale, and a segment
            // starting inside a box counts as a hit. Unity checks every collider type, turns boxes
            // with their transform, and misses colliders that contain the start point.
            return GameObject.all.Where(g => g.live && (layerMask & 1 << g.layer) != 0)
                .SelectMany(g => g.components).OfType<BoxCollider>().Any(box => box.Crosses(start, end));
        }
    }

    /// <summary>
    /// An axis-aligned box around its object's position.
    /// </summary>
    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal bool Crosses(Vector3 start, Vector3 end)
        {
            var middle = transform.position + center;
            float enter = 0f, leave = 1f;
            for (int axis = 0; axis < 3; axis++)
            {
                float min = middle[axis] - size[axis] / 2f, max = middle[axis] + size[axis] / 2f;
                float from = start[axis], along = end[axis] - start[axis];
                if (along == 0f)
                {
                    if (from < min || from > max)
                    {
                        return false;
                    }
                    continue;
                }
                float a = (min - from) / along, b = (max - from) / along;
                enter = Math.Max(enter, Math.Min(a, b));
                leave = Math.Min(leave, Math.Max(a, b));
            }
            return enter <= leave;
        }
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    /// <summary>
    /// No device plays here; SM.Played shows what would have sounded.
    /// </summary>
    public class AudioSource
    {
        public void Stop()
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}
