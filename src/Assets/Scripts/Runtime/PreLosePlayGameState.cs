/*
 * Waits 2 seconds after a loss, doing nothing else, then switches to LosePlayGameState with the
 * same reason text.
 */
using Assets.Scripts.Model;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class PreLosePlayGameState : BasePlayGameState
    {
        private readonly PlayGameMenuBinding menuBinding;
        private readonly string reason;
        private float time;

        public PreLosePlayGameState(PlayGameMenuBinding menuBinding, string reason)
        {
            this.menuBinding = menuBinding;
            this.reason = reason;
            time = 2f;
        }

        public override void Update(float deltaTime)
        {
            time -= deltaTime;
            if (time > 0)
            {
                return;
            }

            callback.SetState(new LosePlayGameState(menuBinding, reason));
        }
    }
}
