/*
 * Base for map-menu states driven through IMapMenuStateCallback. Initialize stores the callback
 * and runs DoInitialize. A state moves on with SwitchAfterDelay, which waits in real time on the
 * local coroutine runner, optionally hides one object and then sets the next state.
 */
using System.Collections;

using UnityEngine;

namespace Assets.Scripts.Runtime 
{
	public abstract class BaseMapMenuState 
	{
		public const float PanelTweenDelay = 0.4f;
		
		protected IMapMenuStateCallback callback;
		protected bool ignoreEvents;

		protected BaseMapMenuState() 
		{
		}

		public void Initialize(IMapMenuStateCallback callback) 
		{
			this.callback = callback;
			DoInitialize();
		}

		protected virtual void DoInitialize()
		{
		}

		public virtual void BindEvents() 
		{
		}

		public virtual void Update(float deltaTime)
		{
		}

		public virtual void OnLevelButtonClicked(int levelIndex)
		{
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

        public virtual void Destroy()
		{
		}

		/// <summary>
		/// Sets ignoreEvents at once so clicks during the wait are dropped. disableObject may be
		/// null, and the Unity bool check also skips an object that has already been destroyed.
		/// </summary>
		protected void SwitchAfterDelay(float delay, GameObject disableObject, BaseMapMenuState state)
		{
            ignoreEvents = true;
            callback.RunLocalCoroutine(DoSwitchAfterDelay(delay, disableObject, state));
        }

		private IEnumerator DoSwitchAfterDelay(float delay, GameObject disableObject, BaseMapMenuState state) 
		{
            float end = Time.realtimeSinceStartup + delay;
            while (Time.realtimeSinceStartup < end) 
            {
                yield return null;
            }
			if (disableObject) 
			{
				disableObject.SetActive(false);
			}
			callback.SetState(state);
		}
	}
}
