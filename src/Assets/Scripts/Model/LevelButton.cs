/*
 * Component holding the sprites and text meshes of one level button, with no logic.
 */
namespace Assets.Scripts.Model
{
    using UnityEngine;

    public class LevelButton : MonoBehaviour
    {
        public tk2dSprite       SpriteBackground;

        public tk2dTextMesh     TextLevel;

        public tk2dSprite       SpriteGold;

        public tk2dTextMesh     TextGold;
    }
}
