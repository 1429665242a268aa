/*
 * Keeps a fixed set of hidden label objects and lends them out for timed popups. Initialize must
 * run before any Show call: it clones SpriteLabelObject InstanceCount times under this transform
 * and pushes each wrapper onto a stack. Each Show overload pops a wrapper, places it relative to
 * the anchor, sets text and sprite, starts one tween and disables the other. A coroutine then
 * hides the label and pushes it back after the given time, while the InPool flag keeps a wrapper
 * from being pushed twice.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public class SpriteLabelPool : MonoBehaviour
    {
        public GameObject SpriteLabelObject;
        /// <summary>
        /// Fixed pool size; once every instance is out, Show requests are dropped instead of
        /// growing the pool.
        /// </summary>
        public int InstanceCount;

        ArrayStack<SpriteLabelDescriptor> pool;
        /// <summary>
        /// Every instance created, so HideAll can reach labels that are currently off the stack.
        /// </summary>
        SpriteLabelDescriptor[] all;

        public void Initialize()
        {
            pool = new ArrayStack<SpriteLabelDescriptor>(InstanceCount);
            all = new SpriteLabelDescriptor[InstanceCount];

            for (int i = 0; i < InstanceCount; ++i)
            {
                var obj = (GameObject)Object.Instantiate(SpriteLabelObject);
                obj.hideFlags = HideFlags.HideInHierarchy;
                obj.transform.parent = transform;
                pool.Push(all[i] = new SpriteLabelDescriptor(obj));
                obj.SetActive(false);
            }
        }

        public void Show(GameObject anchor, Vector3 localPosition, string text, string sprite, float scaleFrom, float scaleTo, float tweenTime, TextAnchor textAnchor)
        {
            if (pool.Count == 0)
                return;

            var descriptor = pool.Pop();
            descriptor.InPool = false;

            descriptor.GameObject.SetActive(true);
            // The anchor's world position plus the offset is used as the local position under this
            // pool's transform.
            descriptor.GameObject.transform.localPosition = localPosition + anchor.transform.position;
            descriptor.GameObject.transform.localScale = new Vector3(scaleFrom, scaleFrom, 1);

            descriptor.TextMesh.anchor = textAnchor;
            descriptor.TextMesh.text = text;
            descriptor.TextMesh.LineSpacing = 0;
            descriptor.Sprite.SetSprite(sprite);

            // Half the duration with PingPong style, so the label grows from scaleFrom to scaleTo
            // and shrinks back within tweenTime.
            var tween = TweenScale.Begin(descriptor.GameObject, tweenTime / 2, new Vector3(scaleTo, scaleTo, 1));
            tween.style = UITweener.Style.PingPong;
            // The prefab carries both tweens; the unused one is disabled so one left running from
            // an earlier use does not also act on the label.
            descriptor.TweenPosition.enabled = false;

            StartCoroutine(DestroyToPool(descriptor, tweenTime));
        }

        public void Show(GameObject anchor, string text, string sprite, Vector3 localFrom, Vector3 localTo, float scale, float tweenTime, TextAnchor textAnchor)
        {
            if (pool.Count == 0)
                return;

            var descriptor = pool.Pop();
            descriptor.InPool = false;
            
            descriptor.GameObject.SetActive(true);
            descriptor.GameObject.transform.localPosition = localFrom + anchor.transform.position;
            descriptor.GameObject.transform.localScale = new Vector3(scale, scale, 1);

            descriptor.TextMesh.anchor = textAnchor;
            descriptor.TextMesh.text = text;
            descriptor.TextMesh.LineSpacing = 0;
            descriptor.Sprite.SetSprite(sprite);

            // The target is offset by the anchor position in the same way as the start point.
            var tween = TweenPosition.Begin(descriptor.GameObject, tweenTime, localTo + anchor.transform.position);
            tween.style = UITweener.Style.Once;
            descriptor.TweenScale.enabled = false;

            StartCoroutine(DestroyToPool(descriptor, tweenTime));
        }

        public void ShowScore(GameObject anchor, Vector3 localPosition, int score)
        {
            var scoreLabel = StringPool.GetScoreNumber(score);
            // Target scale grows by 0.00075 per point: 100 points gives 1.075, and from about 1334
            // points on it is capped at 2.
            Show(anchor, localPosition, scoreLabel, "Star Middle Left", 0.5f, Mathf.Min(2f, 1f + 0.001f * score * 75f / 100f), 1.5f, TextAnchor.MiddleRight);
        }

        private IEnumerator DestroyToPool(SpriteLabelDescriptor descriptor, float time)
        {
            // Uses real time, so the delay does not depend on Time.timeScale, even when it is
            // zero.
            var realTime = Time.realtimeSinceStartup + time;
            while (realTime > Time.realtimeSinceStartup)
            {
                yield return null;
            }
            // If HideAll has already returned this label, pushing it again would put it on the
            // stack twice.
            if (descriptor.InPool)
                yield break;
            descriptor.GameObject.SetActive(false);
            descriptor.InPool = true;
            pool.Push(descriptor);
        }

        /// <summary>
        /// Returns every active label at once and stops their coroutines, so an old timer cannot
        /// push a label that has been shown again.
        /// </summary>
        public void HideAll()
        {
            StopAllCoroutines();
            foreach (var descriptor in all)
            {
                // Labels already on the stack are skipped, so each appears there once.
                if(descriptor.InPool) continue;
                descriptor.GameObject.SetActive(false);
                descriptor.InPool = true;
                pool.Push(descriptor);
            }
        }
    }
}
