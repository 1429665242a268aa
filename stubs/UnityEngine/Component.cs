// Stand-in for UnityEngine (Unity engine): Component, Behaviour (enabled) and MonoBehaviour
// (coroutines), plus the yield instructions Coroutine and WaitForSeconds.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner != null ? owner.name : base.name; }
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        /// <summary>Unity's legacy shortcut: GetComponent&lt;Collider2D&gt;().</summary>
        public Collider2D collider2D { get { return owner.GetComponent<Collider2D>(); } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }

        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        /// <summary>Switching a live MonoBehaviour on or off sends OnEnable/OnDisable; coroutines keep running.</summary>
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Engine bookkeeping (not serialized, not copied by Instantiate).
        internal bool awoken;        // Awake was called
        internal bool started;       // Start was called
        internal bool enableSent;    // OnEnable was called and OnDisable not yet

        /// <summary>Runs the routine at once up to its first yield, then resumes it frame by frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner == null || !owner.IsLive)
            {
                Debug.LogError("StartCoroutine: '" + name + "' is not active in the scene; the coroutine was not started.");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() { Engine.StopAllCoroutines(this); }
    }

    /// <summary>Suspends a coroutine until game time has advanced by the given seconds.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine; yield it from another coroutine to wait until it finishes.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame;           // earliest frame it may resume in
        internal double resumeTime = -1;    // game time to reach when waiting on WaitForSeconds
        internal Coroutine waitFor;         // coroutine to wait for
        internal Coroutine() { }
    }
}
