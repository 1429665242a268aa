/*
 * Unity component holding the booster panel widgets. It reads three localized captions in Start,
 * and each UpdateBoosterText call shows each booster button by level number and writes its caption
 * with the player's count.
 */
using UnityEngine;

using Assets.Scripts.Helper;
using GameModel;

namespace Assets.Scripts.Runtime
{
	public class BoosterMenuBinding : MonoBehaviour 
	{
		public GameObject Panel;
		public GameObject ButtonBoosterMoves;
		public UILabel LabelBoosterMoves;
		public GameObject ButtonBoosterShuffle;
		public UILabel LabelBoosterShuffle;
		public GameObject ButtonBoosterRemove;
		public UILabel LabelBoosterRemove;
        public GameObject SpriteBoosterRemove;
        public UISprite SpriteBoosterRemoveBackground;
        public TweenColor TweenBoosterRemove;
        public Color TextColor;

	    private string movesText;
	    private string shuffleText;
	    private string removeText;

		void Start () 
		{
		    movesText = MainModel.Instance.GetLocal("Booster +Moves");
            shuffleText = MainModel.Instance.GetLocal("Booster Shuffle");
            removeText = MainModel.Instance.GetLocal("Booster Remove");
		}

	    /// <summary>
	    /// Must run after Start, or the captions are still unset. Buttons unlock at level 4
	    /// (remove), 5 (moves) and 6 (shuffle, which also needs the grid to be ready). Each label
	    /// reads "caption\nxN" and turns gray at a count of 0 or less. Each Boosters lookup expects
	    /// its BoosterType key to exist.
	    /// </summary>
	    public void UpdateBoosterText(PlayerModel playerModel, int levelNumber, bool gridReady)
        {
			ButtonBoosterMoves.SetActive(levelNumber >= 5);
            int boostersCount = playerModel.Boosters[BoosterType.SwapLimit];
			LabelBoosterMoves.text = string.Format("{0}\nx{1}", movesText, boostersCount);
			LabelBoosterMoves.color = boostersCount <= 0 ? Color.gray : TextColor;


			ButtonBoosterShuffle.SetActive(levelNumber >= 6 && gridReady);
            boostersCount = playerModel.Boosters[BoosterType.Shuffle];
			LabelBoosterShuffle.text = string.Format("{0}\nx{1}", shuffleText, boostersCount);
			LabelBoosterShuffle.color = boostersCount <= 0 ? Color.gray : TextColor;


			ButtonBoosterRemove.SetActive(levelNumber >= 4);
			boostersCount = playerModel.Boosters[BoosterType.RemoveItems];
			LabelBoosterRemove.text = string.Format("{0}\nx{1}", removeText, boostersCount);
			LabelBoosterRemove.color = boostersCount <= 0 ? Color.gray : TextColor;
	    }
	}
}
