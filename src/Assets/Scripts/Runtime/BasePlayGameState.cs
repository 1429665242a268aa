/*
 * Base for in-level states. Initialize stores the callback and caches its PlayGameContext before
 * DoInitialize, so overrides can use both. SwitchAfterDelay blocks further events, waits the given
 * real time on the local coroutine runner, hides the optional object and then sets the next state.
 */
using UnityEngine;
using System.Collections;

using Assets.Scripts.Model;

namespace Assets.Scripts.Runtime 
{
	public abstract class BasePlayGameState 
	{
		public const float PanelTweenDelay = 0.4f;
		
		protected IPlayGameStateCallback callback;
		protected PlayGameContext context;
		protected bool ignoreEvents;

		protected BasePlayGameState() 
		{
		}

		public void Initialize(IPlayGameStateCallback callback) 
		{
			this.callback = callback;
			this.context  = callback.Context;
			DoInitialize();
		}

		protected virtual void DoInitialize()
		{
		}

		public virtual void Update(float deltaTime)
		{
		}

		public virtual void Destroy()
		{
		}

		protected void SwitchAfterDelay(float delay, GameObject disableObject, BasePlayGameState state)
		{
            ignoreEvents = true;
            callback.RunLocalCoroutine(DoSwitchAfterDelay(delay, disableObject, state));
        }

		private IEnumerator DoSwitchAfterDelay(float delay, GameObject disableObject, BasePlayGameState state) 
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
