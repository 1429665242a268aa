using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// Runs the coroutines of one level, so leaving the level can stop them all at once.
    /// </summary>
    public class LocalCoroutineRunner : MonoBehaviour
    {
        public void RunCoroutine(IEnumerator coroutine)
        {
            StartCoroutine(coroutine);
        }
    }
}
