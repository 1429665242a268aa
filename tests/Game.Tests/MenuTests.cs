/*
 * Checks the main menu, the map and the restore flow from outside. TestGame.Start builds a game,
 * optionally after editing the player save first. Do sends commands such as clicks, waits or back
 * and returns the host's text of the screen. Asserts read that text, the live Player, MainModel
 * and the save read back by SavedPlayer, and Restart reloads the game to show which choices were
 * saved.
 */
using System;
using System.Linq;
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void StartBuildsPoolsAndMapThenShowsTheMainMenuWithSavedChecks()
        {
            // The action edits the player before the game starts; with music off, the marks line
            // lists Sounds and Hints but no Music check.
            var game = TestGame.Start(player => player.MusicOn = false);

            Assert.Contains("panels: Panel Main Menu", game.Screen);
            Assert.Contains("marks: Check Sounds, Check Hints", game.Screen);
            Assert.Contains("log: C# Facebook OnInitComplete", game.Screen);
            // Only non-null LevelButtons entries are counted, so 250 is the number of buttons the
            // map actually built.
            Assert.Equal(128, MainModel.Instance.ItemPool.Count);
            var map = TestGame.Find("Map Menu Binding").GetComponent<MapMenuBinding>();
            Assert.Equal(250, map.LevelButtons.Count(button => button != null));
            Assert.False(game.Player.MusicOn);
        }

        [Fact]
        public void MenuChecksFlipAndStayAfterARestart()
        {
            var game = TestGame.Start();
            // All three checks start on and each click drops one; the trailing newline pins the
            // end of the line, so after Sounds only Hints is left and after Hints the list is
            // empty.
            game.Do("click Button Music");
            Assert.Contains("marks: Check Hints\n", game.Do("click Button Sounds"));
            Assert.Contains("marks: \n", game.Do("click Button Hints"));

            // Empty marks and three false flags after a restart show the flips were saved and not
            // only drawn.
            game.Restart();
            Assert.Contains("marks: \n", game.Screen);
            Assert.False(game.Player.MusicOn || game.Player.SoundOn || game.Player.HintsOn);
        }

        [Fact]
        public void RateOpensTheStoreAndStopsThePulse()
        {
            var game = TestGame.Start(player => player.PlayTimeSeconds = 4000);
            Assert.Contains("Button Rate (pulsing)", game.Screen);

            Assert.Contains("log: Application.OpenURL: market://", game.Do("click Button Rate"));

            game.Restart();
            // A comma straight after the name means no (pulsing) follows; DisabledVote keeps the
            // pulse off across the restart.
            Assert.Contains("Button Rate,", game.Screen);
            Assert.True(game.Player.DisabledVote);
        }

        [Fact]
        public void FacebookShareIsRefusedWithoutACrash()
        {
            var game = TestGame.Start();
            // A share without a login only logs the login text: no share text is logged and the
            // main menu stays open.
            var screen = game.Do("click Button Facebook Share");
            Assert.Contains("log: C# Login Text:", screen);
            Assert.DoesNotContain("C# Share Text", screen);
            Assert.Contains("panels: Panel Main Menu", screen);
        }

        [Fact]
        public void RemoveAdsIsUnpaidAndABuyIsRefused()
        {
            var game = TestGame.Start();
            Assert.Contains("Button Remove Ads", game.Screen);
            Assert.Contains("Label Remove Ads: Remove ads", game.Screen);

            var screen = game.Do("click Button Remove Ads");
            Assert.Contains("C# OnBillingBuyResult: false", screen);
            Assert.Contains("Button Remove Ads", screen);
            Assert.Equal(0, game.Player.Code1);
            Assert.True(MainModel.Instance.AdMobBanner.Visible);
        }

        [Fact]
        public void AnOwnedRemoveAdsItemSavesTheCodesAndHidesBannerAndButton()
        {
            var game = TestGame.Start();
            // The item is marked owned after start, so the test goes to the map and back and
            // expects the main menu to react when it returns.
            BillingService.MarkOwnedForTest("turn_off_ads_jewels");
            game.Do("click Button Play");
            var screen = game.Do("click Button Map Back");

            Assert.DoesNotContain("Button Remove Ads", screen);
            Assert.False(MainModel.Instance.AdMobBanner.Visible);
            // SavedPlayer reads the save, so the three codes must have been written and not only
            // set on the live player.
            var saved = game.SavedPlayer();
            Assert.Equal(new[] { 22, 220, 4 }, new[] { saved.Code1, saved.Code2, saved.Code3 });
        }

        [Fact]
        public void BackOnTheMainMenuSavesAndEnds()
        {
            var game = TestGame.Start();
            game.Player.Coins = 77;
            game.Do("back");
            Assert.True(game.Session.Quit);
            Assert.Equal(77, game.SavedPlayer().Coins);
        }

        [Fact]
        public void RussianLanguageComesFromLang()
        {
            // The language comes from LANG at start. The finally block restores both LANG and the
            // static Localization.language so that later tests run in English.
            Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
            try
            {
                var game = TestGame.Start();
                Assert.Contains("Label Remove Ads: Убрать рекламу", game.Screen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANG", "C.UTF-8");
                Localization.language = "English";
            }
        }

        [Fact]
        public void MapShowsStarsLocksAndSpringsToTheFurthestOpenLevel()
        {
            var game = TestGame.Start(player =>
            {
                player.LevelUnlocked = 26;
                for (int level = 0; level < 17; level++)
                    player.LevelStars[level.ToString()] = 3;
            });
            var screen = game.Do("click Button Play");

            // Star keys are zero-based, while the map numbers levels from 1. Keys 0 to 16 at three
            // stars are levels 1 to 17, which is 51 stars, enough to open chapter 2. LevelUnlocked
            // 26 opens keys 0 to 26, so 250 - 27 = 223 levels stay locked.
            Assert.Contains("Chapter 1 - Stars: 51 -", screen);
            Assert.Contains("Chapter 2 - Stars: 0 -", screen);
            Assert.Contains("Chapter 3 - Stars: 0 (locked)", screen);
            Assert.Contains("levels open: 1*** 2***", screen);
            Assert.Contains("17*** 18 19", screen);
            Assert.Contains("levels locked: 223", screen);
            // After 3 s the map camera must have settled on level 26's position, checked to one
            // decimal.
            game.Do("wait 3");
            var camera = TestGame.Find("Map Camera").transform.localPosition;
            Assert.Equal(MapMenuBinding.GetLocalPosition(26).y, camera.y, 1);

            Assert.Contains("panels: Panel Main Menu", game.Do("click Button Map Back"));
        }

        [Fact]
        public void ChapterOpensAtFiftyStarsOnly()
        {
            var game = TestGame.Start(player =>
            {
                player.LevelUnlocked = 30;
                for (int level = 0; level < 16; level++)
                    player.LevelStars[level.ToString()] = 3;
                player.LevelStars["16"] = 1;
            });
            var screen = game.Do("click Button Play");
            // 16 x 3 + 1 = 49 stars keeps chapter 2 locked, and 250 - 225 leaves only 25 levels
            // open although LevelUnlocked is 30. One more star makes 50, and keys 0 to 30 open,
            // leaving 250 - 31 = 219 locked.
            Assert.Contains("Chapter 1 - Stars: 49 -", screen);
            Assert.Contains("Chapter 2 - Stars: 0 (locked)", screen);
            Assert.Contains("levels locked: 225", screen);
            game.Do("click Button Map Back");

            game.Player.LevelStars["16"] = 2;
            screen = game.Do("click Button Play");
            Assert.Contains("Chapter 2 - Stars: 0 -", screen);
            Assert.Contains("levels locked: 219", screen);
        }

        [Fact]
        public void PlayNowOpensTheCurrentLevelWithANewGame()
        {
            var game = TestGame.Start(player => player.LevelUnlocked = 2);
            game.Do("click Button Play");
            var screen = game.Do("click Button Play Now");

            Assert.Contains("panels: Panel Game", screen);
            Assert.Equal("2", game.Player.CurrentGame.LevelId);
            Assert.Contains("Label Time:", screen);
        }

        [Fact]
        public void ASavedGameOffersContinueRestartAndBack()
        {
            var game = TestGame.Start();
            game.OpenLevel(1);
            // The board after 2 s is the snapshot. Pausing and quitting leaves an unfinished game
            // on level 1, so clicking that level opens Restore Game instead of starting.
            var board = Board(game.Do("wait 2"));
            game.Do("click Button Pause");
            game.Do("click Button Quit");
            Assert.Contains("panels: Panel Map", game.Do("click Button Play"));

            Assert.Contains("Panel Restore Game", game.Do("click Button Level 1"));
            Assert.Contains("Label Restore Info: You have an unfinished game on level 1", game.Screen);
            Assert.Contains("panels: Panel Map", game.Do("click Button Restore Back"));

            game.Do("click Button Level 1");
            game.Do("click Button Continue");
            game.Do("wait 2");
            Assert.Equal(board, Board(game.Screen));

            // The restored line gem is the first special this player sees, so its tutorial opens.
            game.Do("click Button Tutorial Ok");
            game.Do("click Button Pause");
            game.Do("click Button Quit");
            game.OpenLevel(1);
            // Restart must discard the saved game and deal a new board, unlike Continue, which
            // must rebuild the snapshot exactly.
            game.Do("click Button Restart");
            game.Do("wait 2");
            Assert.NotEqual(board, Board(game.Screen));
        }

        static string Board(string screen)
        {
            var start = screen.IndexOf("board", StringComparison.Ordinal);
            // Takes the text from "board" up to "selection:". With no board section the result is
            // empty; if "selection:" is missing, the length is negative and Substring throws.
            return start < 0 ? "" : screen.Substring(start, screen.IndexOf("selection:", StringComparison.Ordinal) - start);
        }
    }
}
