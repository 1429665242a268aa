// Stand-in for UnityEngine (Unity engine): GameObject, a named node of the scene holding a
// Transform and components; activation, component look-up and SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly Transform ownTransform;
        bool activeSelfFlag = true;
        internal bool isPrefab;      // a prefab asset: not in the scene, gets no messages
        internal bool building;      // a copy under construction by Instantiate: no messages yet
        internal bool liveCached;    // last IsLive state the components were told about

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool building)
        {
            this.name = name;
            this.building = building;
            ownTransform = new Transform();
            ownTransform.gameObject = this;
            components.Add(ownTransform);
            Engine.Register(this);
            liveCached = IsLive;
        }

        public Transform transform { get { return ownTransform; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfFlag) return false;
                var parent = ownTransform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>In the scene, active in hierarchy and not destroyed: the state that gets messages.</summary>
        internal bool IsLive { get { return !destroyed && !isPrefab && !building && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            RefreshLive();
        }

        internal void SetActiveSilently(bool value) { activeSelfFlag = value; }

        /// <summary>
        /// Tells the components of this object and its children whether they became live (Awake,
        /// OnEnable) or stopped being live (OnDisable, coroutines stopped).
        /// </summary>
        internal void RefreshLive()
        {
            bool now = IsLive;
            if (now == liveCached) return;
            liveCached = now;
            foreach (var c in components.ToArray())
            {
                if (now) Engine.Activate(c);
                else Engine.Deactivate(c);
            }
            foreach (var child in ownTransform.children.ToArray())
                child.gameObject.RefreshLive();
        }

        // ---- Components ----------------------------------------------------------------------

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added.");
                return null;
            }
            if (componentType == typeof(Transform)) return ownTransform;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            var component = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(component);
            if (liveCached) Engine.Activate(component);
            return component;
        }

        /// <summary>Adds an already-built component without messages (used by AddComponent and Instantiate).</summary>
        internal void AttachComponent(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.RegisterComponent(component);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (!c.destroyed && c is T) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (var c in components)
                if (!c.destroyed && c is T) result.Add((T)(object)c);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        /// <summary>Self first, then children depth-first; skips inactive objects unless includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (var child in ownTransform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
                if (!c.destroyed && c is T) result.Add((T)(object)c);
            foreach (var child in ownTransform.children)
                child.gameObject.CollectInChildren(result, includeInactive);
        }

        // ---- Find ----------------------------------------------------------------------------

        /// <summary>The first active scene object with this name (prefabs and inactive objects are skipped).</summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.AllGameObjects())
                if (go.IsLive && go.name == name) return go;
            return null;
        }

        // ---- Messages ------------------------------------------------------------------------

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options, false); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, options, true); }

        void SendMessage(string methodName, object value, SendMessageOptions options, bool hasValue)
        {
            if (!IsLive) return;
            if (!DeliverMessage(methodName, value, hasValue) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        bool DeliverMessage(string methodName, object value, bool hasValue)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                var behaviour = c as MonoBehaviour;
                if (behaviour != null && !behaviour.destroyed && Engine.InvokeMessage(behaviour, methodName, value, hasValue))
                    received = true;
            }
            return received;
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }

        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { BroadcastMessage(methodName, value, options, true); }

        void BroadcastMessage(string methodName, object value, SendMessageOptions options, bool hasValue)
        {
            if (!IsLive) return;
            if (!Broadcast(methodName, value, hasValue) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool Broadcast(string methodName, object value, bool hasValue)
        {
            if (!IsLive) return false;
            bool received = DeliverMessage(methodName, value, hasValue);
            foreach (var child in ownTransform.children.ToArray())
                received |= child.gameObject.Broadcast(methodName, value, hasValue);
            return received;
        }
    }
}
