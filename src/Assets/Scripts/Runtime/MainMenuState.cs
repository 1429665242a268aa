/*
 * Runs the main menu as one global game state. PostInitialize slides the menu panel in from above,
 * shows the player's music, sound and hint flags on check sprites, attaches the button handlers
 * and starts Android billing setup. Each toggle flips its flag on the player model and saves at
 * once; Play slides the panel back up and switches to the map state; Back saves and quits. Billing
 * replies arrive as delimited strings through the OnBilling overrides, which show or hide the
 * ad-removal buy button and, when a purchase is confirmed, write the no-ads codes to the player
 * and save.
 */
using GameModel;
using Assets.Scripts.Helper;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
	///  Главное меню
	public class MainMenuState : BaseGlobalGameState
	{
		/// <summary>
		/// Product id sent to the billing controller and matched in its replies; it is also the
		/// localization key for the buy button label.
		/// </summary>
		private const string TurnOffAdsSku = "turn_off_ads_jewels";

		private MainMenuBinding menuBinding;

		/// <summary>
		/// Set when a purchase request is sent and cleared by OnBillingBuyResult, so repeated taps
		/// send only one buyItem call at a time.
		/// </summary>
		private bool billingInProgress;

		/// <summary>
		/// Java-side billing object read from the current Android activity; LoadBillingItems checks
		/// it for null before each call.
		/// </summary>
		private AndroidJavaObject billingController;

		public override void PostInitialize()
		{
			// Found by object name, so the scene must contain an object with exactly this name
			// that carries a MainMenuBinding.
			menuBinding = GameObject.Find("Main Menu Binding").GetComponent<MainMenuBinding>();
			
			menuBinding.Panel.SetActive(true);
			// Starts the panel 1000 units above its rest position so the tween below slides it
			// down to the origin; OnPlayClick reverses this.
			menuBinding.Panel.transform.localPosition = new Vector3(0F, 1000F, 0F);
			
			TweenPosition.Begin(menuBinding.Panel, PanelTweenDelay, new Vector3(0, 0, 0));
			Sounds.PlaySound("Panel Movement");
			
			menuBinding.SpriteCheckMusic.gameObject.SetActive(callback.Player.MusicOn);
			menuBinding.SpriteCheckSounds.gameObject.SetActive(callback.Player.SoundOn);
			menuBinding.SpriteCheckHints.gameObject.SetActive(callback.Player.HintsOn);
			
			// Pulses the rate button only after more than an hour of play (3600 seconds), and only
			// if the player has not turned voting off.
			if (callback.Player.PlayTimeSeconds > 3600 && !callback.Player.DisabledVote) {
				TweenScale.Begin(menuBinding.ButtonRate, 1.0F, new Vector3(1.15F, 1.15F, 1.0F)).style = UITweener.Style.PingPong;
			}
			
			UIEventListener.Get(menuBinding.ButtonPlay).onClick = OnPlayClick;
			UIEventListener.Get(menuBinding.ButtonMusic).onClick = OnMusicClick;
			UIEventListener.Get(menuBinding.ButtonSounds).onClick = OnSoundsClick;
			UIEventListener.Get(menuBinding.ButtonHints).onClick = OnHintsClick;
			UIEventListener.Get(menuBinding.ButtonRate).onClick = OnRateClick;
			
			menuBinding.ButtonFacebookShare.SetActive(callback.FacebookInitialized);
			UIEventListener.Get(menuBinding.ButtonFacebookShare).onClick = OnFacebookShareClick;
			
			InitializeBilling();
		}
		
		/// <summary>
		/// Clears every handler this state attached, including the billing button, so the buttons
		/// stop calling into this state once it is replaced.
		/// </summary>
		public override void Destroy()
		{
			UIEventListener.Get(menuBinding.ButtonPlay).onClick = null;
			UIEventListener.Get(menuBinding.ButtonMusic).onClick = null;
			UIEventListener.Get(menuBinding.ButtonSounds).onClick = null;
			UIEventListener.Get(menuBinding.ButtonHints).onClick = null;
			UIEventListener.Get(menuBinding.ButtonRate).onClick = null;
			UIEventListener.Get(menuBinding.ButtonFacebookShare).onClick = null;
			UIEventListener.Get(menuBinding.ButtonBillingAds).onClick = null;
		}
		
		public override void Update(float deltaTime)
		{
			// Saves and quits on a back press unless events are being ignored; the early return
			// skips this on every other frame.
			if (ignoreEvents || !IsBackPressed) {
				return;
			}
			
			callback.SaveGame();
			Application.Quit();
		}
		
		private void OnPlayClick(GameObject a)
		{
			if (ignoreEvents) {
				return;
			}
			
			TweenPosition.Begin(menuBinding.Panel, PanelTweenDelay, new Vector3(0, 1000, 0));
			Sounds.PlaySound("Panel Movement");
			// Waiting PanelTweenDelay lets the slide-out tween finish before the map state takes
			// over.
			SwitchAfterDelay(PanelTweenDelay, new MapMenuGlobalState());
		}
		
		private void OnMusicClick(GameObject a)
		{
			if (ignoreEvents) {
				return;
			}
			
			// The assignment inside SetActive flips the flag and passes on its new value, so the
			// check sprite matches the setting that is saved.
			menuBinding.SpriteCheckMusic.gameObject.SetActive(callback.Player.MusicOn = !callback.Player.MusicOn);
			Assets.Scripts.Helper.SerializationHelper.SaveGame();
		}
		
		private void OnSoundsClick(GameObject a)
		{
			if (ignoreEvents) {
				return;
			}
			
			menuBinding.SpriteCheckSounds.gameObject.SetActive(callback.Player.SoundOn = !callback.Player.SoundOn);
			Assets.Scripts.Helper.SerializationHelper.SaveGame();
		}
		
		private void OnRateClick(GameObject a)
		{
			if (ignoreEvents) {
				return;
			}
			
			RateHelper.Rate(callback.Player);
		}
		
		private void OnHintsClick(GameObject a)
		{
			if (ignoreEvents) {
				return;
			}
			
			menuBinding.SpriteCheckHints.gameObject.SetActive(callback.Player.HintsOn = !callback.Player.HintsOn);
			Assets.Scripts.Helper.SerializationHelper.SaveGame();
		}
		
		private void OnFacebookShareClick(GameObject go)
		{
			if (ignoreEvents) {
				return;
			}
			
			Debug.Log("C# Share Clicked");
			
			// When not logged in, the request is left to LoginCallback, which sends it only if the
			// login succeeded.
			if (!FB.IsLoggedIn) {
				FB.Login("basic_info", LoginCallback);
				return;
			}
			
			FB.AppRequest(MainModel.Instance.GetLocal("Share Message"), null, string.Empty, null, null, string.Empty, MainModel.Instance.GetLocal("Share Title"), ShareCallback);
		}
		
		private void LoginCallback(FBResult result)
		{
			Debug.Log("C# Login Text: " + result.Text + "; Error: " + result.Error);
			
			if (FB.IsLoggedIn) {
				FB.AppRequest(MainModel.Instance.GetLocal("Share Message"), null, string.Empty, null, null, string.Empty, MainModel.Instance.GetLocal("Share Title"), ShareCallback);
			}
			
			result.Dispose();
		}
		
		private void ShareCallback(FBResult result) 
		{
			Debug.Log("C# Share Text: " + result.Text + "; Error: " + result.Error);
			result.Dispose();
		}
		
		#region Billing
		
		/// <summary>
		/// Reads the billingController field from the current Unity activity and calls its
		/// initialize method, sets the label to the loading text with the button left hidden, then
		/// polls for readiness in a coroutine that MainModel runs.
		/// </summary>
		private void InitializeBilling()
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			billingController = jo.Get<AndroidJavaObject>("billingController");
	
			billingController.Call("initialize");
			
			menuBinding.ButtonBillingAds.SetActive(true);
			menuBinding.LabelBillingAds.text = MainModel.Instance.GetLocal("Billing Loading");
			menuBinding.ButtonBillingAds.SetActive(false);
			
			callback.RunCoroutine(LoadBillingItems());
		}
		
		private System.Collections.IEnumerator LoadBillingItems()
		{
			// Polls four times a second until the controller reports ready; the wait also ends
			// when ignoreEvents is set or the controller is null.
			while (!ignoreEvents && (billingController != null && !billingController.Call<bool>("isReady"))) {
				yield return new WaitForSeconds(1.0f / 4.0F);
			}
			
			if (ignoreEvents) {
				yield break;
			}
			
			// Only one id is requested here; the builder produces the single product-id string
			// passed to requestItems.
			var productIds = new System.Text.StringBuilder();
			productIds.Append(TurnOffAdsSku);
			
			if (billingController != null) {
				billingController.Call("requestItems", productIds.ToString());
			}
		}
		
		/// <summary>
		/// Expects 'true' followed by ';'-separated items, each made of four ':'-separated fields:
		/// sku, an unused field, a flag and a token. For example,
		/// 'true;turn_off_ads_jewels:a:false:b' shows the buy button; with 'true' as the third
		/// field the item is treated as bought and TurnOffAds runs.
		/// </summary>
		public override void OnBillingItemsResult(string result)
		{
			Debug.Log("C# OnBillingItemsResult: " + result);
			
			var results = result.Split(';');
			// A first field other than 'true' shows the error label and leaves the player codes as
			// they are.
			if (results.Length == 0 || results[0] != "true") {
				menuBinding.LabelBillingAds.text = MainModel.Instance.GetLocal("Billing Error");
				return;
			}
			
			menuBinding.LabelBillingAds.text = MainModel.Instance.GetLocal(TurnOffAdsSku);
			
			// The codes are cleared before the loop, so the no-ads state survives only if this
			// reply reports the item as bought again.
			callback.Player.Code1 = callback.Player.Code2 = callback.Player.Code3 = 0;
			
			for (var i = 1; i < results.Length; i++) {
				var item = results[i];
				var values = item.Split(':');
				// Items that do not have exactly four fields are skipped.
				if (values.Length != 4) {
					continue;
				}
				
				var stateSku = values[0];
				var stateProduct = values[2] == "true";
				
				if (stateSku == TurnOffAdsSku) {
					if (stateProduct) {
						OnBillingSuccess(stateSku, values[3]);
					} else {
						UIEventListener.Get(menuBinding.ButtonBillingAds).onClick = delegate(GameObject go) { OnBillingClick(TurnOffAdsSku); };
						menuBinding.LabelBillingAds.text = MainModel.Instance.GetLocal(stateSku);
						menuBinding.ButtonBillingAds.SetActive(true);
					}
				}
			}
		}
		
		/// <summary>
		/// Expects 'true;sku;token'. The in-progress flag is cleared first, so the button can be
		/// tapped again even when the purchase fails.
		/// </summary>
		public override void OnBillingBuyResult(string result)
		{
			Debug.Log("C# OnBillingBuyResult: " + result);
			
			billingInProgress = false;
			
			var results = result.Split(';');
			if (results[0] != "true") {
				return;
			}
			
			var sku = results[1];
			if (sku == TurnOffAdsSku) {
				OnBillingSuccess(sku, results[2]);
			}
		}
		
		public override void OnBillingConsumeResult(string result)
		{
		}
		
		private void OnBillingClick(string sku)
		{
			Debug.Log("C# OnBillingClick: " + sku + "; " + ignoreEvents + "; " + billingInProgress);
			
			if (ignoreEvents || billingInProgress) {
				return;
			}
			
			billingInProgress = true;
			// The reply comes back later through OnBillingBuyResult.
			billingController.Call("buyItem", sku);
		}
		
		/// <summary>
		/// Chooses the effect by sku; the token is not used, and an unknown sku does nothing.
		/// </summary>
		private void OnBillingSuccess(string sku, string token)
		{
			switch (sku) {
				case TurnOffAdsSku:
					TurnOffAds();
					break;
			}
		}
		
		/// <summary>
		/// Writes fixed values to the three player codes and saves, turns off the AdMob banner if
		/// one exists, then detaches and hides the buy button and switches the label to the no-ads
		/// text.
		/// </summary>
		private void TurnOffAds()
		{
			callback.Player.Code1 = 22;
			callback.Player.Code2 = 220;
			callback.Player.Code3 = 4;
			
			callback.SaveGame();

			if (MainModel.Instance.AdMobBanner != null) {
				MainModel.Instance.AdMobBanner.DisableAds();
			}

			UIEventListener.Get(menuBinding.ButtonBillingAds).onClick = null;
			menuBinding.LabelBillingAds.text = MainModel.Instance.GetLocal("Billing No Ads");
			menuBinding.ButtonBillingAds.SetActive(false);
		}
		#endregion
	}
}
