using GameModel;
using UnityEngine;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// Opens the store page and stops asking for a vote.
    /// </summary>
    public static class RateHelper
    {
        const string StoreUrl = "market://details?id=com.match3.gems";

        public static void Rate(PlayerModel player)
        {
            Application.OpenURL(StoreUrl);
            player.DisabledVote = true;
            SerializationHelper.SaveGame();
        }
    }
}
