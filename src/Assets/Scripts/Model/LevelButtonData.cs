/*
 * Holds the NGUI widgets of a level button, plus a lighter per-level record of its star and lock
 * objects.
 */
namespace Assets.Scripts.Model
{
    using UnityEngine;

    public class LevelButtonData : MonoBehaviour
    {
        public UISprite[]       SpriteStars;

        public UISprite[]       SpriteStarSlots;

        public UILabel          LabelLevelNumber;

        public UISprite         SpriteLock;
    }

    /// <summary>
    /// Stores the level number, its text form computed once, and the GameObjects behind the star
    /// and lock sprites.
    /// </summary>
    public class LevelButtonDataCompresed
    {
        public readonly int                     Level;
        public readonly string                  LevelId;
        public readonly GameObject[]            SpriteStars;
        public readonly GameObject              SpriteLock;

        public LevelButtonDataCompresed(int level, UISprite[] spriteStars, UISprite spriteLock)
        {
            this.Level = level;
            this.LevelId = level.ToString();

            // One entry per star sprite, in the same order.
            this.SpriteStars = new GameObject[spriteStars.Length];
            for (int i = 0; i < spriteStars.Length; i++)
                this.SpriteStars[i] = spriteStars[i].gameObject;

            this.SpriteLock = spriteLock.gameObject;
        }
    }
}
