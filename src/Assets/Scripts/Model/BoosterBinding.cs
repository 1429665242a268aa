/*
 * Serializable inspector record tying a booster type and name to its button, two sprites, label
 * and check-mark object.
 */
using System;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Model
{
    [Serializable]
    public class BoosterBinding
    {
        public BoosterType BoosterType;
        public string Name;
        public GameObject Button;
        public tk2dSprite Sprite1;
        public tk2dSprite Sprite2;
        public UILabel Label;
        public GameObject SpriteCheck;
    }
}
