// Stand-in for the Unity engine (UnityEngine), which can't be had here: the object model.
// Objects, game objects, components, the transform tree and behaviours, with only the members
// the project calls. The engine's work behind them (activation, frames, coroutines) is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the Unity object model: a destroyed object compares equal to null, and game objects
    /// own a component list whose first entry is their Transform or RectTransform. Lookups go
    /// through Engine's active-object and active-component lists. Activation changes, component
    /// additions and reparenting go through Engine.RefreshActivation. Transforms hold parent and
    /// child links and build world position, rotation and scale by walking up the parents.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        // A destroyed object compares equal to null and is false, as in the engine.
        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        /// <summary>
        /// This does nothing in this stub, unlike Unity, which keeps the object through later scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            // There is one scene and it is never unloaded.
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Instantiate(original, position, rotation);
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Engine.ActiveComponents().Where(type.IsInstanceOfType).ToArray();
            var result = Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return (Object[])result;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] private Transform transformValue;

        public string tag = "Untagged";

        public GameObject(string name, params Type[] components) : this(name, true, components)
        {
        }

        internal GameObject(string name, bool active, params Type[] components)
        {
            this.name = name;
            activeSelfValue = active;
            Engine.Register(this);
            transformValue = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t))
                    AddComponent(t);
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue)
                    return false;
                var parent = transformValue == null ? null : transformValue.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            activeSelfValue = value;
            Engine.RefreshActivation(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectValue = this;
            components.Add(c);
            Engine.Register(c);
            if (activeInHierarchy)
                Engine.RefreshActivation(this);
            return c;
        }

        public T GetComponent<T>()
        {
            return transform.GetComponent<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            Engine.SendMessage(this, methodName, value, false);
        }

        /// <summary>
        /// Only an exact whole-name match is found here; Unity also accepts a path separated by '/'
        /// and walks the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.ActiveObjects().FirstOrDefault(o => o.name == name);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return Engine.ActiveObjects().FirstOrDefault(o => o.tag == tag);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectValue;

        public GameObject gameObject
        {
            get { return gameObjectValue; }
        }

        public Transform transform
        {
            get { return gameObjectValue.transform; }
        }

        public string tag
        {
            get { return gameObjectValue.tag; }
            set { gameObjectValue.tag = value; }
        }

        public override string name
        {
            get { return gameObjectValue.name; }
            set { gameObjectValue.name = value; }
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return gameObjectValue.components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>Depth first, this object first; objects inactive in the hierarchy are skipped
        /// unless asked for.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(transform, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;
            result.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            foreach (var child in t.children)
                Collect(child, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                var c = t.gameObject.components.Where(x => !x.destroyed).OfType<T>().FirstOrDefault();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public void SendMessageUpwards(string methodName, object value = null)
        {
            Engine.SendMessage(gameObjectValue, methodName, value, true);
        }
    }

    /// <summary>Position, rotation and scale relative to the parent. A parent's rotation does not
    /// move its children here; its position and scale do.</summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform parentValue;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            if (parentValue != null)
                parentValue.children.Remove(this);
            parentValue = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            // Only world position and rotation are restored here; localScale is left as it was, so
            // world scale can change, unlike Unity, which also adjusts localScale to keep it.
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            Engine.RefreshActivation(gameObject);
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.position + Vector3.Scale(parentValue.lossyScale, localPosition); }
            set
            {
                if (parentValue == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 s = parentValue.lossyScale;
                Vector3 d = value - parentValue.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool enableSent;
        [NonSerialized] internal bool started;
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                Engine.RefreshActivation(gameObject);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName, 0);
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingFor;
        internal float resumeTime;
        internal int lastStepFrame;
        internal bool done;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
