/*
 * First global state: it hides the main, map and game menus and starts FB.Init. Each Update waits
 * until the map menu reports ready and FacebookInitialized is set, then loads the player and
 * switches to MainMenuState.
 */
using UnityEngine;

using Assets.Scripts.Helper;

namespace Assets.Scripts.Runtime 
{
	public class LoadGameState : BaseGlobalGameState 
	{
		private readonly ILoadLevelCallback loadLevelCallback;
		private readonly MapMenuBinding mapMenuBinding;

		public LoadGameState(ILoadLevelCallback loadLevelCallback) 
		{
			this.loadLevelCallback = loadLevelCallback;

			GameObject.Find("Main Menu Binding").GetComponent<MainMenuBinding>().SetInactive();
			mapMenuBinding = GameObject.Find("Map Menu Binding").GetComponent<MapMenuBinding>();
			mapMenuBinding.SetInactive();
			GameObject.Find("Game Menu Binding").GetComponent<PlayGameMenuBinding>().SetInactive();
	        FB.Init(OnInitComplete, null, null);
		}

        /// <summary>
        /// Passed to FB.Init; setting the flag here is what lets Update move on.
        /// </summary>
        private void OnInitComplete()
	    {
            Debug.Log("C# Facebook OnInitComplete");
            loadLevelCallback.FacebookInitialized = true;
            FB.PublishInstall(PublishInstallCallback);
        }

        private void PublishInstallCallback(FBResult result)
        {
            Debug.Log("C# Publish Install; Text: " + result.Text + "; Error: " + result.Error);
            result.Dispose();
        }

		public override void Update(float deltaTime) 
		{
			if (!mapMenuBinding.IsReady)
			{
				return;
			}
			if (!loadLevelCallback.FacebookInitialized)
			{
				return;
			}
			// Player data comes from SerializationHelper only after both waits are over.
			loadLevelCallback.Player = SerializationHelper.PlayerModel;
			callback.SetState(new MainMenuState());
		}
	}
}
