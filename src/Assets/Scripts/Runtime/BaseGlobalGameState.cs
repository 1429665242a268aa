/*
 * Base for top-level game states. A controller passes in a callback through Initialize, then calls
 * Update, Destroy and the billing hooks. A state leaves by asking for a delayed switch, either to
 * another state or, through SwitchLevelState, to a new scene.
 */
using System.Collections;

using UnityEngine;

namespace Assets.Scripts.Runtime 
{
    public abstract class BaseGlobalGameState 
    {
        public const float PanelTweenDelay = 0.4f;

        protected IGlobalGameStateCallback callback;
        protected bool ignoreEvents;

        protected BaseGlobalGameState() 
        {
        }

        /// <summary>
        /// The callback is stored before DoInitialize runs, so overrides can already use it.
        /// </summary>
        public void Initialize(IGlobalGameStateCallback callback) 
        {
            this.callback = callback;
            DoInitialize();
        }

        protected virtual void DoInitialize() 
        {
        }

        public virtual void PostInitialize()
        {
        }

        public virtual void Update(float deltaTime) 
        {
        }
        
        public virtual void Destroy() 
        {
        }

		/// <summary>
		/// ignoreEvents is set at once so subclass handlers can drop input while the wait runs;
		/// nothing here clears it again.
		/// </summary>
		protected void SwitchAfterDelay(float delay, BaseGlobalGameState state) 
        {
            ignoreEvents = true;
            callback.RunCoroutine(DoSwitchAfterDelay(delay, state));
        }

        private IEnumerator DoSwitchAfterDelay(float delay, BaseGlobalGameState state) 
        {
            // realtimeSinceStartup is not scaled by Time.timeScale, so the delay still passes
            // while time is scaled to zero.
            float end = Time.realtimeSinceStartup + delay;
            while (Time.realtimeSinceStartup < end) 
            {
                yield return null;
            }
            callback.SetState(state);
        }

        protected void LoadLevelAfterDelay(float delay, string name, BaseGlobalGameState state) 
        {
            ignoreEvents = true;
            callback.RunCoroutine(DoLoadLevelAfterDelay(delay, name, state));
        }

        private IEnumerator DoLoadLevelAfterDelay(float delay, string name, BaseGlobalGameState state) 
        {
            float end = Time.realtimeSinceStartup + delay;
            while (Time.realtimeSinceStartup < end) 
            {
                yield return null;
            }
            // Every active camera is turned off, and a further 0.05 s passes before the new state
            // is set, the shader cache is cleared and the "Switch Level" scene is loaded.
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            {
                cam.gameObject.SetActive(false);
            }
            end = Time.realtimeSinceStartup + 0.05f;
            while (Time.realtimeSinceStartup < end) 
            {
                yield return null;
            }	
            callback.SetState(new SwitchLevelState(name, state));
            Handheld.ClearShaderCache();
            Application.LoadLevel("Switch Level");
        }

        public virtual void OnBillingItemsResult(string result)
        {
        }

        public virtual void OnBillingBuyResult(string result)
        {
        }

        public virtual void OnBillingConsumeResult(string result)
        {
        }
        /// <summary>
        /// True only on the frame Escape goes down.
        /// </summary>
        public bool IsBackPressed { get { return Input.GetKeyDown(KeyCode.Escape); } }
    }
}
