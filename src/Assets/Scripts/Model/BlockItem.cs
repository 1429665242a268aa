/*
 * Block component with front and back tk2d sprites and a BlockType hidden from the inspector.
 */
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Model
{
    public class BlockItem : MonoBehaviour
    {
        public tk2dSprite SpriteFront;
        public tk2dSprite SpriteBack;

        [HideInInspector]
        public BlockType BlockType;
    }
}
