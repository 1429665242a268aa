// Stand-in for UnityEngine (Unity engine): the engine itself. Not a Unity API: Engine is the one
// entry point the host and the tests use. Engine.RunFrame(seconds) runs one frame the way Unity's
// player loop does (Start, FixedUpdate, Update, coroutines, LateUpdate, deferred Destroy),
// Engine.MakePrefab turns a built GameObject into a prefab asset, Engine.Reset clears everything.
// Inside, it keeps the scene registry, sends the messages (Awake, OnEnable, Start, Update...)
// found by name through reflection, runs coroutines, destroys objects and makes Instantiate's
// deep copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static double fixedTimeAccumulator;
        static bool registryDirty;

        // ================================================================ public API

        /// <summary>
        /// Runs one frame lasting the given real seconds: clock, FixedUpdate steps, pending Starts,
        /// Update, coroutines, LateUpdate, deferred destroys, then per-frame input is cleared.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            if (seconds < 0f) seconds = 0f;
            Time.realTime += seconds;
            Time.unscaledDeltaTime = seconds;
            Time.frameDelta = Mathf.Min(seconds, Time.maximumDeltaTime) * Time.timeScale;
            Time.gameTime += Time.frameDelta;
            Time.frameCount++;

            // Start runs before a behaviour's first FixedUpdate as well as before its first Update.
            RunPendingStarts();
            fixedTimeAccumulator += Time.frameDelta;
            double step = Time.fixedDeltaTime;
            while (step > 0 && fixedTimeAccumulator + 1e-6 >= step)
            {
                fixedTimeAccumulator -= step;
                Time.inFixedStep = true;
                try { SendToAll(t => t.FixedUpdate); }
                finally { Time.inFixedStep = false; }
            }
            if (fixedTimeAccumulator < 0) fixedTimeAccumulator = 0;

            RunPendingStarts();
            SendToAll(t => t.Update);
            ResumeCoroutines();
            SendToAll(t => t.LateUpdate);
            RunPendingDestroys();
            Input.EndFrame();
            Compact();
        }

        /// <summary>
        /// Makes go (and its children) a prefab asset: out of the scene (Find and FindObjectsOfType
        /// skip it), no messages, never Awake; Instantiate gives live copies. Components added to it
        /// afterwards get no Awake either, so call this before adding them. Returns go.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            if (Object.IsNull(go)) return go;
            if (go.transform.parent != null) go.transform.DetachFromParent();
            SetPrefabFlag(go, true);
            go.RefreshLive();
            return go;
        }

        /// <summary>Destroys every object (scene and prefabs) and puts the clock, input, logs, audio
        /// log, Application and Screen state back to their start values.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            gameObjects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            fixedTimeAccumulator = 0;
            registryDirty = false;
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Screen.Reset();
            Debug.Lines.Clear();
            AudioSource.Played.Clear();
            Handheld.ShaderCacheClears = 0;
        }

        // ================================================================ registry

        internal static void Register(GameObject go) { gameObjects.Add(go); }

        internal static void RegisterComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            behaviours.Add(mb);
            pendingStart.Add(mb);
        }

        /// <summary>Every not-destroyed GameObject, in creation order (prefabs included; callers filter).</summary>
        internal static IEnumerable<GameObject> AllGameObjects()
        {
            for (int i = 0; i < gameObjects.Count; i++)
                if (!gameObjects[i].destroyed) yield return gameObjects[i];
        }

        static void Compact()
        {
            if (!registryDirty) return;
            registryDirty = false;
            gameObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            pendingStart.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Marks go and its children as prefab asset or scene objects (the caller then calls RefreshLive).</summary>
        internal static void SetPrefabFlag(GameObject go, bool prefab)
        {
            go.isPrefab = prefab;
            foreach (var child in go.transform.children) SetPrefabFlag(child.gameObject, prefab);
        }

        // ================================================================ messages

        /// <summary>The engine messages a behaviour type answers to, looked up once per type.</summary>
        sealed class TypeMessages
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy;
        }

        static readonly Dictionary<Type, TypeMessages> messageCache = new Dictionary<Type, TypeMessages>();
        static readonly Dictionary<(Type, string), MethodInfo[]> sendCache = new Dictionary<(Type, string), MethodInfo[]>();

        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static TypeMessages MessagesOf(Type type)
        {
            TypeMessages m;
            if (messageCache.TryGetValue(type, out m)) return m;
            m = new TypeMessages
            {
                Awake = FindNoArg(type, "Awake"), OnEnable = FindNoArg(type, "OnEnable"),
                OnDisable = FindNoArg(type, "OnDisable"), Start = FindNoArg(type, "Start"),
                Update = FindNoArg(type, "Update"), LateUpdate = FindNoArg(type, "LateUpdate"),
                FixedUpdate = FindNoArg(type, "FixedUpdate"), OnDestroy = FindNoArg(type, "OnDestroy"),
            };
            messageCache[type] = m;
            return m;
        }

        /// <summary>The most derived parameterless method of that name, any visibility.</summary>
        static MethodInfo FindNoArg(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var method in t.GetMethods(AnyInstance))
                    if (method.Name == name && method.GetParameters().Length == 0 && !method.IsGenericMethodDefinition)
                        return method;
            return null;
        }

        /// <summary>Calls a message; an exception it throws is logged (like Unity) and does not escape.</summary>
        static object Call(MonoBehaviour target, MethodInfo method, object[] args = null)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>The component's GameObject became live, or the component was added to a live one.</summary>
        internal static void Activate(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed || !mb.gameObject.liveCached) return;
            var m = MessagesOf(mb.GetType());
            if (!mb.awoken)
            {
                mb.awoken = true;
                if (m.Awake != null) Call(mb, m.Awake);
            }
            if (mb.enabledFlag && !mb.enableSent && !mb.destroyed && mb.gameObject.liveCached)
            {
                mb.enableSent = true;
                if (m.OnEnable != null) Call(mb, m.OnEnable);
            }
        }

        /// <summary>The component's GameObject stopped being live: OnDisable and its coroutines end.</summary>
        internal static void Deactivate(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            if (mb.enableSent)
            {
                mb.enableSent = false;
                var m = MessagesOf(mb.GetType());
                if (m.OnDisable != null) Call(mb, m.OnDisable);
            }
            StopAllCoroutines(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || mb.destroyed || mb.gameObject == null || !mb.gameObject.liveCached || !mb.awoken) return;
            var m = MessagesOf(mb.GetType());
            if (mb.enabledFlag && !mb.enableSent)
            {
                mb.enableSent = true;
                if (m.OnEnable != null) Call(mb, m.OnEnable);
            }
            else if (!mb.enabledFlag && mb.enableSent)
            {
                mb.enableSent = false;
                if (m.OnDisable != null) Call(mb, m.OnDisable);
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabledFlag && mb.gameObject.liveCached;
        }

        static void RunPendingStarts()
        {
            // Starts may create new behaviours; those start in the same pass (bounded).
            for (int round = 0; round < 16 && pendingStart.Count > 0; round++)
            {
                var batch = pendingStart.ToArray();
                bool any = false;
                foreach (var mb in batch)
                {
                    if (mb.destroyed) { pendingStart.Remove(mb); continue; }
                    if (mb.started || !mb.awoken || !Runs(mb)) continue;
                    pendingStart.Remove(mb);
                    mb.started = true;
                    any = true;
                    var start = MessagesOf(mb.GetType()).Start;
                    if (start == null) continue;
                    var result = Call(mb, start) as IEnumerator;
                    if (result != null && Runs(mb)) StartCoroutine(mb, result);
                }
                if (!any) break;
            }
        }

        static void SendToAll(Func<TypeMessages, MethodInfo> pick)
        {
            var snapshot = behaviours.ToArray();
            foreach (var mb in snapshot)
            {
                if (!mb.started || !Runs(mb)) continue;
                var method = pick(MessagesOf(mb.GetType()));
                if (method != null) Call(mb, method);
            }
        }

        /// <summary>SendMessage: calls the method of that name taking no argument or one; false when the type has none.</summary>
        internal static bool InvokeMessage(MonoBehaviour target, string methodName, object value, bool hasValue)
        {
            var type = target.GetType();
            MethodInfo[] candidates;
            if (!sendCache.TryGetValue((type, methodName), out candidates))
            {
                var found = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var method in t.GetMethods(AnyInstance))
                        if (method.Name == methodName && method.GetParameters().Length <= 1 && !method.IsGenericMethodDefinition)
                            found.Add(method);
                candidates = found.ToArray();
                sendCache[(type, methodName)] = candidates;
            }
            if (candidates.Length == 0) return false;
            MethodInfo withArg = null, noArg = null;
            foreach (var method in candidates)
            {
                var ps = method.GetParameters();
                if (ps.Length == 0) { if (noArg == null) noArg = method; }
                else if (withArg == null && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null
                                                          : ps[0].ParameterType.IsInstanceOfType(value)))
                    withArg = method;
            }
            if (hasValue && withArg != null) Call(target, withArg, new[] { value });
            else if (noArg != null) Call(target, noArg);
            else if (withArg != null) Call(target, withArg, new[] { value });
            else return false;
            return true;
        }

        // ================================================================ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.done = true;
            registryDirty = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines)
                if ((object)co.owner == owner && !co.done) StopCoroutine(co);
        }

        /// <summary>Advances a coroutine to its next wait (nested IEnumerators run inside it).</summary>
        static void Step(Coroutine co)
        {
            co.waitFor = null;
            co.resumeTime = -1;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError("Coroutine of " + co.owner.GetType().Name + " on '" + co.owner.name + "' stopped by an exception: " + e);
                    StopCoroutine(co);
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var current = top.Current;
                co.resumeFrame = Time.frameCount + 1;
                var wait = current as WaitForSeconds;
                if (wait != null) { co.resumeTime = Time.gameTime + wait.seconds; return; }
                var other = current as Coroutine;
                if (other != null) { if (other.done) continue; co.waitFor = other; return; }
                var nested = current as IEnumerator;
                if (nested != null) { co.stack.Push(nested); continue; }
                return; // null or anything else: next frame
            }
        }

        /// <summary>A coroutine ran to its end: coroutines waiting for it go on at once.</summary>
        static void Finish(Coroutine co)
        {
            StopCoroutine(co);
            foreach (var waiter in coroutines.ToArray())
                if (waiter.waitFor == co && !waiter.done && !waiter.owner.destroyed && waiter.owner.gameObject.liveCached)
                    Step(waiter);
        }

        static void ResumeCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.liveCached) { StopCoroutine(co); continue; }
                if (co.waitFor != null) { if (!co.waitFor.done) continue; }
                else if (Time.frameCount < co.resumeFrame) continue;
                else if (co.resumeTime >= 0 && Time.gameTime + 1e-6 < co.resumeTime) continue;
                Step(co);
            }
        }

        // ================================================================ destroy

        internal static void QueueDestroy(Object obj)
        {
            pendingDestroy.Add(obj);
        }

        static void RunPendingDestroys()
        {
            // OnDestroy may destroy more; those go in the same pass (bounded).
            for (int round = 0; round < 16 && pendingDestroy.Count > 0; round++)
            {
                var due = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var obj in due) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            registryDirty = true;
            var go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            var transform = obj as Transform;
            if (transform != null)
            {
                Debug.LogError("Destroying the Transform of '" + transform.name + "' is not permitted; destroy its GameObject instead.");
                return;
            }
            var component = obj as Component;
            if (component != null) { DestroyComponent(component); return; }
            obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray())
                if (!child.destroyed) DestroyGameObject(child.gameObject);
            var parts = go.components.ToArray();
            for (int i = parts.Length - 1; i >= 1; i--)
                if (!parts[i].destroyed) DestroyComponent(parts[i]);
            go.transform.DetachFromParent();
            go.transform.destroyed = true;
            go.destroyed = true;
            go.liveCached = false;
        }

        static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.enableSent)
                {
                    mb.enableSent = false;
                    var onDisable = MessagesOf(mb.GetType()).OnDisable;
                    if (onDisable != null) Call(mb, onDisable);
                }
                StopAllCoroutines(mb);
                if (mb.awoken)
                {
                    var onDestroy = MessagesOf(mb.GetType()).OnDestroy;
                    if (onDestroy != null) Call(mb, onDestroy);
                }
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
            registryDirty = true;
        }

        // ================================================================ Instantiate

        /// <summary>
        /// Deep copy of a GameObject with its children for Instantiate. map receives, for every object
        /// of the source hierarchy (GameObjects, Transforms, components), its counterpart in the copy.
        /// The copy is a scene object at the root; when active, all its components get Awake/OnEnable
        /// before this returns (Start comes before their first Update).
        /// </summary>
        internal static GameObject Clone(GameObject source, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var built = new List<GameObject>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var copy = CloneTree(source, null, map, built, pairs);
            copy.name = source.name + "(Clone)";
            // The copy sits at the scene root where the original is in the world (as in Unity).
            copy.transform.localPosition = source.transform.position;
            copy.transform.localEulerAngles = source.transform.eulerAngles;
            foreach (var pair in pairs) CopySerializedFields(pair.Key, pair.Value, map);
            foreach (var go in built) go.building = false;
            copy.RefreshLive();
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map,
                                    List<GameObject> built, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name, true);
            built.Add(copy);
            copy.SetActiveSilently(source.activeSelf);
            copy.layer = source.layer;
            copy.hideFlags = source.hideFlags;
            var from = source.transform;
            var to = copy.transform;
            if (parent != null) to.parent = parent;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localEulerAngles = from.localEulerAngles;
            map[source] = copy;
            map[from] = to;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                var behaviour = c as Behaviour;
                if (behaviour != null) ((Behaviour)cc).enabledFlag = behaviour.enabledFlag;
                copy.AttachComponent(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (var child in from.children)
                if (!child.destroyed) CloneTree(child.gameObject, to, map, built, pairs);
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> serializedFieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Fields Unity would serialize: public or [SerializeField], not [NonSerialized],
        /// not static/readonly/const, not the engine's own bookkeeping in Object/Component/Behaviour/
        /// MonoBehaviour. Built-in engine components (Camera, AudioSource...) keep theirs in [SerializeField] fields.</summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (serializedFieldCache.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                                && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(AnyInstance))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    list.Add(f);
                }
            fields = list.ToArray();
            serializedFieldCache[type] = fields;
            return fields;
        }

        static void CopySerializedFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                object value;
                if (TryCopyValue(f.GetValue(from), map, 0, out value)) f.SetValue(to, value);
            }
        }

        /// <summary>
        /// The copy of one serialized value: Objects of the source hierarchy re-pointed to their copy
        /// (other Objects kept), arrays and List&lt;T&gt; copied element by element, [Serializable] classes
        /// of the game copied field by field, strings/value types/delegates kept. False for values
        /// Unity does not serialize (other classes, e.g. Dictionary): the copy keeps its own value.
        /// </summary>
        static bool TryCopyValue(object value, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null || value is string || value is Delegate || value.GetType().IsValueType) return true;
            var obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                if (map.TryGetValue(obj, out mapped)) copy = mapped;
                return true;
            }
            if (depth > 10) { copy = null; return true; }
            var type = value.GetType();
            var array = value as Array;
            if (array != null)
            {
                if (array.Rank != 1) { copy = array.Clone(); return true; }
                var elementType = type.GetElementType();
                if (elementType.IsValueType || elementType == typeof(string)) { copy = array.Clone(); return true; }
                var result = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    if (TryCopyValue(array.GetValue(i), map, depth + 1, out item)) result.SetValue(item, i);
                }
                copy = result;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var source = (IList)value;
                var result = (IList)Activator.CreateInstance(type, source.Count);
                foreach (var element in source)
                {
                    object item;
                    result.Add(TryCopyValue(element, map, depth + 1, out item) ? item : null);
                }
                copy = result;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !IsFrameworkType(type) && !type.IsAbstract)
            {
                object result;
                try { result = Activator.CreateInstance(type, true); }
                catch (MissingMethodException) { result = RuntimeHelpers.GetUninitializedObject(type); }
                foreach (var f in SerializedFields(type))
                {
                    object item;
                    if (TryCopyValue(f.GetValue(value), map, depth + 1, out item)) f.SetValue(result, item);
                }
                copy = result;
                return true;
            }
            return false;
        }

        static bool IsFrameworkType(Type type)
        {
            var ns = type.Namespace ?? "";
            return ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal) || ns.StartsWith("Microsoft.", StringComparison.Ordinal);
        }

        /// <summary>Every instance field of an asset object (clip, mesh...) copied as is.</summary>
        internal static void CopyAllFields(Object from, Object to)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(AnyInstance))
                    if (!f.IsLiteral) f.SetValue(to, f.GetValue(from));
        }
    }
}
