/*
 * Interfaces through which global game states reach shared services: setting the next state,
 * running coroutines, sounds, string lookup by key, saving, and pools of labels, items and
 * particle effects chosen by game style, effect type or block type. InitialState lists starting
 * points, with None as the default.
 */
using System.Collections;
using Assets.Scripts.Model;
using GameModel;

namespace Assets.Scripts.Runtime
{
	public delegate void OnLevelClickedDelegate(int level);
	public interface IGlobalGameStateCallback
	{
		PlayerModel Player { get; }
		bool FacebookInitialized { get; }
		Helper.AdMobBanner AdMobBanner { get; }

		void SetState(BaseGlobalGameState state);
		void RunCoroutine(IEnumerator enumerator);

		Sounds Sounds { get; }
		MapModel Map { get; }
		Helper.LabelPool Labels { get; }
		Helper.SpriteLabelPool SpriteLabels { get; }
		Helper.ArrayStack<ItemPair> ItemPool { get; }

		Helper.BaseParticleSystemPool GetDestroyEffectPool(GameStyle gameStyle);
		Helper.BaseParticleSystemPool GetEffectPool(GameStyle gameStyle, EffectType effectType);
		Helper.BaseParticleSystemPool GetEffectPool(BlockType blockType);

		ItemSetup GetItemSetup();

		void PlaySound(string sound);
		
		void SaveGame();
		
		string GetLocal(string key);
	}

	public enum InitialState
	{
		None,
		MainMenu,
		GameLevel
	}
}
