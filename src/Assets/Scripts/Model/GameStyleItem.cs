/*
 * Serializable record pairing a game style with a cell, effect and block type and the sprite name
 * and colour to use.
 */
using System;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Model
{
    [Serializable]
    public class GameStyleItem
    {
        public GameStyle GameStyle;
        public CellType CellType;
        public EffectType EffectType;
        public BlockType BlockType;
        public string Sprite;
        public Color Color;
    }
}
