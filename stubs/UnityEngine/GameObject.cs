// Stand-in for UnityEngine (Unity engine): GameObject, a named node of the scene holding a
// Transform and components; activation, component look-up and SendMessage.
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

        public GameObject(string name) : this(name, false) { }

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

        public T AddComponent<T>() where T : Component
        {
            if (typeof(T).IsAbstract)
            {
                Debug.LogError("AddComponent: '" + typeof(T) + "' is not a component type that can be added.");
                return null;
            }
            if (typeof(T) == typeof(Transform)) return (T)(Component)ownTransform;
            var component = (T)Activator.CreateInstance(typeof(T), true);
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

        /// <summary>Self first, then children depth-first; skips inactive objects.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (var child in ownTransform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>Self first, then children depth-first; skips inactive objects.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var result = new List<T>();
            CollectInChildren(result);
            return result.ToArray();
        }

        void CollectInChildren<T>(List<T> result)
        {
            if (!activeInHierarchy) return;
            foreach (var c in components)
                if (!c.destroyed && c is T) result.Add((T)(object)c);
            foreach (var child in ownTransform.children)
                child.gameObject.CollectInChildren(result);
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

        public void SendMessage(string methodName) { SendMessage(methodName, null, false); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true); }

        /// <summary>Calls the method of that name on every MonoBehaviour of a live object; logs an error when none has it.</summary>
        void SendMessage(string methodName, object value, bool hasValue)
        {
            if (!IsLive) return;
            bool received = false;
            foreach (var c in components.ToArray())
            {
                var behaviour = c as MonoBehaviour;
                if (behaviour != null && !behaviour.destroyed && Engine.InvokeMessage(behaviour, methodName, value, hasValue))
                    received = true;
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
