/*
 * Unity component exposing the main menu's widgets so game states can wire them up and toggle
 * them.
 */
using UnityEngine;

using GameModel;

namespace Assets.Scripts.Runtime 
{
	public class MainMenuBinding : MonoBehaviour 
	{
        public GameObject Background;
        public GameObject Panel;
        public GameObject ButtonPlay;
        public GameObject ButtonRate;
		public GameObject ButtonMusic;
		public UISprite SpriteCheckMusic;
		public GameObject ButtonSounds;
		public UISprite SpriteCheckSounds;
		public GameObject ButtonHints;
		public UISprite SpriteCheckHints;
		public GameObject ButtonFacebookShare;
        public GameObject ButtonBillingAds;
        public UILabel LabelBillingAds;

        /// <summary>
        /// Hides only Panel; Background is left as it is.
        /// </summary>
        public void SetInactive() 
		{
			Panel.SetActive(false);
		}
	}
}
