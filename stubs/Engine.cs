// Stand-in for the Unity engine's player loop, which can't be had here: the part of the engine
// that the start and the tests drive. It keeps the scene, sends the engine's messages in the
// engine's order (Awake/OnEnable on activation, Start before the first update, FixedUpdate and
// 2D trigger physics, Update, Invoke, coroutines, animators, LateUpdate, then deferred destroys),
// copies object trees for Instantiate and delivers UnitySendMessage calls on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<string[]> messages = new List<string[]>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
        private static float fixedTimeLeft;
        private static bool loading;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Drops the whole scene and every pending call, and puts time, input, screen and
        /// application settings back to their defaults.</summary>
        public static void Reset()
        {
            foreach (var o in objects)
                o.destroyed = true;
            foreach (var c in components)
                c.destroyed = true;
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            messages.Clear();
            touching.Clear();
            executionOrder.Clear();
            fixedTimeLeft = 0;
            QuitRequested = false;
            Time.Reset();
            Input.Clear();
            Screen.Reset();
            Application.Reset();
            PlayerPrefs.Reload();
        }

        /// <summary>Loads a scene: the objects the build makes get their fields set before any of
        /// them wakes; then Awake and OnEnable go to the active ones, root by root.</summary>
        public static void LoadScene(Action build)
        {
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            foreach (var root in objects.Where(o => o.transform.parent == null).ToList())
                RefreshActivation(root);
        }

        /// <summary>Makes the object tree a prefab: an asset outside the scene, never updated or
        /// found, only copied by Instantiate.</summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (var t in root.transform.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.isAsset = true;
                objects.Remove(t.gameObject);
                components.RemoveAll(c => c.gameObject == t.gameObject);
            }
            return root;
        }

        /// <summary>The project's script execution order: lower runs first, 0 by default.</summary>
        public static void SetExecutionOrder(Type script, int order)
        {
            executionOrder[script] = order;
        }

        /// <summary>Input for the next frame: a screen tap, seen as a touch and a left click.</summary>
        public static void Tap()
        {
            Input.touches.Add(new Touch { phase = TouchPhase.Began });
            Input.mouseDown[0] = Input.mouseHeld[0] = true;
        }

        /// <summary>Input for the next frame: a key press that is also the named virtual button.</summary>
        public static void Press(string button, string key)
        {
            Input.buttonsDown.Add(button);
            Input.keysDown.Add(key);
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (var b in Behaviours().Where(b => b.enableSent))
                Call(b, "OnApplicationPause", paused);
        }

        public static void RunSeconds(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f; t += Time.unscaledDeltaTime)
                Frame();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        public static void Frame()
        {
            // Every frame advances time by the same fixed amount in this stub: one over
            // targetFrameRate, or a sixtieth of a second when no rate is set. Unity instead
            // measures each frame's deltaTime from the real clock.
            float frame = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
            Time.frameCount++;
            Time.unscaledDeltaTime = frame;
            float dt = frame * Time.timeScale;
            Time.time += dt;

            DeliverMessages();
            foreach (var b in Behaviours())
            {
                if (b.enableSent && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }

            fixedTimeLeft += dt;
            // Fixed steps run for all the time that has built up, with no cap, unlike Unity, which
            // limits how much time one frame can add by Time.maximumDeltaTime.
            while (fixedTimeLeft >= Time.fixedDeltaTime - 0.00001f)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                // During FixedUpdate, Time.time still holds the end of the whole frame in this
                // stub, unlike Unity, which gives the time of the fixed step there.
                Time.deltaTime = Time.fixedDeltaTime;
                SendToAll("FixedUpdate");
                PhysicsStep();
                ResumeCoroutines(true);
            }
            Time.deltaTime = dt;

            SendToAll("Update");
            foreach (var call in invokes.Where(i => i.Key <= Time.time).ToList())
            {
                invokes.Remove(call);
                call.Value();
            }
            ResumeCoroutines(false);
            foreach (var a in components.OfType<Animator>().Where(a => !a.destroyed && a.isActiveAndEnabled).ToList())
                a.Evaluate(dt);
            SendToAll("LateUpdate");

            foreach (var o in destroyQueue.ToList())
                DestroyNow(o);
            destroyQueue.Clear();
            Input.Clear();
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            int order;
            return components.OfType<MonoBehaviour>().OrderBy(b => executionOrder.TryGetValue(b.GetType(), out order) ? order : 0).ToList();
        }

        private static void SendToAll(string message)
        {
            foreach (var b in Behaviours())
                if (b.enableSent && b.started && !b.destroyed)
                    Call(b, message);
        }

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            return objects.Where(o => o.activeInHierarchy).ToList();
        }

        internal static IEnumerable<Component> ActiveComponents()
        {
            return components.Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
        }

        internal static void Register(GameObject o)
        {
            objects.Add(o);
        }

        internal static void Register(Component c)
        {
            components.Add(c);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int parameters = -1)
        {
            string key = type.FullName + "." + name + "/" + parameters;
            MethodInfo m;
            if (methods.TryGetValue(key, out m))
                return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && (parameters < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == parameters));
            }
            methods[key] = m;
            return m;
        }

        /// <summary>Calls the named message if the behaviour has it; an exception is logged and the
        /// frame goes on, as the engine does. Returns whether there was such a method.</summary>
        private static bool Call(MonoBehaviour b, string name, object arg = null)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null)
                return false;
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine)
                    StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static void SendMessage(GameObject target, string name, object value, bool upwards)
        {
            bool received = false;
            for (var t = target.transform; t != null; t = upwards ? t.parent : null)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                    received |= Call(b, name, value);
            }
            if (!received)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        /// <summary>The engine's UnitySendMessage: the call reaches the named active object on the
        /// next frame.</summary>
        internal static void QueueMessage(string objectName, string methodName, string message)
        {
            messages.Add(new[] { objectName, methodName, message });
        }

        private static void DeliverMessages()
        {
            var now = messages.ToList();
            messages.Clear();
            foreach (var m in now)
            {
                var target = GameObject.Find(m[0]);
                if (target == null)
                    Debug.LogError("UnitySendMessage: no object named " + m[0]);
                else
                    target.SendMessage(m[1], m[2]);
            }
        }

        // ---- activation ----

        /// <summary>Sends Awake and OnEnable to what has become active and OnDisable to what has
        /// stopped being active, down the tree from the given object.</summary>
        internal static void RefreshActivation(GameObject go)
        {
            if (loading || go.destroyed || go.isAsset || go.transform == null)
                return;
            bool active = go.activeInHierarchy;
            foreach (var b in go.components.OfType<Behaviour>().ToList())
            {
                if (b.destroyed)
                    continue;
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    if (b is MonoBehaviour mb)
                    {
                        Call(mb, "Awake");
                        Call(mb, "OnApplicationPause", false);
                    }
                }
                bool enable = active && b.enabled && go.activeInHierarchy;
                if (enable && !b.enableSent)
                {
                    b.enableSent = true;
                    if (b is MonoBehaviour mb)
                        Call(mb, "OnEnable");
                }
                else if (!enable && b.enableSent)
                {
                    b.enableSent = false;
                    if (b is MonoBehaviour mb)
                    {
                        if (!go.activeInHierarchy)
                            StopCoroutines(mb, null);
                        Call(mb, "OnDisable");
                    }
                }
            }
            foreach (var child in go.transform.children.ToList())
                RefreshActivation(child.gameObject);
        }

        // ---- destroy and instantiate ----

        internal static void Destroy(Object o)
        {
            if (o != null && !destroyQueue.Contains(o))
                destroyQueue.Add(o);
        }

        private static void DestroyNow(Object o)
        {
            if (o == null)
                return;
            var go = o as GameObject;
            if (go == null)
            {
                var c = (Component)o;
                if (c is MonoBehaviour mb)
                {
                    if (mb.enableSent)
                        Call(mb, "OnDisable");
                    StopCoroutines(mb, null);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
                return;
            }
            var tree = go.transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            go.activeSelfValue = false;
            RefreshActivation(go);
            foreach (var x in tree)
            {
                foreach (var c in x.components)
                {
                    if (c is MonoBehaviour mb && mb.awoken)
                        Call(mb, "OnDestroy");
                    c.destroyed = true;
                    components.Remove(c);
                }
                x.destroyed = true;
                objects.Remove(x);
            }
            if (go.transform.parent != null)
                go.transform.parent.children.Remove(go.transform);
        }

        /// <summary>Copies the object's whole tree. Fields the engine would keep (public or marked
        /// SerializeField in game scripts, all but NonSerialized ones in engine types) are copied,
        /// and those that point inside the original tree point inside the copy.</summary>
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                CopyFields(pair.Key, pair.Value, map);
            clone.transform.position = position ?? source.transform.position;
            clone.transform.rotation = rotation ?? source.transform.rotation;
            clone.SetActive(source.activeSelf);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, parent != null && source.activeSelf, source.transform.GetType());
            go.tag = source.tag;
            go.transform.SetParent(parent, false);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
                map[c] = go.AddComponent(c.GetType());
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var t = target.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly)
                        continue;
                    if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                        continue;
                    f.SetValue(target, CloneValue(f.GetValue(source), map));
                }
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string)
                return value;
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            // Plain C# delegates are copied to the clone in this stub, with targets inside the
            // tree moved to their copies. Unity does not serialize delegate fields, so the clone's
            // field keeps its initial value.
            if (value is Delegate d)
            {
                return Delegate.Combine(d.GetInvocationList().Select(x =>
                    x.Target is Object t && map.ContainsKey(t) ? Delegate.CreateDelegate(x.GetType(), map[t], x.Method) : x).ToArray());
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
                return value;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CloneValue(a.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)value)
                    copy.Add(CloneValue(x, map));
                return copy;
            }
            bool serializableClass = type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false);
            // Reference types that are not arrays, lists or serializable classes, such as
            // dictionaries, are shared between the original and the clone in this stub. Unity does
            // not copy fields of types it cannot serialize, so they keep their initial values.
            if (!type.IsValueType && !serializableClass)
                return value;
            object result = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized)
                        f.SetValue(result, CloneValue(f.GetValue(value), map));
            return result;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && (routine == null || c.routine == routine)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        private static void Step(Coroutine c)
        {
            c.lastStepFrame = Time.frameCount;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.done)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.waitingFor = c.routine.Current;
            if (c.waitingFor is WaitForSeconds w)
                c.resumeTime = Time.time + w.seconds;
            else if (c.waitingFor is IEnumerator inner)
                c.waitingFor = StartCoroutine(c.owner, inner);
        }

        private static void ResumeCoroutines(bool fixedStep)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.owner.destroyed)
                {
                    coroutines.Remove(c);
                    continue;
                }
                bool due;
                if (c.waitingFor is WaitForFixedUpdate)
                    due = fixedStep;
                else if (fixedStep || c.lastStepFrame == Time.frameCount)
                    due = false;
                else if (c.waitingFor is WaitForSeconds)
                    due = Time.time >= c.resumeTime;
                else if (c.waitingFor is Coroutine inner)
                    due = inner.done;
                else
                    due = true;
                if (due)
                    Step(c);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float delay)
        {
            invokes.Add(new KeyValuePair<float, Action>(Time.time + delay, delegate {
                if (!owner.destroyed)
                    Call(owner, methodName);
            }));
        }

        // ---- 2D trigger physics ----

        /// <summary>One fixed step of trigger physics: the axis-aligned bounds of active colliders
        /// are compared, and a pair with a trigger in it that starts or stops overlapping sends
        /// OnTriggerEnter2D or OnTriggerExit2D to both objects. A pair that goes away because a
        /// collider went inactive or was destroyed sends nothing.</summary>
        private static void PhysicsStep()
        {
            var colliders = components.OfType<Collider2D>().Where(c => !c.destroyed && c.isActiveAndEnabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    // Overlap is tested on axis-aligned bounds, and no Rigidbody2D is needed, in
                    // this stub. Unity tests the real collider shapes and reports trigger contacts
                    // only when at least one collider of the pair has a Rigidbody2D.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.bounds.Intersects(b.bounds))
                        now.Add((a, b));
                }
            }
            var previous = touching;
            touching = now;
            foreach (var pair in now.Where(p => !previous.Contains(p)))
                SendTrigger("OnTriggerEnter2D", pair.Item1, pair.Item2);
            foreach (var pair in previous.Where(p => !now.Contains(p)))
                if (pair.Item1.isActiveAndEnabled && pair.Item2.isActiveAndEnabled)
                    SendTrigger("OnTriggerExit2D", pair.Item1, pair.Item2);
        }

        private static void SendTrigger(string message, Collider2D a, Collider2D b)
        {
            // Only behaviours that have had OnEnable get trigger messages in this stub, unlike
            // Unity, which also sends them to disabled MonoBehaviours.
            foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().Where(m => m.enableSent).ToList())
                Call(mb, message, b);
            foreach (var mb in b.gameObject.components.OfType<MonoBehaviour>().Where(m => m.enableSent).ToList())
                Call(mb, message, a);
        }
    }
}
