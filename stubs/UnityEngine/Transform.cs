// Stand-in for UnityEngine (Unity engine): Transform, the place of a GameObject in the hierarchy.
// Simplifications: rotation is kept as Euler angles only and does not turn positions (world
// position = parent.position + parent.lossyScale * localPosition, component-wise; world Euler
// angles = sum of the local ones up the chain), and the `parent` setter keeps the LOCAL
// position, scale and angles (Unity keeps the world ones).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        internal Transform() { }

        public Transform parent
        {
            get { return parentTransform; }
            set { Reparent(value); }
        }

        void Reparent(Transform newParent)
        {
            if ((object)newParent == parentTransform) return;
            for (var t = newParent; t != null; t = t.parentTransform)
                if (t == this)
                {
                    Debug.LogError("Transform.parent: '" + name + "' can't be made a child of itself or of its own child.");
                    return;
                }
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = Object.IsNull(newParent) ? null : newParent;
            if (parentTransform != null)
            {
                parentTransform.children.Add(this);
                // An object placed under a prefab becomes part of the asset, and the reverse.
                if (parentTransform.gameObject.isPrefab != gameObject.isPrefab)
                    Engine.SetPrefabFlag(gameObject, parentTransform.gameObject.isPrefab);
            }
            gameObject.RefreshLive();
        }

        internal void DetachFromParent()
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = null;
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null) return localPosition;
                return parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                var p = parentTransform.position;
                var s = parentTransform.lossyScale;
                localPosition = new Vector3(Divide(value.x - p.x, s.x), Divide(value.y - p.y, s.y), Divide(value.z - p.z, s.z));
            }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 eulerAngles
        {
            get { return parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles; }
            set { localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }
    }
}
