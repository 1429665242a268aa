using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// Fixed-size pool of message labels shown over the board. Initialize must run before any
    /// ShowMessage or HideAll, and no new instances are created later.
    /// </summary>
    public class LabelPool : MonoBehaviour
    {
        public GameObject LabelObject;
        public int InstanceCount;

        ArrayStack<SpriteLabelDescriptor> pool;
        SpriteLabelDescriptor[] all;

        public void Initialize()
        {
            pool = new ArrayStack<SpriteLabelDescriptor>(InstanceCount);
            all = new SpriteLabelDescriptor[InstanceCount];

            for (int i = 0; i < InstanceCount; ++i)
            {
                var obj = (GameObject)Object.Instantiate(LabelObject);
                obj.hideFlags = HideFlags.HideInHierarchy;
                obj.transform.parent = transform;
                pool.Push(all[i] = new SpriteLabelDescriptor(obj));
                obj.SetActive(false);
            }
        }

        public void ShowMessage(GameObject anchor, Vector3 localPosition, string text, float scaleFrom, float scaleTo, float tweenTime, TextAnchor textAnchor)
        {
            // When every label is in use, the message is dropped instead of growing the pool.
            if (pool.Count == 0)
                return;

            var descriptor = pool.Pop();
            descriptor.InPool = false;

            descriptor.GameObject.SetActive(true);
            descriptor.GameObject.transform.localPosition = localPosition + anchor.transform.position;
            descriptor.GameObject.transform.localScale = new Vector3(scaleFrom, scaleFrom, 1);

            descriptor.TextMesh.anchor = textAnchor;
            descriptor.TextMesh.text = text;

            // PingPong over half the time grows the label to scaleTo and back within tweenTime.
            var tween = TweenScale.Begin(descriptor.GameObject, tweenTime / 2, new Vector3(scaleTo, scaleTo, 1));
            tween.style = UITweener.Style.PingPong;

            StartCoroutine(DestroyToPool(descriptor, tweenTime));
        }

        private IEnumerator DestroyToPool(SpriteLabelDescriptor descriptor, float time)
        {
            // Uses real time so the label is still returned to the pool when Time.timeScale is 0.
            var realTime = Time.realtimeSinceStartup + time;
            while (realTime > Time.realtimeSinceStartup)
            {
                yield return null;
            }
            // HideAll may already have returned this label; this check stops a second push.
            if (descriptor.InPool)
                yield break;
            descriptor.GameObject.SetActive(false);
            descriptor.InPool = true;
            pool.Push(descriptor);
        }

        /// <summary>
        /// Returns every active label at once and stops their timers, so none is pushed twice.
        /// </summary>
        public void HideAll()
        {
            StopAllCoroutines();
            foreach (var descriptor in all)
            {
                if (descriptor.InPool) continue;
                descriptor.GameObject.SetActive(false);
                descriptor.InPool = true;
                pool.Push(descriptor);
            }
        }
    }
}
