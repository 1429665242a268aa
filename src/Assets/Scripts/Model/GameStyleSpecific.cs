/*
 * Serializable per-style sound setup: names of the sounds for moving forward and back, items
 * falling and wiping, and the hyper, vertical, horizontal and explosion effects.
 */
using System;
using GameModel;

namespace Assets.Scripts.Model
{
    [Serializable]
    public class GameStyleSpecific
    {
        public GameStyle GameStyle;
        public string MoveForwardSound;
        public string MoveBackSound;
        public string ItemFallSound;
        public string ItemWipeSound;
        public string HyperEffectSound;
        public string VerticalEffectSound;
        public string HorizontalEffectSound;
        public string ExplosionEffectSound;
    }
}
