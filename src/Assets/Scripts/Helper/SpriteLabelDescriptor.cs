/*
 * Caches the parts of a pooled label that SpriteLabelPool drives: the text mesh and sprite found
 * on it or its children, its own TweenScale and TweenPosition, and an InPool flag that starts
 * true.
 */
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public class SpriteLabelDescriptor
    {
        public readonly tk2dTextMesh TextMesh;
        public readonly tk2dSprite Sprite;
        public readonly GameObject GameObject;
        public readonly TweenScale TweenScale;
        public readonly TweenPosition TweenPosition;
        public bool InPool;

        public SpriteLabelDescriptor(GameObject gameObject)
        {
            GameObject = gameObject;
            TextMesh = gameObject.GetComponentInChildren<tk2dTextMesh>();
            Sprite = gameObject.GetComponentInChildren<tk2dSprite>();
            TweenScale = gameObject.GetComponent<TweenScale>();
            TweenPosition = gameObject.GetComponent<TweenPosition>();
            InPool = true;
        }
    }
}
