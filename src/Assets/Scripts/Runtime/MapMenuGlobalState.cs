/*
 * Drives the level-map screen. On entry it hides the main menu, slides the level list in, marks
 * each level button locked or unlocked with its earned stars, and labels and opens chapters of 25
 * buttons by their star totals. It then scrolls the map to the furthest playable level. Button
 * clicks and the back key leave through SwitchAfterDelay, either into a level (restoring a saved
 * game when one exists) or back to the main menu. The destroyed flag and ignoreEvents stop the
 * delayed scroll coroutine once the screen is left.
 */
using System;
using System.Collections;
using Assets.Scripts.Helper;
using Assets.Scripts.Model;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class MapMenuGlobalState : BaseGlobalGameState
    {
        /// <summary>
        /// Stars a chapter's buttons must earn before the next chapter of 25 opens; it is also
        /// shown in the locked chapters' story text.
        /// </summary>
        private const int starsUnlock = 50;
        private MapMenuBinding menuBinding;
        /// <summary>
        /// Set by Destroy so the pending scroll coroutine stops touching the bindings after the
        /// screen is gone.
        /// </summary>
        private bool destroyed;
        /// <summary>
        /// Highest chapter index open to play. Button i is in chapter i / 25, and this value only
        /// grows from 0, so chapter 0 is always open.
        /// </summary>
        private int unlockedChapter;
        /// <summary>
        /// Index of the last unlocked button in the list. It is used as the scroll target and as
        /// the upper limit for clicks, and it is a button index, not the button's Level value.
        /// </summary>
        private int maxLevel;

        public override void PostInitialize()
        {
            GC.Collect();

            GameObject.Find("Main Menu Binding").GetComponent<MainMenuBinding>().SetInactive();

            menuBinding = GameObject.Find("Map Menu Binding").GetComponent<MapMenuBinding>();
            menuBinding.PanelListLevels.SetActive(true);
            // The panel starts 1000 units above and tweens down to the origin over
            // PanelTweenDelay; both exit handlers tween it back to that spot.
            menuBinding.PanelListLevels.transform.localPosition = new Vector3(0.0f, 1000f, 0.0f);
            TweenPosition.Begin(menuBinding.PanelListLevels, PanelTweenDelay, new Vector3(0.0f, 0.0f, 0.0f));
            Sounds.PlaySound("Panel Movement");

            // The coroutine first waits 0.5 s, so it reads maxLevel only after the loop below has
            // set it.
            callback.RunCoroutine(ScrollLevelButtons());

            menuBinding.OnLevelClicked = OnLevelClicked;
            UIEventListener.Get(menuBinding.ButtonBack).onClick = OnBackClicked;
            UIEventListener.Get(menuBinding.ButtonPlayNow).onClick = OnPlayClicked;

            unlockedChapter = 0;

            int previousChapterStars = 0;
            // Runs one step past the last button so the final full chapter gets its label. With 50
            // buttons, i = 25 writes Chapters[0]'s label from 1 and the stars of buttons 0 to 24,
            // and i = 50 writes Chapters[1]'s from 2 and buttons 25 to 49 before the break.
            for (int i = 0; i < menuBinding.LevelButtons.Length + 1; ++i)
            {
                if (i % 25 == 0)
                {
                    if (i / 25 - 1 >= 0)
                    {
                        menuBinding.Chapters[i / 25 - 1].Chapter.text = String.Format(MainModel.Instance.GetLocal("Chapter Format"), i / 25, previousChapterStars);
                    }
                    previousChapterStars = 0;
                }

                if (i == menuBinding.LevelButtons.Length)
                {
                    break;
                }

                LevelButtonDataCompresed levelButton = menuBinding.LevelButtons[i];
                // A button is locked when the player's LevelUnlocked is below its Level or its
                // chapter is past unlockedChapter. Because unlockedChapter grows inside this loop,
                // 50 stars in chapter 0 opens buttons from index 25 on, as far as LevelUnlocked
                // allows.
                bool locked = callback.Player.LevelUnlocked < levelButton.Level
                              || i / 25 > unlockedChapter;
                if (!locked)
                {
                    maxLevel = i;
                }

                levelButton.SpriteLock.SetActive(locked);

                int stars;
                // A level with no entry leaves stars at 0, so it adds nothing and lights no star
                // sprites.
                callback.Player.LevelStars.TryGetValue(levelButton.LevelId, out stars);
                previousChapterStars += stars;
                if (previousChapterStars >= starsUnlock)
                {
                    unlockedChapter = i / 25 + 1;
                }

                for (int j = 0; j < levelButton.SpriteStars.Length; ++j)
                {
                    // Sprite j is lit when the level has more than j stars: 2 stars light sprites
                    // 0 and 1.
                    levelButton.SpriteStars[j].SetActive(j + 1 <= stars);
                }
            }

            for (int i = 0; i < menuBinding.Chapters.Length; ++i)
            {
                ChapterDataCompressed chapter = menuBinding.Chapters[i];
                // Chapters up to unlockedChapter show the completed look and their own story;
                // later ones show the locked text filled with starsUnlock and the chapter index.
                chapter.Incompleted.SetActive(i > unlockedChapter);
                chapter.Completed.SetActive(i <= unlockedChapter);
                chapter.Story.text = i <= unlockedChapter
                    ? String.Format(MainModel.Instance.GetLocal("Story" + (i + 1)))
                    : String.Format(MainModel.Instance.GetLocal("Story Egg"), starsUnlock, i);
            }
        }

        public override void Destroy()
        {
            destroyed = true;

            menuBinding.SetInactive();

            menuBinding.OnLevelClicked = null;
            UIEventListener.Get(menuBinding.ButtonBack).onClick = null;
            UIEventListener.Get(menuBinding.ButtonPlayNow).onClick = null;
        }

        public override void Update(float deltaTime)
        {
            // The hardware back key takes the same path as the back button.
            if (!ignoreEvents && IsBackPressed)
            {
                OnBackClicked(null);
            }
        }

        private IEnumerator ScrollLevelButtons()
        {
            yield return new WaitForSeconds(0.5f);

            // Checked after each wait because the player may have left the screen meanwhile.
            if (destroyed || ignoreEvents)
            {
                yield break;
            }

            menuBinding.RootListLevels.SetActive(true);
            // Places the camera at the y that GetChapterPosition gives for -25 and refreshes the
            // scroll bounds, then waits a frame before the spring starts.
            menuBinding.MapScrollViewCamera.transform.localPosition = new Vector3(0.0f, MapMenuBinding.GetChapterPosition(-25).y);
            menuBinding.MapScrollViewCamera.UpdateBounds();
            yield return null;

            if (destroyed || ignoreEvents)
            {
                yield break;
            }

            menuBinding.MapScrollViewCamera.ResetMomentum();
            // Springs the camera, in local space and with strength 7.5, to the y of the furthest
            // unlocked button.
            SpringPosition.Begin(
                menuBinding.MapScrollViewCamera.gameObject,
                new Vector3(0.0f, MapMenuBinding.GetLocalPosition(maxLevel).y),
                7.5f).worldSpace = false;
        }

        private void OnLevelClicked(int level)
        {
            // Refuses buttons beyond maxLevel or in a closed chapter, and then any index outside
            // the map content.
            if (ignoreEvents || maxLevel < level || level / 25 > unlockedChapter)
            {
                return;
            }

            MapLevelDescriptor[] content = callback.Map.Content;
            if (level < 0 || level >= content.Length)
            {
                return;
            }

            menuBinding.RootListLevels.SetActive(false);
            TweenPosition.Begin(menuBinding.PanelListLevels, PanelTweenDelay, new Vector3(0.0f, 1000f, 0.0f));
            Sounds.PlaySound("Panel Movement");

            MapLevelDescriptor descriptor = content[level];
            // A level with a saved game under its descriptor Id resumes through
            // RestoreGameGlobalState; otherwise a new game starts with restore set to false.
            if (callback.Player.SavedGames.ContainsKey(descriptor.Id))
            {
                SwitchAfterDelay(PanelTweenDelay, new RestoreGameGlobalState(menuBinding, level));
            }
            else
            {
                SwitchAfterDelay(PanelTweenDelay, new PlayGlobalGameState(descriptor, false));
            }
        }

        private void OnPlayClicked(GameObject go)
        {
            if (ignoreEvents)
            {
                return;
            }

            // Passes the player's LevelUnlocked value as the button index, so the same guards
            // apply and out-of-range values do nothing.
            OnLevelClicked(callback.Player.LevelUnlocked);
        }

        private void OnBackClicked(GameObject go)
        {
            if (ignoreEvents)
            {
                return;
            }

            menuBinding.RootListLevels.SetActive(false);
            TweenPosition.Begin(menuBinding.PanelListLevels, PanelTweenDelay, new Vector3(0.0f, 1000.0f, 0.0f));
            Sounds.PlaySound("Panel Movement");

            SwitchAfterDelay(PanelTweenDelay, new MainMenuState());
        }
    }
}
