/*
 * Holds references to the in-level UI objects the play states show, hide and hook handlers onto:
 * panels, buttons, labels, sprites and the booster bar. The public fields are set in the Unity
 * inspector. Boosters may be left unset, so both methods check it before use.
 */
using Assets.Scripts.Model;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class PlayGameMenuBinding : MonoBehaviour
    {
        public GameObject PanelGame;
        public GameObject ButtonPause;
        public GameObject PanelPause;
        public GameObject ButtonResume;
        public UILabel LabelQuitHint;
        public GameObject ButtonRate;
        public GameObject ButtonQuit;
        public GameObject PanelQuitConfirm;
        public GameObject ButtonQuitConfirm;
        public GameObject ButtonQuitCancel;
        public GameObject PanelLose;
        public UILabel LabelLoseReason;
        public UILabel LabelLoseCoins;
        public GameObject ButtonLoseBack;
        public UILabel LabelLoseBack;
        public GameObject ButtonLoseRetry;
        public GameObject PanelWin;
        public UILabel LabelWinReason;
        public GameObject[] Stars;
        public GameObject ButtonWinBack;
        public Color TextColor;
        public GameObject PanelTutorial;
        public TutorialBinding[] Tutorials;
        public GameObject ButtonTutorialOk;
        public GameObject PlayFieldRoot;
        public tk2dSprite SpriteFirstResource;
        public UILabel LabelFirstResource;
        public tk2dSprite SpriteSecondResource;
        public UILabel LabelSecondResource;
        public GameObject ProgressBarRoot;
        public UISprite ProgressBarTime;
        public UILabel LabelSwapLimit;
        public UILabel LabelScore;
        public UILabel LabelTime;
        public GameObject SpriteHint;
        public GameObject SpriteSelection;
        public BoosterMenuBinding Boosters;

        private void Start()
        {
        }

        public void UpdateBoosterText(PlayerModel playerModel, int levelNumber, bool gridReady)
        {
            // Unity's bool conversion of a component is false for a missing or destroyed object,
            // so levels without a booster bar skip this call.
            if (Boosters)
            {
                Boosters.UpdateBoosterText(playerModel, levelNumber, gridReady);
            }
        }
        /// <summary>
        /// Hides every panel and the play field; PlayGlobalGameState calls it when the level is
        /// left.
        /// </summary>
        public void SetInactive()
        {
            PanelGame.SetActive(false);
            PanelLose.SetActive(false);
            PanelPause.SetActive(false);
            PanelTutorial.SetActive(false);
            PanelWin.SetActive(false);
            PlayFieldRoot.SetActive(false);
            if (Boosters)
            {
                Boosters.Panel.SetActive(false);
            }
        }
    }
}
