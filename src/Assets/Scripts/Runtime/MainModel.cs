/*
 * Persistent scene object that owns the shared services and drives the current global game state.
 * Start keeps only the first instance, sets the frame rate and background running, picks Russian
 * or English from the Android locale, fills the label and effect pools, prebuilds 128 hidden item
 * objects and enters LoadGameState. Unity's Update and the three billing result methods are passed
 * on to the current state, and the ILoadLevelCallback members give states access to sounds, the
 * map, the pools and the save and localization helpers. States change only through SetState, which
 * initializes the new state before destroying the old one.
 */
using System.Collections;
using GameModel;
using Assets.Scripts.Helper;
using Assets.Scripts.Model;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
	public class MainModel : MonoBehaviour, ILoadLevelCallback, IGlobalGameStateCallback
	{
		public Sounds SoundsModel;
		public Assets.Scripts.Model.MapModel MapModel;
		
		public LabelPool LabelPool;
		public SpriteLabelPool SpriteLabelPool;
		public BaseParticleSystemPool DestroyEffectPool;
		public BaseParticleSystemPool FireEffectPool;
		public BaseParticleSystemPool LightningEffectPool;
		public BaseParticleSystemPool ExplosionEffectPool;
		public BaseParticleSystemPool IceEffectPool;
		public BaseParticleSystemPool SkullEffectPool;
		public BaseParticleSystemPool LockEffectPool;
		public ItemSetup ItemSetup;
		
		public GameObject PlayFieldRoot;
		
		/// <summary>
		/// Set by the first instance in Start; a later MainModel that finds it already set destroys
		/// its own game object.
		/// </summary>
		public static IGlobalGameStateCallback Instance { get; private set; }
		
		public AdMobBanner AdMobBanner { get; private set; }
		
		public GameModel.PlayerModel Player { get; set; }
		
		public bool FacebookInitialized { get; set; }
		
		public ArrayStack<ItemPair> ItemPool { get; private set; }
		
		#region State
				
		/// <summary>
		/// Current state; only SetState replaces it, and Update and the billing methods do nothing
		/// while it is null.
		/// </summary>
		private BaseGlobalGameState state;
		
		#endregion
		
		#region events
		
		void Start()
		{
			if (Instance != null) {
				DestroyObject(gameObject);
				return;
			}
			
			Application.targetFrameRate = 60;
			Application.runInBackground = true;
			
			AdMobBanner = gameObject.AddComponent<AdMobBanner>();
						
			// Keeps this object across scene loads so the state machine and the pools outlive
			// level changes.
			DontDestroyOnLoad(this);
			Instance = this;
			
			SetupAndroidLanguage();
			
			LabelPool.Initialize();
			SpriteLabelPool.Initialize();
			// Effect pools fill in coroutines, so they may still be filling when Start returns and
			// the first state begins.
			StartCoroutine(DestroyEffectPool.Initialize());
			StartCoroutine(FireEffectPool.Initialize());
			StartCoroutine(LightningEffectPool.Initialize());
			StartCoroutine(ExplosionEffectPool.Initialize());
			StartCoroutine(IceEffectPool.Initialize());
			StartCoroutine(SkullEffectPool.Initialize());
			StartCoroutine(LockEffectPool.Initialize());
			
			// Prebuilds 128 item objects under PlayFieldRoot, inactive and hidden in the
			// hierarchy, and hands each controller a reference to the pool.
			ItemPool = new ArrayStack<ItemPair>(128);
			for (int i = 0; i < 128; i++) {
				var item = (GameObject) Instantiate(ItemSetup.ItemPrefab);
				item.transform.parent = PlayFieldRoot.transform;
				item.SetActive(false);
				item.hideFlags = HideFlags.HideInHierarchy;
				
				var itemController = item.GetComponent<ItemController>();
				itemController.Pool = ItemPool;
				
				ItemPool.Push(new ItemPair(item, itemController));
			}
			
			SetState(new LoadGameState(this));
		}
		
		/// <summary>
		/// The locale query is posted to the Android UI thread, so the language is set later, in
		/// that callback, not before Start continues.
		/// </summary>
		private void SetupAndroidLanguage()
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("runOnUiThread", new AndroidJavaRunnable(SetupAndroidLanguageUiThread));
		}
		
		private void SetupAndroidLanguageUiThread()
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			
			AndroidJavaObject rescources = jo.Call<AndroidJavaObject>("getResources");
			AndroidJavaObject configuration = rescources.Call<AndroidJavaObject>("getConfiguration");
			AndroidJavaObject locale = configuration.Get<AndroidJavaObject>("locale");
			string language = locale.Call<string>("getLanguage");
			
			Debug.Log("*** Lang: " + language);
			
			// Only 'ru', 'rus' or 'Russian' select Russian; any other value, including an empty
			// one, falls back to English.
			if (language == "ru" || language == "rus" || language == "Russian"){
				Localization.language = "Russian";
			} else {
				Localization.language = "English";
			}
		}
		
		#endregion
		
		#region Commands
		
		/// <summary>
		/// Order matters: the new state is initialized first, the old state is destroyed next and
		/// releases its handlers, and PostInitialize runs last. Passing null destroys the current
		/// state and leaves no state.
		/// </summary>
		public void SetState(BaseGlobalGameState state)  
		{
			var lastState = this.state;
			this.state = state;
			
			if (state != null) {
				state.Initialize(this);
			}
			
			if (lastState != null) {
				lastState.Destroy();
			}

			if (state != null) {
				state.PostInitialize();
			}
		}
		
		/// <summary>
		/// Lets states start coroutines on this component, as MainMenuState does when it polls
		/// billing.
		/// </summary>
		public void RunCoroutine(IEnumerator enumerator) 
		{
			StartCoroutine(enumerator);
		}
		#endregion
		
		
		#region ILoadLevelCallback
		
		public Sounds Sounds {
			get { return SoundsModel; }
		}
		
		public Assets.Scripts.Model.MapModel Map {
			get { return MapModel; }
		}
		
		public LabelPool Labels {
			get { return LabelPool; }
		}
		
		public SpriteLabelPool SpriteLabels {
			get { return SpriteLabelPool; }
		}
		
		/// <summary>
		/// Only the Basic style has a destroy pool; any other style throws.
		/// </summary>
		public BaseParticleSystemPool GetDestroyEffectPool(GameStyle gameStyle) 
		{
			switch (gameStyle) {
				case GameStyle.Basic: 
					return DestroyEffectPool;
				default: 
					throw new System.Exception("unsupported gameStyle: " + gameStyle);
			}
		}
		
		/// <summary>
		/// Chooses by effect type alone and ignores gameStyle; types other than fire, lightning and
		/// explosion throw.
		/// </summary>
		public BaseParticleSystemPool GetEffectPool(GameStyle gameStyle, EffectType effectType) 
		{
			switch (effectType) {
				case EffectType.Fire: 
					return FireEffectPool;
				case EffectType.Lightning: 
					return LightningEffectPool;
				case EffectType.Explosion: 
					return ExplosionEffectPool;
			}
			
			throw new System.Exception("unsupported effectType: " + effectType);
		}
		
		/// <summary>
		/// Maps ice, lock and skull blocks to their pools; any other block type throws.
		/// </summary>
		public BaseParticleSystemPool GetEffectPool(BlockType blockType) 
		{
			switch (blockType) {
				case BlockType.Ice: 
					return IceEffectPool;
				case BlockType.Lock: 
					return LockEffectPool;
				case BlockType.Skull: 
					return SkullEffectPool;
			}
			
			throw new System.Exception("unsupported blockType: " + blockType);
		}
		
		public ItemSetup GetItemSetup()
		{
			return ItemSetup;
		}
		
		public void PlaySound(string sound)
		{
			Sounds.PlaySound(sound);
		}
		
		public void SaveGame()
		{
			SerializationHelper.SaveGame();
		}
		
		public string GetLocal(string key)
		{
			return Localization.Get(key);
		}
		
		#endregion
		
		#region IGlobalGameStateCallback
		
		void Update()
		{
			if (state != null) {
				state.Update(Time.deltaTime);
			}
		}
		
		/// <summary>
		/// Passes the reply to whichever state is current, so a reply that arrives after a state
		/// change goes to the new state.
		/// </summary>
		void OnBillingItemsResult(string result)
		{
			if (state != null) {
				state.OnBillingItemsResult(result);
			}
		}
		
		void OnBillingBuyResult(string result)
		{
			if (state != null) {
				state.OnBillingBuyResult(result);
			}
		}
		
		void OnBillingConsumeResult(string result)
		{
			if (state != null) {
				state.OnBillingConsumeResult(result);
			}
		}
		
		#endregion
	}
}
