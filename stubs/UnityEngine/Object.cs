// Stand-in for UnityEngine (Unity engine): Object, the base of everything the engine owns, with
// Unity's null test (a destroyed object compares equal to null and converts to false), Destroy,
// Instantiate (a deep copy, see Engine.Clone), FindObjectsOfType and DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;
        internal bool dontDestroyOnLoad;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        /// <summary>True when the reference is null or the object was destroyed (Unity's null).</summary>
        internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Destroy -------------------------------------------------------------------------

        /// <summary>Destroys at the end of the current frame (or of the next one when called between frames).</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj);
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            target.dontDestroyOnLoad = true;
            var component = target as Component;
            if (component != null) component.gameObject.dontDestroyOnLoad = true;
        }

        // ---- Instantiate ---------------------------------------------------------------------

        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            if (go != null) return (T)(Object)Engine.Clone(go, out _);
            var component = original as Component;
            if (component != null)
            {
                Dictionary<Object, Object> map;
                Engine.Clone(component.gameObject, out map);
                return (T)map[component];
            }
            return (T)original.CloneAsset();
        }

        /// <summary>Copy of a non-scene object (clip, mesh...): a field-by-field copy.</summary>
        internal Object CloneAsset()
        {
            var copy = (Object)RuntimeHelpers.GetUninitializedObject(GetType());
            Engine.CopyAllFields(this, copy);
            copy.name = name + "(Clone)";
            return copy;
        }

        // ---- Queries -------------------------------------------------------------------------

        /// <summary>Every live object of type T: active scene GameObjects, or components on them.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (var go in Engine.AllGameObjects())
            {
                if (!go.IsLive) continue;
                var asT = go as T;
                if (asT != null) { result.Add(asT); continue; }
                foreach (var c in go.components)
                {
                    var t = c as T;
                    if (t != null && !c.destroyed) result.Add(t);
                }
            }
            return result.ToArray();
        }
    }
}
