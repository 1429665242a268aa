using System.IO;
using System.Text.Json;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// Keeps the player in one file under the persistent data folder. The player is read on first
    /// use; a missing file gives a new player.
    /// </summary>
    public static class SerializationHelper
    {
        const string FileName = "player.json";

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        static PlayerModel playerModel;

        /// <summary>
        /// Setting null makes the next read load the file again.
        /// </summary>
        public static PlayerModel PlayerModel
        {
            get
            {
                if (playerModel == null)
                {
                    var path = FilePath;
                    playerModel = File.Exists(path)
                        ? JsonSerializer.Deserialize<PlayerModel>(File.ReadAllText(path), options)
                        : new PlayerModel();
                }
                return playerModel;
            }
            set { playerModel = value; }
        }

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        public static void SaveGame()
        {
            // Written to a temporary file first, so a crash mid-write keeps the last save.
            var path = FilePath;
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(PlayerModel, options));
            File.Move(path + ".tmp", path, true);
        }

        /// <summary>
        /// Deep copy by a serialize round trip.
        /// </summary>
        public static T Clone<T>(T value)
        {
            return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, options), options);
        }
    }
}
