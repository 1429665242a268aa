using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// Fixed-size pool of one effect. Initialize makes the instances over several frames; until it
    /// is done, and whenever every instance is playing, SafeActivate does nothing.
    /// </summary>
    public class BaseParticleSystemPool : MonoBehaviour
    {
        public GameObject EffectObject;
        public int InstanceCount;
        public float Duration;
        public int InstancesPerFrame = 4;

        ArrayStack<SpriteDescriptor> pool;
        SpriteDescriptor[] all;
        Color originalColor = Color.white;
        bool initialized;

        public IEnumerator Initialize()
        {
            pool = new ArrayStack<SpriteDescriptor>(InstanceCount);
            all = new SpriteDescriptor[InstanceCount];

            for (int i = 0; i < InstanceCount; ++i)
            {
                var obj = (GameObject)Object.Instantiate(EffectObject);
                obj.hideFlags = HideFlags.HideInHierarchy;
                obj.transform.parent = transform;
                obj.SetActive(false);
                pool.Push(all[i] = new SpriteDescriptor(obj));
                // Every instance is a copy of one prefab, so they share its tint.
                if (all[i].Sprite)
                    originalColor = all[i].Sprite.color;

                if ((i + 1) % InstancesPerFrame == 0)
                    yield return null;
            }

            initialized = true;
        }

        /// <summary>
        /// Puts back every instance still playing, e.g. from the level before.
        /// </summary>
        public void CheckPoolSize()
        {
            if (!initialized)
                return;

            foreach (var descriptor in all)
                Return(descriptor);
        }

        public void SafeActivate(GameObject parent, Vector3 localPosition)
        {
            Activate(parent, localPosition, null);
        }

        public void SafeActivate(GameObject parent, Vector3 localPosition, Color color)
        {
            Activate(parent, localPosition, color);
        }

        void Activate(GameObject parent, Vector3 localPosition, Color? color)
        {
            if (!initialized || pool.Count == 0)
                return;

            var descriptor = pool.Pop();
            descriptor.InPool = false;

            descriptor.GameObject.transform.parent = parent.transform;
            descriptor.GameObject.transform.localPosition = localPosition;
            if (descriptor.Sprite)
                descriptor.Sprite.color = color ?? originalColor;
            descriptor.GameObject.SetActive(true);

            StartCoroutine(ReturnAfter(descriptor, Duration));
        }

        IEnumerator ReturnAfter(SpriteDescriptor descriptor, float time)
        {
            yield return new WaitForSeconds(time);
            Return(descriptor);
        }

        void Return(SpriteDescriptor descriptor)
        {
            // An instance put back by CheckPoolSize is skipped when its own timer ends.
            if (descriptor.InPool)
                return;
            descriptor.GameObject.SetActive(false);
            descriptor.GameObject.transform.parent = transform;
            descriptor.InPool = true;
            pool.Push(descriptor);
        }
    }
}
